/*
 * Defines an order asset whose requirements are either entered by hand or bounded by ranges for
 * procedural generation, together with the requirement list it carries. CopyGenericOrder builds a
 * fresh instance and copies the base Order settings and the generation ranges into it. It also
 * takes a deep copy of the requirement list, so the copy can be changed without touching its
 * source.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

[Serializable]
[CreateAssetMenu(menuName = "Orders/GenericOrder")]

public class GenericOrder : Order
{
    [ConditionalVariable("ProcedurallyGenerated", true)]
    [Tooltip("The number of requirements the order will try to have")]
    public Vector2 TargetRequirements = new Vector2(2, 4);

    [ConditionalVariable("ProcedurallyGenerated", true)]
    [Tooltip("Whether a requirement has a specific range")]
    public bool AutoRequirementSize = true; 
    [ConditionalVariable("AutoRequirementSize", false)]
    [Tooltip("The amount of a single a requirement will try to have")]
    public Vector2 TargetRequirementSize = new Vector2(1,3);

    [ConditionalVariable("ProcedurallyGenerated", false)]
    public GenericRequirements requirements = new GenericRequirements();

    public GenericOrder CopyGenericOrder()
    {
        // CreateInstance makes a separate in-memory asset instead of returning this one.
        GenericOrder newOrder = CreateInstance<GenericOrder>();
        CopyBaseVariables(newOrder);
        newOrder.TargetRequirements = TargetRequirements;
        newOrder.TargetRequirementSize = TargetRequirementSize;
        newOrder.AutoRequirementSize = AutoRequirementSize;
        // The method reads only its argument, so the new order's own empty list is simply replaced
        // by the copied one.
        newOrder.requirements = newOrder.requirements.CopyGenericRequirements(requirements);
        return newOrder;
    }
}

[Serializable]
public class GenericRequirements
{
    /// <summary>
    /// Minimum total component count, which OrderPaper shows as the 'At least N components' line.
    /// </summary>
    public int size;
    public List<GenericRequirement> componentRequirements = new List<GenericRequirement>();

    [Serializable]
    public class GenericRequirement
    {
        public bool ComponentSpecific;
        public bool EnchantmentSpecific;

        [ConditionalVariable("EnchantmentSpecific", true)]
        public EnchantmentType enchantmentType;

        [Range(1, 10)]
        public int amount = 1;

        public bool MaterialSpecific = true;
        [ConditionalVariable("MaterialSpecific", true)]
        public RefinedMaterialType materialtype = RefinedMaterialType.Iron;

        [ConditionalVariable("ComponentSpecific", true)]
        public ComponentType componentType = ComponentType.Sword;

        /// <summary>
        /// Copies all seven fields; they are all value types, so the result shares nothing with the
        /// source.
        /// </summary>
        public GenericRequirement CopyRequirement()
        {
            GenericRequirement newRequirement = new GenericRequirement();
            newRequirement.amount = amount;

            newRequirement.MaterialSpecific = MaterialSpecific;
            newRequirement.materialtype = materialtype;

            newRequirement.ComponentSpecific = ComponentSpecific;
            newRequirement.componentType = componentType;

            newRequirement.EnchantmentSpecific = EnchantmentSpecific;
            newRequirement.enchantmentType = enchantmentType;
            return newRequirement;
        }
    }

    public GenericRequirements CopyGenericRequirements(GenericRequirements baseRequirements)
    {
        GenericRequirements newRequirements = new GenericRequirements();
        newRequirements.size = baseRequirements.size;
        // Each entry is copied individually, so editing a copied requirement leaves the original
        // list unchanged.
        foreach(GenericRequirement requirement in baseRequirements.componentRequirements)
        {
            newRequirements.componentRequirements.Add(requirement.CopyRequirement());
        }
        return newRequirements;
    }
}
