/// <summary>
/// Refined material subtype that adds nothing to RefinedMaterial.
/// </summary>
public class Leather : RefinedMaterial
{
}
