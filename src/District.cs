/*
 * Story district data: its points, unlock cost, lock flag and territories, plus a lookup from
 * district name to id.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

public class District
{
    public DistrictID id;

    // Points info:

    public List<DistrictPoint> points;

    // Locked stuff
    public Resource unlockQP;

    public bool Locked;

    public List<int> territories;

    /// <summary>
    /// Compares names case-insensitively with enum names from METIS up to but not including COUNT;
    /// for example, "metis" gives METIS, and null or no match gives NONE.
    /// </summary>
    public static DistrictID GetIDByName(string dName)
    {
        if (dName == null)
            return DistrictID.NONE;

        for(DistrictID dist = DistrictID.METIS; dist < DistrictID.COUNT; ++dist)
        {

            if (dName.Equals(dist.ToString(), StringComparison.InvariantCultureIgnoreCase)) // I know reflection...
            {
                return dist;
            }
        }

        return DistrictID.NONE;
    }

}
