/// <summary>
/// Flags of one bit each; Everything (~0) sets every bit.
/// </summary>
[System.Flags]
public enum ValidComponents { Nothing = 0, Sword = 1, Handle = 2, Extension = 4, Everything = ~0 }
