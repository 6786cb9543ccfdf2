/// <summary>
/// Adds no members of its own: a Material is simply a CraftingItem under a distinct type.
/// </summary>
public class Material : CraftingItem
{
}
