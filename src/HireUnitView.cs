/*
 * Marks one entry in the hire list. SetAvaliable reloads the unit's avatar; when UnitManager says
 * the unit cannot be hired, it applies effectMaterial and shows the lock. SetSelected toggles the
 * selection highlight.
 */
using UnityEngine;
using UnityEngine.UI;

public class HireUnitView : MonoBehaviour {
    public UnitView unitView;
    public Material effectMaterial;
    public Image lockImage, selectedImage;

    public void SetAvaliable() {
        UnitData data = unitView.Data;
        bool isAvaliable = AManager<UnitManager>.Instance.CanHireUnit(unitView.Data);
        Image imageUnit = unitView.avatar;
        imageUnit.sprite = AManager<AngoriaAssetsStore>.Instance.GetUnitAvatarByName(data.Type.iconSpriteName);
        imageUnit.material = isAvaliable? null: effectMaterial;
        lockImage.gameObject.SetActive(!isAvaliable);
    }

    public void SetSelected(bool selected) {
        selectedImage.gameObject.SetActive(selected);
    }
}
