/*
 * Shows a Facebook friends list for sending or receiving magic gifts, depending on builderType,
 * built on the rating list base class. RequestRating fetches friends through SocialManager and
 * passes them to FriendsReturned, which keeps the full list in allFriendsList. It then filters out
 * friends still on cooldown into friendsOnScreen and draws them with FillData. A once-per-second
 * coroutine watches cooldown end times and redraws when any expire. GiftCallback handles a row's
 * button: it sends or receives one gift, then refilters and redraws the list, or shows an all-done
 * panel when nothing is left.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class FriendGiftsEntriesBuilder : RatingFriendsBuilder
{
    /// <summary>
    /// Chooses the branch taken in nearly every method: SEND lists friends a gift can go to,
    /// RECEIVE lists friends with gifts waiting.
    /// </summary>
    public enum FriendGiftsBuilderType
    {
        SEND = 0,
        RECEIVE = 1,
    }

    public Text upperPanelLabel1;
    public Text upperPanelLabel2;
    /// <summary>
    /// Optional; every use is null-checked, so a builder without a receive timer still works.
    /// </summary>
    public GameObject giftReceiveTimerPanel;
    public GameObject timerImage;
    public FriendGiftsBuilderType builderType;
    public FBGiftsController controller;
    /// <summary>
    /// The part of allFriendsList that passed RemoveCompletedFriends, i.e. the rows currently
    /// drawn; rebuilt after every gift and cooldown expiry.
    /// </summary>
    public List<FBUserInfo> friendsOnScreen;

    /// <summary>
    /// Hides every status panel first so only the outcome of this request stays visible.
    /// </summary>
    protected override void RequestRating()
    {
        notLoggedInPanel.SetActive(false);
        noFriendsPanel.SetActive(false);
        if (giftReceiveTimerPanel != null)
            giftReceiveTimerPanel.SetActive(false);
        if (AManager<SocialManager>.Instance.FBIsLoggedIn())
        {
            if (builderType == FriendGiftsBuilderType.RECEIVE)
            {
                // Once the number of friends already received from today reaches the daily
                // maximum, the list is skipped and only the timer panel is shown.
                if (AManager<SocialManager>.Instance.NotAvailableFriendsToReceived().Count >= MagicGiftsManager.MAX_NUM_GIFTS_CAN_RECEIVE_PER_DAY)
                {
                    SetupAllGiftsReceived();
                    return;
                }
                AManager<SocialManager>.Instance.GetFriendsWithGifts(FriendsReturned);
            }
            else
            {
                AManager<SocialManager>.Instance.GetFBFriends(delegate (Dictionary<string, FBUserInfo> friends)
                {
                    if (friends == null)
                    {
                        FriendsReturned(null);
                        return;
                    }
                    // Drops the player's own id from the friends map so they are never offered as
                    // a gift target.
                    friends.Remove(FB.UserId);
                    FriendsReturned(friends.Values.ToList());
                }
                );
            }
        }
        else
        {
            noRatingPanel.SetActive(false);
            notLoggedInPanel.SetActive(true);
            // Not logged in: shows the connect prompt and sets the Facebook button to its login
            // mode.
            notLoggedInPanel.transform.Find("ConnectToFBLabel").
                GetComponent<Text>().text = AManager<LocaleManager>.Instance.Text(Txt.STR_MAGIC_FB_NO_LOGGED_IN);
            SetupFacebookButton(true, false);
        }
    }

    /// <summary>
    /// Shown when the friend query returned nothing; the label text depends on the mode.
    /// </summary>
    protected override void SetupInviteFriendsContent()
    {
        noRatingPanel.SetActive(false);
        noFriendsPanel.SetActive(true);
        controller.ShowOnlyInfoPanel();
        if (builderType == FriendGiftsBuilderType.SEND)
        {
            noFriendsPanel.transform.Find("InviteFriendsLabel").
                GetComponent<Text>().
                text = AManager<LocaleManager>.Instance.Text(Txt.STR_MAGIC_SEND_NO_FRIENDS);
        }
        else
        {
            noFriendsPanel.transform.Find("InviteFriendsLabel").
                GetComponent<Text>().
                text = AManager<LocaleManager>.Instance.Text(Txt.STR_MAGIC_RECEIVE_NO_RESULTS);
        }
        SetupFacebookButton(false, true);
    }

    public void SetupAllGiftsSended()
    {
        noRatingPanel.SetActive(false);
        noFriendsPanel.SetActive(true);
        controller.ShowOnlyInfoPanel();
        noFriendsPanel.transform.Find("InviteFriendsLabel").
            GetComponent<Text>().
            text = AManager<LocaleManager>.Instance.Text(Txt.STR_MAGIC_SEND_ALL_SENDED);
        SetupFacebookButton(false, true);
    }

    /// <summary>
    /// Shows the receive countdown panel instead of a list; unlike SetupAllGiftsSended it leaves
    /// noFriendsPanel hidden.
    /// </summary>
    public void SetupAllGiftsReceived()
    {
        noRatingPanel.SetActive(false);
        noFriendsPanel.SetActive(false);
        if (giftReceiveTimerPanel != null)
            giftReceiveTimerPanel.SetActive(true);
        controller.ShowOnlyInfoPanel();
    }

    /// <summary>
    /// Returns copies of friends minus those on cooldown for the given mode, so the input list is
    /// never changed. Expired cooldown dates are purged first, so a friend whose wait ended is
    /// kept. The ids to drop are consumed as they match, scanning from the end, so with ids [a, b,
    /// a] and a on cooldown only the last a is removed and the first stays.
    /// </summary>
    public List<FBUserInfo> RemoveCompletedFriends(FriendGiftsBuilderType type, List<FBUserInfo> friends)
    {
        List<string> friendsToRemove = new List<string>();
        if (type == FriendGiftsBuilderType.SEND)
        {
            AManager<SocialManager>.Instance.RemoveCompletedDatesForSend();
            friendsToRemove = AManager<SocialManager>.Instance.NotAvailableFriendsToSend().Keys.ToList();
        }
        else
        {
            AManager<SocialManager>.Instance.RemoveCompletedDatesForReceive();
            friendsToRemove = AManager<SocialManager>.Instance.NotAvailableFriendsToReceived().Keys.ToList();
        }
        List<FBUserInfo> friendsToReturn = new List<FBUserInfo>();
        foreach (FBUserInfo friend in friends)
        {
            friendsToReturn.Add(FBUserInfo.Copy(friend));
        }
        for (int i = friendsToReturn.Count - 1; i >= 0; i--)
        {
            if (friendsToRemove.Remove(friendsToReturn[i].Id))
            {
                friendsToReturn.RemoveAt(i);
            }
        }
        return friendsToReturn;
    }

    /// <summary>
    /// Starts the cooldown watcher only if some friend is waiting; each call starts a new
    /// coroutine.
    /// </summary>
    public void StartCheckForAvailableFriends()
    {
        Dictionary<string, DateTime> waitedFriends = null;
        if (builderType == FriendGiftsBuilderType.SEND)
        {
            waitedFriends = AManager<SocialManager>.Instance.NotAvailableFriendsToSend();
        }
        else
        {
            waitedFriends = AManager<SocialManager>.Instance.NotAvailableFriendsToReceived();
        }
        if (waitedFriends.Count > 0)
        {
            StartCoroutine(CheckForAvailableFriends(waitedFriends));
        }
    }

    /// <summary>
    /// Polls once per second while the builder is active in the hierarchy. Each friend whose end
    /// time is at or before DateTime.Now is dropped from the local id list. Any such drop triggers
    /// one refilter of allFriendsList and a redraw. The loop ends when no ids are left or the
    /// object is deactivated.
    /// </summary>
    private IEnumerator CheckForAvailableFriends(Dictionary<string, DateTime> waitedFriends)
    {
        var friendIds = waitedFriends.Keys.ToList();
        bool isAvailableFriendFound = false;
        while (friendIds.Count > 0 && gameObject.activeInHierarchy)
        {
            isAvailableFriendFound = false;
            for (int i = friendIds.Count - 1; i >= 0; i--)
            {                
                if (waitedFriends[friendIds[i]].CompareTo(DateTime.Now) <= 0)
                {
                    isAvailableFriendFound = true;
                    friendIds.RemoveAt(i);
                }
            }
            if (isAvailableFriendFound)
            {
                friendsOnScreen = RemoveCompletedFriends(builderType, allFriendsList);
                StartCoroutine(FillData(friendsOnScreen));
            }
            yield return new WaitForSeconds(1);
        }
    }

    /// <summary>
    /// Entry point for friend query results: null or empty shows the invite panel. Otherwise the
    /// full list is stored, filtered, the cooldown watcher started, and either the list is drawn or
    /// the all-sent or all-received panel is shown.
    /// </summary>
    protected void FriendsReturned(List<FBUserInfo> friends)
    {
        if (friends == null || friends.Count == 0)
        {
            SetupInviteFriendsContent();
        }
        else
        {
            allFriendsList = friends;
            friendsOnScreen = RemoveCompletedFriends(builderType, friends);
            StartCheckForAvailableFriends();
            if (friendsOnScreen.Count > 0)
            {
                StartCoroutine(FillData(friendsOnScreen));
            }
            else
            {
                if (builderType == FriendGiftsBuilderType.SEND)
                {
                    SetupAllGiftsSended();
                }
                else
                {
                    SetupAllGiftsReceived();
                }
            }
        }
    }

    /// <summary>
    /// Redraws the given list as is, without filtering it through RemoveCompletedFriends.
    /// </summary>
    public void RedrawTable(List<FBUserInfo> friends)
    {
        StartCoroutine(FillData(friends, null));
    }

    /// <summary>
    /// True only in RECEIVE mode and only if some drawn friend's id is among those on a receive
    /// cooldown.
    /// </summary>
    private bool IsChangeUpperPanelToTimer(List<FBUserInfo> friendsDrawn)
    {
        if (builderType != FriendGiftsBuilderType.RECEIVE)
        {
            return false;
        }
        var friendsWaitedGifts = AManager<SocialManager>.Instance.NotAvailableFriendsToReceived().Keys.ToList();
        foreach (var friend in friendsDrawn)
        {
            foreach (var waitedFriend in friendsWaitedGifts)
            {
                if (waitedFriend == friend.Id)
                    return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Counts distinct ids with a linear Contains check, e.g. ids [a, b, a] give 2.
    /// </summary>
    static int NumUniqueIds(List<FBUserInfo> friends)
    {
        var ids = new List<string>();
        foreach(var friend in friends)
        {
            if (!ids.Contains(friend.Id))
            {
                ids.Add(friend.Id);
            }
        }
        return ids.Count;
    }

    /// <summary>
    /// Writes "waiting/total" to the upper label. In SEND mode total is rows shown plus friends on
    /// cooldown, e.g. 5 shown and 3 waiting give "3/8". In RECEIVE mode rows are counted by unique
    /// id, since one friend can appear more than once.
    /// </summary>
    private void SetupUpperPaneNumFriendslabel(FriendGiftsBuilderType type)
    {
        int allFriendsNum = friendsOnScreen.Count;
        int notAvailableFriendsNum = 0;
        if (type == FriendGiftsBuilderType.SEND)
        {
            allFriendsNum += AManager<SocialManager>.Instance.NotAvailableFriendsToSend().Count;
            notAvailableFriendsNum = AManager<SocialManager>.Instance.NotAvailableFriendsToSend().Count;
        }
        else
        {
            allFriendsNum = NumUniqueIds(friendsOnScreen) + AManager<SocialManager>.Instance.NotAvailableFriendsToReceived().Count;
            notAvailableFriendsNum = AManager<SocialManager>.Instance.NotAvailableFriendsToReceived().Count;
        }
        upperPanelLabel2.text = notAvailableFriendsNum + "/" + allFriendsNum;
    }

    /// <summary>
    /// Hides the status panels, updates the counter, clears the list, waits one frame, then builds
    /// one FBUnitGiftView per friend. Each row's gift button is set to send mode or receive mode,
    /// and every button reports to GiftCallback.
    /// </summary>
    protected override IEnumerator FillData(List<FBUserInfo> friends, List<RatingEntry> ratingEntries = null)
    {
        notLoggedInPanel.SetActive(false);
        noFriendsPanel.SetActive(false);
        if (giftReceiveTimerPanel != null)
            giftReceiveTimerPanel.SetActive(false);

        SetupUpperPaneNumFriendslabel(builderType);
        controller.SwitchBottomAndUpPanels(true);
        container.ClearViewList();
        yield return null;
        container.CreateViewList<FBUnitGiftView, FBUserInfo>(viewPrefab, friends);
        FBUnitGiftView[] viewList = container.GetComponentsInChildren<FBUnitGiftView>();
        foreach (var listItem in viewList)
        {
            if (builderType == FriendGiftsBuilderType.SEND)
            {
                listItem.SetGiftButton(true, GiftCallback);
            }
            else
            {
                listItem.SetGiftButton(false, GiftCallback);
            }
        }
        noRatingPanel.SetActive(false);
    }

    /// <summary>
    /// Refilters from allFriendsList, so it depends on FriendsReturned having stored that list.
    /// </summary>
    public void UpdateFriendsOnScreenVariable()
    {
        friendsOnScreen = RemoveCompletedFriends(builderType, allFriendsList);
    }

    /// <summary>
    /// Handles a row's gift button. SEND is asynchronous and acts only when the send callback
    /// reports success. RECEIVE is immediate: a non-null result from ReceiveGifts grants one magic
    /// gift drop, and anything else shows the limit message.
    /// </summary>
    private void GiftCallback(FBUserInfo fbUser, FBUnitGiftView viewClicked)
    {
        if (builderType == FriendGiftsBuilderType.SEND)
        {
            AManager<SocialManager>.Instance.SendGifts(new[] { fbUser.Id } , FBOGObjectType.MAGIC_GIFT, (bool isSended) => {
                if (isSended)
                {
                    // Recorded first, so the send counts even if the panel closed meanwhile, and the
                    // filter below sees it.
                    AManager<SocialManager>.Instance.AddFriendGiftSendedToday(fbUser.Id);
                    // Unity's overloaded equality makes a destroyed builder compare equal to null,
                    // so all UI work below is skipped once the panel is gone.
                    if (this == null)
                        return;
                    // Hides the clicked row at once, if the list still shows it (it may be being
                    // redrawn). The list is then filtered and redrawn below.
                    FBUnitGiftView viewSended = FindFBUnitGiftView(fbUser.Id);
                    if (viewSended != null)
                        viewSended.gameObject.SetActive(false);
                    UpdateFriendsOnScreenVariable();
                    StartCheckForAvailableFriends();
                    if (friendsOnScreen.Count == 0)
                    {
                        SetupAllGiftsSended();
                    }
                    else
                    {
                        StartCoroutine(FillData(friendsOnScreen));
                    }
                }
                
            });
        }
        else
        {
            if (AManager<SocialManager>.Instance.ReceiveGifts(new List<FBUserInfo>() { fbUser }) != null)
            {
                var resources = AManager<ResourceManager>.Instance.DropMagicGifts(1);
                AManager<ResourceManager>.Instance.AddRes(resources);
                AManager<UIManager>.Instance.ShowMagicGiftReceived(resources);
                UpdateFriendsOnScreenVariable();
                if (builderType == FriendGiftsBuilderType.RECEIVE)
                {
                    // The filtered list becomes the new full list, so friends just received from
                    // stay out of later refilters.
                    allFriendsList = friendsOnScreen;
                }
                if (friendsOnScreen.Count == 0)
                {
                    SetupAllGiftsReceived();
                    controller.HideAllEntryViews();
                }
                else
                {
                    StartCoroutine(FillData(friendsOnScreen));
                }
                // Restarts the watcher so the new cooldown from this gift is tracked.
                StartCheckForAvailableFriends();
            }
            else
            {
                AManager<UIManager>.Instance.ShowSendMagicGiftLimitReached();
            }
        }
    }

    /// <summary>
    /// Returns the first row whose user id matches, and also its request id when one is given; null
    /// if none match.
    /// </summary>
    FBUnitGiftView FindFBUnitGiftView(string userId, string requestId = null)
    {
        FBUnitGiftView[] unitGiftViews = container.GetComponentsInChildren<FBUnitGiftView>();
        foreach (var unitGiftView in unitGiftViews)
        {
            if (unitGiftView.UserId == userId)
            {
                if (requestId == null || unitGiftView.RequestId == requestId)
                    return unitGiftView;
            }
        }
        return null;
    }

    /// <summary>
    /// Called by MagicGiftReceiveTimer when its countdown reaches zero: refilters and either
    /// redraws or shows the all-done panel again.
    /// </summary>
    public void SomeFriendsBecomeAvailable()
    {
        friendsOnScreen = RemoveCompletedFriends(builderType, allFriendsList);
        if (friendsOnScreen.Count > 0)
        {
            StartCoroutine(FillData(friendsOnScreen));
        }
        else
        {
            if (builderType == FriendGiftsBuilderType.SEND)
            {
                SetupAllGiftsSended();
            }
            else
            {
                SetupAllGiftsReceived();
            }
        }
    }

    /// <summary>
    /// RECEIVE mode only: clears the counter, sets a localized caption, and starts the countdown
    /// coroutine by name.
    /// </summary>
    void ChangeUpPanelToTimer()
    {
        if (builderType != FriendGiftsBuilderType.RECEIVE)
            return;
        upperPanelLabel2.text = string.Empty;
        if (AManager<PersistenceManager>.Instance.Language == SystemLanguage.Russian)
        {
            upperPanelLabel1.text = "Принять подарки можно через:";
        }
        else
        {
            upperPanelLabel1.text = "Gifts can be accepted after:";
        }

        StartCoroutine("TimerTickUpper");
    }

    /// <summary>
    /// Counts down to the earliest receive cooldown end after purging expired ones. The label
    /// updates every second, and when the time passes the controller is asked to restore the upper
    /// label.
    /// </summary>
    IEnumerator TimerTickUpper()
    {
        timerImage.SetActive(true);
        AManager<SocialManager>.Instance.RemoveCompletedDatesForReceive();
        var giftsTimes = AManager<SocialManager>.Instance.NotAvailableFriendsToReceived().Values.ToList();
        var nearestTime = giftsTimes[0];
        foreach (var time in giftsTimes)
        {
            if (nearestTime.CompareTo(time) > 0)
                nearestTime = time;
        }
        while (true)
        {
            TimeSpan ts = nearestTime - DateTime.Now;
            if (ts.TotalSeconds <= 0)
            {
                controller.UpdateUpperPanelLabel();
                break;
            }

            upperPanelLabel2.text = Utils.TimeToStringClamp(ts);
            yield return new WaitForSeconds(1);
        }
        timerImage.SetActive(false);
    }
}
