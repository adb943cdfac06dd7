/// <summary>
/// Battle phases; BattleRules moves turns between PLAYER_TURN and ENEMY_TURN.
/// </summary>
public enum BattlePhase
{
    PLAYER_TURN,
    BLOCK_ROUTINES,
    DAMAGE_TO_ENEMY,
    ENEMY_TURN,
    ENDING,
    NO_MOVES
}
