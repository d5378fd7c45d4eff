/// <summary>
/// The orders that count as a solved board, as FinishCheck reads them.
/// </summary>
public enum FinishType
{
    None,
    Standard,
    Snake,
    Mirror,
    BottomUp
}
