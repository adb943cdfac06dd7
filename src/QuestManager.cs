using UnityEngine;
using UnityEngine.Events;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Class for the storyline quests
/// </summary>
public class QuestManager : AManager<QuestManager> {
	/// <summary>
	/// One dictionary per quest type, indexed by the type's integer value. LoadQuests fills the
	/// indices from WIN_BATTLE up to 5.
	/// </summary>
	private Dictionary<QuestID, AQuest>[] questInfo;
	private Dictionary<string, DistrictPointDialogInfo> questDialogs;
	private AQuest currentBattleQuest;

	/// <summary>
	/// Holds only quests whose coroutine is running. These lists stay null until the first start,
	/// so every reader checks for null.
	/// </summary>
	private List<TimeQuest> timeQuestsInProgress;
	private List<PayResQuest> resQuestsInProgress;

	public DistrictPointDialogInfo upcomingDialog;

	// Reward queue
	private List<AQuest> completeQuestQueue;
	// Quest reward queue
	public List<AQuest> CompleteQuestQueueList {
		// Created on first access, so callers never get null.
		get {
			if(completeQuestQueue == null) { completeQuestQueue = new List<AQuest>(); }

			return completeQuestQueue;
		}
	}

	// Completed quests
	private List<AQuest> completedQuests;
	public List<AQuest> CompletedQuestsList {
		get {
			if(completedQuests == null) { completedQuests = new List<AQuest>(); }

			return completedQuests;
		}
	}

	/// <summary>
	/// Lets only one RewardCoroutine run at a time. It stays set for the whole coroutine and is
	/// cleared before the coroutine reschedules itself.
	/// </summary>
	private bool rewardRoutineInProgress;

	//**********************
	public AQuest CurrentBattleQuest {
		get { return currentBattleQuest; }
	}

	public bool BattleQuestIsRunning {
		get; private set;
	}

	//**********************
	//EVENTS
	//**********************
	
	public delegate void OnTimeQuestProgress(QuestID timeQuest, float progress, string time);
	public event OnTimeQuestProgress onTimeQuestProgress;

	public delegate void OnQuestComplete(AQuest quest);
	public event OnQuestComplete onQuestComplete;


	/// <summary>
	/// Rewards queued elsewhere, for example after a battle, are handed out when one of these two
	/// scenes loads.
	/// </summary>
	void OnLevelWasLoaded(int level) {
		if(Application.loadedLevelName.Equals("DistrictMetisScene")
			|| Application.loadedLevelName.Equals("VillageScene")) {

			RewardRoutine();
		}
	}

	/// <summary>
	/// Mirrors Subscribe. It is skipped when the ResourceManager no longer exists.
	/// </summary>
	void OnDestroy() {
		if(AManager<ResourceManager>.Exist) {
			AManager<ResourceManager>.Instance.onResAdded -= OnResAdded;
			AManager<ResourceManager>.Instance.onResRemoved -= OnResRemoved;
		} 
	}

	/// <summary>
	/// questInfo and questDialogs are only built in AsyncInitFunction, so lookups made before it
	/// has run hit null.
	/// </summary>
	protected override void Init() {
		DDOnLoad.Add(gameObject);

		StartCoroutine(AsyncInitCoroutine());
	}

	protected override void AsyncInitFunction() {
		//Loading quests
		LoadQuests();
		LoadQuestDialogs();
	}

	/// <summary>
	/// Must be called explicitly. Without it, pay-res quests never receive added resources. Calling
	/// it twice attaches each handler twice.
	/// </summary>
	public void Subscribe() {
		if(AManager<ResourceManager>.Exist) {
			ResourceManager rm = AManager<ResourceManager>.Instance;
			rm.onResAdded += OnResAdded;

			rm.onResRemoved += OnResRemoved;
		} else {
			Debug.LogError("Unable to subscribe to ResourceManager!");
		}
	}

	//loading user data if any
	public void InitWithUserData(UserData uData) {
		// No save data leaves the config definitions untouched. Saved quests replace the entries
		// with the same type and uid, keeping their progress. This does not restart time quests or
		// refill the in-progress lists.
		QuestSaveData qsd = uData.quests;

		if(qsd == null) { return; }

		foreach(AQuest quest in qsd.finishedQuests) {
			questInfo[(int)quest.type][quest.uid] = quest;
		}

		foreach(AQuest quest in qsd.inProgress) {
			questInfo[(int)quest.type][quest.uid] = quest;
		}
	}

	private void LoadQuestDialogs() {
		this.questDialogs = new Dictionary<string, DistrictPointDialogInfo>();

		String questPr = AManager<PersistenceManager>.Instance.LoadConfigFile("DistrictPointDialogInfo");
		XMLLoader<DistrictPointDialogInfo> xmll = new XMLLoader<DistrictPointDialogInfo>();
		List<DistrictPointDialogInfo> loaded = xmll.LoadFromString(questPr);

		// For duplicate uids the first dialog is kept and an error is logged.
		foreach(DistrictPointDialogInfo dpi in loaded) {
			if(!questDialogs.ContainsKey(dpi.uid)) {
				questDialogs.Add(dpi.uid, dpi);
			} else {
				Debug.LogError("Several quest dialogs with the same ID! " + dpi.uid);
			}
		}
	}

	private void LoadQuests() {
		questInfo = new Dictionary<QuestID, AQuest>[(int)QuestType.ENUM_SIZE];
		// One slot per QuestType value from WIN_BATTLE up to ENUM_SIZE. A new type needs
		// LoadQuestsByType changed too.
		for(QuestType type = QuestType.WIN_BATTLE; type < QuestType.ENUM_SIZE; ++type) {
			questInfo[(int)type] = LoadQuestsByType(type);
		}
	}

	/// <summary>
	/// Gets the quest of the type with the specified type and ID.
	/// </summary>
	/// <returns>The quest of type by I.</returns>
	/// <param name="type">Type.</param>
	/// <param name="qID">Q I.</param>
	public AQuest GetQuestOfTypeByID(QuestType type, QuestID qID) {
		int typeIndex = (int)type;
		if(typeIndex < 0 || typeIndex >= questInfo.Length) {
			Debug.LogError("Unable to find quest with type: " + type + " and id: " + qID);
			return null;
		}

		if(questInfo[typeIndex].ContainsKey(qID)) {
			return questInfo[typeIndex][qID];
		} else {
			Debug.LogError("Unable to find quest with type: " + type + " and id: " + qID);
			return null;
		}
	}

	/// <summary>
	/// Gets the quest by I.
	/// </summary>
	/// <returns>The quest by I.</returns>
	/// <param name="qID">Q I.</param>
	public AQuest GetQuestByID(QuestID qID) {
		// Searches the type dictionaries in index order, so if a uid exists under two types, the
		// lower index wins.
		for(int i = 0; i < questInfo.Length; i++) {
			if(questInfo[i].ContainsKey(qID)) {
				return questInfo[i][qID];
			}
		}

		Utils.LogWarning("Couldn't find quest with ID: " + qID);

		return null;
	}

	/// <summary>
	/// Updates the stored value in the quest dictionary after quest saves
	/// </summary>
	/// <returns><c>true</c>, if quest was updated, <c>false</c> otherwise.</returns>
	/// <param name="quest">Quest.</param>
	public bool UpdateQuest(AQuest quest) {
		for(int i = 0; i < questInfo.Length; i++) {
			if(questInfo[i].ContainsKey(quest.uid)) {
				questInfo[i][quest.uid] = quest;
				return true;
			}
		}

		Utils.LogWarning("Couldn't update quest with ID: " + quest.uid);

		return false;
	}

	public DistrictPointDialogInfo GetDialogInfoByID(String id) {
		if(questDialogs.ContainsKey(id)) {
			return questDialogs[id];
		}

		Utils.LogWarning("Unable to find quest wth id: " + id);

		return null;
	}

	//**********************
	//STARTING
	//**********************
	public bool StartQuest(QuestID id) {
		// The profile is pushed even when the lookup or the start then fails.
		AManager<GameControl>.Instance.ForceUpdateUserProfile();
		return StartQuest(GetQuestByID(id));
	}

	//Auto casting code:
	public bool StartQuest(AQuest quest) {
		if(quest == null) { return false; }

		// Matches exact runtime types, so a subclass of any of these falls through and returns
		// false.
		if(quest.GetType() == typeof(TimeQuest)) {
			return StartTQ(quest as TimeQuest);
		} else if(quest.GetType() == typeof(WinBattleQuest)) {
			return StartWBQ(quest as WinBattleQuest);
		} else if(quest.GetType() == typeof(Match3Quest)) {
			return StartDGQ(quest as Match3Quest);
		} else if(quest.GetType() == typeof(SaveUnitQuest)) {
			return StartSUQ(quest as SaveUnitQuest);
		} else if(quest.GetType() == typeof(HasUnitQuest)) {
			return StartHUQ(quest as HasUnitQuest);
		} else if(quest.GetType() == typeof(PayResQuest)) {
			return StartPRQ(quest as PayResQuest);
		}

		return false;
	}

	public void OnBLockDestroy(UnitType type, int count) {
		if(currentBattleQuest != null && currentBattleQuest.type == QuestType.DESTROY_GEM) {
			(currentBattleQuest as Match3Quest).OnBlockDestroy(type, count);
		}
	}

	/// <summary>
	/// Returns true if this battle queued at least one reward, judged by the queue length before
	/// and after. Failed quests have their progress reset so a replay starts from zero. The battle
	/// quest is cleared whatever the outcome.
	/// </summary>
	public bool OnEndBattle(bool playerWin) {
		int count = CompleteQuestQueueList.Count;

		if(currentBattleQuest != null) {
			switch(currentBattleQuest.type) {
				case QuestType.WIN_BATTLE:
				case QuestType.SAVE_UNITS:
					if(playerWin) {
						// Complete runs before queueing. For SaveUnitQuest it reads the surviving
						// units' health.
						currentBattleQuest.Complete();
						CompleteQuestQueueList.Add(currentBattleQuest);
					}
					break;
				case QuestType.DESTROY_GEM:
					Match3Quest match3Quest = currentBattleQuest as Match3Quest;
					if(!match3Quest.Done() || !playerWin) {
						match3Quest.requirements.ResetProgress();
					} else {
						CompleteQuestQueueList.Add(match3Quest);
					}
					break;
				case QuestType.HAS_UNIT:
					if(currentBattleQuest.Done() && playerWin) {
						CompleteQuestQueueList.Add(currentBattleQuest);
					} else {
						(currentBattleQuest as HasUnitQuest).ResetProgress();
					}
					break;
				case QuestType.PAY_RES:
					if(currentBattleQuest.Done() && playerWin) {
						CompleteQuestQueueList.Add(currentBattleQuest);
					} else {
						(currentBattleQuest as PayResQuest).ResetProgress();
					}
					break;
			}
		}

		currentBattleQuest = null;

		BattleQuestIsRunning = false;

		return (count < CompleteQuestQueueList.Count);
	}

	public bool ResQuestInProgress(QuestID id) {
		if(resQuestsInProgress != null && resQuestsInProgress.Count > 0) {
			return resQuestsInProgress.FirstOrDefault(rq => rq.uid == id) != null;
		}

		return false;
	}

	public bool TimeQuestInProgress(QuestID id) {
		if(timeQuestsInProgress != null && timeQuestsInProgress.Count > 0) {
			return timeQuestsInProgress.FirstOrDefault(tq => tq.uid == id) != null;
		}

		return false;
	}

	public bool BattleQuestInProgress(QuestID id) {
		if(currentBattleQuest != null && currentBattleQuest.uid == id) {
			return true;
		}

		return false;
	}

	/// <summary>
	/// Analytics gets the remaining seconds, e.g. required 600 and elapsed 120 log 480. Setting
	/// elapsedTime to requiredTime ends the running coroutine's loop on its next check.
	/// </summary>
	public bool SpeedUpTimeQuest(QuestID id) {
		if(!TimeQuestInProgress(id)) { return false; }

		TimeQuest tQuest = timeQuestsInProgress.FirstOrDefault(tq => tq.uid == id);
		if(tQuest == null) { return false; }

		AManager<AnalyticsManager>.Instance.LogSpeedUpEvent("res",
		                                                    tQuest.requirements.requirementsInfo.requiredTime -
		                                                    tQuest.requirements.requirementsInfo.elapsedTime);

		tQuest.requirements.requirementsInfo.elapsedTime = tQuest.requirements.requirementsInfo.requiredTime;

		return true;
	}

	/// <summary>
	/// finishedQuests is the completedQuests list itself and is null until a reward has been handed
	/// out. Only time quests and non-battle pay-res quests count as in progress.
	/// </summary>
	public QuestSaveData GetSaveData(QuestSaveData existingData) {
		QuestSaveData qsd = new QuestSaveData();

		qsd.finishedQuests = new List<AQuest>();
		qsd.inProgress = new List<AQuest>();

		if(timeQuestsInProgress != null) {
			qsd.inProgress.AddRange(timeQuestsInProgress.Cast<AQuest>().ToList());
		}

		if(resQuestsInProgress != null) {
			qsd.inProgress.AddRange(resQuestsInProgress.Cast<AQuest>().ToList());
		}

		qsd.finishedQuests = completedQuests;

		// Merge updates existingData in place. While completedQuests is still null, existingData
		// is returned unchanged, inProgress included.
		if(existingData != null) {
			existingData.Merge(qsd);
			return existingData;
		}

		return qsd;
	}

	private Dictionary<QuestID, AQuest> LoadQuestsByType(QuestType type) {
		switch(type) {
			case QuestType.WIN_BATTLE:
				return LoadQuests<WinBattleQuest>("WinBattleQuestData");
			case QuestType.DESTROY_GEM:
				return LoadQuests<Match3Quest>("Match3QuestData");
			case QuestType.SAVE_UNITS:
				return LoadQuests<SaveUnitQuest>("SaveUnitQuestData");
			case QuestType.PAY_RES:
				return LoadQuests<PayResQuest>("PayResQuestData");
			case QuestType.TIME_QUEST:
				return LoadQuests<TimeQuest>("TimeQuestData");
			case QuestType.HAS_UNIT:
				return LoadQuests<HasUnitQuest>("HasUnitQuestData");
			default:
				Debug.LogError("WRONG QUEST TYPE FOR LOADING: " + type);
				return new Dictionary<QuestID, AQuest>();
		}
	}

	/// <summary>
	/// T must derive from AQuest, or the Cast throws.
	/// </summary>
	private Dictionary<QuestID, AQuest> LoadQuests<T>(String filename) {
		String questsString = AManager<PersistenceManager>.Instance.LoadConfigFile(filename);
		XMLLoader<T> xmll = new XMLLoader<T>();
		List<T> quests = xmll.LoadFromString(questsString);
		
		return QuestListToDictinary(quests.Cast<AQuest>().ToList());
	}

	private Dictionary<QuestID, AQuest> QuestListToDictinary(List<AQuest> questList) {
		Dictionary<QuestID, AQuest> questDict = new Dictionary<QuestID, AQuest>();

		foreach(AQuest quest in questList) {
			if(!questDict.ContainsKey(quest.uid)) {
				questDict.Add(quest.uid, quest);
			} else {
				Debug.LogError("Several quest with the same ID! " + quest.uid);
			}
		}

		return questDict;
	}


	/// <summary>
	/// Sets the district point on the first type dictionary holding qID. Returns false if none
	/// holds it.
	/// </summary>
	public bool UpdateQuestInfoByQuestID(DistrictPointID dpID, QuestID qID) {
		for(int i = 0; i < questInfo.Length; i++) {
			if(questInfo[i].ContainsKey(qID)) {
				questInfo[i][qID].dpID = dpID;
				return true;
			}
		}

		return false;
	}

	//**********************
	//STARTING FUNCTIONALITY
	//**********************

	/// <summary>
	/// Starts the time quest.
	/// </summary>
	/// <returns><c>true</c>, if the time quest was started, <c>false</c> if it was already in progress.</returns>
	/// <param name="tQuest">T quest.</param>
	private bool StartTQ(TimeQuest tQuest) {
		// A second start for a quest whose coroutine is already running is refused.
		if(TimeQuestInProgress(tQuest.uid)) { return false; }

		StartCoroutine(TimeQuestCoroutine(tQuest));

		return true;
	}

	/// <summary>
	/// Starts the win battle quest.
	/// </summary>
	/// <returns><c>true</c>, if the quest was launched successfully, <c>false</c> otherwise.</returns>
	/// <param name="heq">Win battle quest.</param>
	private bool StartWBQ(WinBattleQuest heq) {
		StartQuestBattle(heq.requirements.requirementsInfo.enemies, heq);

		return true;
	}

	/// <summary>
	/// Starts the DGQ.
	/// </summary>
	/// <returns><c>true</c>, if the quest has been started successfully, <c>false</c> otherwise.</returns>
	/// <param name="dgq">Dgq.</param>
	private bool StartDGQ(Match3Quest dgq) {
		StartQuestBattle(dgq.requirements.requirementsInfo.enemies, dgq);

		return true;
	}

	/// <summary>
	/// Starts the SUQ.
	/// </summary>
	/// <returns><c>true</c>, if the quest has been started successfully, <c>false</c> otherwise.</returns>
	/// <param name="suq">Suq.</param>
	private bool StartSUQ(SaveUnitQuest suq) {
		// Reads info[0], so a save-unit quest needs at least one entry in info.
		Utils.Log(suq.requirements.requirementsInfo.info[0].type.ToString());
		StartQuestBattle(suq.requirements.requirementsInfo.enemies, suq);

		return true;
	}

	/// <summary>
	/// Starts the HUQ.
	/// </summary>
	/// <returns><c>true</c>, if the quest had been started successfully, <c>false</c> otherwise.</returns>
	/// <param name="huq">Huq.</param>
	private bool StartHUQ(HasUnitQuest huq) {
		StartQuestBattle(huq.requirements.requirementsInfo.enemies, huq);

		return true;
	}

	private bool StartPRQ(PayResQuest prq) {
		// In-battle pay-res quests go through the battle panel. Otherwise the quest collects
		// resources through OnResAdded until every amount is paid.
		if(prq.requirements.requirementsInfo.inBattle) {
			StartQuestBattle(prq.requirements.requirementsInfo.enemies, prq);
		} else {
			if(resQuestsInProgress == null) {
				resQuestsInProgress = new List<PayResQuest>();
			}

			if(ResQuestInProgress(prq.uid)) {
				Utils.LogWarning("Trying to start the same payres quest! " + prq.uid);
				return false;
			}
		
			resQuestsInProgress.Add(prq);

			// dpID must name an existing point. Every point that follows it is refreshed.
			DistrictPoint dPoint = AManager<StoryLineController>.Instance.GetPointByID(prq.dpID);
			foreach(DistrictPointID point in dPoint.nextPoints) {
				AManager<StoryLineController>.Instance.RefreshParticularPoint(point);
			}
		}

		return true;
	}

	/// <summary>
	/// Enemies are set at once, but the quest becomes current only inside the panel's callback.
	/// </summary>
	private void StartQuestBattle(List<UnitData> enemies, AQuest quest) {
		AManager<UnitManager>.Instance.EnemyUnits = enemies;
		List<Resource> cost = quest.GetFightCost();
		// Only the first cost entry is charged. A missing list, an empty list or a null first
		// entry falls back to 10 FOOD.
		if(cost == null || cost.Count == 0) { cost = new List<Resource> { null }; }
		if(cost[0] == null) { cost[0] = new Resource(ResourceType.FOOD, 10); }

		Resource res = cost[0];

		AManager<UIManager>.Instance.OpenPvpPanel(enemies, quest.GetReward(), res, delegate {
			BattleQuestIsRunning = true;
			currentBattleQuest = quest;
		});
	}

	/// <summary>
	/// Coroutine to start, run and complete the time quest.
	/// </summary>
	/// <param name="tQuest">TimeQuest.</param>
	IEnumerator TimeQuestCoroutine(TimeQuest tQuest) {
		tQuest.inProgress = true;

		if(timeQuestsInProgress == null) { timeQuestsInProgress = new List<TimeQuest>(); }

		timeQuestsInProgress.Add(tQuest);


		// A saved startTime makes wall-clock time count while the game was closed. E.g. started
		// 300 s ago with Time.time at 20, startTime becomes -280, so progress reads 300 on the
		// first frame.
		float startTime = Time.time;
		int currProgress = tQuest.requirements.requirementsInfo.elapsedTime;
		int timeToFinish = tQuest.requirements.requirementsInfo.requiredTime;

		DateTime startDate = tQuest.requirements.requirementsInfo.startTime;
		if(startDate == default(DateTime)) {
			tQuest.requirements.requirementsInfo.startTime = DateTime.Now;
		} else {
			TimeSpan sessionLength = DateTime.Now - startDate;

			startTime = Time.time - (float)sessionLength.TotalSeconds;
		}

		//update on quest dict
		UpdateQuest(tQuest);

		do {
			currProgress = Mathf.RoundToInt(Time.time - startTime);

			float progress = (float)currProgress /
								(float)tQuest.requirements.requirementsInfo.requiredTime;

			// Remaining seconds for display, e.g. 600 - 450 = 150.
			int elapsed = Mathf.CeilToInt(timeToFinish - currProgress);

			if(onTimeQuestProgress != null) {
				onTimeQuestProgress(tQuest.uid, progress, Utils.TimeToString(elapsed));
			}

			yield return null;
		} while(currProgress < timeToFinish &&
			tQuest.requirements.requirementsInfo.elapsedTime < timeToFinish);

		yield return null;

		tQuest.requirements.requirementsInfo.elapsedTime = timeToFinish;
		// default(DateTime) marks the quest as not running, so a later start measures from now.
		tQuest.requirements.requirementsInfo.startTime = default(DateTime);

		if(onTimeQuestProgress != null) {
			onTimeQuestProgress(tQuest.uid, 1, Utils.TimeToString(timeToFinish));
		}

		timeQuestsInProgress.Remove(tQuest);

		// Time quests are not put on the reward queue here. This event is their only completion
		// signal.
		if(onQuestComplete != null) {
			onQuestComplete(tQuest);
		}

		tQuest.inProgress = false;

	}

	public void QuestDialogRoutine() {
		if(upcomingDialog != null) {
			AManager<UIManager>.Instance.ShowQuestDialog(upcomingDialog, delegate {
				upcomingDialog = null;
			});
		}
	}

	/// <summary>
	/// Overloading method to start the reward coroutine.
	/// </summary>
	/// <param name="handler">Handler.</param>
	public void RewardRoutine(UnityAction handler = null) {
		// Ignored while a reward coroutine is running. Each run hands out at most one queued
		// quest.
		if(!rewardRoutineInProgress)
			StartCoroutine(RewardCoroutine(handler));
	}


	/// <summary>
	/// The coroutine which displays rewards
	/// 
	/// Purpose of this method is asynchronous execution.
	/// Method RewardRoutine is simply to start the coroutine and to not lose explicit declaration of that fact.
	/// If a reward routine is already running, a new one is not started.
	/// </summary>
	/// <returns>IEnumerator</returns>
	/// <param name="handler">action to do when won all rewards</param>
	IEnumerator RewardCoroutine(UnityAction handler) {
		rewardRoutineInProgress = true;

		yield return null;

		bool runNextReward = false;

		// Takes the newest queued quest first.
		if(CompleteQuestQueueList.Count > 0) {
			//NOTE: making it LIFO to get a better effect
			AQuest q = CompleteQuestQueueList[CompleteQuestQueueList.Count - 1];

			List<Resource> rew = q.GetReward();
			AManager<ResourceManager>.Instance.AddRes(rew);

			// The quest moves to the completed list before the event and the profile update, so
			// save data built from them already includes it.
			CompletedQuestsList.Add(q);

			CompleteQuestQueueList.Remove(q);

			AManager<StoryLineController>.Instance.RefreshParticularPoint(q.dpID);

			DistrictPoint dPoint = AManager<StoryLineController>.Instance.GetPointByID(q.dpID);

			//call an event for a game control to make it update server data
			if(onQuestComplete != null) {
				onQuestComplete(q);
			}

			AManager<GameControl>.Instance.ForceUpdateUserProfile();

			// Non-production points show the reward panel. Closing it starts the next run, or
			// calls the caller's handler instead, which does not continue the chain. Production
			// points skip the panel and reschedule after the guard is released.
			if(dPoint.type != DistrictPointType.PRODUCTION_POINT) {
				AManager<UIManager>.Instance.ShowQuestRewards(dPoint.CompletedQuests,
					rew,
					handler == null ? delegate {
					RewardRoutine();
				} : handler
				                                      );
			} else {
				runNextReward = true;
			}
		}
		else if(Application.loadedLevelName.Equals(
				"DistrictMetisScene",
				StringComparison.OrdinalIgnoreCase) &&
				!AManager<GameControl>.Instance.TutorialInAction) {
			QuestDialogRoutine();
		}

		yield return null;

		// The guard must be cleared before rescheduling, or RewardRoutine would ignore the call.
		this.rewardRoutineInProgress = false;

		if(runNextReward) {
			runNextReward = false;
			RewardRoutine();
		}
	}

	
	/// <summary> 
	/// Gets called when resources are added; pays them into the running pay res quests.
	/// </summary>
	/// <param name="res">Res.</param>
	private void OnResAdded(Resource res) { 
		// Each matching quest takes its share through UpdateProgress, and that amount is paid from
		// the player's resources. Finished quests are removed after the loop because the list
		// cannot change while it is being enumerated.
		if(resQuestsInProgress != null && resQuestsInProgress.Count > 0) { 
			List<PayResQuest> removables = new List<PayResQuest>();
			foreach(PayResQuest rquest in resQuestsInProgress) {
				if(rquest.HasInRequirements(res.type)) {
					AManager<ResourceManager>.Instance.PayRes( 
						rquest.UpdateProgress(res)
					);

					if(rquest.Done()) {
						removables.Add(rquest);
					}
				}
			}

			foreach(PayResQuest pRemovable in removables) {
				resQuestsInProgress.Remove(pRemovable);
				CompleteQuestQueueList.Add(pRemovable);
			}

			if(removables.Count > 0) {
				RewardRoutine();
			}
		}


	}

	/// <summary>
	/// Gets called when amount of resources changes somewhere. 
	/// If we were in battle and this method gets called it means we've used 
	/// the battle magic and this quest is no longer available for us w/o replaying the level again.
	/// </summary>
	/// <param name="res">Res.</param>
	private void OnResRemoved(Resource res) {
		// Affects only a pay-res quest that is the current battle quest.
		if(currentBattleQuest != null && currentBattleQuest.GetType() == typeof(PayResQuest)) {
			PayResQuest currPayQuest = currentBattleQuest as PayResQuest;

			currPayQuest.UpdateBattleMagicProgress(res);
		}
	}
}
