/*
 * One part of an item, typed by component, material and enchantment. Changing the enchantment
 * makes the parent Item recompute its code.
 */
using UnityEngine;

public class ItemComponent : MonoBehaviour
{
    public ComponentType componentType;
    public RefinedMaterialType materialType;
    public EnchantmentType enchantmentType;

    public void SetEnchantment(EnchantmentType enchantment)
    {
        enchantmentType = enchantment;
        Item item = GetComponentInParent<Item>();
        if (item)
        {
            item.RefreshComponents();
        }
    }
}
