using Facebook.MiniJSON;
using Foundation.Tasks;
using SimpleJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Single queue for all server traffic. Requests run strictly one at a time, and each request is
/// built only when it is dequeued, not when Send is called.
/// </summary>
public class ServerManager : AManager<ServerManager>
{
    private int loadingCount;
    private int maxCount;

    private string currentAuthKey;

    private Queue<ARequest> queueRequests;

    public delegate void OnGameLoading(float progress);
    public event OnGameLoading onGameLoadingProgress;
    public delegate void OnGameSettingsLoaded();
    public event OnGameSettingsLoaded onGameSettingsLoaded;

    private List<string> filesToLoad = new List<string>(10);

    /// <summary>
    /// Reports download progress over the first half of the bar: 3 of 6 files done gives 3 / 6 *
    /// 0.5 = 0.25. When maxCount is 0 nothing is reported, which also avoids dividing by zero.
    /// </summary>
    public void LoadingCount()
    {
        if (maxCount == 0)
        {
            return;
        }

        if (onGameLoadingProgress != null)
        {
            onGameLoadingProgress((float)loadingCount / maxCount * 0.5f);
        }
    }

    /// <summary>
    /// Every read and write is logged. The value changes only when a response carries
    /// login_info.auth_key; responses without it keep the previous key.
    /// </summary>
    public string CurretnAuthKey
    {
        get
        {
            Utils.Log("GET auth key");
            return currentAuthKey;
        }
        protected set
        {
            Utils.Log("SET auth key");
            currentAuthKey = value;
        }
    }

    /// <summary>
    /// The queue is created here, so Send must not be called before Init has run.
    /// </summary>
    protected override void Init()
    {
        DDOnLoad.Add(gameObject);

        base.Init();

        queueRequests = new Queue<ARequest>();
    }

    private void Start()
    {
        // Started by name on purpose. RefreshAuthKey stops it with
        // StopCoroutine("RequestCoroutine"), and Unity can stop by name only those coroutines that
        // were started by name.
        StartCoroutine("RequestCoroutine");
    }

    public void Send(ARequest request)
    {
        queueRequests.Enqueue(request);
    }

    public bool HasQueuedRequests
    {
        get { return queueRequests.Count > 0; }
    }

    /// <summary>
    /// Send request to server to create a Facebook Open Graph object
    /// </summary>
    /// <param name="jsonStringForObject">Json String for object.</param>
    /// <param name="callback">Callback.</param>
    public void CreateFacebookOGObject(string jsonStringForObject, OnResponse callback)
    {
        Send(ApiPostRequest.Create("get_fb_og_object",jsonStringForObject, callback));
    }

    /// <summary>
    /// Request server to register new user and send unique device ID to server
    /// </summary>
    /// <param name="callback">Callback function to run after registration request comlpeted</param>
    public void Registration(OnResponse callback)
    {
        // "s" is the sortable pattern yyyy-MM-ddTHH:mm:ss in local time, with no offset.
        string json = "{\"device_id\":\"" + SystemInfo.deviceUniqueIdentifier + "\", \"date_time\":\"" + DateTime.Now.ToString("s") + "\"}";
        Send(ApiPostRequest.Create("u_add", json, callback, false));
    }

    /// <summary>
    /// Get all xml files from server
    /// </summary>
    public void LoadGameSettings()
    {
        Send(ApiPostRequest.Create("get_files", OnGameSettingsResult));
    }

    /// <summary>
    /// Request last attacks from server to check whether this user was attacked while he was on LIVE_OPS or not.
    /// </summary>
    public void FightActivityLog(int entriesCount, OnResponse callback)
    {
        string json = "{\"id_us_def\":" + PersistenceManager.Instance.UserId + ",\"def_count\":" + entriesCount + "}";
        Send(ApiPostRequest.Create("get_def", json, callback));
    }

    public void NewFightActivityLog(OnResponse callback)
    {
        string jsonString = string.Format
        (
            "{{ \"id_us_def\":{0}, \"rang\":{1}, \"respect\":{2} }}",
            PersistenceManager.Instance.UserId,
            AManager<ResourceManager>.Instance.Rating,
            AManager<UnitManager>.Instance.GetPlayerRespect()
        );
        Send(ApiPostRequest.Create("new_def", jsonString, callback));
    }

    /// <summary>
    /// Get <count> top users from server
    /// </summary>
    /// <param name="count">users count to request</param>
    /// <param name="callback">callback function to run when server responded</param>
    public void GetWorldRating(int count, OnResponse callback)
    {
        string json = string.Format("{{\"wr_count\":{0}, \"rang\":{1}, \"nick\":{2} }}", 
            count, 
            AManager<ResourceManager>.Instance.Rating, 
            Json.Serialize(AManager<GameControl>.Instance.UserData.userName));

        Send(ApiPostRequest.Create("get_wr", json, callback));
    }
/// <summary>
/// Get friends rating from server
/// </summary>
/// <param name="fbIds">Array of friends Ids on Facebook</param>
/// <param name="callback">callback function to run when server responded</param>
    public void GetFriendsRating(string[] fbIds, OnResponse callback)
    {
        // Produces one comma-joined string value: { "a", "b" } becomes "friends_socid":"a,b". At
        // least one id is required, because an empty array makes the last Append use index -1 and
        // throw.
        System.Text.StringBuilder fbIdsJoined = new System.Text.StringBuilder();

        for (int i = 0; i < fbIds.Length - 1; i++)
        {
            fbIdsJoined.Append(fbIds[i]);
            fbIdsJoined.Append(",");
        }
        fbIdsJoined.Append(fbIds[fbIds.Length - 1]);

        string json = "{\"friends_socid\":\"" + fbIdsJoined.ToString() + "\"}";

        Send(ApiPostRequest.Create("get_fr", json, callback));
    }

    /// <summary>
    /// Send a search opponent request
    /// </summary>
    /// <param name="callback">Callback function to run after response from server for this request is parsed.</param>
    /// <param name="specUnits">Spec units.</param>
    public void FindOpponent(OnResponse callback, List<string> specUnits = null)
    {
        string jsonString;
        // Without special units the count comes from PlayerUnits; with them it comes from
        // ActiveUnits.
        if (specUnits == null || specUnits.Count == 0)
        {
            jsonString = string.Format(
                "{{ \"units_count\":{0}, \"rating\":{1}, \"total_respect\":{2}, \"uid\":{3} }}", 
                AManager<UnitManager>.Instance.PlayerUnits.Count, 
                AManager<ResourceManager>.Instance.Rating, 
                AManager<UnitManager>.Instance.GetPlayerRespect(), 
                AManager<PersistenceManager>.Instance.UserId);
        }
        else
        {
            string[] quotedSpecUnits = specUnits.ToArray();
            for (int i = 0; i < quotedSpecUnits.Length; i++)
            {
                // Wraps each name in quotes so the list forms a JSON string array, e.g. ["x","y"].
                quotedSpecUnits[i] = '"' + quotedSpecUnits[i] + '"';
            }

            jsonString = string.Format(
                "{{ \"units_count\":{0}, \"rating\":{1}, \"total_respect\":{2}, \"uid\":{3}, \"spec_enemies\":[{4}] }}", 
                AManager<UnitManager>.Instance.ActiveUnits.Count, 
                AManager<ResourceManager>.Instance.Rating, 
                AManager<UnitManager>.Instance.GetPlayerRespect(), 
                AManager<PersistenceManager>.Instance.UserId,
                String.Join(",", quotedSpecUnits));
        }
        Send(ApiPostRequest.Create("get_op", jsonString, callback));
    }

    /// <summary>
    /// Request opponent`s "weak points" from server. We only get opponent`s units name and points, but not correse level
    /// </summary>
    /// <param name="enemyID">An identifier for enemy who is attacked</param>
    /// <param name="callback">callback function to run when server responded</param>
    public void GetUserInfo(int enemyID, OnResponse callback)
    {
        string json = "{\"uid\":" + enemyID + "}";
        Send(ApiPostRequest.Create("get_u", json, callback));
    }
    
    /// <summary>
    /// Update this user`s profile data on server
    /// </summary>
    /// <param name="uData">user data to save on server</param>
    /// <param name="callback">callback function to run when server responded</param>
    public void UpdateProfile(UserData uData, OnResponse callback)
    {
        // A call made while an earlier update is still serializing is sent once that one has been sent,
        // with the data as it then stands. Several such calls give one more update, which answers all their callbacks.
        if (!isUpdating)
        {
            StartCoroutine(UpdateProfileCoroutine(uData, callback));
        }
        else
        {
            nextUData = uData;
            nextCallback += callback;
        }
    }

    /// <summary>
    /// Runs off the main thread. The results are left in fields that UpdateProfileCoroutine reads
    /// once the task completes.
    /// </summary>
    private void SerializeUdataInSeparateThread(UserData uData)
    {
        activeTeamBase64 = new XMLLoader<UnitData>().SaveToBase64String(uData.activeTeam);
        uDataInBase64 = new XMLLoader<UserData>().SaveToBase64String(new List<UserData> { uData });
    }

    private bool isUpdating = false;
    private UserData nextUData;
    private OnResponse nextCallback;

    private string uDataInBase64;
    private string activeTeamBase64;

    private IEnumerator UpdateProfileCoroutine(UserData uData, OnResponse callback)
    {
        isUpdating = true;

        // Serialization runs on a worker task while the coroutine polls each frame, so the frame
        // loop is not held up.
        UnityTask task = UnityTask.Run(() =>
        {
            SerializeUdataInSeparateThread(uData);
        });

        while (!task.IsCompleted) yield return null;

        // A null name is replaced and written back into uData. An empty name is replaced only for
        // this request.
        string userName = (uData.userName = uData.userName ?? "Village");

        if (userName.Length <= 0)
        {
            userName = "Village";
        }

        string jsonString = string.Format(
            "{{\"uid\":{0}, \"nick\":{1}, \"rating\":{2}, \"team64\":\"{3}\", \"data64\":\"{4}\", \"soc_id\": \"{5}\", \"platform_id\": \"{6}\"}}", 
            uData.userUID, 
            Json.Serialize(userName), 
            uData.userRating, 
            activeTeamBase64, 
            uDataInBase64,
            uData.socID ?? "FAKE",
            uData.platformID ?? "FAKE");

        // The base64 fields are cleared only after the JSON string has captured them.
        Send(ApiPostRequest.Create("u_edit", jsonString, callback));
        uDataInBase64 = null;
        activeTeamBase64 = null;
        isUpdating = false;

        if (nextUData != null)
        {
            UserData next = nextUData;
            OnResponse nextAnswer = nextCallback;
            nextUData = null;
            nextCallback = null;
            UpdateProfile(next, nextAnswer);
        }
    }

    /// <summary>
    /// Serializes synchronously on the calling thread into locals, so it neither uses nor waits for
    /// the isUpdating guard.
    /// </summary>
    public void WriteToAnotherProfile(int uid, UserData uData, OnResponse callback, bool updateRegTime = true)
    {
        string _activeTeamBase64 = new XMLLoader<UnitData>().SaveToBase64String(uData.activeTeam);
        string _uDataInBase64 = new XMLLoader<UserData>().SaveToBase64String(new List<UserData> { uData });

        string userName = (uData.userName = uData.userName ?? "Village");

        if (userName.Length <= 0)
        {
            userName = "Village";
        }

        string jsonString = string.Format(
            "{{\"uid\":{0}, \"nick\":{1}, \"rating\":{2}, \"team64\":\"{3}\", \"data64\":\"{4}\", \"soc_id\": \"{5}\", \"platform_id\": \"{6}\", \"updateRegTime\":{7} }}", 
            uid, 
            Json.Serialize(userName), 
            uData.userRating, 
            _activeTeamBase64, 
            _uDataInBase64,
            uData.socID ?? "FAKE",
            uData.platformID ?? "FAKE",
            updateRegTime ? "true" : "false");

        Send(ApiPostRequest.Create("u_edit", jsonString, callback));
    }

    public void DeleteProfileData(int uid, OnResponse callback = null)
    {
        string jsonString = string.Format("{{\"uid\":{0}}}", uid);
        Send(ApiPostRequest.Create("u_delete", jsonString, callback));
    }

    /// <summary>
    /// Sends request to find existing user profile
    /// </summary>
    /// <param name="callback">callback function to run when server responded</param>
    public void FindUserProfile(OnResponse callback)
    {
        string json = "{\"uid\":" + PersistenceManager.Instance.UserId + "}";
        Send(ApiPostRequest.Create("get_pr", json, callback));
    }

    /// <summary>
    /// Sends request to update user rating on server
    /// </summary>
    /// <param name="callback">callback function to run when server responded</param>
    public void UpdateRating(OnResponse callback)
    {
        string jsonString = string.Format("{{\"uid\":{0}, \"rating\":{1} }}", PersistenceManager.Instance.UserId, AManager<ResourceManager>.Instance.Rating);

        // With no callback, the response is only logged.
        if (callback == null) 
        { 
            callback = OnFightResultResult; 
        }

        Send(ApiPostRequest.Create("rat_edit", jsonString, callback));
    }

    /// <summary>
    /// Request to check Google Play receipt validity
    /// </summary>
    /// <param name="receipt">in-app purchase data</param>
    /// <param name="callback">callback function to run when server responded</param>
    public void ValidateReceipt(string store, string receipt, string signature, OnResponse callback)
    {
        // receipt is inserted unquoted, so it must already be JSON text; signature is inserted as
        // a string. The whole object is sent base64-encoded.
        string dataString = "{\"receipt\":" + receipt + ",\"signature\":\"" + signature + "\"}";
        string data64 = Utils.FromStrToBase64(dataString);

        Dictionary<string, string> dictionary = new Dictionary<string, string> { 
                { "store", store },
                { "uid", PersistenceManager.Instance.UserId.ToString() },
                { "date_time", DateTime.Now.ToString() }, 
                { "data", data64 } };

        // Goes to pay.php as form fields instead of through ApiPostRequest.
        Send(PostRequest.Create("pay.php", dictionary, callback));
    }

    /// <summary>
    /// Sends request to get current version of application from server
    /// </summary>
    /// <param name="callback">Callback function to run after server response was received.</param>
    public void GetCurrentGameVersion(OnResponse callback)
    {
        Send(ApiPostRequest.Create("get_version", null, callback, false));
    }

    /// <summary>
    /// Gets the technical works info.
    /// </summary>
    /// <param name="callback">Callback.</param>
    public void GetTechniaclWorksInfo(OnResponse callback)
    {
        Send(ApiPostRequest.Create("get_tw", null, callback, false));
    }

    /// <summary>
    /// Сall a function on the server to request an authentication key from it.
    /// </summary>
    /// <param name="callback">Callback.</param>
    public void Login(OnResponse callback)
    {
        Dictionary<string, string> dictionary = new Dictionary<string, string> {                 
                { "method", "login" }, 
                { "uid", PersistenceManager.Instance.UserId.ToString() }
            };
        dictionary.Add("version", ApiPostRequest.GetGameVersion());
        Send(PostRequest.Create("api.php", dictionary, callback));
    }

    public void MigrationCheck(OnResponse callback, bool device_id = true, bool platform_id = false, bool soc_id = false)
    {
        // During the tutorial nothing is sent and the callback is never invoked.
        if (GameControl.Instance.TutorialInAction)
        {
            return;
        }

        // Flags are checked in the order device_id, platform_id, soc_id, and the first true one
        // wins, so using platform_id or soc_id needs device_id set to false. With all flags false,
        // the placeholders "Error" and "Not implemented yet" are sent.
        string typeStr = device_id ? "device_id" : (platform_id ? "platform_id" : (soc_id ? "soc_id" : "Error"));
        string str = device_id ? SystemInfo.deviceUniqueIdentifier : (platform_id) ? PersistenceManager.Instance.PlatformGameCenterID : (soc_id ? PersistenceManager.Instance.SocialFBUserID : "Not implemented yet");

        string json = string.Format("{{ \"type\":\"{0}\", \"str\":\"{1}\" }}", typeStr, str);

        Send(ApiPostRequest.Create("migration", json, callback, false));
    }

    /// <summary>
    /// Request to get personal XSolla url with params to make purchase request.
    /// </summary>
    /// <param name="callback">Callback.</param>
    public void GetXSollaURL(OnResponse callback)
    {
        string jsonString = string.Format("{{ \"uid\":\"{0}\" }}", PersistenceManager.Instance.UserId);

        Send(ApiPostRequest.Create("get_xurl", jsonString, callback));
    }

    /// <summary>
    /// Checks any recent XSolla purchases
    /// </summary>
    /// <param name="callback">Callback.</param>
    public void CheckXSollaPurchases(OnResponse callback)
    {
        string jsonString = string.Format("{{ \"uid\":\"{0}\" }}", PersistenceManager.Instance.UserId);

        Send(ApiPostRequest.Create("check_xpay", jsonString, callback));
    }

    /// <summary>
    /// Informs the server that xsolla purchase has been delivered.
    /// </summary>
    /// <param name="ids">Ids string, delimited by comma</param>
    /// <param name="callback">Callback.</param>
    public void XSollaPurchaseHasBeenDelivered(string ids, OnResponse callback)
    {
        string jsonString = string.Format("{{ \"ids_payment\":\"{0}\" }}", ids);

        Send(ApiPostRequest.Create("update_xpay", jsonString, callback));
    }

    public void Ping(OnResponse callback)
    {
        Send(ApiPostRequest.Create("ping", null, callback));
    }

    /// <summary>
    /// Sends the feedback.
    /// </summary>
    /// <param name="theme">Message theme.</param>
    /// <param name="message">Message.</param>
    /// <param name="email">User's email.</param>
    /// <param name="callback">Callback.</param>
    public void SendFeedback(string theme, string message, string email, string type, OnResponse callback)
    {
        // The player's texts go in as JSON strings, quotes, backslashes and line breaks escaped.
        string jsonString = string.Format("{{ \"theme\":{0}, \"message\":{1},\"email\":\"{2}\",\"type\":\"{3}\" }}", Json.Serialize(theme), Json.Serialize(message), email, type);
        if (callback == null) { callback = OnFeedbackResult; }
        Send(ApiPostRequest.Create("feedback", jsonString, callback));
    }

    /// <summary>
    /// Requests data of last payment
    /// </summary>
    public void RequestLastPayData(OnResponse callback)
    {
        string jsonString = string.Format("{{ \"uid\":\"{0}\" }}", PersistenceManager.Instance.UserId);
        Send(ApiPostRequest.Create("get_last_pay_data", jsonString, callback));
    }

    /// <summary>
    /// Pings Google
    /// </summary> 
    /// <param name="callback">Callback.</param> 
    /// if callback.error == null, we have internet connection
    public void PingGoogle(OnResponse callback)
    {
        StartCoroutine(PingGoogleCoroutine(callback));
    }

    /// <summary>
    /// Check whether the player has a gift
    /// </summary>
    /// <param name="callback">Callback.</param>
    public void CheckGift(OnResponse callback)
    {
        string jsonString = string.Format("{{ \"uid\":\"{0}\" }}", PersistenceManager.Instance.UserId);
        Send(ApiPostRequest.Create("check_gifts", jsonString, callback));
    }

    /// <summary>
    /// Gets the gift.
    /// </summary>
    public void GetGift(int giftId, OnResponse callback)
    {
        string jsonString = string.Format("{{ \"gift_id\":\"{0}\", \"uid\":\"{1}\" }}", giftId, PersistenceManager.Instance.UserId);
        Send(ApiPostRequest.Create("get_gift", jsonString, callback));
    }
    #region Coroutines

    /// <summary>
    /// Frame loop that sends queued requests one by one. It waits for the WWW, then finishes
    /// post-processing before dequeuing the next request. It stops only when RefreshAuthKey stops
    /// it after a failed time check, and nothing in this class restarts it.
    /// </summary>
    private IEnumerator RequestCoroutine()
    {
        while (true)
        {
            yield return null;

            if (queueRequests.Count == 0)
            {
                continue;
            }

            ARequest request = queueRequests.Dequeue();


            request.Build();

            yield return request.WWW;

            yield return StartCoroutine(PosProcessResponceCoroutine(request));

            yield return null;
        }
    }

    private IEnumerator PingGoogleCoroutine(OnResponse callback)
    {
        bool isDone = false;
        float pingTime = 3.0f;
        float elapseTime = 0.0f;

        WWW www = new WWW("http://google.com");
        while (!isDone && elapseTime < pingTime)
        {
            yield return www;
            if (www.error == null)
            {
                isDone = true;
            }
            elapseTime += Time.deltaTime;
        }

        string error = isDone ? null : "unable to ping Google!";

        // No node is passed. error is null when the ping succeeded.
        callback(null, error);
    }

    #endregion

    #region Response Parsers

    private void OnGameSettingsResult(JSONNode responce, string error)
    {
        JSONNode response = responce["response"];

        // files_md5 is itself a JSON object string that maps file names to their hashes.
        string baseUrl = (string)response["base_url"];
        string filesUrl = (string)response["files_md5"];

        Dictionary<string, string> filesNames = JSONUtils.ParseToDictionary(filesUrl);

        List<string> namesList = new List<string>(10);
        foreach (string fileName in filesNames.Keys)
        {
            namesList.Add(fileName);
        }

        filesToLoad = new List<string>();

        foreach (string fileName in namesList)
        {
            if (AManager<PersistenceManager>.Instance.IsFileExists(fileName))
            {
                //config file does exist, check its MD5Hash
                string fileContent = AManager<PersistenceManager>.Instance.LoadConfigFile(fileName);

                // Trim is needed because ParseToDictionary keeps SimpleJSON's ToString form, which
                // wraps string values in quotes.
                string md5Online = filesNames[fileName].Trim('\"');
                string md5Saved = Utils.CalculateMD5HashForString(fileContent);

                if (md5Saved.Equals(md5Online))
                {
                    Utils.Log("FILE OK: " + fileName);
                }
                else
                {
                    Utils.Log("MD5Hash are not equal for file: " + fileName);
                    filesToLoad.Add(fileName);
                }
            }
            else
            {
                //config file does not exist, download it
                Utils.Log("There is no config file: " + fileName);
                filesToLoad.Add(fileName);
            }
        }

        // maxCount is fixed before any download is queued, so progress is measured against this
        // pass's file count.
        maxCount = filesToLoad.Count;

        Debug.Log(maxCount);

        foreach (string fileToLoad in filesToLoad)
        {
            DownloadFile(baseUrl, fileToLoad);
        }

        // When every file is current, progress jumps straight to 0.5 and the loaded event fires
        // here, since no download callback will. Both events fire only if onGameSettingsLoaded has
        // a subscriber.
        if ((filesToLoad.Count <= 0) && (onGameSettingsLoaded != null))
        {
            if (onGameLoadingProgress != null)
            {
                onGameLoadingProgress(0.5f);
            }

            onGameSettingsLoaded();
        }
    }

    private void DownloadFile(string baseUrl, string fileName)
    {
        Send(new FileRequest(baseUrl, fileName, OnFileDownloaded));
    }

    /// <summary>
    /// The second argument is used as the file name: it is the name that gets saved and the one
    /// removed from filesToLoad. A null fileContent counts as a failure and leaves the file in the
    /// list, so the loaded event does not fire.
    /// </summary>
    private void OnFileDownloaded(string fileContent, string error)
    {
        if (fileContent != null)
        {
            if (AManager<PersistenceManager>.Instance.SaveTextFile(error, fileContent))
            {
                filesToLoad.Remove(error);
                Utils.Log("File saved: " + error + "\t" + filesToLoad.Count);
                ++loadingCount;
                LoadingCount();
                // Fires once, when the last pending file has been saved.
                if ((filesToLoad.Count <= 0) && (onGameSettingsLoaded != null))
                {
                    Utils.Log("All files have been downloaded!");
                    onGameSettingsLoaded();
                }
            }
        }
        else
        {
            Debug.LogError("Unable to download file! " + error);
        }
    }

    private void OnFightResultResult(JSONNode responce, string error)
    {
        Utils.Log(responce + error);
    }

    private void OnFeedbackResult(JSONNode responce, string error)
    {
        Utils.Log(responce + error);
    }

    #endregion

    #region Private methods

    /// <summary>
    /// Returns null when the response was handled, otherwise an error text. A transport error is
    /// checked first, then a missing parsed node, then a top-level "error", which takes precedence
    /// over response.error.
    /// </summary>
    private string RefreshAuthKey(ARequest request)
    {
        if (request.WWW.error == null)
        {
            if (request.responceNode != null)
            {
                JSONNode loginInfo = request.responceNode["login_info"];

                // First of all - check for API error
                JSONNode response = request.responceNode["response"];
                string error = (string)request.responceNode["error"];

                // If the node = null then it means the server would not send the data in json format.
                // Probably the server was not working correctly or forcibly interrupted the connection.
                // Set the error value.
                if (response != null)
                {
                    // If the node different of null then it means that the server sent keyword of the error in json format.
                    // "try_later" - eg "error presentation ..."
                    // Finish the analysis and send an error.
                    error = error ?? (string)response["error"];
                }

                if (error != null)
                {
                    return error;
                }

                // Since the auth key sometimes is not the first time, it is only necessary to check the availability of accused loginInfo.
                // If the node = null, it is means the node of loginInfo and auth key is not sent.
                // This is normal, as the request is not necessary to verify the authorization key.
                // In this case, we need to skip the next batch.
                // Otherwise, we perform work with the authorization key and get the updated server time.
                if (loginInfo != null)
                {
                    // Work with registration key
                    string authKey = (string)loginInfo["auth_key"];
                    if (authKey != null)
                    {
                        // Save the new key
                        CurretnAuthKey = authKey;
                    }

                    // Save the new server time
                    string serverTimeStr = (string)loginInfo["server_time"] + " " + (string)loginInfo["est"];

                    // A failed server time check stops the request loop, so requests queued after
                    // this are never sent.
                    if (!Utils.CheckTime(serverTimeStr))
                    {
                        StopCoroutine("RequestCoroutine");
                    }
                }

                //  Responses from server successfully processed.
                return null;
            }

            return "Unknown error";
        }
        else
        {
            return request.WWW.error;
        }
    }

    private IEnumerator PosProcessResponceCoroutine(ARequest request)
    {
        // File downloads skip JSON parsing and the auth key check; only transport errors count for
        // them.
        Type requestType = request.GetType();

        yield return null;

        if (requestType != typeof(FileRequest))
        {
            string responceString = request.WWW.text;

            UnityTask task = UnityTask.Run(() =>
            {
                request.ParseResponse(responceString);
            });

            while (!task.IsCompleted) yield return null;
        }

        string internalError = null;

        if (requestType != typeof(FileRequest))
        {
            internalError = RefreshAuthKey(request);
        }

        if (request.WWW.error != null || internalError != null)
        {
            // Both parts are logged, but the dialog shows the transport error when there is one.
            string message = request.WWW.error + internalError;

            Debug.LogError(message);
            ShowErrorMessage(request.WWW.error ?? internalError);
        }
        else
        {
            // Runs only when there is no error; on error the request's own response processing is
            // skipped.
            request.ProcessResponce();
        }
    }

    #endregion

    #region Occupation of error messages

    private void ShowErrorMessage(string message)
    {
        // Checked before the message is replaced by localized text, which no longer contains the
        // keyword.
        bool isAskReload = message.Contains("key_false");

        message = GetMessageFromLocale(message);

        if (GameControl.Instance.State == GameState.LOADING && isAskReload) // ignore if server return "reload page" error while loading
        {
            return;
        }

        string title = AManager<LocaleManager>.Instance.TechText(Tech_Txt.INTERNET_ERROR);

        string reconnect = AManager<LocaleManager>.Instance.TechText(Tech_Txt.RETRY_BTN);

        // Retry restarts the whole game; the other action exits it.
        AManager<UIManager>.Instance.ShowErrorMessage(title + "\n" + message, reconnect,
            ()=>
            {
                GameControl.Instance.RestartGame();
            },
            () =>
            {
                GameControl.Instance.ExitGame();
            }
        );
    }

    private string GetMessageFromLocale(string message)
    {
        // Matched by substring on the raw error text. Anything unmatched is logged and shown as a
        // generic message.
        if (message.Contains("resolve host"))
        {
            return AManager<LocaleManager>.Instance.TechText(Tech_Txt.UNABLE_CONNECT_TO_SERVER);
        }

        if (message.Contains("key_false"))
        {
            return AManager<LocaleManager>.Instance.TechText(Tech_Txt.KEY_FALSE);
        }

        Utils.Log(message);

        return AManager<LocaleManager>.Instance.TechText(Tech_Txt.SOMETHING_WENT_WRONG);
    }

    #endregion
}

public static class JSONUtils
{
    /// <summary>
    /// Parses the json object string to a dictionary (1 level only).
    /// </summary>
    /// <returns>The dictionary.</returns>
    /// <param name="json">Json object string to parse.</param>
    public static Dictionary<string, string> ParseToDictionary(string json)
    {
        Dictionary<string, string> dictionary = new Dictionary<string, string>();

        // Returns an empty dictionary when the text does not parse or is not an object. Values are
        // ToString output, so strings keep their quotes and nested nodes come back as JSON text.
        JSONNode obj = JSONNode.Parse(json);

        if (obj == null)
        {
            return dictionary;
        }

        JSONClass objClass = obj.AsObject;

        if (objClass == null)
        {
            return dictionary;
        }

        var enumerator = objClass.GetEnumerator();

        while (enumerator.MoveNext())
        {
            KeyValuePair<string, JSONNode> current = (KeyValuePair<string, JSONNode>)enumerator.Current;

            string value = current.Value.ToString();

            dictionary.Add(current.Key, value);
        }

        return dictionary;
    }
}
