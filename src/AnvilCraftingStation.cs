/// <summary>
/// A crafting station that adds nothing to CraftingStation; only its type is distinct.
/// </summary>
public class AnvilCraftingStation : CraftingStation
{
}
