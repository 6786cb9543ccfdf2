/// <summary>
/// Lists the three part kinds an item component can be, which order checks and prefab lookups
/// compare.
/// </summary>
public enum ComponentType { Sword, Handle, Extension }
