/*
 * Provides the base order asset with settings shared by every order type, plus helpers that turn
 * the combined flag enums set in the inspector into lists of concrete enum values. ConvertFlags
 * does the work: it walks the set flags, skips the Everything and Nothing names and parses each
 * remaining name into the target enum. The public conversion and random-pick helpers all build on
 * it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

public static class EnumTools
{
    public static IEnumerable<Enum> GetFlags(this Enum e)
    {
        // Yields each declared value whose bits are all set in e, so a zero-valued member always
        // appears and a combined member appears only when all of its bits are set.
        return Enum.GetValues(e.GetType()).Cast<Enum>().Where(e.HasFlag);
    }
}

[Serializable]
public class Order : ScriptableObject
{
    [HideInInspector] public int orderNumber;
    [HideInInspector] public string customerName;

    [Header("Properties")]
    public bool ProcedurallyGenerated;
    public bool KeyOrder;
    public float GivenTime = 60;

    [ConditionalVariable("ProcedurallyGenerated", true)]
    public ValidComponents allowedComponents = ValidComponents.Everything;

    [ConditionalVariable("ProcedurallyGenerated", true)]
    public ValidMaterials allowedMaterials = ValidMaterials.Iron;

    [ConditionalVariable("ProcedurallyGenerated", true)]
    public ValidEnchantments allowedEnchantments = ValidEnchantments.None;

    [ConditionalVariable("ProcedurallyGenerated", true)]
    public Vector2 targetSize = new Vector2(3, 4);

    /// <summary>
    /// Writes onto the given order rather than reading from it, so the caller passes the new
    /// instance.
    /// </summary>
    public void CopyBaseVariables(Order order)
    {
        order.ProcedurallyGenerated = ProcedurallyGenerated;
        order.allowedComponents = allowedComponents;
        order.allowedMaterials = allowedMaterials;
        order.allowedEnchantments = allowedEnchantments;
        order.targetSize = targetSize;
        order.GivenTime = GivenTime;
        order.KeyOrder = KeyOrder;
        order.orderNumber = orderNumber;
        order.customerName = customerName;
    }

    public List<ComponentType> ConvertComponents(ValidComponents validTypes)
    {
        return ConvertFlags<ComponentType>(validTypes);
    }

    public List<RefinedMaterialType> ConvertMaterials(ValidMaterials materials)
    {
        return ConvertFlags<RefinedMaterialType>(materials);
    }

    public List<EnchantmentType> ConvertEnchantments(ValidEnchantments validEnchantments)
    {
        return ConvertFlags<EnchantmentType>(validEnchantments);
    }

    public string[] ConvertToValidStrings<T>(Enum validTypes)
    {
        List<T> types = ConvertFlags<T>(validTypes);
        string[] types_str = new string[types.Count];
        for (int i = 0; i < types.Count; i++)
        {
            types_str[i] = types[i].ToString();
        }

        return types_str;
    }

    private List<T> ConvertFlags<T>(Enum validTypes)
    {
        List<T> types = new List<T>();

        foreach (Enum material in validTypes.GetFlags())
        {
            // Names are compared as strings, so these two are skipped in any flag enum that
            // declares them.
            if (material.ToString() == "Everything" || material.ToString() == "Nothing")
            {
                continue;
            }

            types.Add(ConvertMaterial<T>(material.ToString()));
        }

        return types;
    }

    private T ConvertMaterial<T>(string material)
    {
        // The flag enum and T must share member names; a name missing from T makes Enum.Parse
        // throw.
        return (T)Enum.Parse(typeof(T), material);
    }

    public T GetRandomEnum<T>(Enum validTypes)
    {
        List<T> types = ConvertFlags<T>(validTypes);
        // Integer Random.Range excludes the upper bound, so every index can be picked; an empty
        // list makes the index out of range.
        return types[Random.Range(0, types.Count)];
    }
}
