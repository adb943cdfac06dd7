/*
 * Builds a small view of a player, a rating record plus the active team, from three sources: a
 * JSON document, a fight activity entry, or a full UserData. RatingEntry reads a JSON object into
 * id, nick, rating and social id. Its CreateList does the same for each element of a JSON array.
 */
using System.Collections.Generic;


using SimpleJSON;

public class AnyUser
{
    public RatingEntry mainData { get; private set; }
    public List<UnitData> activeTeam { get; private set; }

    public static AnyUser Create(string json)
    {
        return new AnyUser()
        {
            mainData = RatingEntry.Create(json),
            activeTeam = UnitData.CreateList(json)
        };
    }

    /// <summary>
    /// The team arrives as base64 text that holds XML; it is decoded first and then read as a list
    /// of UnitData.
    /// </summary>
    public static AnyUser Create(FightActivityEntry fae)
    {
        return new AnyUser()
        {
            mainData = new RatingEntry(fae.id_us_at, fae.nick, fae.at_rating),
            activeTeam = new XMLLoader<UnitData>().LoadFromString(Utils.FromBase64ToStr(fae.at_team64))
        };
    }

    /// <summary>
    /// The team list is the same object the UserData holds, not a copy.
    /// </summary>
    public static AnyUser Create(UserData userData)
    {
        return new AnyUser()
        {
            mainData = new RatingEntry(userData.userUID, userData.userName, userData.userRating),
            activeTeam = userData.activeTeam
        };
    }
}

public class RatingEntry
{
    public RatingEntry(int id, string nick, int rating, string socialId = null)
    {
        this.id = id;
        this.nick = nick;
        this.rating = rating;
        this.socialId = socialId;
    }

    RatingEntry() { }
    public int id { get; private set; }
    public string nick { get; private set; }
    public int rating { get; private set; }
    public string socialId { get; private set; }

    public static RatingEntry Create(string json)
    {
        JSONNode root = JSONNode.Parse(json);

        return new RatingEntry()
        {
            id = root["uid"].AsInt,
            nick = root["nick"],
            rating = root["rating"].AsInt,
            socialId = root["soc_id"]
        };
    }

    public static List<RatingEntry> CreateList(string json, int countEntries)
    {
        // Returns null when the parsed text is not a JSON array; each element is turned back into
        // text and parsed again by Create.
        JSONArray root = JSONNode.Parse(json).AsArray;

        if(root == null)
        {
            return null;
        }

        var arr = new List<RatingEntry>();
        foreach(JSONNode node in root)
        {
            arr.Add(Create(node.ToString()));
            Utils.Log(node.ToString());
        }
        return arr;
    }
}
