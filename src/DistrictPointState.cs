/// <summary>
/// LOCKED..COMPLETED index a 4-sprite array. DENIED, OPENED and UNLOCKED are the names the
/// comparisons use for LOCKED and NEW.
/// </summary>
public enum DistrictPointState
{
    LOCKED,
    NEW,
    IN_PROGRESS,
    COMPLETED,
    DENIED = LOCKED,
    OPENED = NEW,
    UNLOCKED = NEW
}
