/// <summary>
/// Opens the attack reports panel through the UI manager.
/// </summary>
public class OpenAttackReportPanel : OpenPanel
{
    public override void Open()
    {
        AManager<UIManager>.Instance.OpenAttackReportsPanel();
    }
}
