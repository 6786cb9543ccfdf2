/*
 * Player-side crafting over the network: merging items, showing a merge preview and splitting off
 * parts. To merge, the client releases its held item and sends a command. The server repeats it to
 * every client, and each client moves the held item's parts into the target and refreshes it. The
 * held item's own object is then destroyed over the network. To split, the client sends the part's
 * index. The server spawns a single-part item of the same type and material at the part's pose.
 * Clients then copy the enchantment onto it, delete the old part and refresh the item.
 */
using Mirror;
using UnityEngine;

public class ItemCrafting : NetworkBehaviour
{
    public GameObject preview;

    public void CompareItems(Item a, Item b)
    {
        // Logs only; compares the order-independent codes of two items.
        Debug.Log(a.ItemCode == b.ItemCode ? $"Same components: {a.ItemCode}" : $"Different components: {a.ItemCode} / {b.ItemCode}");
    }

    public GameObject ConnectItems(PlayerControl holder, Item held, Item target, Vector3 clickPoint)
    {
        // Releases the held item before its parts move away and its object is destroyed.
        holder.SetHoldObject(null);
        CmdConnect(held.netIdentity, target.netIdentity, clickPoint);
        NetworkCommands.instance.NetworkDestroy(held.gameObject);
        SaveData.instance.playerStats.UpdateStatistic(SaveData.instance.playerStats.ComponentsConnected, 1);
        // The target becomes the interaction result, since it now holds every part.
        return target.gameObject;
    }

    [Command]
    void CmdConnect(NetworkIdentity held, NetworkIdentity target, Vector3 clickPoint)
    {
        RpcConnect(held, target, clickPoint);
    }

    [ClientRpc]
    void RpcConnect(NetworkIdentity held, NetworkIdentity target, Vector3 clickPoint)
    {
        Item item = target.GetComponent<Item>();
        // Example: held item at (0,0,0) and a click at (1,2,0) shift every part by (1,2,0). Their
        // layout is kept, and the held item's origin lands on the click point.
        Vector3 offset = clickPoint - held.transform.position;
        foreach (GameObject part in held.GetComponent<Item>().Components)
        {
            part.transform.position += offset;
            // Reparenting after the move keeps each part's world position, so the shift above
            // holds.
            part.transform.parent = item.transform;
        }
        item.RefreshComponents();
    }

    public void ShowItemPreview(GameObject sensed, GameObject held, RaycastHit hit)
    {
        if (!preview) { return; }

        Item heldItem = held ? held.GetComponent<Item>() : null;
        Item sensedItem = sensed ? sensed.GetComponentInParent<Item>() : null;
        // A preview appears only when an Item is held and the pointer is on a different Item.
        bool show = heldItem && sensedItem && heldItem != sensedItem;

        preview.SetActive(show);
        if (show)
        {
            preview.transform.position = hit.point;
        }
    }

    public void DisconnectComponent(ItemComponent component)
    {
        Item item = component.GetComponentInParent<Item>();
        // An item with one part is not split.
        if (item && item.Components.Count > 1)
        {
            // The index only finds the same part if Components is ordered the same on the server
            // and on every client.
            CmdDisconnect(item.netIdentity, item.Components.IndexOf(component.gameObject));
        }
    }

    [Command]
    void CmdDisconnect(NetworkIdentity item, int index)
    {
        ItemComponent part = item.GetComponent<Item>().Components[index].GetComponent<ItemComponent>();
        ItemGeneration generation = GetComponent<ItemGeneration>();
        // If no single-part prefab matches type and material, nothing is spawned, but the part is
        // still removed.
        GameObject prefab = generation.GetItemComponentPrefab(part.componentType, part.materialType);
        GameObject single = prefab ? generation.SpawnPrefab(prefab, part.transform.position, part.transform.rotation) : null;
        RpcDisconnect(item, index, single ? single.GetComponent<NetworkIdentity>() : null);
    }

    [ClientRpc]
    void RpcDisconnect(NetworkIdentity item, int index, NetworkIdentity single)
    {
        Item old = item.GetComponent<Item>();
        GameObject part = old.Components[index];
        if (single)
        {
            // The new item is spawned unenchanted, so the part's enchantment is copied onto it.
            single.GetComponentInChildren<ItemComponent>().SetEnchantment(part.GetComponent<ItemComponent>().enchantmentType);
        }
        // Destroy takes effect later in the frame, so the part is detached first; otherwise
        // RefreshComponents would still count it.
        part.transform.parent = null;
        Destroy(part);
        old.RefreshComponents();
    }
}
