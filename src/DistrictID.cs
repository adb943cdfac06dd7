/// <summary>
/// Real districts run from METIS up to COUNT; arrays of 8 are indexed by value.
/// </summary>
public enum DistrictID
{
    NONE,
    METIS,
    COUNT,
    DISTRICTS_COUNT = COUNT
}
