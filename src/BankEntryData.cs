using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// One product of the BankEntryData config. goods[0] is the main good. An active MODIFICATOR sale
/// for a good's type raises its count by the sale's modificationValue (0.25 gives +25%).
/// </summary>
public class BankEntryData
{
    public string id;
    public BankSticker sticker;
    public string imageName;
    public List<Resource> goods;
    public Resource Cost;
    /// <summary>
    /// The store's localized price; null or empty shows Cost instead.
    /// </summary>
    public string costString;

    [XmlIgnore]
    public Resource OldGood
    {
        get { return goods[0]; }
    }

    [XmlIgnore]
    public Resource Good
    {
        get { return Modify(OldGood); }
    }

    [XmlIgnore]
    public bool HasModificator
    {
        get { return AManager<BankClerk>.Instance.GetModificator(OldGood.type) != null; }
    }

    [XmlIgnore]
    public List<Resource> Goods
    {
        get { return goods.ConvertAll(Modify); }
    }

    static Resource Modify(Resource good)
    {
        SalesEntryData modificator = AManager<BankClerk>.Instance.GetModificator(good.type);
        if (modificator == null)
            return good;
        return new Resource(good.type, Mathf.RoundToInt(good.count * (1 + modificator.modificationValue)));
    }
}
