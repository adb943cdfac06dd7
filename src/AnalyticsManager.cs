/*
 * Sets up analytics. Init instantiates a Google Analytics prefab as a child and adds UAComponent
 * and ExceptionHandler to the same object. Most gameplay events are forwarded to UAComponent as
 * Unity Analytics custom events. App launch, exceptions and battle duration go to Google Analytics
 * and are skipped in debug mode. Drop events become resource-keyed dictionaries with missing types
 * filled with 0, so each kind of drop event carries a fixed key set. Quest completions are logged
 * only after SubscribeToEverything has been called, and that handler is removed on destroy.
 */
using UnityEngine;
using UnityEngine.Analytics;
using System.Collections.Generic;
using System;
using System.Linq;
using SimpleJSON;

public class AnalyticsManager : AManager<AnalyticsManager> {
	ExceptionHandler exceptionHandler;
	GoogleAnalyticsV3 googleAnalitycsObject;
	UAComponent unityAnalyticsComponent;

	protected override void Init() {
		DDOnLoad.Add(gameObject);

		googleAnalitycsObject = (GameObject.Instantiate(AManager<AngoriaAssetsStore>.Instance.Load("Prefabs/GoogleAnalytics/GAv3")) as GameObject).GetComponent<GoogleAnalyticsV3>();
		googleAnalitycsObject.transform.SetParent(transform);

		unityAnalyticsComponent = gameObject.AddComponent<UAComponent>();

		exceptionHandler = gameObject.AddComponent<ExceptionHandler>();

		base.Init();
	}

	public void SubscribeToEverything() {
		AManager<QuestManager>.Instance.onQuestComplete += OnQuestComplete;
	}

	void Start() {
		googleAnalitycsObject.StartSession();
	}

	void OnDestroy() {
		if(AManager<QuestManager>.Exist)
			AManager<QuestManager>.Instance.onQuestComplete -= OnQuestComplete;
	}

	public void ValidateReceipt(PurchaseEvent e) {
		unityAnalyticsComponent.ValidateReceipt(e);
	}

	/// <summary>
	/// Logs one lifetime event for each day since registration not yet reported, at most 25 per
	/// call. Example: last logged day 3 and 40 days since registration caps days at 28, logs days 4
	/// to 28 and stores 28; a later call resumes from 29. Nothing happens if the date fails to
	/// parse or no new day has passed.
	/// </summary>
	public void LogLifetime() {
		DateTime dt = new DateTime();
		if (DateTime.TryParse(AManager<PersistenceManager>.Instance.RegistrationDate, out dt)) {
			int days = (int)(DateTime.Now - dt).TotalDays;
			int lastDayLogged = AManager<PersistenceManager>.Instance.LastLoginLifetimeDay;
			if (days > lastDayLogged) {
                if (days - lastDayLogged > 25) days = lastDayLogged + 25;
				for (int i = lastDayLogged + 1; i <= days; i++)
					unityAnalyticsComponent.LogLifetimeDay(i);
				AManager<PersistenceManager>.Instance.LastLoginLifetimeDay = days;
			}
		}
    }

    public void LogLeagueEvent(int leagueNum) {
		unityAnalyticsComponent.LogLeague(leagueNum);
    }

	public void LogTutorialEvent(string step) {
		unityAnalyticsComponent.LogTutorialEvent(step);
    }

    public void LogQuestCompleteEvent(string num) {
		unityAnalyticsComponent.LogQuestCompleteEvent(num);
    }

	public void LogShopEntryPurchase(string purchaseID) {
		unityAnalyticsComponent.LogShopBuy(purchaseID);
    }

    public void LogGemSpend(GemSpendType type, int amount) {
		unityAnalyticsComponent.LogGemSpend(type, amount);
    }

    public void LogHireEvent(string unitID, int rank) {
		unityAnalyticsComponent.LogHire(unitID, rank);
    }

    public void LogLevelUpEvent(string unitID, int level, int rank, bool instant) {
		unityAnalyticsComponent.LogLvlUp(unitID, rank, level, instant);
	}

	public void LogSpeedUpEvent(string target, int timeInMinutes) {
		unityAnalyticsComponent.LogSpeedUp(target, timeInMinutes);
	}

	/// <summary>
	/// Battle drops leave the three spell types out of the zero fill; chest drops leave out coin
	/// and medal.
	/// </summary>
	public void LogDropEvent(bool fight, List<Resource> drop) {
		if(fight) LogBattleDrop(drop);
		else LogChestDrop(drop);
	}

	/// <summary>
	/// The first entry of each resource type wins and duplicates are skipped. Every enum value from
	/// ENERGY_WATER through SAGE_LEAVES is then filled with 0, so the event always carries the same keys.
	/// </summary>
	public void LogFriendDrop(List<Resource> drop) {
		Dictionary<string, object> parameters = new Dictionary<string, object>();

		foreach(Resource resource in drop) {
			if(parameters.ContainsKey(resource.type.ToString())) continue;
			parameters.Add(resource.type.ToString(), resource.count);	
		}

		for(ResourceType rt = ResourceType.ENERGY_WATER; rt <= ResourceType.SAGE_LEAVES; rt++) {
			if(parameters.ContainsKey(rt.ToString())) continue;
			parameters.Add(rt.ToString(), 0);		
		}
		
		// UAComponent adds player_rank to this same dictionary before sending.
		unityAnalyticsComponent.LogDropFriend(parameters);
	}


	public void LogBattleEvent(BattleType type, BattleStats battleStats) {
		unityAnalyticsComponent.LogFightStats(type, battleStats);
	}

	public void LogAppLaunchEvent() {
		// The label ends in "pre_installed", or in nothing after "source: ".
		LogGAEvent("App", "launch", "1. source: " + (AManager<PersistenceManager>.Instance.CheckPreinstalled() ? "pre_installed" : string.Empty));
    }

	public void LogException(string condition, string stackTrace, LogType type) {
		// The second argument is true only for LogType.Exception, not for LogType.Error.
		if(!AManager<GameControl>.Instance.DebugMode)
			googleAnalitycsObject.LogException(condition + "\n" + stackTrace, (type == LogType.Exception));
	}

	public void LogBattleDuration(long timingInterval, bool win) {
		if(!AManager<GameControl>.Instance.DebugMode) 
			googleAnalitycsObject.LogTiming("Battle", timingInterval, "Overall duration", win ? "Win" : "Lose");
	}

	void LogGAEvent(string category, string action, string opt_label = "", int opt_value = 0) {
		if(!AManager<GameControl>.Instance.DebugMode) 
			googleAnalitycsObject.LogEvent(new EventHitBuilder()
                                           .SetEventCategory(category)
                                           .SetEventAction(action)
                                           .SetEventLabel(opt_label)
                                           .SetEventValue(opt_value));

	}

	void LogChestDrop(List<Resource> drop) {
		Dictionary<string, object> parameters = GetDropList(drop, new List<ResourceType>{ ResourceType.COIN, ResourceType.MEDAL });

		unityAnalyticsComponent.LogDropChest(parameters);
	}

	void LogBattleDrop(List<Resource> drop) {
		Dictionary<string, object> parameters = GetDropList(drop, new List<ResourceType>{ ResourceType.SPELL_HEAL, ResourceType.SPELL_LIGHT, ResourceType.SPELL_RESURRECTION });

		unityAnalyticsComponent.LogDropFight(parameters);
	}

	Dictionary<string, object> GetDropList(List<Resource> drop, List<ResourceType> except) {
		Dictionary<string, object> parameters = new Dictionary<string, object>();

		// A drop that lists the same type twice makes Dictionary.Add throw here, whereas
		// LogFriendDrop keeps the first entry.
		foreach (Resource resource in drop)
			parameters.Add(resource.type.ToString(), resource.count);

		// Zero-fills COIN through SPELL_RESURRECTION except the excluded types. An excluded type still
		// appears if drop contains it.
		for(ResourceType rt = ResourceType.COIN; rt <= ResourceType.SPELL_RESURRECTION; rt++) {
			if(except.Contains(rt) || parameters.ContainsKey(rt.ToString())) continue;
			parameters.Add(rt.ToString(), 0);
		}

		return parameters;
	}

	/// <summary>
	/// questNum is the 1-based position of the quest's uid in its district point's quest list. It
	/// is 0 if the uid is absent, and the last match wins. Example: dpID 3 with the uid at index 1
	/// sends "quest_3_2".
	/// </summary>
	void OnQuestComplete(AQuest quest) {
		DistrictPoint dp = AManager<StoryLineController>.Instance.GetPointByID(quest.dpID);
		
		int questNum = 0;
		for(int i = 0; i < dp.quests.Count; i++) {
			if(dp.quests[i] == quest.uid) questNum = i + 1;
		}

		LogQuestCompleteEvent("quest_" + (int)quest.dpID + "_" + questNum);
	}
}
