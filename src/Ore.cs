/*
 * A RawMaterial subtype that adds no members of its own.
 */
using UnityEngine;

public class Ore : RawMaterial
{
}
