/*
 * Holds one stack of a game resource: its type, current count and max count. It can be
 * XML-serialized through its public properties and parameterless constructor. Display name and
 * description come from two static lookup tables. Each table is built the first time it is needed,
 * mostly from LocaleManager texts, and reused after that. Two helpers test whether the type falls
 * in the contract range or the battle-spell range of the ResourceType enum.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;

/// <summary>
/// Marked Serializable; the public get/set properties and the parameterless constructor are what
/// XmlSerializer needs to write and rebuild instances.
/// </summary>
[Serializable]
public class Resource
{
    /// <summary>
    /// Leaves type at its default and count and maxCount at 0; XmlSerializer uses it before filling
    /// in the properties.
    /// </summary>
    public Resource()
    {
    }

    /// <summary>
    /// maxCount stays 0 with this overload.
    /// </summary>
    public Resource(ResourceType t, int c)
    {
        type = t;
        count = c;
    }

    public Resource(ResourceType t, int c, int mCount)
    {
        type = t;
        count = c;
        maxCount = mCount;
    }

    /// <summary>
    /// Copies the three values into a separate instance, so later changes to one object do not
    /// affect the other.
    /// </summary>
    public Resource(Resource resource)
        : this(resource.type, resource.count, resource.maxCount)
    {
    }

    public virtual ResourceType type { get; set; }

    public virtual int count { get; set; }

    public virtual int maxCount { get; set; }

    static Dictionary<ResourceType, string> nameDictionary;

    /// <summary>
    /// Built on first access from the LocaleManager texts current at that moment, then reused for
    /// the rest of the run; the texts captured here are what Name keeps returning.
    /// </summary>
    static Dictionary<ResourceType, string> NameDictionary
    {
        get
        {
            if (nameDictionary == null)
            {
                nameDictionary = new Dictionary<ResourceType, string>();
                LocaleManager i = LocaleManager.Instance;
                nameDictionary.Add(ResourceType.PIRIT, i.Text(Txt.STR_INV_TEXT_2));
                nameDictionary.Add(ResourceType.LIQUANUM, i.Text(Txt.STR_INV_TEXT_3));
                nameDictionary.Add(ResourceType.ILMETIN, i.Text(Txt.STR_INV_TEXT_4));
                nameDictionary.Add(ResourceType.SPELL_LIGHT, i.Text(Txt.STR_INV_TEXT_8));
                nameDictionary.Add(ResourceType.SPELL_HEAL, i.Text(Txt.STR_INV_TEXT_9));
                nameDictionary.Add(ResourceType.SPELL_RESURRECTION, i.Text(Txt.STR_INV_TEXT_10));
                nameDictionary.Add(ResourceType.MEDAL, i.Text(Txt.STR_INV_TEXT_14));
                nameDictionary.Add(ResourceType.DIAMOND, i.Text(Txt.STR_INV_TEXT_16));
                nameDictionary.Add(ResourceType.COIN, i.Text(Txt.STR_INV_TEXT_18));
                nameDictionary.Add(ResourceType.FOOD, i.Text(Txt.STR_INV_TEXT_20));
                nameDictionary.Add(ResourceType.LIFE, i.Text(Txt.STR_LIFE_INFO_HEADER));
                // These three names are fixed English literals rather than LocaleManager texts.
                nameDictionary.Add(ResourceType.ENERGY_WATER, "Energy water");
                nameDictionary.Add(ResourceType.SHARDS_OF_CLOCK, "Shards of clock");
                nameDictionary.Add(ResourceType.SAGE_LEAVES, "Sage leaves");
                nameDictionary.Add(ResourceType.QUEST_POINT, i.Text(Txt.STR_QUEST_POINT_HEADER));
                nameDictionary.Add(ResourceType.CONTRACT_ARCHER, i.Text(Txt.STR_CONTRACT_ARCHER_HEADER));
                nameDictionary.Add(ResourceType.CONTRACT_ASSASIN, i.Text(Txt.STR_CONTRACT_ASSASIN_HEADER));
                nameDictionary.Add(ResourceType.CONTRACT_BOMBARDIER, i.Text(Txt.STR_CONTRACT_BOMBARDIER_HEADER));
                nameDictionary.Add(ResourceType.CONTRACT_COMMANDOR, i.Text(Txt.STR_CONTRACT_COMMANDOR_HEADER));
                nameDictionary.Add(ResourceType.CONTRACT_GIPSY, i.Text(Txt.STR_CONTRACT_GIPSY_HEADER));
                nameDictionary.Add(ResourceType.CONTRACT_MUSKETEER, i.Text(Txt.STR_CONTRACT_MUSKETEER_HEADER));
                nameDictionary.Add(ResourceType.CONTRACT_NINJAH, i.Text(Txt.STR_CONTRACT_NINJAH_HEADER));
                nameDictionary.Add(ResourceType.CONTRACT_SMITH, i.Text(Txt.STR_CONTRACT_SMITH_HEADER));
                nameDictionary.Add(ResourceType.CONTRACT_WARRIOR, i.Text(Txt.STR_CONTRACT_WARRIOR_HEADER));
                nameDictionary.Add(ResourceType.CONTRACT_WIZARD, i.Text(Txt.STR_CONTRACT_WIZARD_HEADER));
                nameDictionary.Add(ResourceType.TEST_CONTRACT, i.Text(Txt.STR_CONTRACT_TEST_HEADER));
            }
            return nameDictionary;
        }
    }

    private static Dictionary<ResourceType, string> descriptionDictionary;

    /// <summary>
    /// Built lazily the same way as NameDictionary; ENERGY_WATER, SHARDS_OF_CLOCK and SAGE_LEAVES
    /// have no entry here.
    /// </summary>
    private static Dictionary<ResourceType, string> DescriptionDictionary
    {
        get
        {
            if (descriptionDictionary == null)
            {
                descriptionDictionary = new Dictionary<ResourceType, string>();
                LocaleManager i = LocaleManager.Instance;
                descriptionDictionary.Add(ResourceType.PIRIT, i.Text(Txt.STR_INV_TEXT_5));
                descriptionDictionary.Add(ResourceType.LIQUANUM, i.Text(Txt.STR_INV_TEXT_6));
                descriptionDictionary.Add(ResourceType.ILMETIN, i.Text(Txt.STR_INV_TEXT_7));
                descriptionDictionary.Add(ResourceType.SPELL_LIGHT, i.Text(Txt.STR_INV_TEXT_11));
                descriptionDictionary.Add(ResourceType.SPELL_HEAL, i.Text(Txt.STR_INV_TEXT_12));
                descriptionDictionary.Add(ResourceType.SPELL_RESURRECTION, i.Text(Txt.STR_INV_TEXT_13));
                descriptionDictionary.Add(ResourceType.MEDAL, i.Text(Txt.STR_INV_TEXT_15));
                descriptionDictionary.Add(ResourceType.DIAMOND, i.Text(Txt.STR_INV_TEXT_17));
                descriptionDictionary.Add(ResourceType.COIN, i.Text(Txt.STR_INV_TEXT_19));
                descriptionDictionary.Add(ResourceType.FOOD, i.Text(Txt.STR_INV_TEXT_21));
                descriptionDictionary.Add(ResourceType.LIFE, i.Text(Txt.STR_LIFE_INFO_MESSAGE));
                descriptionDictionary.Add(ResourceType.QUEST_POINT, i.Text(Txt.STR_QUEST_POINT_DESCR));
                descriptionDictionary.Add(ResourceType.CONTRACT_ARCHER, i.Text(Txt.STR_CONTRACT_ARCHER_DESCR));
                descriptionDictionary.Add(ResourceType.CONTRACT_ASSASIN, i.Text(Txt.STR_CONTRACT_ASSASIN_DESCR));
                descriptionDictionary.Add(ResourceType.CONTRACT_BOMBARDIER, i.Text(Txt.STR_CONTRACT_BOMBARDIER_DESCR));
                descriptionDictionary.Add(ResourceType.CONTRACT_COMMANDOR, i.Text(Txt.STR_CONTRACT_COMMANDOR_DESCR));
                descriptionDictionary.Add(ResourceType.CONTRACT_GIPSY, i.Text(Txt.STR_CONTRACT_GIPSY_DESCR));
                descriptionDictionary.Add(ResourceType.CONTRACT_MUSKETEER, i.Text(Txt.STR_CONTRACT_MUSKETEER_DESCR));
                descriptionDictionary.Add(ResourceType.CONTRACT_NINJAH, i.Text(Txt.STR_CONTRACT_NINJAH_DESCR));
                descriptionDictionary.Add(ResourceType.CONTRACT_SMITH, i.Text(Txt.STR_CONTRACT_SMITH_DESCR));
                descriptionDictionary.Add(ResourceType.CONTRACT_WARRIOR, i.Text(Txt.STR_CONTRACT_WARRIOR_DESCR));
                descriptionDictionary.Add(ResourceType.CONTRACT_WIZARD, i.Text(Txt.STR_CONTRACT_WIZARD_DESCR));
                descriptionDictionary.Add(ResourceType.TEST_CONTRACT, i.Text(Txt.STR_CONTRACT_TEST_DESCR));
            }
            return descriptionDictionary;
        }
    }

    /// <summary>
    /// Left out of XML output and computed from type on each read; a type with no table entry gives
    /// string.Empty.
    /// </summary>
    [XmlIgnore]
    public string Name
    {
        get
        {
            if (!NameDictionary.ContainsKey(type))
                return string.Empty;
            return NameDictionary[type];
        }
    }

    /// <summary>
    /// Left out of XML output; a type with no entry, such as ENERGY_WATER, gives string.Empty.
    /// </summary>
    [XmlIgnore]
    public string Description
    {
        get
        {
            if (!DescriptionDictionary.ContainsKey(type))
                return string.Empty;
            return DescriptionDictionary[type];
        }
    }

    public override string ToString()
    {
        return string.Format("[Resource: type={0}, count={1}, maxCount={2}]", type, count, maxCount);
    }

    /// <summary>
    /// Inclusive comparison on the enum's underlying values, so the answer depends on the
    /// declaration order of ResourceType: any member declared between CONTRACT_ARCHER and
    /// CONTRACT_WIZARD counts as a contract.
    /// </summary>
    public bool IsContract()
    {
        return type >= ResourceType.CONTRACT_ARCHER && type <= ResourceType.CONTRACT_WIZARD;
    }

    /// <summary>
    /// Same inclusive range test, from SPELL_LIGHT through SPELL_RESURRECTION.
    /// </summary>
    public bool IsBattleMagic()
    {
        return type >= ResourceType.SPELL_LIGHT && type <= ResourceType.SPELL_RESURRECTION;
    }
}
