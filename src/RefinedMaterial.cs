using System;
using UnityEngine;
using InteractableOutline;

public class RefinedMaterial : Material
{
    public RefinedMaterialType materialType;

    void Update()
    {
    }

    public void SetMaterialType(string name)
    {
        RefinedMaterialType typeEnum = (RefinedMaterialType)Enum.Parse(typeof(RefinedMaterialType), name);
        materialType = typeEnum;
    }

    public void InitializeRefinedMaterial()
    {
        Interactable.InitializeHighlight(this.gameObject);
    }

    private void OnCollisionEnter(Collision collision)
    {
        float relativeVelocity = collision.relativeVelocity.magnitude;
    }
}
