/*
 * When a raw material enters the smelter's inner collider, the server checks the recipes in order.
 * The first recipe whose ingredient matches the material's type is used: the material is
 * destroyed, the owner's refining statistic goes up, and the recipe result is spawned as an ingot
 * at the output point.
 */
using Mirror;
using UnityEngine;

public class Smelter : RefiningStation
{
    public Transform output;
    public TanningRack.TanningRecipe[] recipes;

    public void InnerColliderCollision(GameObject g)
    {
        RawMaterial ore = g.GetComponent<RawMaterial>();
        // Only the server handles this, and only raw materials count.
        if (!isServer || !ore) return;

        foreach (TanningRack.TanningRecipe recipe in recipes)
        {
            if (recipe.ingredient != ore.materialType) continue;

            NetworkConnection owner = g.GetComponent<NetworkIdentity>().connectionToClient;
            // Objects no client owns have no connection, so no statistic is credited.
            if (owner != null) UpdateRefiningStat(owner);
            NetworkCommands.instance.NetworkDestroy(g);
            NetworkCommands.instance.GetComponent<ItemGeneration>().SpawnIngotMaterial(recipe.result.ToString(), output.position);
            // Stops after the first matching recipe, so one input yields one result.
            return;
        }
    }
}
