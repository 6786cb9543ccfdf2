/*
 * A networked item built from ItemComponent children. RefreshComponents rebuilds three things: the
 * part list, an ItemCode that ignores child order, and the combined collider bounds. It runs in
 * Awake and must run again whenever parts are added, removed or changed, because orders and
 * connection code read these cached values.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Item : CraftingItem
{
    public List<GameObject> Components = new List<GameObject>();
    public string ItemCode;
    public Bounds bounds;
    public Vector3 midpoint;

    void Awake()
    {
        RefreshComponents();
    }

    public override void Start()
    {
        base.Start();
        InteractableOutline.Interactable.InitializeHighlight(gameObject);
    }

    public void RefreshComponents()
    {
        ItemComponent[] parts = GetComponentsInChildren<ItemComponent>(true);
        Components = parts.Select(p => p.gameObject).ToList();
        // Each part gives material, component and enchantment names run together, such as
        // "IronSwordFire". The strings are sorted before joining, so the same parts in any child
        // order give the same code.
        ItemCode = string.Join(",", parts.Select(p => $"{p.materialType}{p.componentType}{p.enchantmentType}").OrderBy(s => s));

        Collider[] colliders = GetComponentsInChildren<Collider>();
        // Starting from the first collider keeps the item origin out of the box; with no colliders
        // the bounds shrink to a zero-size box at the item's position.
        bounds = colliders.Length > 0 ? colliders[0].bounds : new Bounds(transform.position, Vector3.zero);
        foreach (Collider c in colliders)
        {
            bounds.Encapsulate(c.bounds);
        }
        // World-space offset from the item's position to the centre of its bounds.
        midpoint = bounds.center - transform.position;
    }
}
