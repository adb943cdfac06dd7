/// <summary>
/// Four activity kinds; with no values set, they number 0 to 3.
/// </summary>
public enum ActivityType
{
    TRAINING,
    COOLDOWN,
    MAGIC_PRODUCTION,
    RES_LIFE_GENERATION
}
