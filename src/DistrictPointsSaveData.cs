/*
 * Save record holding a district id and its list of point structs.
 */
using System.Collections.Generic;

public class DistrictPointsSaveData
{
    public DistrictID dID;
    public List<DistrictPoint> points;
}
