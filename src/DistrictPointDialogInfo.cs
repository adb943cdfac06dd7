/*
 * XML-loaded dialog for a district point: its id, the NPC sprite name, and localized title and
 * content keys.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

public class DistrictPointDialogInfo
{
    public string uid;

    public string npcSpriteName;

    public StoryTxt title;

    public StoryTxt content;

    [XmlIgnore]
    public List<string> GetContent
    {
        get
        {
            return new List<string>() { "First phrase", "The second one", "And so on..." };
        }
    }
}
