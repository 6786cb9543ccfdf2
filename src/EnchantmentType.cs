/// <summary>
/// Enchantments a part can carry; None is zero and means an unenchanted part.
/// </summary>
public enum EnchantmentType { None = 0, Fire, Ice }
