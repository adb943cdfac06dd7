/*
 * Wraps the Facebook SDK for a Unity game: it handles initialization, login, permission checks,
 * Open Graph sharing, friend lists and avatars, invites, gifts, game requests and page likes. Most
 * permission-gated calls first refresh the granted list through GetPermissions. They then either
 * act, or store a retry in actionAfterLogin and call Login for the missing permission. After a
 * successful login, GetPermissionsCallback runs that retry once. Each kind of request keeps its
 * caller's callback in a single field, so a second call made before the first answers replaces the
 * first callback. Sharing creates an Open Graph object through the game server and then posts an
 * action through the Graph API.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Facebook;
using Facebook.MiniJSON;
using SimpleJSON;

public class FBManager : MonoBehaviour {

	#region Variables
	// Object Properties
	private const string APP_FB_NAMESPACE = "angoria";

	/// <summary>
	/// Base for Open Graph image URLs. Awake overwrites it, so this initial value is only used
	/// before Awake runs.
	/// </summary>
	private string IMAGES_SERVER_URL = "http://origin.test.game.example/fbog/";

	/// <summary>
	/// Retry limit for failed Open Graph object creation, counted by currentTryCall in
	/// CreateOGObjectCallback.
	/// </summary>
	private const int NUM_TRY_CALLS_MAX = 5;

	// Callbacks
	private Action<FBLoginResult> loginCallback = null;
	private Action<Dictionary<string, FBUserInfo>> getFriendsCallback = null;
	private Action<Dictionary<string, FBUserInfo>> getFriendsAvatarsCallback = null;
	private UnityAction getPermissCallback = null;
	private UnityAction<Dictionary<string, object>> requestPlayerInfoCallback = null;
	private Action<bool> sendGiftCallback = null;
	private Action<string> createObjectCallback = null;
	private Action<string> createActionCallback = null;
	private UnityAction<List<FBUserInfo>> getAllGameRequestsCallback = null;

	// Object properties
	private List<string> permissions;
	/// <summary>
	/// One pending operation to repeat after a permission-asking login. GetPermissionsCallback runs
	/// it once and then clears it.
	/// </summary>
	private Action actionAfterLogin = null;
	private bool isLoggedin;
	private Dictionary<string, FBUserInfo> friends;
	private int currentTryCall;
	/// <summary>
	/// Re-issues the last Open Graph object request. Only PostToFeedOG sets it, and
	/// CreateOGObjectCallback uses it for retries.
	/// </summary>
	private Action actionCreateOGObject = null;
	/// <summary>
	/// Id of the last Open Graph object created. PostToFeedOG reuses it when isUsePrevObjectID is
	/// true.
	/// </summary>
	private string currentOGObjectId = null;
	private Action postToFeedCallback = null;

	/// <summary>
	/// Comma-separated permissions passed to the last Login call. GetPermissionsCallback reads it
	/// to decide whether the player granted any of them.
	/// </summary>
	private string askedPremissions = null;
	/// <summary>
	/// Set when a login grants none of the asked permissions. The next permission-gated call clears
	/// it and gives up instead of prompting again.
	/// </summary>
	private bool isCancelPermissionClicked = false;
	#endregion

	public event Action<FBLoginResult> loginFinish;

	private void Awake () {
		// Picks one of two image bases, depending on whether the API server URL contains "test".
		if (APIManager.DEFAULT_SERVER_URL.Contains("test")) {
			IMAGES_SERVER_URL = "http://origin.test.game.example/fbog/";
		} else {
			IMAGES_SERVER_URL = "http://origin.game.example/fbog/";
		}

		//setup variables
		permissions = new List<string>();
		actionAfterLogin = null;
		isLoggedin = false;
		friends = new Dictionary<string, FBUserInfo>();
		currentTryCall = 0;
		currentOGObjectId = null;
		askedPremissions = null;
		isCancelPermissionClicked = false;

		//Setup callbacks
		getPermissCallback = null;
		requestPlayerInfoCallback = null;
		getFriendsCallback = null;
		getFriendsAvatarsCallback = null;
		sendGiftCallback = null;
		createObjectCallback = null;
		createActionCallback = null;
	}

	/// <summary>
	/// Starts the SDK once. If it is already initialized and the SDK reports a logged-in user, runs
	/// the same steps as OnFBInitComplete without waiting for an init callback.
	/// </summary>
	public void FBInit () {
		if (!FB.IsInitialized) {
			// Initialize the Facebook SDK
			FB.Init(OnFBInitComplete, OnHideUnity, null);
		} else if (FB.IsLoggedIn) {
			isLoggedin = true;
			AManager<PersistenceManager>.Instance.SocialFBUserID = FB.UserId;
			GetPermissions(() => {
				AManager<SocialManager>.Instance.TryCheckMagicGiftsAvailability();
				AManager<GameControl>.Instance.UpdateCreateMagicBadgeNumber();
			});
		}
	}
	
	private void OnFBInitComplete () {
		Utils.Log("[FBManager] FB.Init completed.");

		FB.ActivateApp();

		// Restores a session already logged in at init. The saved user id and permissions are
		// refreshed, then gift availability and the badge count are updated.
		if (FB.IsLoggedIn) {
			isLoggedin = true;
			AManager<PersistenceManager>.Instance.SocialFBUserID = FB.UserId;
			// Drops any retry queued before init, so the permission fetch below runs only the
			// badge and gift refresh.
			actionAfterLogin = null;
			GetPermissions(() => {
						AManager<SocialManager>.Instance.TryCheckMagicGiftsAvailability();
						AManager<GameControl>.Instance.UpdateCreateMagicBadgeNumber();
					});
        }
    }

	private void OnHideUnity (bool isGameShown) {
		Utils.Log("[FBManager] Is game showing? " + isGameShown);
	}
    
    #region Auth
	/// <summary>
	/// Clears the local flag only when the SDK reports a session. The IsLoggedIn property returns
	/// that flag, while most methods here check FB.IsLoggedIn directly.
	/// </summary>
	public void Logout () {
		if (FB.IsLoggedIn) {
			isLoggedin = false;
            FB.Logout();
        }
    }
    
	/// <summary>
	/// Stores the callback and the asked permissions before the SDK call, because LoginCallback and
	/// GetPermissionsCallback read them later.
	/// </summary>
	public void Login(string permissions_ = "user_friends", Action<FBLoginResult> callback = null) {
		loginCallback = callback;
		askedPremissions = permissions_;

        FB.Login (permissions_, LoginCallback);
    }
    
	private void LoginCallback (FBResult result) {
		FBLoginResult callbackResult = FBLoginResult.SUCCESS;

		// An error takes precedence: the result is ERROR even if a session exists. With no error
		// and no session the result is CANCEL.
		if (result.Error != null) {
			Utils.Log("[FBManager] Error Response:\n" + result.Error);
			callbackResult = FBLoginResult.ERROR;
		} else if (!FB.IsLoggedIn) {
			Utils.Log("[FBManager] Login cancelled by Player " + result.Text);
			callbackResult = FBLoginResult.CANCEL;
		} else {
			Utils.Log("[FBManager] Login was successful!");
			isLoggedin = true;
			// On success the permission fetch runs any retry stored in actionAfterLogin, after
			// which gifts and the badge count refresh.
			GetPermissions(() => {
						AManager<SocialManager>.Instance.TryCheckMagicGiftsAvailability();
						AManager<GameControl>.Instance.UpdateCreateMagicBadgeNumber();
					});
		}

        // Both the event and the one-shot callback receive the result before the migration check
        // starts. The callback is cleared after one use, while event subscribers stay.
        if (loginFinish != null)
            loginFinish.Invoke (callbackResult);
        
        if (loginCallback != null) {
            loginCallback.Invoke (callbackResult);
            loginCallback = null;
        }

		if(callbackResult == FBLoginResult.SUCCESS){
			FacebookButton fbButton = FindObjectOfType<FacebookButton>();		
			if(fbButton){
				fbButton.UpdateButtonText();
			}

			AManager<PersistenceManager>.Instance.SocialFBUserID = FB.UserId;

			// Asks the game server whether this Facebook id is already linked to a player account.
			// OnMigrationCheck receives the answer.
			AManager<ServerManager>.Instance.MigrationCheck(OnMigrationCheck, false, false, true);
		}
    }

	private void OnMigrationCheck(JSONNode response, string additionalInfo)
	{
		int oldUid = response["uid"].AsInt;

		// A uid above zero that differs from the local user id means the Facebook id belongs to
		// another account, so a dialog offers the switch with that account's nick and rating. A
		// matching uid or a uid of zero or less is only logged.
		if(oldUid > 0 && oldUid != AManager<PersistenceManager>.Instance.UserId)
		{
			AManager<SocialManager>.Instance.MigrationCheckDialog(oldUid, response["nick"].ToString(), response["rating"].AsInt);
		}
		else if(oldUid > 0)
		{
			Utils.Log("This soc_id: " + AManager<PersistenceManager>.Instance.SocialFBUserID + " is assigned to the current uid: " + oldUid);
		}
		else
		{
			Utils.Log("There is no user with soc_id: " + AManager<PersistenceManager>.Instance.SocialFBUserID);
		}
	}
    #endregion
    
    #region FB Share
	/// <summary>
	/// Posts an Open Graph action for a game event. It does nothing when no session exists. Without
	/// publish_actions it queues itself and logs in asking for that permission. If the player then
	/// declines, the retried call clears isCancelPermissionClicked and stops.
	/// </summary>
	public void PostToFeedOG(FBActionType fbActionType, Dictionary<string, object> additionalInfo = null, bool isExplicitlyShared = true, bool isUsePrevObjectID = false, Action callback = null)
	{		
		if(!FB.IsLoggedIn)
			return;

		GetPermissions(() => 
			{
				if(IsHavePermission("publish_actions"))
				{	
					this.postToFeedCallback = callback;

					if(!isUsePrevObjectID)
					{	
						// An empty id means creation failed after all retries, so no action is
						// posted.
						Action<string> createObjCallback = (string ogObjectId) => 
							{	
								if(ogObjectId.Length == 0)
								{															
									return;
								}
								
								StartCoroutine(CreateOGAction(fbActionType, ogObjectId, isExplicitlyShared));	
							};
						
						// Kept so CreateOGObjectCallback can repeat the same request with the same
						// fields and callback.
						this.actionCreateOGObject = () =>
						{
							CreateOGObject(fbActionType, additionalInfo, createObjCallback);
						};
						
						CreateOGObject(fbActionType, additionalInfo, createObjCallback);
					}
					else
					{
						// Reuse only works after an earlier successful object creation has set
						// currentOGObjectId. Otherwise nothing is posted.
						if(this.currentOGObjectId != null && this.currentOGObjectId.Length > 0)
						{
							StartCoroutine(CreateOGAction(fbActionType, this.currentOGObjectId, isExplicitlyShared));
						}
					}
				}
				else if(!isCancelPermissionClicked)
				{
					this.actionAfterLogin = () => 
						{
							PostToFeedOG(fbActionType, additionalInfo, isExplicitlyShared, isUsePrevObjectID, callback);
						};
					
					Login("publish_actions");
				}
				else
				{
					isCancelPermissionClicked = false;
				}
			});
	}

	//Create default fields for OG object by type
	private Dictionary<string, object> CreateFieldsForOGObject(FBActionType fbActionType, Dictionary<string, object> additionalInfo = null)
	{
		// Builds the Open Graph object properties. TRAIN and MEDAL_RECEIVE need "spriteName",
		// "name" and "level" in additionalInfo, HIRE and MOVE need "spriteName" and "name", and
		// SEND needs nothing. Any other type returns null.
		Dictionary<string, object> ogObjectFields = null;	

		LocaleManager lm = AManager<LocaleManager>.Instance;

		switch(fbActionType)
		{
			case FBActionType.TRAIN:		
				ogObjectFields = new Dictionary<string, object>()
				{
					{"og:type", "angoria:soldier"},
					{"og:title", lm.Text(Txt.STR_FB_TRAIN_UNIT_TITLE)},
					{"og:image", IMAGES_SERVER_URL + additionalInfo["spriteName"].ToString() + ".png"},
					{"og:description", lm.Text(Txt.STR_FB_TRAIN_UNIT_DESC)},
					{"angoria:name", additionalInfo["name"].ToString()},
					{"angoria:level", (additionalInfo["level"])},
				};
				break;	

			case FBActionType.HIRE:		
				ogObjectFields = new Dictionary<string, object>()
				{
					{"og:type", "angoria:soldier"},
					{"og:title", lm.Text(Txt.STR_FB_HIRE_UNIT_TITLE)},
					{"og:image", IMAGES_SERVER_URL + additionalInfo["spriteName"].ToString() + ".png"},
					{"og:description", lm.Text(Txt.STR_FB_HIRE_UNIT_DESC)},
					{"angoria:name", additionalInfo["name"].ToString()}
				};
				break;

			case FBActionType.MEDAL_RECEIVE:
				ogObjectFields = new Dictionary<string, object>()
				{
					{"og:type", "angoria:medal"},
					{"og:title", lm.Text(Txt.STR_FB_GET_MEDAL_TITLE)},
					{"og:image", IMAGES_SERVER_URL + additionalInfo["spriteName"].ToString() + ".png"},
					{"og:description", lm.Text(Txt.STR_FB_GET_MEDAL_DESC)},
					{"angoria:name", additionalInfo["name"].ToString()},
					{"angoria:level", (additionalInfo["level"])}
				};
				break;

			case FBActionType.SEND:		
				ogObjectFields = new Dictionary<string, object>()
				{
					{"og:type", "angoria:gift"},
					{"og:title", lm.Text(Txt.STR_MAGIC_GIFT_OBJ_TITLE)}
				};
				break;

			case FBActionType.MOVE:		
				ogObjectFields = new Dictionary<string, object>()
				{
					{"og:type", "angoria:league"},
					{"og:title", lm.Text(Txt.STR_FB_REACH_NEW_LEAGUE_TITLE)},
					{"og:image", IMAGES_SERVER_URL + additionalInfo["spriteName"].ToString() + ".png"},
					{"og:description", lm.Text(Txt.STR_FB_REACH_NEW_LEAGUE_DESC)},
					{"angoria:league_name", additionalInfo["name"].ToString()}
				};
				break;
		}	
		
		return ogObjectFields;
	}

	//Creates OG object
	private void CreateOGObject(FBActionType ogActionType, Dictionary<string, object> additionalInfo = null, Action<string> callback = null)
	{	
		// The callback is kept in a field for CreateOGObjectCallback, so a newer request replaces
		// an older pending one.
		this.createObjectCallback = callback;

		Dictionary<string, object> ogObjectFields = CreateFieldsForOGObject(ogActionType, additionalInfo);		
		
		// The server receives the fields as one JSON string and creates the object on the game's
		// behalf.
		string strOGObjectMap = Json.Serialize(ogObjectFields);
		
		AManager<ServerManager>.Instance.CreateFacebookOGObject(strOGObjectMap, CreateOGObjectCallback);
    }
    
	//Receives result of CreateOGObject request
	private void CreateOGObjectCallback (JSONNode response, string error) {		
		
		if (error != null)
        {
			Utils.LogWarning ("[FBManager] CreateOGObjectCallback ERROR:\n" + error);		
			
			// A failed object request is repeated through actionCreateOGObject until
			// currentTryCall reaches NUM_TRY_CALLS_MAX. That makes one first attempt plus five
			// retries, six requests in all, before the callback gets an empty string. Only
			// PostToFeedOG sets actionCreateOGObject, so a failed gift object is not re-requested:
			// its callback gets the empty string at once.
			if(this.currentTryCall < FBManager.NUM_TRY_CALLS_MAX && this.actionCreateOGObject != null)
			{
				this.currentTryCall += 1;
				
				if(this.actionCreateOGObject != null)
					this.actionCreateOGObject();
			}
			else
			{
				this.currentTryCall = 0;
				this.actionCreateOGObject = null;
				
				if(this.createObjectCallback != null)
				{
					this.createObjectCallback(string.Empty);
					this.createObjectCallback = null;
				}
			}

			return;
        }
		
		// Success resets the retry count and the retry action, so the next request starts counting
		// from zero.
		this.currentTryCall = 0;
		this.actionCreateOGObject = null;
		
		// The server's report is itself a JSON string, which is parsed a second time to read the
		// new object's id.
		string reportJson = response["response"]["report"];	
		Dictionary<string, object> report = (Json.Deserialize(reportJson)) as Dictionary<string, object>;
		string ogObjectId = report["id"].ToString();
		this.currentOGObjectId = ogObjectId;

		if(this.createObjectCallback != null)
		{
			this.createObjectCallback(ogObjectId);
			this.createObjectCallback = null;
		}
    }

	//Creates OG object action
	private IEnumerator CreateOGAction(FBActionType ogActionType, string ogObjectID, bool isExplicitlyShared = true, Action<string> callback = null)
	{	
		// Stored before the delay, so a later call during the wait replaces it.
		this.createActionCallback = callback;

		// Waits five seconds before posting the action that refers to the new object.
		yield return new WaitForSeconds(5.0f);
		
		Dictionary<string, string> fields = null;
		
		// Each action type refers to its object under its own property name. SEND builds no
		// fields, so no action is posted for it.
		if (ogActionType == FBActionType.HIRE || ogActionType == FBActionType.TRAIN)
		{
			// Prepare custom action
			fields = new Dictionary<string, string>()
			{	
				{"soldier", ogObjectID}
			};
		}
		else if (ogActionType == FBActionType.MEDAL_RECEIVE)
		{
			fields = new Dictionary<string, string>()
			{	
				{"medal", ogObjectID}
			};
		}
		else if (ogActionType == FBActionType.MOVE)
		{
			fields = new Dictionary<string, string>()
			{	
				{"league", ogObjectID}
			};
		}
		
		if(fields != null)
		{
			if(isExplicitlyShared)
			{
				fields.Add("fb:explicitly_shared", "true");
			}

			string strOgActionType = null;

			switch(ogActionType)
			{
				case FBActionType.TRAIN: strOgActionType = "train"; break;
				case FBActionType.HIRE: strOgActionType = "hire"; break;
				case FBActionType.MEDAL_RECEIVE: strOgActionType = "receive"; break;
				case FBActionType.MOVE: strOgActionType = "move"; break;
				case FBActionType.SEND: strOgActionType = "send"; break;
			}

			// Posts to "me/<namespace>:<verb>", for example "me/<namespace>:hire" for HIRE.
			FB.API("me/" + APP_FB_NAMESPACE + ":" + strOgActionType, HttpMethod.POST, CreateOGActionCallback, fields);
		}
	}
	
	//Receives result of OG action request
	private void CreateOGActionCallback (FBResult response) 
	{		
		// On an error only a warning is logged. Both stored callbacks stay set and neither runs.
		if(response.Error != null)
		{
			Utils.LogWarning ("[FBManager] CreateOGActionCallback ERROR:\n" + response.Error + response.Text);						
			return;
		}

        var dict = Json.Deserialize(response.Text) as Dictionary<string, object>;

		// The share callback runs first, then the action callback with the id of the created
		// action.
		if(this.postToFeedCallback != null)
		{
			this.postToFeedCallback();
			this.postToFeedCallback = null;
		}

		if(this.createActionCallback != null)
		{
			this.createActionCallback(dict["id"].ToString());
			this.createActionCallback = null;
		}
    }
	
	// Fb share method
	public void PostToFeed (string link, string linkName, string linkCaption, string linkDescription, string pictureURL) {
		if(FB.IsLoggedIn)
		{
			FB.Feed(string.Empty, link, linkName, linkCaption, linkDescription, pictureURL, 
			        string.Empty, string.Empty, string.Empty, string.Empty, null, this.PostToFeedCallback);
		}
		else if(!isCancelPermissionClicked)
		{
			this.actionAfterLogin = () => 
			{
				PostToFeed(link, linkName, linkCaption, linkDescription, pictureURL);
			};
			
			Login("user_friends");
		}
		else
		{
			isCancelPermissionClicked = false;
		}
	}	

	private void PostToFeedCallback (FBResult response) {
	}	
	#endregion
    
	#region FB Permissions
	/// <summary>
	/// Exact match against the cached list, which reflects the last successful permission fetch.
	/// </summary>
	private bool IsHavePermission(string permissionName)
	{
		foreach (string permission in this.permissions)
		{
			if(permission == permissionName)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Fetches the granted permissions. When no session exists nothing is requested, and neither
	/// the callback nor a queued retry runs.
	/// </summary>
	public void GetPermissions(UnityEngine.Events.UnityAction callback = null) {        
		if (FB.IsLoggedIn) {	
			getPermissCallback = callback;
			FB.API ("me/permissions", HttpMethod.GET, GetPermissionsCallback);
		}
	}

	private void GetPermissionsCallback(FBResult response) {
		// The callback is taken first: the pending action may ask for permissions again, storing the
		// callback of that fetch, which must wait for its own answer.
		UnityAction callback = getPermissCallback;
		getPermissCallback = null;

		// An empty body or a Graph error leaves the cached list and askedPremissions unchanged,
		// but still runs the queued retry and the callback.
		if (response.Text == null || response.Text ==  string.Empty) {
			if (actionAfterLogin != null) {
				actionAfterLogin ();
				actionAfterLogin = null;
			}

			if (callback != null) {
				callback ();
			}

			return;
		}

        var dict = Json.Deserialize(response.Text) as Dictionary<string, object>;

		if (dict.ContainsKey ("error")) {
			if (actionAfterLogin != null) {
				actionAfterLogin ();
				actionAfterLogin = null;
			}

			if (callback != null) {
				callback ();
			}
			return;
		}

		List<object> data = (List<object>) dict["data"];

		// Rebuilds the cache, so permissions that have been revoked or declined disappear. Only
		// entries whose status is "granted" are kept.
		permissions.Clear();
		
		foreach (object perm in data)
		{
			Dictionary<string, object> permission = (Dictionary<string, object>)perm;
			string permissionName = permission["permission"].ToString();
			string permissionStatus = permission["status"].ToString();

			if (permissionStatus == "granted") {
				permissions.Add(permissionName);
			}
		}

		if(askedPremissions != null)
		{
			bool _isGranted = false;
			// This local array holds the asked permissions and hides the field of the same name,
			// which is reached through this.permissions.
			string[] permissions = askedPremissions.Split(new char[] {',' });

			// Any one asked permission being granted is enough. For example, an ask of "a,b" with
			// "b" granted counts as granted. An ask of "publish_actions" with only "user_friends"
			// granted sets isCancelPermissionClicked.
			for(int i = 0; i < this.permissions.Count; ++i)
			{
				for(int j = 0; j < permissions.Length; ++j)
				{
					if(this.permissions[i] == permissions[j])
					{
						_isGranted = true;
					}
				}
			}

			if(!_isGranted)
			{
				isCancelPermissionClicked = true;
			}

			askedPremissions = null;

		}

		// The retry runs after the flag is set, so a retried call that still lacks its permission
		// takes its give-up branch.
		if (actionAfterLogin != null) {
			actionAfterLogin();
			actionAfterLogin = null;
		}		

		if (callback != null) {
			callback();
		}
	}

	#endregion
    
    #region Request
	/// <summary>
	/// Passes the callback the shared friends dictionary, or null when no session exists. If the
	/// player declines user_friends after the login retry, the callback gets the cached dictionary
	/// unchanged.
	/// </summary>
	public void RequestFriendsData(Action<Dictionary<string, FBUserInfo>> callback)
	{
		if (FB.IsLoggedIn)
		{
			GetPermissions(() => 
			{
				if(IsHavePermission("user_friends"))
				{
					getFriendsCallback = callback;
					FB.API("me/friends", HttpMethod.GET, this.RequestFriendsDataCallback);
				}
				else if(!isCancelPermissionClicked)
				{
					this.actionAfterLogin = () => 
					{
						RequestFriendsData(callback);
					};
					
					Login("user_friends");
				}
				else
				{
					isCancelPermissionClicked = false;
					
					if(callback != null)
					{
						callback.Invoke(friends);
					}
				}
			});
		}
		else
		{
			if(callback != null)
			{
				callback.Invoke(null);
			}
		}
	}
	
	private void RequestFriendsDataCallback (FBResult response) {		
		if(response.Error != null)
		{			
			Utils.LogWarning ("[FBManager] problem with getting friends: " + response.Error);

			if(getFriendsCallback != null)
			{
				getFriendsCallback(null);
				getFriendsCallback = null;
			}
			return;
		}

        var dict = Json.Deserialize(response.Text) as Dictionary<string, object>;

		// A Graph error in the body returns the cached friends as they are.
		if(dict.ContainsKey ("error"))
		{
			if(getFriendsCallback != null)
			{
				getFriendsCallback(friends);
				getFriendsCallback = null;
			}

			return;
		}

        List<object> data = (List<object>)dict["data"];        
		
		// Merges the results into the shared dictionary by id. An existing entry is replaced by a
		// new object built from id and name only.
		foreach (object entry in data)
		{
			Dictionary<string, object> friend = entry as Dictionary<string, object>;
			FBUserInfo fbUserInfo = new FBUserInfo(friend["id"].ToString(), friend["name"].ToString(), 0, null, null);						
			
			if(!friends.ContainsKey(fbUserInfo.Id))
			{
				friends.Add(fbUserInfo.Id, fbUserInfo);
			}
			else
			{
				friends[fbUserInfo.Id] = fbUserInfo;
			}
		}
		
		if(getFriendsCallback != null)
		{
			getFriendsCallback(friends);
			getFriendsCallback = null;
		}
    }
	
	/// <summary>
	/// Calls back with a map from id to texture once every id has answered. A shared counter,
	/// captured by each per-id lambda, starts at ids.Count. For example, three ids fire the
	/// callback on the third answer. An empty or null list gives null at once.
	/// </summary>
	public void RequestUserAvatarTextures(List<string> ids, Action<Dictionary<string, Texture2D>> callback)
	{
		if(ids == null || ids.Count == 0)
		{
			if(callback != null)
			{
				callback.Invoke(null);
			}

			return;
		} 

		Dictionary<string, Texture2D> texturesWithIds = new Dictionary<string, Texture2D>();
		int idsNeedTextures = ids.Count;

		if(FB.IsLoggedIn)
		{
			foreach(string id in ids)
			{
				RequestUserAvatarTexture(id, (Dictionary<string, Texture2D> textureWithId) =>
				{
					foreach(KeyValuePair<string, Texture2D> pair in textureWithId)
					{
						texturesWithIds.Add(pair.Key, pair.Value);
					}

					idsNeedTextures--;

					if(idsNeedTextures == 0)
					{
						callback(texturesWithIds);
					}
				});
			}
		}
	}

	/// <summary>
	/// Uses no per-id callback. Instead, LoadTexture2DFromURL fires the stored callback once every
	/// entry in the shared friends dictionary, not only the requested ids, has a texture.
	/// </summary>
	public void RequestUserAvatarTextures(List<string> ids, Action<Dictionary<string, FBUserInfo>> callback)
	{				
		if(ids == null || ids.Count == 0 || !FB.IsLoggedIn)
		{		
			if(callback != null)
			{
				callback(friends);
			}

			return;
		}

		getFriendsAvatarsCallback = callback;

		foreach(string id in ids)
		{
			RequestUserAvatarTexture(id);
		}
	}
	
	private void RequestUserAvatarTexture(string userId, UnityAction<Dictionary<string, Texture2D>> callback = null)
	{
		RequestUserAvatarURL(userId, callback);		
	}

	private void RequestUserAvatarURL(string userId, UnityAction<Dictionary<string, Texture2D>> callback = null)
	{
		// "redirect=false" makes the Graph API return JSON holding the image URL instead of the
		// image itself. The URL is then downloaded separately.
		FB.API (userId + "/picture?redirect=false", HttpMethod.GET, response => {
			
			// A failed request reports the id without a texture, as a failed download does, so the
			// batch count in RequestUserAvatarTextures still goes down.
			if(response.Error != null) 
			{
				if(callback != null)
				{
					callback(new Dictionary<string, Texture2D>() { {userId, null} });
				}

				return;
			}
			
			var dict = Json.Deserialize(response.Text) as Dictionary<string, object>;
			
			Dictionary<string, object> data = (Dictionary<string, object>)dict["data"];
			
			object url;
			// When the response has no "url", neither the download nor the callback runs.
			if(data.TryGetValue("url", out url))
			{
				StartCoroutine(LoadTexture2DFromURL(userId, url.ToString(), callback));
			}
		});
	}

	private IEnumerator LoadTexture2DFromURL(string userId, string url, UnityAction<Dictionary<string, Texture2D>> callback = null)
	{
        Utils.LogWarning("LoadTexture2DFromURL");
        
		WWW www = new WWW (url);
		yield return www;

		Texture2D texture = www.texture;
		
		// A loaded texture is stored on the friend's entry. Ids not yet known are added as new
		// entries with only id and texture.
		if(www.texture != null)
		{
			if(friends.ContainsKey(userId))
			{
				friends[userId].AvatarTexture = texture;
			}
			else
			{
				FBUserInfo newUser = new FBUserInfo(userId, texture);
				friends.Add(newUser.Id, newUser);
			}
		}

		// The per-id callback gets the texture even when it is null, so batch counts still
		// advance.
		if(callback != null)
		{
			callback(new Dictionary<string, Texture2D>()
			         {	
				{userId, texture}	
			});
		}

		if(IsAllFriendsHaveAvatars() && getFriendsAvatarsCallback != null)
		{
			getFriendsAvatarsCallback(friends);
			getFriendsAvatarsCallback = null;
		}
	}

	/// <summary>
	/// Returns true for an empty dictionary.
	/// </summary>
	private bool IsAllFriendsHaveAvatars()
	{
		foreach(FBUserInfo friend in friends.Values)
		{
			if(friend.AvatarTexture == null)
			{
				return false;
			}
		}

		return true;
	}
    #endregion

    #region Invite
	public void InviteFriends()
	{
		if(IsLoggedIn)
		{
			LocaleManager localeManager = AManager<LocaleManager>.Instance;
			string message = localeManager.Text(Txt.STR_FB_INVITE_FRIENDS_MESSAGE);
			List<object> inviteType = new List<object>();
			// Limits the invite dialog to friends who do not use the app yet, with up to 50
			// recipients.
			inviteType.Add("app_non_users");

			FB.AppRequest(message, null, inviteType, null, 50, string.Empty, localeManager.Text(Txt.STR_FB_INVITE_FRIENDS_TITLE), InviteFriendsCallback);
		}
	}

	private void InviteFriendsCallback(FBResult response)
	{
		if(response.Error != null)
		{
			Utils.LogWarning ("[FBManager] InviteFriendsCallback " + response.Error + response.Text);						
			return;
		}

		Utils.Log ("[FBManager] InviteFriends SUCCESSFULL");		
	}

	/// <summary>
	/// Stores the callback for the next "/me" answer. On error it is neither called nor cleared.
	/// </summary>
	public void RequestPlayerInfo(UnityAction<Dictionary<string,object>> callback)
	{
		this.requestPlayerInfoCallback = callback;

		FB.API("/me", HttpMethod.GET, RequestPlayerInfoCallback);
    }

	private void RequestPlayerInfoCallback(FBResult response)
	{
		if(response.Error != null)
		{
			Utils.LogWarning ("[FBManager] RequestPlayerInfoCallback " + response.Error + response.Text);						
			return;
		}

		if(this.requestPlayerInfoCallback != null)
		{
			var infoDict = Json.Deserialize(response.Text) as Dictionary<string, object>;
			this.requestPlayerInfoCallback(infoDict);
			this.requestPlayerInfoCallback = null;
		}
    }

	/// <summary>
	/// Creates a gift object through the server without retries, then sends an app request with the
	/// Send action type and that object id to the given Facebook ids. The callback gets false when
	/// object creation or the request fails.
	/// </summary>
	public void SendGifts (string[] toFBIDs, FBOGObjectType giftType = FBOGObjectType.MAGIC_GIFT, Action<bool> callback = null)
	{
		if(!IsLoggedIn)
			return;

		this.sendGiftCallback = callback;
				
		CreateOGObject(FBActionType.SEND, null, (string ogObjectId) => 
		{	
			if(ogObjectId.Length == 0)
			{															
				if(sendGiftCallback != null)
					sendGiftCallback(false);
				return;
			}
			
			FB.AppRequest(
				AManager<LocaleManager>.Instance.Text(Txt.STR_MAGIC_GIFT_MESSAGE),
				Facebook.OGActionType.Send,
	                ogObjectId,
				toFBIDs,
				string.Empty,
				AManager<LocaleManager>.Instance.Text(Txt.STR_MAGIC_GIFT_WIN_TITLE),
				SendGiftsCallback);
		});
    }

	private void SendGiftsCallback(FBResult response)
	{
		if(response.Error != null)
		{
			Utils.LogWarning ("[FBManager] SendGiftCallback " + response.Error + response.Text);			
			if(sendGiftCallback != null)
				sendGiftCallback(false);
			return;
		}

		var respDict = Json.Deserialize(response.Text) as Dictionary<string, object>;
		
		// A response marked "cancelled" means the player closed the dialog, which is reported as
		// false, as an error is.
		if (respDict != null && respDict.ContainsKey ("cancelled") && (bool)respDict ["cancelled"]) {
			Utils.LogWarning ("[FBManager] SendGiftCallback cancel send gifts");		
			if(sendGiftCallback != null)
				sendGiftCallback(false);
			return;
		}

		Utils.LogWarning ("[FBManager] magic gift was sended");		
		if(sendGiftCallback != null)
			sendGiftCallback(true);
    }

	/// <summary>
	/// The callback gets null when the local login flag is false, the request fails, or the
	/// response has no "data".
	/// </summary>
	public void GetAllGameRequests(UnityAction<List<FBUserInfo>> callback = null)
	{	
		if(!IsLoggedIn)
		{
			if(callback != null)
			{
				callback(null);
			}
			
			return;
		}

		getAllGameRequestsCallback = callback;
		
		FB.API("me/apprequests", HttpMethod.GET, ReceiveGiftsCallback);
    }

	private void ReceiveGiftsCallback(FBResult response)
	{	
		if(response.Error != null)
		{			
			Utils.LogWarning ("[FBManager] ReceiveGiftsCallback ERROR = " + response.Error + response.Text);			
			if(getAllGameRequestsCallback != null)
			{
				getAllGameRequestsCallback(null);
				getAllGameRequestsCallback = null;
			}

			return;
		}

		var respDict = Json.Deserialize(response.Text) as Dictionary<string, object>;
		List<object> data = null;

		if(respDict.ContainsKey ("data"))
		{
			data = (List<object>)respDict["data"];
		} else {
			if(getAllGameRequestsCallback != null)
			{
				getAllGameRequestsCallback(null);
				getAllGameRequestsCallback = null;
			}

			return;
		}

		List<FBUserInfo> usersWithRequests = new List<FBUserInfo>();

		for(int i = 0; i < data.Count; ++i)
		{			
			respDict = (Dictionary<string, object>)data[i];
			
			string fromName = null;
			string fromId = null;
			// Requests without a "from" entry keep a null sender id and name.
			if(respDict.ContainsKey ("from"))
			{
				Dictionary<string, object> fromValue = (Dictionary<string, object>)respDict["from"];
				fromName = fromValue["name"].ToString();
				fromId = fromValue["id"].ToString();
			}
			
			// Keeps the part of the request id before the first underscore. For example, "123_456"
			// gives "123". DeleteRequest adds "_" and the current user id back.
			string requestId = respDict["id"].ToString().Split(new char[] { '_' })[0];
			
			string requestMessage = respDict["message"].ToString();

			FBUserInfo requestOwner = new FBUserInfo(fromId, fromName, 0, null, new FBRequestInfo(requestId, requestMessage));

			usersWithRequests.Add(requestOwner);
		}

		usersWithRequests = DeleteExtraRequestsFromOneUser(usersWithRequests);

		if(getAllGameRequestsCallback != null)
		{
			getAllGameRequestsCallback(usersWithRequests);
			getAllGameRequestsCallback = null;
		}
    }

	/// <summary>
	/// Keeps the first request from each sender id and deletes the later ones on Facebook. For
	/// example, requests from A, B and A keep the first A and B, and delete the second A.
	/// </summary>
	private List<FBUserInfo> DeleteExtraRequestsFromOneUser(List<FBUserInfo> usersWithRequests)
	{
		List<FBUserInfo> newUsersWithRequests = new List<FBUserInfo>();

		foreach(FBUserInfo userWithRequest in usersWithRequests)
		{
			if(newUsersWithRequests.Exists(x => {if(x.Id == userWithRequest.Id) return true; return false;}))
			{
				DeleteRequest(userWithRequest.Request.Id);
			}
			else
			{
				newUsersWithRequests.Add(userWithRequest);
			}
		}

		return newUsersWithRequests;
	}

	public void DeleteRequest(string requestId)
	{
		FB.API(requestId + "_" + FB.UserId, HttpMethod.DELETE, this.DeleteRequestCallback);
    }

	private void DeleteRequestCallback(FBResult response)
	{
		if(response.Error != null)
		{
			Utils.LogWarning ("[FBManager] DeleteRequestCallback ERROR " + response.Error + response.Text);						
			return;
		}

		Utils.Log ("[FBManager] DeleteRequestCallback request deleted " + response.Text);		
    }
    #endregion

    #region Progression
	/// <summary>
	/// When no session exists it returns without calling back. Without user_likes it queues itself
	/// and logs in for that permission. If the player declines, the callback gets false.
	/// </summary>
	public void GetIsLikeFBPage(string pageId, UnityAction<bool> callback)
	{
		if(!FB.IsLoggedIn)
			return;

		GetPermissions(() => 
			{
				if(IsHavePermission("user_likes"))
				{
					FB.API("me/likes", HttpMethod.GET, response => 
					{
						var contentDict = Json.Deserialize(response.Text) as Dictionary<string, object>;

						// A failed request or a Graph error in the body counts as not liked.
						if(response.Error != null || contentDict == null || !contentDict.ContainsKey("data"))
						{
							callback(false);
							return;
						}

						List<object> data = (List<object>)contentDict["data"];

						// Only the entries in this response are scanned. The callback gets true on
						// the first entry whose id equals pageId.
						foreach (Dictionary<string, object> request in data)
						{
							string id =  (string)request["id"];

							if (id == pageId)
							{			
								callback(true);
								return;
							}
						}	

						callback(false);
					});
				}
				else if(!isCancelPermissionClicked)
				{
					this.actionAfterLogin = () => 
					{
						GetIsLikeFBPage(pageId, callback);
					};
					
					Login("user_likes");
				}
				else
				{
					isCancelPermissionClicked = false;

					if(callback != null)
					{
						callback(false);
					}
				}
			});
	}
    #endregion

    #region Getters
	public bool IsInitialized {
        get { return FB.IsInitialized; }
    }
	/// <summary>
	/// Returns the local flag set by login and init, which can differ from FB.IsLoggedIn.
	/// </summary>
	public bool IsLoggedIn {
        get { return isLoggedin; }
    }
	/// <summary>
	/// Returns the live cached list, which the next permission fetch clears and refills.
	/// </summary>
	public List<string> Permissions {
        get { return permissions; }
    }
	public Dictionary<string, FBUserInfo> Friends {
		get { return friends; }
	}
    #endregion
    
}
