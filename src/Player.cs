/// <summary>
/// Who moves or who won a mini-game; None while nobody has.
/// </summary>
public enum Player
{
    None,
    Human,
    AI
}
