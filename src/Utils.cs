/*
 * Static helpers: logging gated by GameControl's LoggingEnabled flag, server time parsing and a
 * check of it against the device clock, countdown formatting, Base64 and MD5 hex conversion,
 * case-insensitive enum parsing, and small collection and string helpers. The string overload of
 * CheckTime parses with ParseTime and then defers to the DateTime overload, which records
 * PersistenceManager.Instance.LastOnline only when the check passes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Security.Cryptography;
using System.Text;
using System.Globalization;

public static class Utils
{
	/// <summary>
	/// Writes only when a GameControl exists and its LoggingEnabled flag is true; otherwise the
	/// message is dropped.
	/// </summary>
	public static void Log(string message)
    {
		if (GameControl.Exist && AManager<GameControl>.Instance.LoggingEnabled)
		{
			Debug.Log(message);
		}
    }
	public static void LogWarning(string message)
    {
		if (GameControl.Exist && AManager<GameControl>.Instance.LoggingEnabled)
		{
			Debug.LogWarning(message);
		}
    }
    /// <summary>
    /// Parses with en-US rules, so month-first dates are expected. On failure it returns default
    /// DateTime, which callers use as the failure marker.
    /// </summary>
    public static DateTime ParseTime(string timeString)
    {
        DateTime t;
        if(DateTime.TryParse(timeString, new CultureInfo("en-US"), DateTimeStyles.None, out t))
        {
            return t;
        }
        else
        {
            return new DateTime();
        }
    }

    public static bool CheckTime(string timeString)
    {
        var timeFromString = ParseTime(timeString);
        // Default DateTime means parsing failed, so the clock check is skipped and false is
        // returned. A string that parses to exactly that value is treated the same way.
        if (timeFromString == new DateTime())
        {
            return false;
        }
            
        return CheckTime(timeFromString);
    }

    public static bool CheckTime(DateTime serverTime)
    {
        // ToLocalTime treats an Unspecified kind as UTC. The difference is taken in absolute
        // minutes, so a device clock ahead or behind counts the same: server 10:00 and now 10:07
        // gives 7.
        var timeSpan = DateTime.Now - serverTime.ToLocalTime();
        var res = Mathf.Abs((float)timeSpan.TotalMinutes);
        if ( res > Constants.Server.MAX_SERVER_LOCAL_TIME_DELTA_MIN)
        {
            UIManager.Instance.ShowTimeWarning(timeSpan);
            Debug.LogError("TIME ERROR! : " + res);
            return false;
        }
        else
        {
            // Set only when the clocks agree, so LastOnline never comes from a rejected time.
            PersistenceManager.Instance.LastOnline = serverTime.ToLocalTime();
            return true;
        }
    }

    public static string TimeToString(int secs, bool showHours = false)
    {
        var timeSpan = new TimeSpan(0, 0, secs);
        return TimeToString(timeSpan, showHours);
    }

    public static string TimeToString(TimeSpan span, bool showHours = false)
    {
        // Only the Hours component is shown, so whole days are dropped. For example, 3725 secs
        // gives "01 : 02 : 05", 125 gives "02 : 05", and 90000 gives "01 : 00 : 00".
        if (span.Hours <= 0 && !showHours)
            return span.Minutes.ToString("D2") + " : " + span.Seconds.ToString("D2");
        else
            return span.Hours.ToString("D2") + " : " + span.Minutes.ToString("D2") + " : " + span.Seconds.ToString("D2");
    }

    public static string TimeToStringClamp(int secs)
    {
        var timeSpan = new TimeSpan(0, 0, secs);
        return TimeToStringClamp(timeSpan);
    }

    public static string TimeToStringClamp(TimeSpan span)
    {
        int hours = span.Hours;
        // Days are folded into the hour count, so 90000 secs gives "25:00:00" instead of wrapping
        // to 01.
        if (span.Days > 0)
        {
            hours += span.Days * 24;
        }
        return hours.ToString("D2") + ":" + span.Minutes.ToString("D2") + ":" + span.Seconds.ToString("D2");
    }

    public static string FromStrToBase64(string str)
    {
        var plainTextBytes = Encoding.UTF8.GetBytes(str);
        return Convert.ToBase64String(plainTextBytes);
    }

    public static string FromBase64ToStr(string base64Str)
    {
        var plainTextBytes = Convert.FromBase64String(base64Str);
        return Encoding.UTF8.GetString(plainTextBytes, 0, plainTextBytes.Length);
    }
  
    public static string CalculateMD5HashForString(string str)
    {
        return GetStringFromByteArray(GetMD5Hash(Encoding.UTF8.GetBytes(str)));
    }

    public static string CalculateMD5HashForByteArray(byte[] inputBytes)
    {
        return GetStringFromByteArray(GetMD5Hash(inputBytes));
    }

    /// <summary>
    /// Compares the lowercase hex MD5 digests of the two UTF-8 strings, not the strings themselves.
    /// </summary>
    public static bool MD5StringEquality(string str_1, string str_2)
    {
        return CalculateMD5HashForString(str_1).Equals(CalculateMD5HashForString(str_2));
    }

    static byte[] GetMD5Hash(byte[] inputBytes)
    {
        using (MD5 md5Hash = MD5.Create())
            return md5Hash.ComputeHash(inputBytes);
    }

    static string GetStringFromByteArray(byte[] bytes)
    {
        // Convert the byte arrary to Hex chars
        var sb = new StringBuilder();
        for (int i = 0; i < bytes.Length; i++)
            sb.Append(bytes[i].ToString("x2"));   // 'x2' = lowercase Hex , 13 => "0d"
        return sb.ToString();
    }

    public static T ParseEnum<T>(string value)
    {
        T enumResult = default(T);
        try
        {
            // The final true makes the match case-insensitive. A null, unknown or non-enum input
            // throws and lands in the catch, which logs and returns default(T), the zero value for
            // an enum.
            enumResult = (T)Enum.Parse(typeof(T), value, true);
        }
        catch(Exception e)
        {
            LogWarning("Can't parse string to enum: " + e.Message);
        }
        return enumResult;
    } 

    public static List<T> DictToValueList<T, U>(IDictionary<U, T> dict)
    {
        List<T> ret = new List<T>();
        foreach (var d in dict.Values)
        {
            ret.Add(d);
        }
        return ret;
    }

    public static string CapitalizeFirst(this string s)
    {
        if (string.IsNullOrEmpty(s)) { return string.Empty; }
        char[] chars = s.ToCharArray();
        // char.ToUpper uses the current culture, and the rest of the string is left unchanged.
        chars[0] = char.ToUpper(chars[0]);
        return new string(chars);
    }
}
