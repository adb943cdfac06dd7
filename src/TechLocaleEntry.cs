/// <summary>
/// One row of Resources/Data/techlocale: the texts shown before any config is downloaded.
/// </summary>
public class TechLocaleEntry
{
    public Tech_Txt id;
    public string en;
    public string ru;
}
