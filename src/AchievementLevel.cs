using System.Collections.Generic;

/// <summary>
/// One level of an achievement: the stat value to reach and what accepting it gives.
/// </summary>
public class AchievementLevel
{
    public int task;
    public List<Resource> reward;
}
