using System.Collections.Generic;

/// <summary>
/// Up to fights fights today, botChances[i] is the percent chance of a bot of difficulty i.
/// </summary>
public class PvPBotProbability
{
    public int fights;
    public List<int> botChances;
}
