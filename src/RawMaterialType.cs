/// <summary>
/// Raw material kinds: two ores and a raw deer hide.
/// </summary>
public enum RawMaterialType { IronOre, CopperOre, RawDeerLeather }
