/*
 * Passes any CraftingItem found on, or above, a collider entering this trigger to OnItemEntered,
 * when set.
 */
using System;
using UnityEngine;

public class AutoCatch : MonoBehaviour
{
    public Action<CraftingItem> OnItemEntered;

    void OnTriggerEnter(Collider other)
    {
        CraftingItem item = other.GetComponentInParent<CraftingItem>();
        if (item)
        {
            OnItemEntered?.Invoke(item);
        }
    }
}
