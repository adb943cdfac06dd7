namespace Assets.Scripts.UI.Pvp
{
    /// <summary>
    /// Content of the unit info dialogs: the unit's description view with its big avatar.
    /// </summary>
    public class UnitFullInfoView : UIView<UnitData>
    {
        public UnitHireTrainingView unitDescriptionView;

        public override void SetData(UnitData data)
        {
            unitDescriptionView.SetData(data);
            unitDescriptionView.bigAvatar.sprite = AManager<AngoriaAssetsStore>.Instance.GetHireUnitBigAvatar(data.Type.iconSpriteName, true);
        }
    }
}
