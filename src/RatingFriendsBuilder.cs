/*
 * Builds a leaderboard of the player's Facebook friends. When the player is logged in, the friend
 * list is fetched and the player is added to it. The server is then asked for ratings of all those
 * ids, and friends with no returned rating are dropped. The rest are sorted and shown by a
 * coroutine. When the player is not logged in, or no friends or ratings come back, a panel with a
 * login or invite button is shown instead. allFriendsList is shared between the friend callback
 * and the rating callback, so it must still hold this request's friends when the rating response
 * arrives.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Battlehub.Utils;
using System.Linq;
using SimpleJSON;
using UnityEngine.UI;

public class RatingFriendsBuilder : RatingEntriesBuilder
{

	public GameObject notLoggedInPanel;
	public GameObject noFriendsPanel;
	public Transform fbButtonFromNotLoggedInPanel;
	public Transform fbButtonFromNoFriendsPanel;
	public List<FBUserInfo> allFriendsList;

	protected override void RequestRating()
	{
		// Both message panels are hidden first, so a repeated request never leaves a stale one
		// visible beside the results.
		notLoggedInPanel.SetActive(false);
		noFriendsPanel.SetActive(false);

		if (AManager<SocialManager>.Instance.FBIsLoggedIn())
			AManager<SocialManager>.Instance.GetFBFriends(FriendsReturned);
		else
		{
			noRatingPanel.SetActive(false);
			notLoggedInPanel.SetActive(true);
			notLoggedInPanel.transform.Find("ConnectToFBLabel").GetComponent<Text>().text = AManager<LocaleManager>.Instance.Text(Txt.STR_RAT_TEXT_1);
			SetupFacebookButton();
		}
	}

	/// <summary>
	/// Listeners are removed before each new one is added, so calling this again does not stack
	/// handlers. With both flags false, both Facebook buttons are hidden.
	/// </summary>
	protected void SetupFacebookButton(bool isForLogin = true, bool isForInviteFriends = false)
	{
		if (isForLogin)
		{
			fbButtonFromNotLoggedInPanel.GetComponent<Button>().onClick.RemoveAllListeners();
			fbButtonFromNotLoggedInPanel.GetComponent<Button>().onClick.AddListener(delegate
				{
					AManager<SocialManager>.Instance.FBLogin(delegate(FBLoginResult loginResult)
					{
						if (loginResult == FBLoginResult.SUCCESS)
						{
							// After a successful login the rating is requested again, and this
							// time it takes the logged-in branch.
							noRatingPanel.SetActive(true);
							RequestRating();
							FBFirstLoginStickerView.HideInScene();
						}
					});
				});
			fbButtonFromNotLoggedInPanel.GetComponentInChildren<Text>().text = AManager<LocaleManager>.Instance.Text(Txt.STR_FB_LOGIN);
		}
		else if (isForInviteFriends)
		{
			fbButtonFromNoFriendsPanel.GetComponent<Button>().onClick.RemoveAllListeners();
			fbButtonFromNoFriendsPanel.GetComponent<Button>().onClick.AddListener(delegate
				{
					AManager<SocialManager>.Instance.InviteFriends();
				});
			fbButtonFromNoFriendsPanel.GetComponentInChildren<Text>().text = AManager<LocaleManager>.Instance.Text(Txt.STR_FB_INVITE_FRIENDS_BUTTON);
		}
		else
		{
			fbButtonFromNotLoggedInPanel.gameObject.SetActive(false);
			fbButtonFromNoFriendsPanel.gameObject.SetActive(false);
		}
	}

	protected void FriendsReturned(Dictionary<string, FBUserInfo> friends)
	{
		if (friends == null || friends.Count == 0)
		{
			SetupInviteFriendsContent();
			return;
		}

		allFriendsList = friends.Values.ToList();
		AManager<SocialManager>.Instance.GetPlayerInfo(delegate(FBUserInfo playerInfo)
			{
				// The player is taken out if already among the friends and then appended, so they
				// appear exactly once, at the end. For example, friends A and B with player B give
				// [A, B].
				if (allFriendsList.Exists(x => x.Id == playerInfo.Id))
					allFriendsList.RemoveAt(allFriendsList.FindIndex(x => x.Id == playerInfo.Id));
				allFriendsList.Add(playerInfo);
				string[] ids = new string[allFriendsList.Count];
				for (var i = 0; i < ids.Length; i++)
					ids[i] = allFriendsList[i].Id;
				AManager<ServerManager>.Instance.GetFriendsRating(ids, OnFriendsRating);
			});
	}
	
	protected virtual void SetupInviteFriendsContent()
	{
		noRatingPanel.SetActive(false);
		noFriendsPanel.SetActive(true);
		noFriendsPanel.transform.Find("InviteFriendsLabel").GetComponent<Text>().text = AManager<LocaleManager>.Instance.Text(Txt.STR_FB_NO_FRIENDS);
		SetupFacebookButton(false, true);
	}

	private void OnFriendsRating(JSONNode response, string error)
	{
		// Cleared on every response, failed ones included.
		requesting = false;
		if (error != null)
		{
			Utils.LogWarning(response + "\n" + error);
			noRatingPanel.SetActive(false);
			return;
		}

		// A response that arrives after the view was hidden is dropped.
		if (!gameObject.activeSelf)
			return;

		List<RatingEntry> ratingEntries = RatingEntry.CreateList(response["response"].ToString(), Constants.UI.MAX_RATING_ENTRIES);
		if (ratingEntries == null || ratingEntries.Count == 0)
		{
			SetupInviteFriendsContent();
			return;
		}
		// Each friend left gets the rating of their entry as Score, which the sort orders by and
		// FillData shows.
		RemoveNotFoundFriends(allFriendsList, ratingEntries);

		allFriendsList.Sort();
		StartCoroutine(FillData(allFriendsList, ratingEntries));
	}

	private void RemoveNotFoundFriends(List<FBUserInfo> friendsList, List<RatingEntry> ratingEntries)
	{
		// Walks backwards so RemoveAt does not shift entries not yet visited. If several entries
		// share a socialId, the last one's rating is kept; a friend with no entry is removed.
		for (var i = friendsList.Count - 1; i >= 0; i--)
		{
			bool found = false;
			foreach (var rating in ratingEntries)
				if (friendsList[i].Id == rating.socialId)
				{
					found = true;
					friendsList[i].Score = rating.rating;
				}
			if (!found)
				friendsList.RemoveAt(i);
		}
	}

	protected virtual IEnumerator FillData(List<FBUserInfo> friends, List<RatingEntry> ratingEntries = null)
	{
		container.ClearViewList();
		// Views are read back below with GetComponentsInChildren and matched to friends by index,
		// so view i must belong to friends[i]. Positions are numbered from 1.
		yield return null;

		container.CreateViewList<FBUnitView, FBUserInfo>(viewPrefab, friends);
		var views = container.GetComponentsInChildren<FBUnitView>();
		for (var i = 0; i < views.Length; i++)
		{
			FBUnitView ratingView = views[i];
			ratingView.SetNumber(i + 1);
			ratingView.SetRating(friends[i].Score);
		}

		noRatingPanel.SetActive(false);
	}
}
