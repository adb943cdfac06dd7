/*
 * Describes one shop entry as serializable data with plain virtual properties. Name, Description
 * and ResultText are kept out of XML and turn the entry's id into localized text. Each uses its
 * own static dictionary, built on first access from LocaleManager.Instance and then reused for all
 * entries. Only the three constant ids have text; any other id yields an empty string.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;

[Serializable]
public class ShopEntryData
{
    /// <summary>
    /// Ids that have localized texts; an entry's id must match one of these exactly to get any.
    /// </summary>
    const string FIRST_SHOP_ENTRY = "COOL";
    const string SECOND_SHOP_ENTRY = "FUNNY";
    const string THIRD_SHOP_ENTRY = "BLACK";

    public virtual string id
    {
        get; 
        set;
    }

    /// <summary>
    /// ShopDropFactory makes one round of drops per unit of count and adds a spell when it is 10.
    /// </summary>
    public virtual int count
    {
        get;
        set;
    }

    public virtual string spriteSheet
    {
        get;
        set;
    }

    public virtual int sprite
    {
        get;
        set;
    }

    public virtual string name
    {
        get;
        set;
    }

    public virtual string description
    {
        get;
        set;
    }

    public virtual List<Resource> price
    {
        get;
        set;
    }

    public virtual int cooldownInSeconds
    {
        get;
        set;
    }

    /// <summary>
    /// XmlIgnore keeps these computed texts out of the serialized entry.
    /// </summary>
    [XmlIgnore]
    public string Name
    {
        get
        {
            // Dictionary.ContainsKey throws on a null key, so id must be set before any text is
            // read.
            if (!NameDictionary.ContainsKey(id))
            {
                return string.Empty;
            }

            return NameDictionary[id];
        }
    }

    [XmlIgnore]
    public string Description
    {
        get
        {
            if (!DescriptionDictionary.ContainsKey(id))
            {
                return string.Empty;
            }

            return DescriptionDictionary[id];
        }
    }

    [XmlIgnore]
    public string ResultText
    {
        get
        {
            if (!ResultDescriptionDictionary.ContainsKey(id))
            {
                return string.Empty;
            }

            return ResultDescriptionDictionary[id];
        }
    }

    private static Dictionary<string, string> nameDictionary;
    private static Dictionary<string, string> NameDictionary
    {
        get
        {
            // Built once per process, so the texts keep whatever locale was active at first
            // access.
            if (nameDictionary == null)
            {
                nameDictionary = new Dictionary<string, string>();
                // Each of the three ids gets its own localized string; adding an id needs a
                // matching line in all three dictionaries.
                LocaleManager l = LocaleManager.Instance;
                nameDictionary.Add(FIRST_SHOP_ENTRY, l.Text(Txt.STR_SHOP_TEXT_12));
                nameDictionary.Add(SECOND_SHOP_ENTRY, l.Text(Txt.STR_SHOP_TEXT_13));
                nameDictionary.Add(THIRD_SHOP_ENTRY, l.Text(Txt.STR_SHOP_TEXT_14));
            }

            return nameDictionary;
        }
    }

    static Dictionary<string, string> descriptionDictionary;
    static Dictionary<string, string> DescriptionDictionary
    {
        get
        {
            if (descriptionDictionary == null)
            {
                descriptionDictionary = new Dictionary<string, string>();
                LocaleManager l = LocaleManager.Instance;
                descriptionDictionary.Add(FIRST_SHOP_ENTRY, l.Text(Txt.STR_SHOP_TEXT_15));
                descriptionDictionary.Add(SECOND_SHOP_ENTRY, l.Text(Txt.STR_SHOP_TEXT_16));
                descriptionDictionary.Add(THIRD_SHOP_ENTRY, l.Text(Txt.STR_SHOP_TEXT_17));
            }

            return descriptionDictionary;
        }
    }

    static Dictionary<string, string> resultDescriptionDictionary;
    static Dictionary<string, string> ResultDescriptionDictionary
    {
        get
        {
            // Filled in the same way as the other two dictionaries, with the texts shown after a
            // purchase.
            if (resultDescriptionDictionary == null)
            {
                resultDescriptionDictionary = new Dictionary<string, string>();
                LocaleManager l = LocaleManager.Instance;
                resultDescriptionDictionary.Add(FIRST_SHOP_ENTRY, l.Text(Txt.STR_SHOP_TEXT_18));
                resultDescriptionDictionary.Add(SECOND_SHOP_ENTRY, l.Text(Txt.STR_SHOP_TEXT_19));
                resultDescriptionDictionary.Add(THIRD_SHOP_ENTRY, l.Text(Txt.STR_SHOP_TEXT_20));
            }

            return resultDescriptionDictionary;
        }
    }
}
