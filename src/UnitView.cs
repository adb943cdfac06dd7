using UnityEngine.UI;

/// <summary>
/// A unit's entry in the hire and training lists. The prefab needs a Button for UIList.
/// </summary>
public class UnitView : UIView<UnitData>
{
    public Image avatar;

    private UnitData data;

    public override UnitData Data
    {
        get { return data; }
    }

    public override void SetData(UnitData data)
    {
        this.data = data;
        avatar.sprite = AManager<AngoriaAssetsStore>.Instance.GetUnitAvatarByName(data.Type.iconSpriteName);
    }
}
