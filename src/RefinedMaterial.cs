/*
 * A material carrying a refined material type, which can be set from its enum member name, plus a
 * method that registers its highlight.
 */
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
        // The parse is case-sensitive, and an unknown name throws.
        materialType = (RefinedMaterialType)Enum.Parse(typeof(RefinedMaterialType), name);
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
