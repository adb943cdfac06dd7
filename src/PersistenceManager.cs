/*
 * Stores the game's per-device state: small settings and flags go in Unity PlayerPrefs under fixed
 * string keys, and text files go under the app's persistent data folder with an ".angoria"
 * extension. Most properties read with a default, so an absent key yields false, 0, an empty or
 * null string, or a chosen fallback. The magic-gift records form two lists of numbered keys
 * starting at index 0; the read-all and delete loops stop at the first missing index, so the
 * set-all methods always rewrite the list from 0 upward. Init caches the data folder path, and
 * every file method except IsFileExists builds its path from that cache, so Init must run first.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using System.IO;
using System.Xml.Serialization;

using System.Text;
using System.Globalization;

/// <summary>
/// Singleton-style manager built on AManager; Init marks it ready by setting isInited.
/// </summary>
public class PersistenceManager : AManager<PersistenceManager> {
	
	/// <summary>
	/// Set in Init; until then it is null and the file paths below start with "/" alone.
	/// </summary>
	private string persistenceDataPath;
	
	// ------------------------------API--------------------------//
	public bool UserRegistered
	{ get { return PlayerPrefs.HasKey("UserId"); } }

	/// <summary>
	/// Returns 0 when the key is absent; UserRegistered above turns true the first time this setter
	/// runs.
	/// </summary>
	public int UserId
	{
		get { return PlayerPrefs.GetInt("UserId"); }
		set { PlayerPrefs.SetInt("UserId", value); }
	}

    /// <summary>
    /// Written with the current culture's DateTime.ToString and parsed back with the current
    /// culture; a missing or unreadable value yields new DateTime(), which is DateTime.MinValue.
    /// </summary>
    public DateTime LastOnline
    {
        get
        {
            DateTime time;
            if (DateTime.TryParse(PlayerPrefs.GetString("LastOnlineTime", null), out time))
                return time;
            return new DateTime();
        }
        set { PlayerPrefs.SetString("LastOnlineTime", value.ToString()); }
    }

    /// <summary>
    /// The first read stores the current time in invariant format, so the start time is fixed on
    /// first use and every later read parses that same stored text.
    /// </summary>
    public DateTime StartDateTime
    {
        get 
        { 
            if (!PlayerPrefs.HasKey("StartDayTime"))
                PlayerPrefs.SetString("StartDayTime", DateTime.Now.ToString(CultureInfo.InvariantCulture));
            return Utils.ParseTime(PlayerPrefs.GetString("StartDayTime")); 
        }
    }

    /// <summary>
    /// An absent key reads as not done; any positive stored int reads as done.
    /// </summary>
    public bool TutorialIsDone
    {
        get 
        {
            if (!PlayerPrefs.HasKey("TutorialIsDone"))
                return false;
            return PlayerPrefs.GetInt("TutorialIsDone") > 0;
        }
        set
        {
            // Once a positive value is stored, every later set is ignored, so the flag can go from
            // false to true but never back.
            bool pre = PlayerPrefs.GetInt("TutorialIsDone") > 0;
            if (pre) return;
                
            PlayerPrefs.SetInt("TutorialIsDone", value ? 1 : 0);
            // Marking the tutorial done also seeds the start time if nothing read StartDateTime
            // before, then asks GameControl to refresh the user profile.
            if (value)
            {
                if (!PlayerPrefs.HasKey("StartDayTime"))
                    PlayerPrefs.SetString("StartDayTime", System.DateTime.Now.ToString(CultureInfo.InvariantCulture));
                GameControl.Instance.ForceUpdateUserProfile();
            }
        }
    }

    /// <summary>
    /// Falls back to the device language until a value is set; stored as the enum member's name and
    /// parsed back with Utils.ParseEnum.
    /// </summary>
    public SystemLanguage Language
    {
        get
        { 
            if (!PlayerPrefs.HasKey("Language"))
                return Application.systemLanguage;
            return  Utils.ParseEnum<SystemLanguage>(PlayerPrefs.GetString("Language"));
        }
        set { PlayerPrefs.SetString("Language", value.ToString()); }
    }

    /// <summary>
    /// The getter returns the stored count as is, without looking at the date.
    /// </summary>
    public int FightsToday
    {
        get { return PlayerPrefs.GetInt("FightsToday", 0); }
        set 
        {
            // With no earlier fight record the given value is stored as is, together with the
            // current time.
            if (PlayerPrefs.HasKey("LastFightTime"))
            {
                DateTime date;
                // If parsing fails, date stays DateTime.MinValue, which counts as before midnight
                // and takes the reset branch.
                DateTime.TryParse(PlayerPrefs.GetString("LastFightTime"), out  date);
                DateTime last = DateTime.Now;
                DateTime midnight = new DateTime(last.Year, last.Month, last.Day, 0, 0, 0);
                // A last fight before today's local midnight makes the stored count 1, whatever
                // value was passed; for example, last fight yesterday 23:00, now 10:00: midnight
                // minus 23:00 is 3600 seconds, which is greater than zero, so the count becomes 1.
                // A time exactly at midnight gives 0 and keeps the passed value.
                if ((midnight - date).TotalSeconds > 0)
                {
                    PlayerPrefs.SetInt("FightsToday", 1);
                }
                else
                {
                    PlayerPrefs.SetInt("FightsToday", value);
                }
                // Each set records now as the last fight time, in the current culture's format.
                PlayerPrefs.SetString("LastFightTime", last.ToString());
            }
            else
            {
                PlayerPrefs.SetInt("FightsToday", value);
                PlayerPrefs.SetString("LastFightTime", System.DateTime.Now.ToString());
            }
        }
    }

    /// <summary>
    /// Both audio flags default to on while their key is absent; they are stored as 1 or 0.
    /// </summary>
    public bool MusicOn
    {
        get
        {
            if (!PlayerPrefs.HasKey("Music"))
                return true;
            return (PlayerPrefs.GetInt("Music") > 0);
        }
        set { PlayerPrefs.SetInt("Music",  value ? 1 : 0); }
    }

    public bool SoundOn
    {
        get
        {
            if (!PlayerPrefs.HasKey("Sound"))
                return true;
            return (PlayerPrefs.GetInt("Sound") > 0);
        }
        set { PlayerPrefs.SetInt("Sound", value ? 1 : 0); }
    }

	/// <summary>
	/// Held in memory only; nothing here writes it to PlayerPrefs, so it is lost when the app
	/// restarts.
	/// </summary>
	private FightActivityEntry customEnemyTeam;
    public FightActivityEntry CustomEnemyTeam 
	{
		get{ return this.customEnemyTeam;}
		set{ this.customEnemyTeam = value;}
	}

    public DateTime LastFeedbackSending
    {
        get
        {
            DateTime time;
            if (DateTime.TryParse(PlayerPrefs.GetString("LastFeedbackSending", null), out time))
                return time;
            // When no valid time is stored, this returns a time exactly
            // Constants.Server.RANGE_TO_SEND_FEEDBACK minutes before now.
            return DateTime.Now.AddMinutes(-Constants.Server.RANGE_TO_SEND_FEEDBACK);
        }
        set { PlayerPrefs.SetString("LastFeedbackSending", value.ToString()); }
    }

    /// <summary>
    /// Returns string.Empty while nothing is stored.
    /// </summary>
    public string LastFeedbackEmail
    {
        get
        {
            if (!PlayerPrefs.HasKey("LastFeedbackEmail"))
                return string.Empty;
            return PlayerPrefs.GetString("LastFeedbackEmail");
            }
        set
        {
            // A null or empty value is ignored, so a stored email can be replaced but not cleared
            // through this setter.
            if (string.IsNullOrEmpty(value))
                return;
            PlayerPrefs.SetString("LastFeedbackEmail", value);
        }
    }

    /// <summary>
    /// Both public social IDs return the literal "FAKE" while the stored ID is missing or empty, so
    /// callers never get null here; the setters store the value unchanged.
    /// </summary>
    public string SocialFBUserID
    {
        get { if (!string.IsNullOrEmpty(FacebookUserID)) return FacebookUserID; else return "FAKE"; }
        set { FacebookUserID = value; }
    }

    public string PlatformGameCenterID
    {
        get { if (!string.IsNullOrEmpty(GooglePlayGameServicesID)) return GooglePlayGameServicesID; else return "FAKE"; }
        set { GooglePlayGameServicesID = value; }
    }

    /// <summary>
    /// Reading with a null default yields null when the key is absent, which the properties above
    /// turn into "FAKE".
    /// </summary>
    string GooglePlayGameServicesID
    {
        get { return PlayerPrefs.GetString("GPGameID", null); }
        set { PlayerPrefs.SetString("GPGameID", value); }
    }

    string FacebookUserID
    {
        get { return PlayerPrefs.GetString("FBUserID", null); }
        set { PlayerPrefs.SetString("FBUserID", value); }
    }

	// ------------------------------AManager-------------------------------
	// Use this for initialization
	protected override void Init () {
        DDOnLoad.Add(gameObject);
		// Cached once so the load, save and delete methods build paths without querying
		// Application again.
		persistenceDataPath = Application.persistentDataPath;
        isInited = true;
	}




	/// <summary>
	/// Builds "&lt;data path&gt;/&lt;fileName&gt;.angoria"; for example, fileName "config" reads
	/// ".../config.angoria".
	/// </summary>
	public string LoadConfigFile(string fileName)
	{
		// path to local storage saved file
		string path = persistenceDataPath + "/" + fileName + ".angoria";
		string text = string.Empty;
		// if we have it inside local storage
		if(File.Exists(path))
		{
			// read this file
			using (StreamReader file = new StreamReader(path))
			{
				 text = file.ReadToEnd();
			}
        }
        else
        {
            Debug.LogError("Config file doesn't exist! " + fileName);
            // A missing file is logged as an error and gives null; an existing empty file also
            // gives null, so callers cannot tell the two cases apart by the result.
            return null;
        }
		// return this file data
        return text.Length > 0 ? text : null;
	}


    /// <summary>
    /// Saves the text file.
    /// </summary>
    /// <returns>
    /// true is the operation is successful, otherwise false
    /// </returns>
    /// <param name='fileName'>
    /// File name.
    /// </param>
    /// <param name='data'>
    /// Data.
    /// </param>
	public bool SaveTextFile(string fileName, string data)
	{
		// path to local storage for our game
		string path = persistenceDataPath + "/" + fileName + ".angoria";
		// if we don't have this file
		if(!File.Exists(path))
		{
			// create file
			File.Create(path).Dispose();
		}
		// save it
		using(StreamWriter file = new StreamWriter(path))
		{
		    // StreamWriter opened on a path without an append flag overwrites the whole file, so
		    // the new data replaces any old content.
		    file.Write(data);
		    file.Flush();
		}
        // Returns true once the write completes; file errors are not caught here and reach the
        // caller as exceptions.
        return true;
	}


    /// <summary>
    /// Deletes the file.
    /// </summary>
    /// <returns>
    /// Returns true if operation is successful, otherwise false.
    /// </returns>
    /// <param name='fileName'>
    /// File name.
    /// </param>
	public bool Delete( string fileName )
	{
		// path to local storage with file
		string path = persistenceDataPath + "/" + fileName + ".angoria" ;
		// if we have this file
		if(File.Exists(path))
		{
			// delete file
			File.Delete(path);
			// True only when a file existed and was removed; a missing file gives false without
			// error.
			return true;
		}
        return false;
	}

	/// <summary>
	/// Loading the "Data/preinstalled" resource stores a persistent flag when the asset is found.
	/// </summary>
	public bool CheckPreinstalled()
	{
		UnityEngine.Object preinstalled = Resources.Load("Data/preinstalled");
		String key = "preinstalled";
		
		if (preinstalled != null)
		{
			PlayerPrefs.SetInt(key, 1);
		}
		
		// True if the asset is present now or was ever found before, so once recorded the result
		// stays true even if the asset is later absent.
		return (preinstalled != null) || (PlayerPrefs.GetInt(key, 0) == 1);
	}

    /// <summary>
    /// Stored as the ID's ToString text and read back by name through District.GetIDByName; an
    /// absent key passes null to that lookup.
    /// </summary>
    public DistrictID LastStoryPlace
    {
        get{ return District.GetIDByName(PlayerPrefs.GetString("LastStoryPlace", null)); }
        set{ PlayerPrefs.SetString("LastStoryPlace", value.ToString()); }
    }

    public bool IsFileExists( string fileName )
    {
        // Uses Application.persistentDataPath directly rather than the cached path, so this check
        // works even before Init.
        string path = Application.persistentDataPath + "/" + fileName + ".angoria";
        // if we have this file
        if (File.Exists(path))
        {            
            return true;
        }
        return false;
    }


    /// <summary>
    /// Each record is "friendId_time"; returns null when the key is absent, and otherwise a
    /// one-entry dictionary mapping the friend ID to the parsed time.
    /// </summary>
    public Dictionary<string, DateTime> GetMagicGiftSendInfo(int index)
    {
        var result = new Dictionary<string, DateTime>();
        string info = PlayerPrefs.GetString("magicGiftSendInfo_" + index, null);
        
        if( info == null )
            return null;

        // Exactly two parts are required, so a friend ID or time text containing '_' makes the
        // record read as null.
        string[] parameters = info.Split('_');
        if( parameters.Length != 2 )
            return null;

        result.Add(parameters[0], Utils.ParseTime(parameters[1]));
        return result;
    }


    public Dictionary<string, DateTime> GetMagicGiftReceiveInfo(int index)
    {
        var result = new Dictionary<string, DateTime>();
        string info = PlayerPrefs.GetString("magicGiftReceiveInfo_" + index, null);
        
        if( info == null )
            return null;
        
        string[] parameters = info.Split('_');
        if( parameters.Length != 2 )
            return null;
        
        result.Add(parameters[0], Utils.ParseTime(parameters[1]));
        return result;
    }

    /// <summary>
    /// Walks indices 0, 1, 2, … and stops at the first missing key, so records after a gap are not
    /// read.
    /// </summary>
    public Dictionary<string, DateTime> GetAllMagicGiftSendInfos()
    {
        var result = new Dictionary<string, DateTime>();

        int index = 0;

        for(; PlayerPrefs.HasKey("magicGiftSendInfo_" + index); index++)
        {
            string info = PlayerPrefs.GetString("magicGiftSendInfo_" + index, null);


            if( info == null )
                continue;

            string[] parameters = info.Split('_');
            if( parameters.Length != 2 )
                continue;

            // A friend ID repeated at several indices keeps the time from the highest index;
            // malformed records are skipped above.
            if( result.ContainsKey( parameters[0] ) )
            {
                result[parameters[0]] = Utils.ParseTime(parameters[1]);
            }
            else                
            {
                result.Add(parameters[0], Utils.ParseTime(parameters[1]));
            }
        }

        return result;
        }


    /// <summary>
    /// Same scan as GetAllMagicGiftSendInfos, over the receive keys: stops at the first missing
    /// index, skips malformed records and keeps the last time for a repeated friend ID.
    /// </summary>
    public Dictionary<string, DateTime> GetAllMagicGiftReceiveInfos()
    {
        var result = new Dictionary<string, DateTime>();

        int index = 0;
        
        for(; PlayerPrefs.HasKey("magicGiftReceiveInfo_" + index); index++)
        {
            string info = PlayerPrefs.GetString("magicGiftReceiveInfo_" + index, null);
            
            
            if( info == null )
            continue;
            
            string[] parameters = info.Split('_');
            if( parameters.Length != 2 )
            continue;
            
            if( result.ContainsKey( parameters[0] ) )
            {
                result[parameters[0]] = Utils.ParseTime(parameters[1]);
            }
            else                
            {
                result.Add(parameters[0], Utils.ParseTime(parameters[1]));
            }
        }
        
        return result;
    }


    public void SetMagicGiftSendInfo(int index, string friendId, DateTime date)
    {
        // Invariant culture keeps the stored text the same on every device locale, as Utils.ParseTime
        // reads it back.
        PlayerPrefs.SetString("magicGiftSendInfo_" + index, friendId + "_" + date.ToString(CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// Same "friendId_time" format in invariant culture as the send records, so
    /// GetMagicGiftReceiveInfo can split and parse it.
    /// </summary>
    public void SetMagicGiftReceiveInfo(int index, string friendId, DateTime date)
    {
        PlayerPrefs.SetString("magicGiftReceiveInfo_" + index, friendId + "_" + date.ToString(CultureInfo.InvariantCulture));
    }

    public void SetAllMagicGiftSendInfos(Dictionary<string, DateTime> idsWithDates)
    {
        int index = 0;

        // Writes indices 0 to Count-1 in dictionary order. Earlier records from Count on are
        // deleted, so the GetAll methods read only these.
        foreach(string key in idsWithDates.Keys)
        {
            SetMagicGiftSendInfo(index, key, idsWithDates[key]);
            index++;
        }

        while(DeleteMagicGiftSendInfo(index))
            index++;
    }

    /// <summary>
    /// Mirrors SetAllMagicGiftSendInfos for receive records; for example, five stored records and a
    /// three-entry dictionary: indices 0 to 2 are rewritten, 3 and 4 are deleted, and the loop
    /// stops at index 5.
    /// </summary>
    public void SetAllMagicGiftReceiveInfos(Dictionary<string, DateTime> idsWithDates)
    {
        int index = 0;
        
        foreach(string key in idsWithDates.Keys)
        {
            SetMagicGiftReceiveInfo(index, key, idsWithDates[key]);
            index++;
        }

        // Deletes consecutive leftover indices until one is missing, keeping the list free of
        // gaps.
        while(DeleteMagicGiftReceiveInfo(index))
            index++;
    }


    /// <summary>
    /// Returns true only when the key existed and was removed; the set-all and delete-all loops use
    /// this result to stop.
    /// </summary>
    bool DeleteMagicGiftSendInfo(int index)
    {
        string key = "magicGiftSendInfo_" + index;

        if( PlayerPrefs.HasKey(key) )
        {
            PlayerPrefs.DeleteKey(key);
            return true;
        }

        return false;
    }


    bool DeleteMagicGiftReceiveInfo(int index)
    {
        string key = "magicGiftReceiveInfo_" + index;
        
        if( PlayerPrefs.HasKey(key) )
        {
            PlayerPrefs.DeleteKey(key);
            return true;
        }
        
        return false;
    }

    /// <summary>
    /// Clears both lists from index 0 up to the first missing index in each.
    /// </summary>
    public void DeleteAllMagicGiftsInfo()
    {
        int index = 0;

        while(true)
        {
            if(!DeleteMagicGiftSendInfo(index))
                break;

            index++;
        }


        index = 0;
        
        while(true)
        {
            if(!DeleteMagicGiftReceiveInfo(index))
                break;
            
            index++;
        }
    }


    /// <summary>
    /// These flags are stored as 1 or 0; an absent key reads as false.
    /// </summary>
    public bool GetIsFBLoggedInBefore()
    {
        return PlayerPrefs.GetInt("IsFBLoggedInBefore", 0) == 0 ? false : true;
    }

    
    public void SetIsFBLoggedInBefore(bool newValue)
    {
        int value = 0;

        if(newValue)
            value = 1;

        PlayerPrefs.SetInt("IsFBLoggedInBefore", value);
    }


    public bool GetIsGaveDiamondsForFBLike()
    {
        return PlayerPrefs.GetInt("IsFBLiked", 0) == 0 ? false : true;
    }


    public void SetIsGaveDiamondsForFBLike(bool newValue)
    {
        int value = 0;
        
        if(newValue)
            value = 1;
        
        PlayerPrefs.SetInt("IsFBLiked", value);
    }


    public bool GetIsAppRatedInStore()
    {
        return PlayerPrefs.GetInt("IsAppRated", 0) == 0 ? false : true;
    }


    public void SetIsAppRatedInStore(bool newValue)
    {
        int value = 0;
        
        if(newValue)
            value = 1;
        
        PlayerPrefs.SetInt("IsAppRated", value);
    }
    /// <summary>
    /// While the backing field holds BattleType.NotSet, reads return PvP.
    /// </summary>
    public BattleType CurrentBattleType
    {
        get 
		{ 
			if (battleType == BattleType.NotSet)
			{ return BattleType.PvP;} 
			return battleType; 
		}
        set {battleType = value; }
    }
	private BattleType battleType;
    /// <summary>
    /// Auto-property kept in memory only, not in PlayerPrefs.
    /// </summary>
    public DistrictPointID ActiveCamp
    {
        get;
        set;
    }

    /// <summary>
    /// Kept as a string under the "LastLoginLogDay" key; reads give an empty string while the key
    /// is absent.
    /// </summary>
    public string RegistrationDate
    {
        get { return PlayerPrefs.GetString("LastLoginLogDay"); }
        set { PlayerPrefs.SetString("LastLoginLogDay", value); }
    }

    /// <summary>
    /// Kept as an int under the "RegistrationDate" key; reads give 0 while the key is absent.
    /// </summary>
    public int LastLoginLifetimeDay
    {
        get { return PlayerPrefs.GetInt("RegistrationDate"); }
        set { PlayerPrefs.SetInt("RegistrationDate", value); }
    }

    /// <summary>
    /// Reads give null while nothing is stored.
    /// </summary>
    public string PurchasedId
    {
        get { return PlayerPrefs.GetString("PurchasedIDWichWasNotDelivered", null); }
        set { PlayerPrefs.SetString("PurchasedIDWichWasNotDelivered", value); }
    }
}
