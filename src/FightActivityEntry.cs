/*
 * Holds one fight report entry parsed from a JSON object with SimpleJSON, and builds lists of them
 * from a JSON array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;

public class FightActivityEntry
{
    public int uid { get; protected set; }

    public int id_us_def { get; protected set; }
    public int id_us_at { get; protected set; }
    public DateTime date_time { get; protected set; }
    public int result { get; protected set; }
    public int rating { get; protected set; }
    public string replay { get; protected set; }
    public string nick { get; protected set; }
    public int at_rating { get; protected set; }
    public string at_team64 { get; protected set; }

    /// <summary>
    /// Returns null when the text does not parse. The key id fills uid and team64 fills at_team64.
    /// </summary>
    public static FightActivityEntry Create(string json)
    {
        var entry = JSON.Parse(json);
        if (entry == null)
        {
            return null;
        }
        var result = new FightActivityEntry
        {
            uid = entry["id"].AsInt,
            id_us_def = entry["id_us_def"].AsInt,
            id_us_at = entry["id_us_at"].AsInt,
            result = entry["result"].AsInt,
            rating = entry["rating"].AsInt,
            replay = entry["replay"],
            nick = entry["nick"],
            at_rating = entry["at_rating"].AsInt,
            at_team64 = entry["team64"]
        };
        DateTime date;
        // A date_time that fails to parse leaves date at DateTime.MinValue, which is stored as is.
        DateTime.TryParse(entry["date_time"], out date);
        result.date_time = date;
        return result;
    }

    public static List<FightActivityEntry> CreateList(string json)
    {
        var jsonArray = JSON.Parse(json).AsArray;
        // Each array element is written back to text and parsed again by Create.
        return jsonArray.Cast<JSONNode>().Select(jsonReport => Create(jsonReport.ToString())).ToList();
    }

}
