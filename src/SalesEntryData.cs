using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Xml.Serialization;

/// <summary>
/// One sale of the SalesEntryData config, on until endTime. A BUNDLE sells bankEntryData at
/// discountRatio off (0.3 is -30%); a MODIFICATOR raises bank goods of modificationType.
/// </summary>
public class SalesEntryData
{
    public SalesType type;
    public string imageName;
    public string description;
    public DateTime endTime;
    public float discountRatio;
    public float modificationValue;
    public ResourceType modificationType;
    public BankEntryData bankEntryData;

    [XmlIgnore]
    public string TimeLeft
    {
        get { return Utils.TimeToStringClamp(endTime - DateTime.Now); }
    }

    /// <summary>
    /// The price before the discount, in the format of bankEntryData.costString: "$2.99" at 0.25
    /// off gives "$3.99".
    /// </summary>
    [XmlIgnore]
    public string FakePrice
    {
        get
        {
            string price = bankEntryData.costString;
            if (string.IsNullOrEmpty(price))
                return price;
            Match number = Regex.Match(price, @"\d+([.,]\d+)?");
            if (!number.Success)
                return price;
            double value = double.Parse(number.Value.Replace(',', '.'), CultureInfo.InvariantCulture);
            int decimals = number.Groups[1].Success ? number.Groups[1].Length - 1 : 0;
            string fake = (value / (1 - discountRatio)).ToString("F" + decimals, CultureInfo.InvariantCulture);
            return price.Replace(number.Value, number.Value.Contains(",") ? fake.Replace('.', ',') : fake);
        }
    }
}
