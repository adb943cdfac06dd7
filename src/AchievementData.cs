using System.Collections.Generic;

/// <summary>
/// One achievement of the AchievementData config. statId is a Constants.AchievementsStatId;
/// nameId and descriptionId are Txt names.
/// </summary>
public class AchievementData
{
    public string id;
    public string statId;
    public string nameId;
    public string descriptionId;
    public string spriteName;
    public List<AchievementLevel> levels;
}
