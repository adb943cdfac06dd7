/*
 * Maps a player's medal count to a configured drop group and turns that group into battle rewards.
 * Init must run first: it parses the DropInfoData config into a table sorted by medal threshold.
 * GetDrop rolls the actual rewards for a win or a loss, and GetPossibleDrop builds min–max ranges
 * from the same group for display. Both find the group through GetDGDByMedals, which
 * binary-searches the sorted keys. The group's lists then feed the gold, weighted-resource and
 * loser-gift pickers.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BattleDropFactory : MonoBehaviour
{
    /// <summary>
    /// Kept sorted by medal threshold, which RangeBSIndex relies on when it searches the key list.
    /// </summary>
    private SortedDictionary<int, DropGroupData> dropInfo;

    public void Init()
    {
        string dataStr = AManager<PersistenceManager>.Instance.LoadConfigFile("DropInfoData");

        dropInfo = new SortedDictionary<int, DropGroupData>();
        XMLLoader<DropInfoData> loader = new XMLLoader<DropInfoData>();
        List<DropInfoData> resList = loader.LoadFromString(dataStr);

        foreach(DropInfoData info in resList)
        {
            // When a medals value repeats, the later entry replaces the earlier one after a
            // warning.
            if (dropInfo.ContainsKey(info.medals))
            {
                Utils.LogWarning("Duplicates in DropInfoData file!!! " + info.medals);
                dropInfo[info.medals] = info.dropGroupData;
            }
            else dropInfo.Add(info.medals, info.dropGroupData);
        }
    }

    /// <summary>
    /// When win is false, only the loser's gift is returned; a win returns medals, gold and one
    /// weighted resource, in that order.
    /// </summary>
    public List<Resource> GetDrop(int medals, PvPBotDificulty difficulty, bool win = true)
    {
        DropGroupData dgd = GetDGDByMedals(medals);

        if (win)
        {
            Resource goldReward = GetGoldRewardFromDGD(dgd, difficulty);
            Resource resReward = GetResRewardFromDGD(dgd);
            // The +1 makes MAX_MEDALS_REWARD reachable, because integer Random.Range excludes its
            // upper bound.
            Resource medalReward = new Resource(ResourceType.MEDAL, Random.Range(Constants.Battle.MIN_MEDALS_REWARD, Constants.Battle.MAX_MEDALS_REWARD + 1));

            return new List<Resource> { medalReward, goldReward, resReward };
        }
        else
        {
            return GetGiftForLoserFromDGD(dgd, difficulty);
        }
    }

    public List<Resource> GetPossibleDrop(int medals)
    {
        // Each entry here is a range, with count as the lower bound and maxCount as the upper.
        List<Resource> result = new List<Resource>() { new Resource(ResourceType.MEDAL, Constants.Battle.MIN_MEDALS_REWARD, Constants.Battle.MAX_MEDALS_REWARD) };
        DropGroupData dgd = GetDGDByMedals(medals);

        if (dgd.gold.Count > 0)
        {
            result.Add(CalculateBoundsForResources(dgd.gold));
        }

        // Only the first entry of each type in OtherResourceTypes counts, and all of them merge
        // into one range labelled with the first found type.
        List<Resource> otherResources = new List<Resource>();
        foreach(ResourceType otherResourceType in AManager<ResourceManager>.Instance.OtherResourceTypes)
        {
            Resource otherResource = dgd.ress.FirstOrDefault(resource => resource.type == otherResourceType);
            if (otherResource == null) continue;
            otherResources.Add(otherResource);
        }

        if (otherResources.Count > 0)
        {
            result.Add(CalculateBoundsForResources(otherResources));
        }

        // FOOD and DIAMOND each add their own range when the group lists one.
        Resource rateResource = dgd.ress.FirstOrDefault(resource => resource.type == ResourceType.FOOD);
        if (rateResource != null)
        {
            result.Add(new Resource(ResourceType.FOOD, rateResource.count, rateResource.maxCount));
        }

        Resource premiumResource = dgd.ress.FirstOrDefault(resource => resource.type == ResourceType.DIAMOND);

        if(premiumResource != null)
        {
            result.Add(new Resource(ResourceType.DIAMOND, premiumResource.count, premiumResource.maxCount));
        }

        return result;
    }

    private DropGroupData GetDGDByMedals(int medals)
    {
        // Init must have loaded at least one entry, because the search indexes the list before it
        // checks the size; the keys are copied on every call.
        int key = RangeBSIndex(new List<int>(dropInfo.Keys), medals);
        return dropInfo[key];
    }

    /// <summary>
    /// Narrows lo..hi until the two are adjacent, then moves mid up when n is above el and down
    /// otherwise, clamping to the ends. With keys 0, 100, 200 and n 150: mid 1 (100) sets lo to 1,
    /// mid 2 (200) sets hi to 2, and mid returns to 1; the loop stops and 150 &gt; 100 moves mid to
    /// 2, giving 200. n 100 gives 100, n 250 clamps to 200, and n below 0 clamps to 0.
    /// </summary>
    private int RangeBSIndex(List<int> listToSearch, int n)
    {
        int lo = 0, hi = listToSearch.Count;
        int mid = (lo + hi) / 2;
        int el = listToSearch[mid];

        while(lo != hi && Mathf.Abs(lo - hi) > 1)
        {
            if (n > el) lo = mid;
            else hi = mid;
            mid = (lo + hi) / 2;
            el = listToSearch[mid];
        }

        if (n > el) mid++;
        else mid--;

        if (mid < 0) mid = 0;
        if (mid > listToSearch.Count-1) mid = listToSearch.Count-1;
        return listToSearch[mid];
    }

    private Resource GetGoldRewardFromDGD(DropGroupData data, PvPBotDificulty botDifficulty)
    {
        // The difficulty's enum value indexes gold, so the list order must follow the enum; an
        // index outside the list yields 0 coins.
        int index = (int)botDifficulty;

        if (index < 0 || index >= data.gold.Count) return new Resource(ResourceType.COIN, 0);
        else return data.gold[index];
    }

    private List<Resource> GetGiftForLoserFromDGD(DropGroupData data, PvPBotDificulty difficulty)
    {
        List<Resource> result = new List<Resource>();
        Resource gift;
        // With no gift for the difficulty, the fallback is diamonds, and Random.Range(1, 1) yields 1.
        if (data.losersGift.Count <= (int)difficulty) gift = new Resource(ResourceType.DIAMOND, 1, 0);
        else gift = data.losersGift[(int)difficulty];
        // The +1 makes maxCount inclusive, so count 2 and maxCount 5 give a value from 2 to 5.
        result.Add(new Resource(gift.type, Random.Range(gift.count, gift.maxCount + 1)));
        return result;
    }   

    /// <summary>
    /// Weighted pick by maxCount. With maxCounts 2 and 3, random falls in 0..4: 0–1 picks the first
    /// and 2–4 the second. An empty list returns null after the warning.
    /// </summary>
    private Resource GetResRewardFromDGD(DropGroupData data)
    {
        int totalSum = 0;

        foreach(Resource resource in data.ress)
        {
            totalSum += resource.maxCount;
        }

        int prevSum = 0;
        int random = Random.Range(0, totalSum);
        foreach(Resource resource in data.ress)
        {
            // An entry with maxCount 0 adds nothing to prevSum, so it is never chosen.
            prevSum += resource.maxCount;
            if(random < prevSum)
            {
                return resource;
            }
        }

        Utils.LogWarning("Error in BAttleDropFactory - returned null resource!");
        return null;
    }

    /// <summary>
    /// Needs a non-empty list. Returns the lowest count and the highest maxCount under the first
    /// entry's type, so (3, 8) and (5, 12) give (3, 12).
    /// </summary>
    private Resource CalculateBoundsForResources(List<Resource> resources)
    {
        Resource firstResource = resources[0];
        int min = firstResource.count; 
        int max = firstResource.maxCount;

        for(int i = 1; i < resources.Count; i++)
        {
            Resource res = resources[i];
            if (res.count < min) min = res.count;
            if (res.maxCount > max) max = res.maxCount;
        }

        return new Resource(resources[0].type, min, max);
    }
}

[System.Serializable]
public class DropGroupData
{
    /// <summary>
    /// Indexed by bot difficulty in GetGoldRewardFromDGD.
    /// </summary>
    public List<Resource> gold { get; set; }
    /// <summary>
    /// On a win, an entry is picked with maxCount as its weight; GetPossibleDrop scans this list by
    /// type.
    /// </summary>
    public List<Resource> ress { get; set; }
    /// <summary>
    /// Indexed by difficulty; each entry's count..maxCount bounds the random gift.
    /// </summary>
    public List<Resource> losersGift { get; set; }
}

[System.Serializable]
public class DropInfoData
{
    /// <summary>
    /// Key into the drop table; RangeBSIndex maps a medal count onto these values.
    /// </summary>
    public int medals { get; set; }
    public DropGroupData dropGroupData { get; set; }
}
