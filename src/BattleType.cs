/// <summary>
/// Battle kinds, with NotSet and NONE as two distinct leading values.
/// </summary>
public enum BattleType
{
    NotSet,
    NONE,
    PvE,
    PvP,
    PvC
}
