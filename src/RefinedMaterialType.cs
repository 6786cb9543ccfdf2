/// <summary>
/// Refined material kinds, also used as the material of item components.
/// </summary>
public enum RefinedMaterialType { Iron, Copper, DeerLeather }
