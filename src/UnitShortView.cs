using UnityEngine.UI;

/// <summary>
/// Avatar, name and level of a unit, as in the team info and the training-done dialog.
/// </summary>
public class UnitShortView : UIView<UnitData>
{
    public Image avatar;
    public Text nameText;
    public Text levelText;

    public override void SetData(UnitData data)
    {
        avatar.sprite = AManager<AngoriaAssetsStore>.Instance.GetUnitAvatarByName(data.Type.iconSpriteName);
        nameText.text = AManager<LocaleManager>.Instance.Text(data.Type.name);
        levelText.text = data.Level.ToString();
    }
}
