/*
 * Creates customer orders on the server. SpawnOrder copies the order asset, numbers it and gives
 * it a random customer name. For a custom order it places a reference item; for a generic one it
 * may generate requirements. It wraps everything in OrderData and spawns the order paper at the
 * station's pickup point and the customer at its entry point. It then attaches the order to the
 * first free OrderPin. GenerateRequirements builds random requirements from the order's ranges and
 * allowed lists and drops exact duplicates.
 */
using System.Collections.Generic;
using Mirror;
using UnityEngine;

public class OrderManager : NetworkBehaviour
{
    public string[] customerNames = { "Astrid", "Bjorn", "Freya", "Gunnar", "Helga", "Ivar", "Sigrid", "Ulf" };
    /// <summary>
    /// Pre-incremented, so the first order is number 1.
    /// </summary>
    int orderCount;

    public void SpawnOrder(Order order)
    {
        OrderStation station = FindObjectOfType<OrderStation>();
        // A copy is changed per order, so the number and name written below never touch the shared
        // asset.
        Order copy = order is GenericOrder generic ? generic.CopyGenericOrder() : Instantiate(order);
        copy.orderNumber = ++orderCount;
        copy.customerName = customerNames[Random.Range(0, customerNames.Length)];

        GameObject reference = null;
        int size;
        if (copy is CustomOrder custom)
        {
            // Example: order 3's reference sits at (1030,1000,0); each order number gets its own
            // spot 10 units apart. Kinematic keeps it from falling.
            reference = Instantiate(custom.itemPrefab, new Vector3(1000 + 10 * copy.orderNumber, 1000, 0), Quaternion.identity);
            reference.GetComponent<Rigidbody>().isKinematic = true;
            // A custom order's size is the reference item's part count.
            size = reference.GetComponent<Item>().Components.Count;
        }
        else
        {
            GenericOrder genericCopy = (GenericOrder)copy;
            // Reads the ranges from the original asset and writes the results into the copy's
            // requirements.
            if (copy.ProcedurallyGenerated) GenerateRequirements((GenericOrder)order, genericCopy.requirements);
            size = genericCopy.requirements.size;
        }
        OrderData data = new OrderData(copy, reference, size, copy.customerName);

        // Needs an "OrderPaper" entry in the prefab table.
        GameObject paperObject = Instantiate(GameNetworkManager.instance.spawnablePrefabs["OrderPaper"], station.pickupPoint.position, station.pickupPoint.rotation);
        OrderPaper paper = paperObject.GetComponent<OrderPaper>();
        // Order fields are set before NetworkServer.Spawn, so they are in place when the object is
        // spawned.
        paper.orderData = data;
        paper.Id = copy.orderNumber;
        paper.target = reference;
        NetworkServer.Spawn(paperObject);
        paper.Initialize();

        GameObject customerObject = Instantiate(station.customerPrefab, station.enterPoint.position, station.enterPoint.rotation);
        Customer customer = customerObject.GetComponent<Customer>();
        customer.name = copy.customerName;
        // Initialize runs before Spawn, so the customer starts with its order, paper, timer and
        // route.
        customer.Initialize(data, paper, station.waitPoint, station.exitPoint);
        NetworkServer.Spawn(customerObject);

        // Only the first free pin takes the order; if every pin is taken, none shows it.
        foreach (OrderPin pin in FindObjectsOfType<OrderPin>())
        {
            if (pin.Subsribed) continue;
            pin.SubsribeToOrder(customer, data);
            break;
        }
    }

    void GenerateRequirements(GenericOrder order, GenericRequirements requirements)
    {
        ItemGeneration itemGeneration = GetComponent<ItemGeneration>();
        List<ComponentType> components = order.ConvertComponents(order.allowedComponents);
        List<RefinedMaterialType> materials = order.ConvertMaterials(order.allowedMaterials);
        bool enchantments = order.ConvertEnchantments(order.allowedEnchantments).Count > 0;

        // Adding 1 makes the integer range inclusive. Example: targetSize (2,4) gives 2, 3 or 4.
        requirements.size = Random.Range((int)order.targetSize.x, (int)order.targetSize.y + 1);
        requirements.componentRequirements.Clear();
        int count = Random.Range((int)order.TargetRequirements.x, (int)order.TargetRequirements.y + 1);
        for (int i = 0; i < count; i++)
        {
            GenericRequirements.GenericRequirement requirement = new GenericRequirements.GenericRequirement();
            // Auto sizing spreads the item size over the requirements. Example: size 5 with 2
            // requirements gives 5/2 = 2, so amounts of 1 or 2; Max keeps the top at least 1.
            requirement.amount = order.AutoRequirementSize ? Random.Range(1, Mathf.Max(1, requirements.size / count) + 1)
                : Random.Range((int)order.TargetRequirementSize.x, (int)order.TargetRequirementSize.y + 1);

            requirement.ComponentSpecific = components.Count > 0;
            if (requirement.ComponentSpecific) requirement.componentType = order.GetRandomEnum<ComponentType>(order.allowedComponents);

            // With a component type chosen, only materials that have a matching single-part prefab
            // are kept, so the required part can be spawned.
            List<RefinedMaterialType> fitting = materials.FindAll(m => !requirement.ComponentSpecific || itemGeneration.GetItemComponentPrefab(requirement.componentType, m) != null);
            requirement.MaterialSpecific = fitting.Count > 0;
            if (requirement.MaterialSpecific) requirement.materialtype = fitting[Random.Range(0, fitting.Count)];

            requirement.enchantmentType = enchantments ? order.GetRandomEnum<EnchantmentType>(order.allowedEnchantments) : EnchantmentType.None;
            // A requirement is enchantment-specific only when the drawn enchantment is not None.
            requirement.EnchantmentSpecific = requirement.enchantmentType != EnchantmentType.None;
            // Exact duplicates are skipped, so the list can end up shorter than count.
            if (!requirements.componentRequirements.Exists(r => Key(r).Equals(Key(requirement)))) requirements.componentRequirements.Add(requirement);
        }
    }

    static object Key(GenericRequirements.GenericRequirement r)
    {
        // Value tuples compare field by field, so two separate requirement objects with equal
        // settings give equal keys.
        return (r.amount, r.ComponentSpecific, r.componentType, r.MaterialSpecific, r.materialtype, r.EnchantmentSpecific, r.enchantmentType);
    }
}
