/*
 * A variant of the crafting station that accepts a single-component item instead of a refined
 * material and enchants it through the inherited enchanting path, using its own warning texts.
 */
using UnityEngine;

public class EnchantingStation : CraftingStation
{
    public override void InitializeCraftingStation()
    {
        base.InitializeCraftingStation();
        incorrectInputText = $"Requires only 1 component";
        emptyInputText = $"Component is required to enchant!";
        emptyHandText = $"Hand must be empty to enchant!";
        proximityText = $"Click on the component to enchant!";
    }

    public override bool VerifyRefinedMaterial(GameObject material)
    {
        // The warning text is chosen to match the reason before the result is returned, so
        // Interact shows it when this returns false.
        if(!material.GetComponent<Item>())
        {
            incorrectInputText = $"Requires a item component";
        }
        else if(material.GetComponent<Item>() && material.GetComponent<Item>().Components.Count > 1)
        {
            incorrectInputText = $"Requires only 1 component";
        }


        return material.GetComponent<Item>() && material.GetComponent<Item>().Components.Count <= 1;
    }

    public void EnchantFire()
    {
        EnchantItemComponent(EnchantmentType.Fire);
        // Logs only if Argument is still set once enchanting returns.
        if (Argument != null)
        {
            Debug.Log($"Enchanted Fire: " + Argument.name); 
        }
    }

    public void EnchantIce()
    {
        EnchantItemComponent(EnchantmentType.Ice);
        if (Argument != null)
        {
            Debug.Log($"Enchanted Ice: " + Argument.name);
        }
    }
}
