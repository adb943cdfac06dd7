/*
 * Keeps per-camp battle counters and the contract lookup tables for story camps. Awake loads both
 * config tables before anything else runs. InitWithUserData then copies saved counters onto the
 * config entries, and the game changes them as battles and refreshes happen. GetSaveData writes
 * back only camps whose point has opened. Every lookup returns the shared CampInfo instance, so
 * callers change the same object that is later saved.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

public class CampWatcher: MonoBehaviour
{
    /// <summary>
    /// Keyed by point id and filled from CampInfoData; when a point appears twice, the first entry
    /// wins.
    /// </summary>
    private Dictionary<DistrictPointID, CampInfo> campInfo;
    /// <summary>
    /// Maps a contract resource type to a unit id string taken from ContractTableData.
    /// </summary>
    private Dictionary<ResourceType, string> contractInfo;
    /// <summary>
    /// Maps a contract to the first camp point in the config that names it.
    /// </summary>
    private Dictionary<ResourceType, DistrictPointID> contractPointInfo;

    /// <summary>
    /// Both tables have to exist before InitWithUserData or any lookup runs, since those methods
    /// read the dictionaries without a null check.
    /// </summary>
    void Awake()
    {
        LoadCampInfo();
        LoadContractTable();
    }


    /// <summary>
    /// Counts one more refresh on the shared entry and returns it; an unknown point gives null and
    /// changes nothing.
    /// </summary>
    public CampInfo OnRefreshEfforts(DistrictPointID dID)
    {
        if (campInfo.ContainsKey(dID))
        {
            campInfo[dID].refreshCountToday += 1;

            return campInfo[dID];
        }

        return null;
    }

    public void OnCampBattleStart(DistrictPointID dID)
    {
        if (campInfo.ContainsKey(dID))
        {
            // Uses up one of today's attacks; DistrictPoint.CampRefreshRoutine refills count to
            // maxCount once lastBattle falls before today's midnight, so the timestamp below
            // drives the daily reset.
            campInfo[dID].attacksPerDay.count--;

            campInfo[dID].lastBattle = DateTime.Now;
        }

        else Utils.LogWarning("Unable to find camp info for: " + dID);
    }

    public DistrictPointID GetPointByContract(ResourceType contract)
    {
        if (contractPointInfo.ContainsKey(contract))
            return contractPointInfo[contract];

        return DistrictPointID.NONE;
    }

    public CampInfo GetInfoForPoint(DistrictPointID pID)
    {
        if (campInfo.ContainsKey(pID))
            return campInfo[pID];
        return null;
    }

    public string GetUnitIDByContract(ResourceType contract)
    {
        if (contractInfo.ContainsKey(contract))
        {
            return contractInfo[contract];
        }

        return null;
    }


    /// <summary>
    /// Saved camps only overwrite the three counters of entries already loaded from config, and
    /// everything else, such as contract, keeps its config value; camps unknown to the config are
    /// logged and skipped.
    /// </summary>
    public void InitWithUserData(UserData uData)
    {
        if (uData.camps == null || uData.camps.Count <= 0)
            return;

        foreach (var c in uData.camps)
        {
            if (campInfo.ContainsKey(c.pointID))
                MergeCampInfo(c);

            else
                Utils.LogWarning("There is no such campInfo : " + c.pointID + "\t" + c.contract);
        }
    }

    private void MergeCampInfo(CampInfo cInfo)
    {
        DistrictPointID id = cInfo.pointID;

        campInfo[id].attacksPerDay.count = cInfo.attacksPerDay.count;
        campInfo[id].lastBattle = cInfo.lastBattle;
        campInfo[id].refreshCountToday = cInfo.refreshCountToday;
    }

    /// <summary>
    /// Uses the enum order of DistrictPointState: only camps whose point is NEW or later are saved,
    /// so camps that are still locked keep their config defaults.
    /// </summary>
    public List<CampInfo> GetSaveData()
    {
        List<CampInfo> values = campInfo.Values.ToList();

        List<CampInfo> filtered = new List<CampInfo>();

        foreach (var c in values)
        {
            if (AManager<StoryLineController>.Instance.GetPointByID(c.pointID).state >= DistrictPointState.NEW)
                filtered.Add(c);
        }

        return filtered;
    }

    private void LoadCampInfo()
    {
        string campInfoFromFile = AManager<PersistenceManager>.Instance.LoadConfigFile("CampInfoData");
        List<CampInfo> campInfoDataFromFile = (new XMLLoader<CampInfo>()).LoadFromString(campInfoFromFile);


        campInfo = new Dictionary<DistrictPointID, CampInfo>();

        contractPointInfo = new Dictionary<ResourceType, DistrictPointID>();

        foreach (CampInfo c in campInfoDataFromFile)
        {
            if (!campInfo.ContainsKey(c.pointID))
                campInfo.Add(c.pointID, c);

            if (!contractPointInfo.ContainsKey(c.contract))
                contractPointInfo.Add(c.contract, c.pointID);
        }
    }

    private void LoadContractTable()
    {
        string contractTableFromFile = AManager<PersistenceManager>.Instance.LoadConfigFile("ContractTableData");
        List<ContractInfo> contractInfoDataFromFile = (new XMLLoader<ContractInfo>()).LoadFromString(contractTableFromFile);

        contractInfo = new Dictionary<ResourceType, string>();

        foreach (ContractInfo c in contractInfoDataFromFile)
        {
            if (!contractInfo.ContainsKey(c.contract))
                contractInfo.Add(c.contract, c.unitID);
        }
    }

    /// <summary>
    /// Builds the camp panel for the point, then puts it in the shared modal panel under the camp
    /// header.
    /// </summary>
    public void ShowCampPanel(DistrictPointID dID)
    {
        GameObject campPanel = Instantiate(CampPanel.GetPrefab());

        CampPanel camp = campPanel.GetComponent<CampPanel>();

        camp.Init(dID);

        ModalPanel.Instance().HeaderText = AManager<LocaleManager>.Instance.StoryText(StoryTxt.STR_STORY_CAMP_HEADER);

        ModalPanel.Instance().ExpandContent(false, true);

        ModalPanel.Instance().Show(campPanel);
    }

}
