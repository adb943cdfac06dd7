/// <summary>
/// The texts of an advice: short head, full head, description and action button.
/// </summary>
public class AdviceDataType
{
    public string head;
    public string fullHead;
    public string description;
    public string action;
    public AdviceType type;

    public AdviceDataType()
    {
    }

    public AdviceDataType(string head, string fullHead, string description, string action, AdviceType type)
    {
        this.head = head;
        this.fullHead = fullHead;
        this.description = description;
        this.action = action;
        this.type = type;
    }
}
