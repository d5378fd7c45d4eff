/// <summary>
/// Board sizes: Small is 3x3, Medium 4x4 and Big 5x5.
/// </summary>
public enum LevelSize
{
    Small,
    Medium,
    Big
}
