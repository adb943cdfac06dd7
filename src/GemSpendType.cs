/// <summary>
/// Five kinds of gem spending; FIRST_PAY, valued 0, is the default.
/// </summary>
public enum GemSpendType
{
    FIRST_PAY,
    FOOD,
    INST_LVLUP,
    RESS,
    SPEED_UP
}
