/// <summary>
/// Names three crafting stages: ready, crafting and finished.
/// </summary>
public enum CraftingState { Ready, Crafting, Finished }
