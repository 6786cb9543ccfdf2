using System;
using UnityEngine;
using InteractableOutline;

public class RawMaterial : Material
{
    public RawMaterialType materialType;

    public void SetMaterialType(string name)
    {
        RawMaterialType typeEnum = (RawMaterialType)Enum.Parse(typeof(RawMaterialType), name);
        materialType = typeEnum;
    }

    public void InitializeRawMaterial()
    {
        Interactable.InitializeHighlight(this.gameObject);
    }
}
