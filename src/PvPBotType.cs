/// <summary>
/// One bot of the PvPBotTypeData config.
/// </summary>
public class PvPBotType
{
    public PvPBotDificulty difficulty;
}
