/*
 * A RawMaterial subtype with no members beyond those it inherits.
 */
using UnityEngine;

public class RawHide : RawMaterial
{
    
}
