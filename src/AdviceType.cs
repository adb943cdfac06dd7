/// <summary>
/// Declaration order is the advice priority.
/// </summary>
public enum AdviceType
{
    NONE,
    TRAINING,
    HIRING,
    SHOPING,
    FIGHTING
}
