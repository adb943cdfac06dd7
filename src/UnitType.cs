/// <summary>
/// The five fighting types are 0..4, so block types cast to them; every other value is above SOUL.
/// </summary>
public enum UnitType
{
    WARRIOR,
    MAGE,
    SHOOTER,
    SABOTEUR,
    ASSASIN,
    SOUL,
    NONE,
    ANY,
    ALL,
    ARCHER
}
