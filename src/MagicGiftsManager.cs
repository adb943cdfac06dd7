/*
 * Tracks, per friend id, when a magic gift can next be sent to or received from that friend, and
 * keeps both lists stored through PersistenceManager. Awake loads the stored entries and drops
 * expired ones. Adding a friend sets their date to the next midnight and writes it at the next
 * storage index. It can also start a coroutine that runs while VillageScene is loaded, checks
 * every second for expired entries, removes them, rewrites storage and refreshes the create-magic
 * badge.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

public class MagicGiftsManager : MonoBehaviour {

    public static int NUM_HOURS_BEFORE_SEND_RECEIVE_AGAIN = 24;
    public static int MAX_NUM_GIFTS_CAN_RECEIVE_PER_DAY = 100;

    //key - userId. value - date when possible to recieve again
    private Dictionary<string, DateTime> notAvailableFriendsToSend;
    private Dictionary<string, DateTime> notAvailableFriendsToReceived;

    /// <summary>
    /// Next storage slot for a single send or receive record; after a load or a full rewrite it
    /// equals the entry count.
    /// </summary>
    private int currentIndGiftSended;
    private int currentIndGiftReceived;

    public Dictionary<string, DateTime> NotAvailableFriendsToSend {
        get {
            return notAvailableFriendsToSend;
        }
    }

    public Dictionary<string, DateTime> NotAvailableFriendsToReceived {
        get {
            return notAvailableFriendsToReceived;
        }
    }

    void Awake() {
        notAvailableFriendsToSend = AManager<PersistenceManager>.Instance.GetAllMagicGiftSendInfos();
        notAvailableFriendsToReceived = AManager<PersistenceManager>.Instance.GetAllMagicGiftReceiveInfos();
        // The next entries go after the loaded ones.
        currentIndGiftSended = notAvailableFriendsToSend.Count;
        currentIndGiftReceived = notAvailableFriendsToReceived.Count;
        RemoveCompletedDatesForSend();
        RemoveCompletedDatesForReceive();
    }

    //add friend we just sended gift today
    public void AddFriendGiftSendedToday(string userId, bool isStartCheck = true) {
        // Tomorrow at local midnight: a gift sent at 15:30 frees that friend at 00:00 the next
        // day, however late it was sent.
        DateTime dateWillBeAvailable = DateWillBeAvailable();

        if (notAvailableFriendsToSend.ContainsKey(userId)) {
            notAvailableFriendsToSend[userId] = dateWillBeAvailable;
        }
        else {
            notAvailableFriendsToSend.Add(userId, dateWillBeAvailable);
        }
        // Only this one record is written here; the whole dictionary is rewritten only when
        // entries expire.
        AManager<PersistenceManager>.Instance.SetMagicGiftSendInfo(currentIndGiftSended, userId, dateWillBeAvailable);
        currentIndGiftSended++;

        if (isStartCheck) {
            TryCheckSendedGiftsCompletion();
        }
    }

    //add friend we just received gift from today (user not online when sended gift)
    public void AddFriendGiftReceivedToday(string userId, bool isStartCheck = true) {
        DateTime dateWillBeAvailable = DateWillBeAvailable();

        if (notAvailableFriendsToReceived.ContainsKey(userId)) {
            notAvailableFriendsToReceived[userId] = dateWillBeAvailable;
        }
        else {
            notAvailableFriendsToReceived.Add(userId, dateWillBeAvailable);
        }
        AManager<PersistenceManager>.Instance.SetMagicGiftReceiveInfo(currentIndGiftReceived, userId, dateWillBeAvailable);
        currentIndGiftReceived++;

        if (isStartCheck) {
            TryCheckReceivedGiftsCompletion();
        }

    }

    public void TryCheckSendedGiftsCompletion() {
        //has date when it will be available again
        if (notAvailableFriendsToSend.Count > 0) {
            // StopCoroutine with a name stops only coroutines started by name, which is why both
            // calls use the string form; restarting leaves a single checker running.
            StopCoroutine("CheckFriendsGiftSendAvailable"); //kill if its running currently
            StartCoroutine("CheckFriendsGiftSendAvailable");//and start again
        }
    }

    public void TryCheckReceivedGiftsCompletion() {
        //has date when it will be available again
        if (notAvailableFriendsToReceived.Count > 0) {
            StopCoroutine("CheckFriendsGiftReceiveAvailable"); //kill if its running currently
            StartCoroutine("CheckFriendsGiftReceiveAvailable");//and start again
        }
    }

    public bool RemoveCompletedDatesForSend() {
        bool changed = RemoveCompletedDates(notAvailableFriendsToSend);
        if (changed) {
            // After removals, the stored list is replaced as a whole and the index restarts at the
            // new count, so new records follow the surviving ones.
            AManager<PersistenceManager>.Instance.SetAllMagicGiftSendInfos(notAvailableFriendsToSend);
            currentIndGiftSended = notAvailableFriendsToSend.Count;
        }

        return changed;
    }

    public bool RemoveCompletedDatesForReceive() {
        bool changed = RemoveCompletedDates(notAvailableFriendsToReceived);
        if (changed) {
            AManager<PersistenceManager>.Instance.SetAllMagicGiftReceiveInfos(notAvailableFriendsToReceived);
            currentIndGiftReceived = notAvailableFriendsToReceived.Count;
        }

        return changed;
    }

    IEnumerator CheckFriendsGiftSendAvailable() {
        // The loop ends when nothing is pending or another scene is active; after that, it stays
        // stopped until a TryCheck method runs again.
        while (notAvailableFriendsToSend.Count > 0 && Application.loadedLevelName.Equals("VillageScene")) {
            if (RemoveCompletedDatesForSend()) {
                AManager<GameControl>.Instance.UpdateCreateMagicBadgeNumber();
            }
            // Polling once per second means an entry is removed within about a second after its
            // date passes.
            yield return new WaitForSeconds(1);
        }
    }

    IEnumerator CheckFriendsGiftReceiveAvailable() {
        while (notAvailableFriendsToReceived.Count > 0 && Application.loadedLevelName.Equals("VillageScene")) {
            if (RemoveCompletedDatesForReceive()) {
                AManager<GameControl>.Instance.UpdateCreateMagicBadgeNumber();
            }
            yield return new WaitForSeconds(1);
        }
    }

    bool RemoveCompletedDates(Dictionary<string, DateTime> idsWithDates) {

        if (idsWithDates.Count == 0) {
            return false; //nothing changed
        }

        // Expired keys are collected first, because removing from a Dictionary while enumerating
        // it throws.
        List<string> fIdsToRemove = CheckFinished(idsWithDates);

        foreach (string fIdToRemove in fIdsToRemove) {
            idsWithDates.Remove(fIdToRemove);
        }

        if (fIdsToRemove.Count > 0) {
            return true;
        }

        return false;
    }

    List<string> CheckFinished(Dictionary<string, DateTime> friendsToCheck) {
        // An entry counts as finished when its date is at or before DateTime.Now.
        return friendsToCheck
            .Where(kv => kv.Value.CompareTo(DateTime.Now) <= 0)
            .Select(kv => kv.Key)
            .ToList();
    }

    DateTime DateWillBeAvailable() {
        return DateTime.Today.AddDays(1);
    }

    /// <summary>
    /// Builds a new dictionary holding the same ids and dates.
    /// </summary>
    Dictionary<string, DateTime> CopyIdsWithDates(Dictionary<string, DateTime> needCopy) {

        Dictionary<string, DateTime> copy = new Dictionary<string, DateTime>();

        foreach (string userId in needCopy.Keys) {
            DateTime date = needCopy[userId];
            copy.Add(userId, date);
        }

        return copy;
    }

}
