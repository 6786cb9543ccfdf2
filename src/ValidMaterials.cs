/// <summary>
/// Bit flags; any combination is valid, and Everything sets all bits.
/// </summary>
[System.Flags]
public enum ValidMaterials { Nothing = 0, Iron = 1, Copper = 2, DeerLeather = 4, Everything = ~0 }
