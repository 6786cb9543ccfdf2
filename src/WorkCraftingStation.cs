/*
 * Crafting station that accepts only objects with a Leather component and crafts handles or
 * extensions, logging the Argument's name.
 */
using UnityEngine;
using Mirror;

public class WorkCraftingStation : CraftingStation
{
    public override void InitializeCraftingStation()
    {
        base.InitializeCraftingStation();
        incorrectInputText = "Requires leather";
    }

    public override bool VerifyRefinedMaterial(GameObject material)
    {
        // Unity's object-to-bool conversion makes this true only when a Leather component exists.
        return material.GetComponent<Leather>();
    }

    public void CraftHandle() {
        CraftItemComponent(ComponentType.Handle);
        Debug.Log("Crafted Handle: " + Argument.name);
    }

    public void CraftExtension() {
        CraftItemComponent(ComponentType.Extension);
        Debug.Log("Crafted Extension: " + Argument.name);
    }
}
