/*
 * Spawns networked objects from the shared prefab table on GameNetworkManager. Every public Spawn
 * method except SpawnPrefab sends CmdSpawn with a kind code: 0 for an item component, 1 for a
 * refined material, 2 for a raw material. The server finds the prefab, spawns it and calls
 * RpcSpawned. On every client, RpcSpawned applies the enchantment or sets up the material type,
 * then raises the matching event. A single-component prefab has an Item on its root and exactly
 * one ItemComponent. These are the prefabs offered for random spawns and for component lookups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mirror;
using UnityEngine;
using Random = UnityEngine.Random;

public class ItemGeneration : NetworkBehaviour
{
    public Action<GameObject> OnItemComponentCrafted;
    public Action<GameObject> OnMaterialGenerated;

    /// <summary>
    /// Reads the live table on each access, so prefabs added later are included.
    /// </summary>
    Dictionary<string, GameObject> Prefabs => GameNetworkManager.instance.spawnablePrefabs;

    ItemComponent SingleComponent(GameObject prefab)
    {
        ItemComponent[] parts = prefab.GetComponentsInChildren<ItemComponent>(true);
        // Example: a prefab with an Item and two ItemComponents returns null, and so does one with
        // no Item on its root.
        return prefab.GetComponent<Item>() && parts.Length == 1 ? parts[0] : null;
    }

    public GameObject GetItemComponentPrefab(ComponentType componentType, RefinedMaterialType materialType)
    {
        // Returns the first match in dictionary order if several prefabs share a type and
        // material.
        foreach (GameObject prefab in Prefabs.Values)
        {
            ItemComponent part = SingleComponent(prefab);
            if (part && part.componentType == componentType && part.materialType == materialType) { return prefab; }
        }
        return null;
    }

    public void SpawnItemComponent(string prefabName, Vector3 position)
    {
        CmdSpawn(prefabName, position, 0, EnchantmentType.None);
    }

    public void SpawnRandomItemComponent(bool enchanted)
    {
        string[] names = Prefabs.Keys.Where(k => SingleComponent(Prefabs[k])).ToArray();
        if (names.Length == 0) { return; }

        // The upper bound of Random.Range(int, int) is excluded. With None, Fire and Ice this
        // picks 1 or 2, so an enchanted spawn is never None.
        EnchantmentType enchantment = enchanted ? (EnchantmentType)Random.Range(1, Enum.GetValues(typeof(EnchantmentType)).Length) : EnchantmentType.None;
        // Spawns one unit ahead of and one unit above this object.
        CmdSpawn(names[Random.Range(0, names.Length)], transform.position + transform.forward + transform.up, 0, enchantment);
    }

    public void SpawnLeatherMaterial(string name, Vector3 position)
    {
        // Leather and ingots both use kind 1, the refined-material setup.
        CmdSpawn(name, position, 1, EnchantmentType.None);
    }

    public void SpawnIngotMaterial(string name, Vector3 position)
    {
        CmdSpawn(name, position, 1, EnchantmentType.None);
    }

    public void SpawnOre(string name, Vector3 position)
    {
        // Ore and raw hide both use kind 2, the raw-material setup.
        CmdSpawn(name, position, 2, EnchantmentType.None);
    }

    public void SpawnRawHide(string name, Vector3 position)
    {
        CmdSpawn(name, position, 2, EnchantmentType.None);
    }

    public GameObject SpawnPrefab(GameObject prefab, Vector3 position, Quaternion rotation)
    {
        GameObject g = Instantiate(prefab, position, rotation);
        // Must run on the server, where NetworkServer.Spawn can create the object for clients.
        NetworkServer.Spawn(g);
        return g;
    }

    [Command]
    void CmdSpawn(string name, Vector3 position, int kind, EnchantmentType enchantment)
    {
        // Looks up the table key first, then falls back to a prefab whose asset name equals the
        // string.
        GameObject prefab = Prefabs.TryGetValue(name, out GameObject p) ? p : Prefabs.Values.FirstOrDefault(v => v.name == name);
        RpcSpawned(SpawnPrefab(prefab, position, Quaternion.identity).GetComponent<NetworkIdentity>(), name, kind, enchantment);
    }

    [ClientRpc]
    void RpcSpawned(NetworkIdentity identity, string name, int kind, EnchantmentType enchantment)
    {
        GameObject g = identity.gameObject;
        // Kind 0 is an item component, 1 a refined material, and any other value a raw material.
        if (kind == 0)
        {
            if (enchantment != EnchantmentType.None)
            {
                g.GetComponentInChildren<ItemComponent>().SetEnchantment(enchantment);
            }
            OnItemComponentCrafted?.Invoke(g);
        }
        else if (kind == 1)
        {
            // The same string that picked the prefab also sets the material type.
            g.GetComponent<RefinedMaterial>().SetMaterialType(name);
            g.GetComponent<RefinedMaterial>().InitializeRefinedMaterial();
            OnMaterialGenerated?.Invoke(g);
        }
        else
        {
            g.GetComponent<RawMaterial>().SetMaterialType(name);
            g.GetComponent<RawMaterial>().InitializeRawMaterial();
        }
    }
}
