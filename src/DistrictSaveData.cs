/// <summary>
/// Save record of a district's id, unlock cost and lock flag.
/// </summary>
public class DistrictSaveData
{
    public DistrictID dID;
    public Resource unlockQP;
    public bool Locked;
}
