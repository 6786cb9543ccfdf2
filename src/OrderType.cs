/// <summary>
/// Two order kinds: Generic orders are checked against requirements, Custom orders by item code.
/// </summary>
public enum OrderType { Generic, Custom }
