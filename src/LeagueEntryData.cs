using System.Collections.Generic;

/// <summary>
/// One league of the LeagueEntryData config, reached at needMedals max medals.
/// </summary>
public class LeagueEntryData
{
    public int id;
    public int needMedals;
    public Txt name;
    public List<Resource> joinRewards;
    public List<Resource> everydayRewards;
}
