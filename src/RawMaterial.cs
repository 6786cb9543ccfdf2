/*
 * A material carrying a raw material type, set from a member name through Enum.Parse, which throws
 * on unknown names.
 */
using System;
using UnityEngine;
using InteractableOutline;

public class RawMaterial : Material
{
    public RawMaterialType materialType;

    public void SetMaterialType(string name)
    {
        materialType = (RawMaterialType)Enum.Parse(typeof(RawMaterialType), name);
    }

    public void InitializeRawMaterial()
    {
        Interactable.InitializeHighlight(this.gameObject);
    }
}
