/*
 * Pair of point ids with no order: equality and hashing ignore order, so (A, B) equals (B, A).
 */
using System.Xml.Serialization;


public struct DistrictPointIDPair
{
    public DistrictPointID[] pID;

    public override bool Equals(object obj)
    {
        return this == (DistrictPointIDPair)obj;
    }

    public override int GetHashCode()
    {
        // Summing both hashes gives the same value in either order, which matches the symmetric
        // equality; pID needs at least two entries.
        return pID[0].GetHashCode() + pID[1].GetHashCode();
    }

    public static bool operator ==(DistrictPointIDPair p1, DistrictPointIDPair p2)
    {
        return (p1.pID[0] == p2.pID[0] && p1.pID[1] == p2.pID[1]) ||
               (p1.pID[1] == p2.pID[0] && p1.pID[0] == p2.pID[1]);
    }

    public static bool operator !=(DistrictPointIDPair p1, DistrictPointIDPair p2)
    {
        return !(p1 == p2);
    }
}
