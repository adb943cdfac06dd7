/*
 * Sends Unity Analytics custom events. Each public method builds a parameter dictionary under a
 * fixed event name and passes it to LogCustomEvent, which does nothing in debug mode and logs an
 * error when the result is not Ok. Counts such as minutes skipped, turns, seconds and player
 * rating are first reduced to small group numbers. Store purchases enter through ValidateReceipt,
 * which records a transaction, logs the in-app event and then asks the server whether this is the
 * player's first payment.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Analytics;
using SimpleJSON;
using System;

public class UAComponent : MonoBehaviour
{
	const string questsCE = "quests";
	const string unitsCE = "units";
    const string leagueCE = "league";
	const string tutorialCE = "tutorial";
	const string lifetimeCE = "lifetime";

	const string buyInappCE = "bying_inapp";
	const string buyOtherCE = "bying_other";
	//First_pay - custom event
	const string first_payCE = "first_pay";

	const string gemSpendRess = "gem_spend_resources";
	const string gemSpendSpeed = "gem_spend_speedup";
	const string gemSpendFood = "gem_spend_food";
	const string gemSpendInst = "gem_spend_instant_lvlup";

	/// <summary>
	/// Same text as first_payCE, so LogFirstPay and LogGemSpend with FIRST_PAY report under one
	/// event name with different parameters.
	/// </summary>
	const string firstPay = "first_pay";

	const string hireCE = "hire";
	const string lvlupCE = "lvlup";

	const string speedupCE = "speedup";

	const string dropChestCE = "drop_chest";
	const string dropFightCE = "drop_fight";
	const string dropFriendCE = "drop_friend";


	const string fightPVPCE = "fight_pvp";
	const string fightPVECE = "fight_pve";

	const string fUnitsDmgCE = "fight_units_dmg";
	const string fUnitsDmgGotGCE = "fight_units_dmg_got";

	/// <summary>
	/// Holds the purchase id while the server reply is pending. A second purchase before the reply
	/// overwrites it, and the reply then logs the newer id.
	/// </summary>
	string lastPayId = string.Empty;

	public void LogQuestCompleteEvent(string questNum) {
        LogCustomEvent(questsCE, new Dictionary<string, object>() { { "number", questNum } });
    }

    public void LogUnitsCount(int unitCount) {
        LogCustomEvent(unitsCE, new Dictionary<string, object>() { { "count", unitCount } });
    }

    public void LogLeague(int leagueNumber) {
        LogCustomEvent(leagueCE, new Dictionary<string, object>() { { "number", leagueNumber } });
    }

	public void LogTutorialEvent(string step) {
		LogCustomEvent(tutorialCE, new Dictionary<string, object>() { { "step", step } });
    }

	public void LogLifetimeDay(int day) {
		LogCustomEvent(lifetimeCE, new Dictionary<string, object>() { { "day", day } });
    }

	public void InAppPurchase(string id) {
		LogCustomEvent(buyInappCE, new Dictionary<string, object>() { { "id", id } });

		if(!AManager<GameControl>.Instance.DebugMode)
			CheckIfFirstPay(id);
    }

	void CheckIfFirstPay(string id) {
		lastPayId = id;
		AManager<ServerManager>.Instance.RequestLastPayData(OnLastPayResult);
    }

	/// <summary>
	/// An error reply logs nothing. A false report flag counts as a first payment, which is logged
	/// with the lifetime day last stored by AnalyticsManager.LogLifetime.
	/// </summary>
	void OnLastPayResult(JSONNode response, string error) {
		if(error != null)
			return;
		bool isMoneyFirst = !response["response"]["report"].AsBool; 
		if(isMoneyFirst)
			LogFirstPay(AManager<PersistenceManager>.Instance.LastLoginLifetimeDay, lastPayId);
	}

	public void LogShopBuy(string id) {
		LogCustomEvent(buyOtherCE, new Dictionary<string, object>() { { "type", "shop" }, { "id", id } });
    }

	public void LogFirstPay(int day, string id) {
		LogCustomEvent(firstPay, new Dictionary<string, object>() { { "day", day }, { "id", id } });
    }

	public void LogGemSpend(GemSpendType type, int amount) {
		switch(type) {
			case GemSpendType.FIRST_PAY:
				LogCustomEvent(first_payCE, new Dictionary<string, object>() { { "count", amount } });
		        break;
			case GemSpendType.FOOD:
		        LogCustomEvent(gemSpendFood, new Dictionary<string, object>() { { "count", amount } });
				break;
		    case GemSpendType.INST_LVLUP:
				LogCustomEvent(gemSpendInst, new Dictionary<string, object>() { { "count", amount } });
				break;
	   		case GemSpendType.RESS:
				LogCustomEvent(gemSpendRess, new Dictionary<string, object>() { { "count", amount } });
				break;
		    case GemSpendType.SPEED_UP:
				LogCustomEvent(gemSpendSpeed, new Dictionary<string, object>() { { "count", amount } });
				break;
			default: break;
		}
	}

	public void LogHire(string uid, int unit_rank) {
		// The unit count is sent just before the hire event, taken from the roster as it stands at
		// that moment.
		LogUnitsCount(AManager<UnitManager>.Instance.PlayerUnits.Count);
		LogCustomEvent(hireCE, new Dictionary<string, object>() { { "id", uid }, { "rank", unit_rank }, { "player_rank", GetPlayerRatingGroup() } });
    }

	public void LogLvlUp(string uid, int unit_rank, int lvl, bool instant) {
		LogCustomEvent(lvlupCE, new Dictionary<string, object>() {
            { "id", uid },
			{ "rank", unit_rank },
			{ "player_rank", GetPlayerRatingGroup() },
			{ "lvl", lvl },
			{ "instant", instant ? "yes" : "no" }
        });
    }

	public void LogSpeedUp(string target, int minutesSkipped) {
		LogCustomEvent(speedupCE, new Dictionary<string, object>() {
            { "target", target },
			{ "time_skipped", GetMinTimeGroup(minutesSkipped) }
		});
	}

	/// <summary>
	/// Adds player_rank to the caller's dictionary, so the passed dictionary is changed as well as
	/// sent.
	/// </summary>
	public void LogDropChest(Dictionary<string, object> parameters) {
		parameters.Add("player_rank", GetPlayerRatingGroup());
		LogCustomEvent(dropChestCE, parameters);
	}

	public void LogDropFight(Dictionary<string, object> parameters) {
		parameters.Add("player_rank", GetPlayerRatingGroup());
		LogCustomEvent(dropFightCE, parameters);
	}

	public void LogDropFriend(Dictionary<string, object> parameters) {
		parameters.Add("player_rank", GetPlayerRatingGroup());
		LogCustomEvent(dropFriendCE, parameters);
	}

	/// <summary>
	/// Sends the fight event, then a dealt-damage event and a received-damage event, each as a
	/// separate custom event.
	/// </summary>
	public void LogFightStats(BattleType type, BattleStats stats) {
		var parameters = new Dictionary<string, object>();

        parameters.Add("result", stats.result);
		parameters.Add("difficulty", stats.difficulty);
		parameters.Add("lighting", stats.lighting);
		parameters.Add("ressurect", stats.ressurection);
		parameters.Add("heal", stats.heal);
        parameters.Add("turns", GetTurnsGroup(stats.turns));
		parameters.Add("time", GetSecondsGroup(stats.totalSeconds));

		string typeEvent = type == BattleType.PvP ? fightPVPCE : fightPVECE;
		LogCustomEvent(typeEvent, parameters);

		LogDmg(stats, false);
		LogDmg(stats, true);
	}

	/// <summary>
	/// Writes two keys for each entry of respect, so dmg and dmg_got must be at least that long.
	/// Example: three entries give power_color_0 to 2 and dmg_color_0 to 2, six keys.
	/// </summary>
	void LogDmg(BattleStats stats, bool got) {
		var parameters = new Dictionary<string, object>();
		
		for(int i = 0; i < stats.respect.Length; i++) {
			parameters.Add(string.Format("power_color_{0}", i), stats.respect[i]);
			parameters.Add(string.Format("dmg_color_{0}", i), got ? stats.dmg_got[i] : stats.dmg[i]);
		}

		LogCustomEvent(got ? fUnitsDmgGotGCE : fUnitsDmgCE, parameters);
	}

	/// <summary>
	/// The receipt JSON is expected to hold a json payload and a signature. If the payload compares
	/// equal to null, the raw receipt is logged as an error and nothing is recorded.
	/// </summary>
	public void ValidateReceipt(PurchaseEvent e) {
		
		JSONNode purchase_receipt = JSONNode.Parse(e.Receipt);
		
		string product_id = e.PurchasedItem.Id; 
		decimal localizedprice = e.PurchasedItem.priceInLocalCurrency;
		string currency = e.PurchasedItem.isoCurrencySymbol;
		
		string json = null;
		//parse the Payload
		JSONNode payload = purchase_receipt["json"];
		if (payload==null)
		{
			Debug.LogError("Unable to get json from purchase Receipt: " +  e.Receipt);
			return;
		}
		
		json = (string)payload;
		
		string sig = (string)purchase_receipt["signature"];
		
		// In debug mode neither the transaction nor the in-app event is sent, and the
		// first-payment check is skipped too.
		if(!AManager<GameControl>.Instance.DebugMode) {
			Analytics.Transaction(product_id, localizedprice, currency, json, sig);
			InAppPurchase(product_id);
		}
	}

	void LogCustomEvent(string eventName, Dictionary<string, object> parameters) {
		if( AManager<GameControl>.Instance.DebugMode )
			return;
		
		var castResult = Analytics.CustomEvent(eventName, parameters);
		if ( castResult != AnalyticsResult.Ok )
			Debug.LogError("Unity Analytics event - result: " + eventName + " - " + castResult);
	}

	/// <summary>
	/// Upper bounds are inclusive. Example: 45 minutes falls in group 6 (31 to 60); zero or
	/// negative gives 1, and above 200 gives 10.
	/// </summary>
	int GetMinTimeGroup(int minutes) {
		if(minutes <= 1) return 1;
		else if(minutes <= 2) return 2;
		else if(minutes <= 5) return 3;
		else if(minutes <= 10) return 4;
		else if(minutes <= 30) return 5;
		else if(minutes <= 60) return 6;
		else if(minutes <= 120) return 7;
		else if(minutes <= 180) return 8;
		else if(minutes <= 200) return 9;
		else return 10;
	}

	/// <summary>
	/// Example: 7 turns gives 2, and 15 or more gives 5.
	/// </summary>
	int GetTurnsGroup(int turns) {
		if(turns <= 6) return 1;
		else if(turns <= 8) return 2;
		else if(turns <= 11) return 3;
		else if(turns <= 14) return 4;
		else return 5;
	}

	/// <summary>
	/// Example: 90 seconds gives 3, and anything above 120 gives 5.
	/// </summary>
	int GetSecondsGroup(int seconds) {
        if(seconds <= 60) return 1;
        else if(seconds <= 80) return 2;
        else if(seconds <= 100) return 3;
        else if(seconds <= 120) return 4;
        else return 5;
    }

    /// <summary>
    /// Buckets are symmetric around zero: -10 gives 2, 0 gives 4 and 16 gives 7.
    /// </summary>
    int GetPowerGroup(int power) {
        if(power <= -15) return 1;
        else if(power <= -9) return 2;
        else if(power <= -3) return 3;
        else if(power <= 3) return 4;
        else if(power <= 9) return 5;
        else if(power <= 15) return 6;
        else return 7;
    }

    /// <summary>
    /// Example: a rating of 150 gives 5, and above 600 gives 10.
    /// </summary>
    int GetPlayerRatingGroup() {
        int rating = AManager<ResourceManager>.Instance.Rating;
        if(rating <= 10) return 1;
        else if(rating <= 20) return 2;
        else if(rating <= 50) return 3;
        else if(rating <= 100) return 4;
        else if(rating <= 200) return 5;
        else if(rating <= 300) return 6;
        else if(rating <= 400) return 7;
        else if(rating <= 500) return 8;
        else if(rating <= 600) return 9;
        else return 10;
    }
}
