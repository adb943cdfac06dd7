/*
 * Holds the story-line world: districts and their points, loaded from the StoryLineWorldData
 * config and then overwritten by saved user data. Points are kept in one dictionary per district,
 * indexed by district id, and most lookups and refreshes use currentDistrictID, which is set when
 * a District scene loads. Completing a quest refreshes its point and walks on to the following
 * points, adds quest points and may unlock districts. It also opens and closes the point panel,
 * locking the camera while the panel is shown, and hands camp questions to a CampWatcher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class StoryLineController : AManager<StoryLineController>
{
	/// <summary>
	/// Points listed here are skipped when looking for the last reached point.
	/// </summary>
	public List<DistrictPointID> testPoints = new List<DistrictPointID>
	{
		DistrictPointID.TEST_DISTRICT_POINT_01,
		DistrictPointID.TEST_DISTRICT_POINT_02,
		DistrictPointID.TEST_DISTRICT_POINT_03,
		DistrictPointID.TEST_DISTRICT_POINT_04,
		DistrictPointID.TEST_DISTRICT_POINT_05
	};

	public DistrictPointID pointCameraTo;
	public bool showPvPHint;

	public DistrictID currentDistrictID;

	public Dictionary<DistrictID, District> districts;
	private Dictionary<DistrictPointID, DistrictPoint>[] districtPoints;
	private CampWatcher campWatcher;

	/// <summary>
	/// Maps a district to a locked territory whose clouds are removed the next time that district's
	/// scene loads.
	/// </summary>
	public Dictionary<DistrictID, int> newTerritories = new Dictionary<DistrictID, int>();

	private Transform worldCanvas;

	public Transform WorldCanvas
	{
		get
		{
			if (worldCanvas == null)
			{
				worldCanvas = GameObject.FindGameObjectWithTag("WorldCanvas").transform;
			}
			return worldCanvas;
		}
	}

	private Transform overlayCanvas;

	public Transform OverlayCanvas
	{
		get
		{
			if (overlayCanvas == null)
			{
				overlayCanvas = GameObject.FindGameObjectWithTag("OverlayCanvas").transform;
			}
			return overlayCanvas;
		}
	}

	private DistrictMapView districtMapView;

	public DistrictMapView DistrictMapView
	{
		get
		{
			if (districtMapView == null)
			{
				districtMapView = GameObject.FindGameObjectWithTag("DistrictMap").GetComponent<DistrictMapView>();
			}
			return districtMapView;
		}
	}

	private DistrictPointPanel dpp;

	/// <summary>
	/// Reuses a scene object named DistrictPointPanel if there is one; otherwise it loads the
	/// prefab and parents it to the overlay canvas without keeping world position.
	/// </summary>
	public DistrictPointPanel DPP
	{
		get
		{
			if (dpp == null)
			{
				GameObject panelObject = GameObject.Find("DistrictPointPanel");
				if (panelObject != null)
				{
					dpp = panelObject.GetComponent<DistrictPointPanel>();
				}
				if (dpp == null)
				{
					dpp = AManager<AngoriaAssetsStore>.Instance.LoadUIComponent<DistrictPointPanel>("Prefabs/StoryLine/UI/DistrictPointPanel");
					dpp.transform.SetParent(OverlayCanvas, false);
				}
			}
			return dpp;
		}
	}

	/// <summary>
	/// Returns the position of the first point that is neither a test point nor a camp, is at least
	/// OPENED, and has a next point in the current district that is DENIED. Dictionary order
	/// decides which point is "first". If no point qualifies, it returns the origin.
	/// </summary>
	public Vector2 GetLastPointPosition
	{
		get
		{
			List<DistrictPoint> points = districtPoints[(int)currentDistrictID].Values.ToList();
			foreach (DistrictPoint point in points)
			{
				if (testPoints.Contains(point.uid))
				{
					continue;
				}
				if (point.type == DistrictPointType.CAMP)
				{
					continue;
				}
				if (point.State >= DistrictPointState.OPENED)
				{
					foreach (DistrictPointID nextPointId in point.nextPoints)
					{
						if (districtPoints[(int)currentDistrictID].ContainsKey(nextPointId))
						{
							DistrictPoint nextPoint = districtPoints[(int)currentDistrictID][nextPointId];
							if (nextPoint.State == DistrictPointState.DENIED)
							{
								return point.position;
							}
						}
					}
				}
			}
			return new Vector2(0f, 0f);
		}
	}

	public event OnPointRefresh onPointRefresh;

	/// <summary>
	/// Loads the config before any user data can be applied, since InitWithUserData overwrites
	/// entries that this load creates.
	/// </summary>
	protected override void Init()
	{
		DDOnLoad.Add(gameObject);
		base.Init();
		LoadStoryLineData();
	}

	/// <summary>
	/// Point data is applied before district data, and the CampWatcher is created here, so camp
	/// calls depend on this having run.
	/// </summary>
	public void InitWithUserData(UserData uData)
	{
		InitDistrictPointsData(uData.points);
		InitDistrictsData(uData.districts);
		campWatcher = gameObject.AddComponent<CampWatcher>();
		campWatcher.InitWithUserData(uData);
	}

	public void CheckLockedTerritory(DistrictID dID, int territory)
	{
		if (districts.ContainsKey(dID))
		{
			// Only one pending territory per district is kept; later locked territories for the
			// same district are ignored until the pending one is cleared on scene load.
			if (districts[dID].territories[territory] == 0 && !newTerritories.ContainsKey(dID))
			{
				newTerritories.Add(dID, territory);
			}
		}
		else
		{
			Utils.LogWarning("Unable to find such district in districts: " + dID);
		}
	}

	/// <summary>
	/// Scene names follow District&lt;Name&gt;Scene: for "DistrictMetisScene", the prefix length is
	/// 8 and "Scene" starts at 13, so Substring(8, 5) gives "Metis".
	/// </summary>
	private void OnLevelWasLoaded(int level)
	{
		string sceneName = Application.loadedLevelName;
		string prefix = "District";
		if (sceneName.Contains(prefix))
		{
			string postfix = "Scene";
			int endIndex = sceneName.IndexOf(postfix);
			string nameDistrict = sceneName.Substring(prefix.Length, endIndex - prefix.Length);
			DistrictID dID = District.GetIDByName(nameDistrict);
			AManager<PersistenceManager>.Instance.LastStoryPlace = dID;
			currentDistrictID = dID;
			UpdatePointsInfoForDistrict(dID);
			if (dID != DistrictID.NONE && newTerritories.ContainsKey(dID))
			{
				DistrictMapView.RemoveClouds(newTerritories[dID]);
				// Setting the territory to 1 marks it unlocked, so IsTerritoryLocked returns false
				// for it from now on.
				districts[dID].territories[newTerritories[dID]] = 1;
				newTerritories.Remove(dID);
			}
		}
		ShowPvPHintIfNeeded();
	}

	private void Start()
	{
		if (AManager<QuestManager>.Exist)
		{
			AManager<QuestManager>.Instance.onQuestComplete += OnQuestComplete;
		}
		// Pans to pointCameraTo only in the Metis district scene and only when a point is set.
		if (Application.loadedLevelName.Equals("DistrictMetisScene") && pointCameraTo != DistrictPointID.NONE)
		{
			AManager<StoryLineCamera>.Instance.MoveToPosition(DistrictMapView.GetDistrictPointMapView(pointCameraTo).transform.position);
		}
	}

	private void OnDestroy()
	{
		if (AManager<QuestManager>.Exist)
		{
			AManager<QuestManager>.Instance.onQuestComplete -= OnQuestComplete;
		}
	}

	public CampInfo OnRefreshEfforts(DistrictPointID pID)
	{
		return campWatcher.OnRefreshEfforts(pID);
	}

	public void OnCampBattleStart(DistrictPointID dID)
	{
		campWatcher.OnCampBattleStart(dID);
	}

	public string GetUnitIDByContract(ResourceType contract)
	{
		return campWatcher.GetUnitIDByContract(contract);
	}

	public DistrictPointID GetPointIDByContract(ResourceType contract)
	{
		return campWatcher.GetPointByContract(contract);
	}

	public bool IsTerritoryLocked(DistrictID dID, int territory)
	{
		return districts[dID].territories[territory] == 0;
	}

	public CampInfo GetCampInfoByID(DistrictPointID dID)
	{
		return campWatcher.GetInfoForPoint(dID);
	}

	public void ShowCampPanel(DistrictPointID dID)
	{
		campWatcher.ShowCampPanel(dID);
	}

	public void ShowDistrictPointInfo(DistrictPointID dID)
	{
		DPP.Init(districtPoints[(int)currentDistrictID][dID]);
		DPP.gameObject.SetActive(true);
		AManager<StoryLineCamera>.Instance.Lock();
	}

	/// <summary>
	/// Returns whether a panel was actually hidden. It checks the field rather than DPP, so closing
	/// never creates a panel that is not there.
	/// </summary>
	public bool HideDistrictPointInfo()
	{
		if (dpp == null)
		{
			return false;
		}
		if (!dpp.gameObject.activeSelf)
		{
			return false;
		}
		AManager<StoryLineCamera>.Instance.Unlock();
		DPP.gameObject.SetActive(false);
		return true;
	}

	public List<DistrictPoint> GetPointsByDID(DistrictID dID)
	{
		return districtPoints[(int)dID].Values.ToList();
	}

	/// <summary>
	/// Returns the default value when the point is not in the current district.
	/// </summary>
	public DistrictPoint GetPointByID(DistrictPointID pointID)
	{
		if (districtPoints[(int)currentDistrictID].ContainsKey(pointID))
		{
			return districtPoints[(int)currentDistrictID][pointID];
		}
		return default(DistrictPoint);
	}

	public bool IsPointOnDistrict(DistrictID dID, DistrictPointID dpID)
	{
		return districtPoints[(int)dID].ContainsKey(dpID);
	}

	/// <summary>
	/// Slots are indexed by district id; any slot the loop never reaches stays null, and
	/// InitDistrictsData skips null entries.
	/// </summary>
	public DistrictSaveData[] GetSaveDataDistrict()
	{
		DistrictSaveData[] res = new DistrictSaveData[8];
		for (DistrictID dID = DistrictID.METIS; dID < DistrictID.DISTRICTS_COUNT; dID = dID + 1)
		{
			int index = (int)dID;
			res[index] = new DistrictSaveData();
			res[index].dID = dID;
			res[index].Locked = districts[dID].Locked;
			res[index].unlockQP = districts[dID].unlockQP;
		}
		return res;
	}

	/// <summary>
	/// Only points at OPENED or later are saved; on load they replace the config entries with the
	/// same uid, and every other point keeps its config state.
	/// </summary>
	public DistrictPointsSaveData[] GetSaveData()
	{
		DistrictPointsSaveData[] res = new DistrictPointsSaveData[8];
		for (DistrictID dID = DistrictID.METIS; dID < DistrictID.DISTRICTS_COUNT; dID = dID + 1)
		{
			int index = (int)dID;
			res[index] = new DistrictPointsSaveData();
			res[index].dID = dID;
			res[index].points = new List<DistrictPoint>();
			Dictionary<DistrictPointID, DistrictPoint> points = districtPoints[index];
			foreach (DistrictPoint point in points.Values)
			{
				if (point.State >= DistrictPointState.OPENED)
				{
					res[index].points.Add(point);
				}
			}
		}
		return res;
	}

	public List<CampInfo> GetSaveDataForCamps()
	{
		return campWatcher.GetSaveData();
	}

	private void InitDistrictsData(DistrictSaveData[] saveData)
	{
		if (saveData == null)
		{
			return;
		}
		foreach (DistrictSaveData saveDistr in saveData)
		{
			if (saveDistr == null)
			{
				continue;
			}
			districts[saveDistr.dID].Locked = saveDistr.Locked;
			districts[saveDistr.dID].unlockQP = saveDistr.unlockQP;
		}
	}

	private void InitDistrictPointsData(DistrictPointsSaveData[] saveData)
	{
		if (saveData == null)
		{
			return;
		}
		foreach (DistrictPointsSaveData saveDataInfo in saveData)
		{
			if (saveDataInfo == null)
			{
				continue;
			}
			foreach (DistrictPoint savePoint in saveDataInfo.points)
			{
				districtPoints[(int)saveDataInfo.dID][savePoint.uid] = savePoint;
			}
		}
	}

	/// <summary>
	/// When several config districts share an id, the last one wins. A duplicate point uid inside a
	/// district is logged and skipped, so the first one is kept and only its quests are linked to
	/// the point.
	/// </summary>
	private void LoadStoryLineData()
	{
		string xml = AManager<PersistenceManager>.Instance.LoadConfigFile("StoryLineWorldData");
		XMLLoader<District> districtLoader = new XMLLoader<District>();
		List<District> districtForInit = districtLoader.LoadFromString(xml);
		districtPoints = new Dictionary<DistrictPointID, DistrictPoint>[8];
		for (DistrictID dID = DistrictID.METIS; dID < DistrictID.DISTRICTS_COUNT; dID = dID + 1)
		{
			districtPoints[(int)dID] = new Dictionary<DistrictPointID, DistrictPoint>();
			District dData = null;
			foreach (District d in districtForInit)
			{
				if (d.id == dID)
				{
					dData = d;
				}
			}
			if (dData == null)
			{
				continue;
			}
			foreach (DistrictPoint dp in dData.points)
			{
				if (!districtPoints[(int)dID].ContainsKey(dp.uid))
				{
					districtPoints[(int)dID].Add(dp.uid, dp);
					foreach (QuestID qID in dp.quests)
					{
						if (qID == QuestID.NONE)
						{
							continue;
						}
						if (!AManager<QuestManager>.Instance.UpdateQuestInfoByQuestID(dp.uid, qID))
						{
							Utils.Log("Unable to define district point to the quest: " + qID);
						}
					}
					continue;
				}
				Debug.LogError("Duplicates district point ID: " + dp.uid);
			}
		}
		districts = new Dictionary<DistrictID, District>();
		foreach (District district in districtForInit)
		{
			districts.Add(district.id, district);
			// Unlocked districts start with no unlock requirement left.
			if (!districts[district.id].Locked)
			{
				districts[district.id].unlockQP.count = 0;
			}
		}
	}

	/// <summary>
	/// The keys are copied first because the loop writes back through the indexer, and that would
	/// break an enumeration over Keys. The refresh of following points runs against
	/// currentDistrictID.
	/// </summary>
	public void UpdatePointsInfoForDistrict(DistrictID dID)
	{
		if (dID == DistrictID.NONE)
		{
			return;
		}
		Dictionary<DistrictPointID, DistrictPoint> points = districtPoints[(int)dID];
		if (points == null || points.Count == 0)
		{
			return;
		}
		List<DistrictPointID> pointIDs = points.Keys.ToList();
		foreach (DistrictPointID point in pointIDs)
		{
			points[point] = points[point].RefreshPoint();
			RefreshAdjacentPoints(point);
		}
	}

	/// <summary>
	/// Adds the stars to the given district's counter, then unlocks every locked district whose
	/// required count is at or below the player's QuestPoint total. For example, a requirement of 5
	/// with 7 points unlocks it and sets its count to 0.
	/// </summary>
	private void AddQuestPoint(DistrictID districtID, int numStars)
	{
		districts[districtID].unlockQP.count += numStars;
		foreach (District d in districts.Values)
		{
			if (!d.Locked)
			{
				continue;
			}
			if (d.unlockQP.count <= AManager<ResourceManager>.Instance.QuestPoint)
			{
				d.Locked = false;
				d.unlockQP.count = 0;
			}
		}
	}

	/// <summary>
	/// The point is refreshed before the reward is counted. Stars go to the current district
	/// whatever district the quest belongs to, and locked quests give none.
	/// </summary>
	private void OnQuestComplete(AQuest completedQuest)
	{
		RefreshParticularPoint(completedQuest.dpID);
		RefreshAdjacentPoints(completedQuest.dpID);
		if (!completedQuest.locked)
		{
			int numStars = completedQuest.GetReward().Find((Resource x) => x.type == ResourceType.QUEST_POINT).count;
			AddQuestPoint(AManager<StoryLineController>.Instance.currentDistrictID, numStars);
		}
	}

	/// <summary>
	/// Refreshes depth-first through the nextPoints chain. It stops below a DENIED point, and a
	/// NONE entry ends that point's list. A point reachable along several paths is refreshed once
	/// per path.
	/// </summary>
	private void RefreshAdjacentPoints(DistrictPointID dpID)
	{
		if (!districtPoints[(int)currentDistrictID].ContainsKey(dpID))
		{
			return;
		}
		DistrictPoint currentPoint = districtPoints[(int)currentDistrictID][dpID];
		if (currentPoint.State == DistrictPointState.DENIED)
		{
			return;
		}
		foreach (DistrictPointID nextPoint in currentPoint.nextPoints)
		{
			if (nextPoint == DistrictPointID.NONE)
			{
				break;
			}
			RefreshParticularPoint(nextPoint);
			RefreshAdjacentPoints(nextPoint);
		}
	}

	/// <summary>
	/// RefreshPoint returns the updated point, which is stored back before subscribers are told
	/// about the change.
	/// </summary>
	public void RefreshParticularPoint(DistrictPointID dpID)
	{
		districtPoints[(int)currentDistrictID][dpID] = districtPoints[(int)currentDistrictID][dpID].RefreshPoint();
		if (this.onPointRefresh != null)
		{
			this.onPointRefresh(dpID);
		}
	}

	/// <summary>
	/// The hint plays once: the flag is cleared after the Click animation starts on layer 0. With
	/// the flag off, the hint is hidden in the story-line scene.
	/// </summary>
	private void ShowPvPHintIfNeeded()
	{
		if (showPvPHint)
		{
			if (Application.loadedLevelName.Equals("StoryLineScene"))
			{
				PvpHintTransform.gameObject.SetActive(true);
				Animator fpAnimator = PvpHintTransform.gameObject.GetComponent<Animator>();
				fpAnimator.Play(Animator.StringToHash("Click"), 0);
				showPvPHint = false;
			}
		}
		else if (Application.loadedLevelName.Equals("StoryLineScene"))
		{
			PvpHintTransform.gameObject.SetActive(false);
		}
	}

	public void HidePvpHint()
	{
		showPvPHint = false;
		if (Application.loadedLevelName.Equals("StoryLineScene"))
		{
			PvpHintTransform.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Looked up again on each access under the Arena object at FingerWrapper/FingerPointer.
	/// </summary>
	private Transform PvpHintTransform
	{
		get
		{
			GameObject arenaObj = GameObject.Find("Arena");
			return arenaObj.transform.FindChild("FingerWrapper/FingerPointer");
		}
	}
}
