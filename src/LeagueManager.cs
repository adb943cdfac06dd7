/*
 * Works out the player's league from the maximum medal count held by ResourceManager, and
 * announces promotions. Init reads the league list from the "LeagueEntryData" config, and Start
 * then subscribes to max-resource changes. When a new medal maximum maps to a different league,
 * the promotion popup is shown right away in VillageScene. Otherwise it is flagged and shown once
 * VillageScene is next loaded, and OnNewLeagueDelegate subscribers are told in both cases.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using UnityEngine;

public class LeagueManager : AManager<LeagueManager> {

	public delegate void NewLeagueDelegate(LeagueEntryData leagueEntryData);
	/// <summary>
	/// Called when NEW league is achieved 
	/// </summary>
	public event NewLeagueDelegate OnNewLeagueDelegate;

	public List<LeagueEntryData> Leagues {
		get;
		private set;
	}

    /// <summary>
    /// Leagues are determined only by max medal stat
    /// </summary>
    public LeagueEntryData CurrentLeague {
        get {
            int medals = AManager<ResourceManager>.Instance.MaxMedals;
            // Scans down from the last entry to index 1 and returns the first league whose
            // needMedals the medals reach; index 0 is the fallback, and its threshold is never
            // checked. With thresholds 0, 10 and 25 and 12 medals: 12 < 25, then 12 >= 10, so the
            // second league is returned.
            for (int i = Leagues.Count - 1; i > 0; i--) {
                LeagueEntryData league = Leagues[i];
                if (medals >= league.needMedals) {
                    return league;
                }
            }
            return Leagues[0];
        }
    }

    public LeagueEntryData NextLeague {
        get {
            int curLeagueIndex = Leagues.IndexOf(CurrentLeague) + 1;
            if (curLeagueIndex >= Leagues.Count) {
                return null;
            }
            return Leagues[curLeagueIndex];
        }
    }

    protected override void Init() {
        DDOnLoad.Add(gameObject);

        string xml = AManager<PersistenceManager>.Instance.LoadConfigFile("LeagueEntryData");
        var leagueLoader = new XMLLoader<LeagueEntryData>();
        Leagues = leagueLoader.LoadFromString(xml);
		base.Init();
	}

    void Start() {
        AManager<ResourceManager>.Instance.onMaxResChanges += OnMedalsAdded;
    }

    bool gotNewLeague;

    void OnLevelWasLoaded(int level) {
        if (Application.loadedLevelName.Equals("VillageScene")) {
            // OnMedalsAdded sets this flag outside VillageScene, and loading any other scene
            // clears it, so the popup appears only if VillageScene is the next scene loaded.
            if (gotNewLeague) {
                StartCoroutine(ShowToNextLeague());
                gotNewLeague = false;
            }
        }
        else {
            gotNewLeague = false;
        }
    }

    IEnumerator ShowToNextLeague() {
        // Waits one frame, so UIManager is called after the load callback rather than during it.
        yield return null;
        AManager<UIManager>.Instance.ShowToNextLeague(CurrentLeague);
    }

    void OnDisable() {
        if (AManager<ResourceManager>.Exist) {
            AManager<ResourceManager>.Instance.onMaxResChanges -= OnMedalsAdded;
        }
    }

    void OnMedalsAdded(Resource oldResource, Resource newResource) {
        if (oldResource.type != ResourceType.MEDAL) return;
        if (newResource.type != ResourceType.MEDAL) return;
        if (NextLeague == null) return;

        // The old and new maximums are mapped separately, so only a change of league id counts as
        // a promotion, not every medal gain.
        LeagueEntryData oldLeague = FindLeague(oldResource.maxCount);
        LeagueEntryData newLeague = FindLeague(newResource.maxCount);
        if (oldLeague.id == newLeague.id) return;

        if (Application.loadedLevelName.Equals("VillageScene")) {
            AManager<UIManager>.Instance.ShowToNextLeague(newLeague);
        }
        else {
            gotNewLeague = true;
            //log this event
            AManager<AnalyticsManager>.Instance.LogLeagueEvent(Leagues.IndexOf(CurrentLeague) + 1);
        }
        if (OnNewLeagueDelegate != null) {
            OnNewLeagueDelegate(newLeague);
        }

    }

    public LeagueEntryData FindLeague(int medals) {
        for (int i = Leagues.Count - 1; i > 0; i--) {
            LeagueEntryData league = Leagues[i];
            if (medals >= league.needMedals) {
                return league;
            }
        }
        return Leagues[0];
    }

}
