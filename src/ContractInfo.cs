/// <summary>
/// XML row that pairs a contract resource type with a unit id string.
/// </summary>
public class ContractInfo
{
    public ResourceType contract;
    public string unitID;

    public ContractInfo() { }
}
