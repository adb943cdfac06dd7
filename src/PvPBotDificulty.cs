/// <summary>
/// EASY..HARD are 0..2 and index the per-difficulty lists.
/// </summary>
public enum PvPBotDificulty
{
    EASY,
    MEDIUM,
    HARD,
    NONE
}
