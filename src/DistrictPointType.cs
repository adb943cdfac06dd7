/// <summary>
/// Kinds of district point, with NONE as zero and the default.
/// </summary>
public enum DistrictPointType
{
    NONE,
    QUEST_POINT,
    PRODUCTION_POINT,
    CAMP
}
