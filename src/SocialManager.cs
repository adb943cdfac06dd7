/*
 * Gathers the game's social features behind one singleton: Google Play sign-in and account
 * migration checks, Facebook login, feed posts, friends and game requests, and daily magic gift
 * bookkeeping. SocialManager creates an FBManager and a MagicGiftsManager on its own object in
 * Init and forwards most calls to them, adding reward grants, badge updates and completion checks
 * around them. FBUserInfo carries a Facebook user's data between these calls, and FBRequestInfo
 * holds one game request whose Id is used to delete it. Many results arrive through callbacks,
 * which may receive null when there is nothing to return.
 */
using Facebook.Unity;
using Foundation.Tasks;
using SimpleJSON;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SocialPlatforms;

public class FBRequestInfo
{
    /// <summary>
    /// Id is the request id passed to DeleteRequest when a gift is taken.
    /// </summary>
    public string Id { get; private set; }
    public string Message { get; private set; }

    // A request object that represents a gift received by a user from some person(s)
    public FBRequestInfo(string id, string message)
    {
        this.Id = id;
        this.Message = message;
    }

}

/// <summary>
/// Описывает пользователя Facebook
/// </summary>
public class FBUserInfo : IEquatable<FBUserInfo>, IComparable<FBUserInfo>
{

    public string Id { get; private set; }
    public string FirstName { get; private set; }
    public string Gender { get; private set; }
    public string LastName { get; private set; }
    public string Name { get; private set; }
    public float TimeZone { get; private set; }
    public int Score { get; set; }
    public string AvatarURL { get; private set; }
    public Texture2D AvatarTexture { get; set; }
    public FBRequestInfo Request { get; set; }

    public FBUserInfo(string id_, string firstName_, string gender_, string lastName_, string name_, float timeZone_, string avatarURL_ = "")
    {
        this.Id = id_;
        this.FirstName = firstName_;
        this.Gender = gender_;
        this.LastName = lastName_;
        this.Name = name_;
        this.TimeZone = timeZone_;
        this.Score = 0;
        this.AvatarURL = avatarURL_;
        this.AvatarTexture = null;
        this.Request = null;
    }

    /// <summary>
    /// Builds a user from id and name only; first name, last name, gender and time zone stay unset.
    /// </summary>
    public FBUserInfo(string id_, string name_, int score_ = 0, Texture2D texture_ = null, FBRequestInfo request = null)
    {
        this.Id = id_;
        this.Name = name_;
        this.Score = score_;
        this.AvatarURL = string.Empty;
        this.AvatarTexture = texture_;
        this.Request = request;
    }

    /// <summary>
    /// Sets only the id and texture; Score stays 0 and every string stays null.
    /// </summary>
    public FBUserInfo(string id_, Texture2D texture)
    {
        this.Id = id_;
        this.AvatarTexture = texture;
    }

    /// <summary>
    /// Null and objects of other types are unequal; an FBUserInfo goes on to the Id comparison.
    /// </summary>
    public override bool Equals(object obj)
    {
        if (obj == null)
        {
            return false;
        }
        FBUserInfo other = obj as FBUserInfo;
        if (other == null)
        {
            return false;
        }
        return this.Equals(other);
    }

    /// <summary>
    /// Equality is by Id, so two different users with the same score stay apart, and the hash code
    /// follows it.
    /// </summary>
    public bool Equals(FBUserInfo other)
    {
        if (other == null)
        {
            return false;
        }
        return (this.Id == other.Id);
    }

    public override int GetHashCode()
    {
        return this.Id == null ? 0 : this.Id.GetHashCode();
    }

    /// <summary>
    /// Sorts by descending Score: scores 10 and 5 give -1 * 10.CompareTo(5) = -1, so 10 comes
    /// first. A null argument returns -1, placing this user before it.
    /// </summary>
    public int CompareTo(FBUserInfo compareUser)
    {
        if (compareUser == null)
        {
            return -1;
        }
        else
        {
            return -1 * this.Score.CompareTo(compareUser.Score);
        }
    }

    /// <summary>
    /// Makes a new user with the same fields; the Request gets its own FBRequestInfo, while
    /// AvatarTexture refers to the same Texture2D object.
    /// </summary>
    public static FBUserInfo Copy(FBUserInfo other)
    {
        FBUserInfo user = new FBUserInfo(other.Id, other.FirstName, other.Gender, other.LastName, other.Name, other.TimeZone, other.AvatarURL);
        user.Score = other.Score;
        user.AvatarTexture = other.AvatarTexture;

        if (other.Request != null) {
            user.Request = new FBRequestInfo(other.Request.Id, other.Request.Message);
        }

        return user;
    }

}

/// <summary>
/// Singleton покрывающий все социальные функции.
/// </summary>
public class SocialManager : AManager<SocialManager>
{
    public static int NUM_DIAMONDS_FIRST_LOGIN = 50;
    public static int NUM_DIAMONDS_FB_LIKE = 50;
    private const string ANGORIA_FB_PAGE_ID = "YOUR_FB_PAGE_ID";

    /// <summary>
    /// Both helpers are added as components in Init and live on this manager's object.
    /// </summary>
    private FBManager fbManager;
    private MagicGiftsManager magicGiftsManager;

    #region Lifecycle

    protected override void Init()
    {
        DDOnLoad.Add(gameObject);
        base.Init();
        fbManager = gameObject.AddComponent<FBManager>();
        magicGiftsManager = gameObject.AddComponent<MagicGiftsManager>();
    }

    void Start()
    {
        // Activating Play Games routes Social.localUser to Google Play. Sign-in is skipped when
        // the stored id is FAKE, the value LogOut writes, so a signed-out player is not signed in
        // again at start.
        GooglePlayGames.PlayGamesPlatform.Activate();
        if (!PersistenceManager.Instance.PlatformGameCenterID.Equals("FAKE"))
        {
            GameCenterLogin();
        }
    }

    public override void StartUp()
    {
        fbManager.FBInit();
    }

    #endregion

    #region GameCenterMethods
    /// <summary>
    /// метод который выполняет логин в google play - вызывать при старте игры без диалогового окна
    /// так как для первого входа должно быть окно - он не работает
    /// </summary>
    public void GameCenterLogin()
    {
        //если это не повторный запуск
        if (!Social.localUser.authenticated)
        {
            // Authentication is asynchronous; ProcessAuthentication receives whether it succeeded.
            Social.localUser.Authenticate((success) =>ProcessAuthentication(success));
        }
    }

    //обработчики загрузки и отгрузки сценбы для видимости кнопки вызова миграционного окна
    void OnLevelWasLoaded(int level)
    {
        // After each scene load, a migration check runs only for the village scene and only while
        // Facebook is logged in.
        if (Application.loadedLevelName.Equals("VillageScene") && fbManager.IsLoggedIn)
        {
            ServerManager.Instance.MigrationCheck(OnMigrationCheck, false, false, true);
        }
    }


    private void ProcessAuthentication(bool success)
    {
        if (success)
        {
            // On success the platform id is saved before the migration check, and the sign-in
            // button text is refreshed if such a button is in the scene.
            Utils.Log(Social.localUser.userName + " \t " + Social.localUser.id);
            PersistenceManager.Instance.PlatformGameCenterID = Social.localUser.id;
            ServerManager.Instance.MigrationCheck(OnMigrationCheck, false, true);
            //Обновляем кнопку вход выход
            GooglePlusButton buttonGP = UnityEngine.Object.FindObjectOfType<GooglePlusButton>();
            if (buttonGP != null)
            {
                buttonGP.UpdateButtonText();
            }
        }
        else
        {
            Utils.LogWarning("Failed to authenticate");
        }
    }

    /// <summary>
    /// метод для выполнения выхода из google play
    /// </summary>
    public void LogOut()
    {
        GooglePlayGames.PlayGamesPlatform.Instance.SignOut();
        // FAKE marks that no Google Play account is in use; Start checks it before signing in.
        PersistenceManager.Instance.PlatformGameCenterID = "FAKE";
    }
    public void MigrationCheckDialog(int userUID, string nick, int rating)
    {
        MigrationWindow.Show(userUID, nick, rating);
    }
    #endregion

    #region MagicGifts

    public List<FBUserInfo> ReceiveGifts(List<FBUserInfo> giftsFrom)
    {
        // Room left today is the daily limit minus the friends already received from. If the limit
        // were 5 with 3 entries, only the first 2 users in giftsFrom would be accepted. Each
        // accepted user's request is deleted and marked received, and the accepted users are
        // returned in order; with no room left, the result is null.
        int receiveCount = MagicGiftsManager.MAX_NUM_GIFTS_CAN_RECEIVE_PER_DAY - magicGiftsManager.NotAvailableFriendsToReceived.Count;
        List<FBUserInfo> receivedFrom = new List<FBUserInfo>();
        if (receiveCount > 0)
        {
            foreach (FBUserInfo user in giftsFrom)
            {
                if (receiveCount <= 0)
                    break;
                DeleteRequest(user.Request.Id);
                AddFriendGiftReceivedToday(user.Id);
                --receiveCount;
                receivedFrom.Add(user);
            }
            return receivedFrom;
        }
        return null;
    }

    /// <summary>
    /// Batch form: each id is added with false, and the completion check and badge update run once
    /// at the end, where the single-id methods below pass true.
    /// </summary>
    public void AddManyFriendGiftSendedToday(List<string> ids)
    {
        foreach (string userId in ids)
        {
            magicGiftsManager.AddFriendGiftSendedToday(userId, false);
        }
        magicGiftsManager.TryCheckSendedGiftsCompletion();
        GameControl.Instance.UpdateCreateMagicBadgeNumber();
    }

    public void AddManyFriendGiftReceivedToday(List<string> ids)
    {
        foreach (string userId in ids)
        {
            magicGiftsManager.AddFriendGiftReceivedToday(userId, false);
        }
        magicGiftsManager.TryCheckReceivedGiftsCompletion();
        GameControl.Instance.UpdateCreateMagicBadgeNumber();
    }
    public void AddFriendGiftSendedToday(string userId)
    {
        magicGiftsManager.AddFriendGiftSendedToday(userId, true);
        GameControl.Instance.UpdateCreateMagicBadgeNumber();
    }

    private void AddFriendGiftReceivedToday(string userId)
    {
        magicGiftsManager.AddFriendGiftReceivedToday(userId, true);
        GameControl.Instance.UpdateCreateMagicBadgeNumber();
    }

    public bool RemoveCompletedDatesForSend()
    {
        // Returns the manager's result, re-running the completion check after the old dates are
        // removed.
        bool result = magicGiftsManager.RemoveCompletedDatesForSend();
        magicGiftsManager.TryCheckSendedGiftsCompletion();
        return result;
    }

    public bool RemoveCompletedDatesForReceive()
    {
        bool result = magicGiftsManager.RemoveCompletedDatesForReceive();
        magicGiftsManager.TryCheckReceivedGiftsCompletion();
        return result;
    }

    public Dictionary<string, DateTime> NotAvailableFriendsToSend()
    {
        return magicGiftsManager.NotAvailableFriendsToSend;
    }

    public Dictionary<string, DateTime> NotAvailableFriendsToReceived()
    {
        return magicGiftsManager.NotAvailableFriendsToReceived;
    }

    public void TryCheckMagicGiftsAvailability()
    {
        magicGiftsManager.TryCheckSendedGiftsCompletion();
        magicGiftsManager.TryCheckReceivedGiftsCompletion();
    }
    #endregion

    #region Facebook
    //login with reward
    private void FBLoginWithReward(Action<FBLoginResult> actionAfterLogin = null)
    {
        // Runs only before the first successful Facebook login. After the offer dialog is
        // accepted, it logs in with the user_friends permission and, on success, records the login
        // and grants NUM_DIAMONDS_FIRST_LOGIN diamonds. The callback gets the result whether or
        // not login succeeded, but is not called when a login was recorded before.
        if (!PersistenceManager.Instance.GetIsFBLoggedInBefore())
        {
            UIManager.Instance.ShowLoginFBWithReward(() =>
            {
                fbManager.Login("user_friends", (result) =>
                {
                    if (result == FBLoginResult.SUCCESS)
                    {
                        PersistenceManager.Instance.SetIsFBLoggedInBefore(true);
                        ResourceManager.Instance.AddRes(ResourceType.DIAMOND, NUM_DIAMONDS_FIRST_LOGIN);
                    }
                    if (actionAfterLogin != null) actionAfterLogin(result);
                });
            });
        }
    }

    public void FBLogin(Action<FBLoginResult> callback = null)
    {
        // Does nothing when already logged in, so the callback is not called then. Returning
        // players log in directly, and first-time players go through the reward offer.
        if (!fbManager.IsLoggedIn)
        {
            if (PersistenceManager.Instance.GetIsFBLoggedInBefore())
            {
                fbManager.Login("user_friends", callback);
            }
            else
            {
                FBLoginWithReward(callback);
            }
        }
    }

    public void FBLogout()
    {
        fbManager.Logout();
    }

    public bool FBIsLoggedIn()
    {
        return fbManager.IsLoggedIn;
    }

    public void AskFBLike(UnityAction callback = null)
    {
        // The like flag and the diamonds are set when the dialog's action runs, before the page
        // opens, so the reward does not depend on the player actually liking the page.
        UIManager.Instance.ShowAskFBLike(() =>
        {
            PersistenceManager.Instance.SetIsGaveDiamondsForFBLike(true);
            ResourceManager.Instance.AddRes(ResourceType.DIAMOND, NUM_DIAMONDS_FB_LIKE);
            Application.OpenURL("https://www.facebook.com/examplegamepage");
            if (callback != null) callback();
        });
    }

    public void GetIsLikeAngoriaFBPage(UnityAction<bool> callback)
    {
        fbManager.GetIsLikeFBPage(ANGORIA_FB_PAGE_ID, callback);
    }

    public void FBPostUnitTrained(string unitName, int newLevel, string spriteName, bool isPostToWall = true)
    {
        // The keys name, level and spriteName become the parameters of the TRAIN action passed to
        // FBManager.PostToFeedOG.
        Dictionary<string,object> userActionParams = new Dictionary<string,object>
        {
            {"name", unitName},
            {"level", newLevel},
            {"spriteName", spriteName}
        };
        fbManager.PostToFeedOG(FBActionType.TRAIN, userActionParams, isPostToWall, false, null);
    }

    public void FBPostUnitHired(string unitName, string spriteName, bool isPostToWall = true)
    {
        Dictionary<string, object> userActionParams = new Dictionary<string, object>
        {
            {"name", unitName},
            {"spriteName", spriteName}
        };
        fbManager.PostToFeedOG(FBActionType.HIRE, userActionParams, isPostToWall, false, null);
    }

    public void FBPostMedalReceived(string medalName, int medalLevel, string spriteName, bool isPostToWall = true, Action callback = null)
    {
        Dictionary<string, object> userActionParams = new Dictionary<string, object>
        {
            {"name", medalName},
            {"level", medalLevel},
            {"spriteName", spriteName}
        };
        fbManager.PostToFeedOG(FBActionType.MEDAL_RECEIVE, userActionParams, isPostToWall, false, callback);
    }

    public void FBPostNextLeague(string leagueName, Txt leagueType, bool isPostToWall = true, Action callback = null)
    {
        // Appends a digit for the league, so STR_LEAGUE_SOLDER gives Leagues_icon_04; any other
        // league value leaves Leagues_icon_0.
        string baseSpriteName = "Leagues_icon_0";
        switch (leagueType)
        {
            case Txt.STR_LEAGUE_ROOKIE:
                baseSpriteName += 1.ToString();
                break;
            case Txt.STR_LEAGUE_CLEAR:
                baseSpriteName += 2.ToString();
                break;
            case Txt.STR_LEAGUE_RECRUIT:
                baseSpriteName += 3.ToString();
                break;
            case Txt.STR_LEAGUE_SOLDER:
                baseSpriteName += 4.ToString();
                break;
            case Txt.STR_LEAGUE_WARRIOR:
                baseSpriteName += 5.ToString();
                break;
            case Txt.STR_LEAGUE_VETERAN:
                baseSpriteName += 6.ToString();
                break;
            case Txt.STR_LEAGUE_GRAND:
                baseSpriteName += 7.ToString();
                break;

        }

        Dictionary<string, object> userActionParams = new Dictionary<string, object>
        {
            {"name", leagueName},
            {"spriteName", baseSpriteName}
        };
        fbManager.PostToFeedOG(FBActionType.MOVE, userActionParams, isPostToWall, false, callback);
    }

    public void GetFBFriends(Action<Dictionary<string, FBUserInfo>> callback)
    {
        // Friends data comes first, then avatars for all friend ids. The final callback receives
        // the avatar request's result, or null when the friends request gives null.
        fbManager.RequestFriendsData((friends) =>
        {
            if (friends != null)
            {
                fbManager.RequestUserAvatarTextures(friends.Keys.ToList(), callback);
            }
            else if (callback != null)
            {
                callback(null);
            }
        });
    }

    public void InviteFriends() 
    {
        fbManager.InviteFriends();
    }

    public void SendGifts(string[] toFBIDs, FBOGObjectType giftType = FBOGObjectType.MAGIC_GIFT, Action<bool> callback = null)
    {
        fbManager.SendGifts(toFBIDs, giftType, callback);
    }

    public void GetFriendsWithGifts(UnityAction<List<FBUserInfo>> callback = null) 
    { 
        fbManager.GetAllGameRequests((usersWithRequests) =>
        {
            // Null or empty request lists report null instead of an empty list.
            if (usersWithRequests == null || usersWithRequests.Count == 0) {
                if (callback != null)
                    callback(null);
                return;
            }

            // One user can send several requests, so each id is collected once. The avatar fetched
            // for an id is set on every entry of that user, and all entries, duplicates included,
            // are passed on.
            List<string> userIds = new List<string>();
            foreach (FBUserInfo user in usersWithRequests)
            {
                if (!userIds.Exists(x => user.Id == x))
                    userIds.Add(user.Id);
            }

            fbManager.RequestUserAvatarTextures(userIds, (Dictionary<string, Texture2D> texturesWithIds) =>
            {
                foreach (string userId in texturesWithIds.Keys)
                {
                    for (int i = 0; i < usersWithRequests.Count; i++)
                    {
                        if (userId == usersWithRequests[i].Id)
                        {
                            usersWithRequests[i].AvatarTexture = texturesWithIds[userId];
                        }
                    }
                }
                if(callback != null)
                    callback(usersWithRequests);
            });
        });   
    }

    public void ReceiveAllGifts(UnityAction<List<FBUserInfo>> callback = null) 
    { 
        fbManager.GetAllGameRequests((usersWithRequests) =>
        {
            if (usersWithRequests == null || usersWithRequests.Count == 0) {
                if (callback != null)
                    callback(null);
                return;
            }
            // Every fetched request is deleted here, including those that ReceiveGifts then skips
            // for the daily limit. ReceiveGifts deletes the accepted ones again, and its result,
            // null when no room is left, goes to the callback.
            foreach (FBUserInfo user in usersWithRequests)
            {
                fbManager.DeleteRequest(user.Request.Id);
            }
            if(callback != null)
                callback(ReceiveGifts(usersWithRequests));
        }); 
    }

    public void DeleteRequest(string requestId) 
    {
        fbManager.DeleteRequest(requestId);
    }

    #region some custom communication with FBManager

    public FBManager FBManager
    {
        get { return fbManager; }
    }

    public void GetPlayerInfo(UnityAction<FBUserInfo> callback = null)
    {
        fbManager.RequestPlayerInfo((playerInfo) => {
            // Reads id and name from the player's JSON, then fetches the avatar; when the avatar
            // result is null, the user is returned without a texture.
            string id = playerInfo["id"].ToString();
            string name = playerInfo["name"].ToString();

            fbManager.RequestUserAvatarTextures(new List<string>() { id }, (Dictionary<string, FBUserInfo> friends) =>
            {
                FBUserInfo user = new FBUserInfo(id, name);
                if (friends != null)
                {
                    user.AvatarTexture = friends[id].AvatarTexture;
                }
                if (callback != null)
                    callback(user);
            });
        });
    }


    #endregion

    #endregion

    private void OnMigrationCheck(SimpleJSON.JSONNode response, string additionalInfo)
    {
        // A positive server uid that differs from the local user id means another account is tied
        // to this platform id, so the migration window offers it with its nick and rating;
        // otherwise only a log line is written.
        int serverUID = response ["uid"].AsInt;
        if (serverUID > 0 && serverUID != PersistenceManager.Instance.UserId) 
        {
            MigrationWindow.Show(serverUID, response ["nick"], response ["rating"].AsInt);
        } 
        else 
        {
            Utils.Log ("There is no user with platfor_id: " + PersistenceManager.Instance.PlatformGameCenterID);
        }
    }

}
