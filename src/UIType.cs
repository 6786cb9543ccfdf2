/// <summary>
/// Declares a single value, Default, equal to zero.
/// </summary>
public enum UIType { Default }
