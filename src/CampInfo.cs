/*
 * Holds one camp's battle data: its contract type, possible rewards, daily attacks, battle cost
 * and per-refresh diamond prices.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CampInfo
{
    public DistrictPointID pointID;
    public ResourceType contract;
    public List<Resource> possibleRewards;
    public Resource attacksPerDay;//обновляется при каждой загрузке
    public List<Resource> cost;// другими словами битва стоит
    public List<int> refreshCost;
    public int refreshCountToday;
    public DateTime lastBattle;

    public Resource GetReward()
    {
        int maxScorePoints = 0;
        foreach(Resource r in possibleRewards)
        {
            maxScorePoints += r.maxCount;
        }

        int left = 0;
        // Picks a reward weighted by maxCount: with maxCounts 3 and 5, rand falls in 0..8, giving
        // the first reward for 0..3 and the second for 4..8; an empty list returns null.
        int rand = UnityEngine.Random.Range(0, maxScorePoints + 1);
        foreach (Resource res in possibleRewards)
        {
            left += res.maxCount;
            if (rand <= left)
            {
                return res;
            }
        }

        return null;
    }
}
