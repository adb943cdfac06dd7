/// <summary>
/// Handler shape taking a DistrictPointID and returning nothing.
/// </summary>
public delegate void OnPointRefresh(DistrictPointID pointID);
