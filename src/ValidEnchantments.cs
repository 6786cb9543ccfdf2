/// <summary>
/// None is a real flag (1), distinct from Nothing (0).
/// </summary>
[System.Flags]
public enum ValidEnchantments { Nothing = 0, None = 1, Fire = 2, Ice = 4, Everything = ~0 }
