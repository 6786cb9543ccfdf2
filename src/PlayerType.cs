/// <summary>
/// Enumerates player types; Default is its only value.
/// </summary>
public enum PlayerType { Default }
