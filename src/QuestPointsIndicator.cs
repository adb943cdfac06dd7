/*
 * Shows a quest-point number in one of three modes. isShowAllQuestPoints shows the player's total.
 * isShowQuestPointsForDistrict shows a district's unlock count. With neither flag, it shows the
 * count with locked or unlocked colours and icons. The view redraws on enable and whenever the
 * QUEST_POINT resource changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuestPointsIndicator : MonoBehaviour
{
	public Text questPointsAmount;
	public Color colorLocked;
	public Color colorUnlocked;
	public GameObject lockedIcon;
	public GameObject unlockedIcon;
	public bool isShowAllQuestPoints;
	public bool isShowQuestPointsForDistrict;

	/// <summary>
	/// Stays NONE unless Awake finds a DistrictButton among the parents.
	/// </summary>
	private DistrictID districtID = DistrictID.NONE;

	private void Awake() {
		DistrictButton districtButton = gameObject.GetComponentInParent<DistrictButton>();
		if(districtButton != null) {
			districtID = gameObject.GetComponentInParent<DistrictButton>().districtID;
		}
	}

	void OnEnable() {
		UpdatePanel ();

		// Drawn once first, so the number is right before any change event arrives.
		ResourceManager.Instance.onResChange += OnResChange;
	}

	void OnDisable() {
		if(ResourceManager.Exist) {
			ResourceManager.Instance.onResChange -= OnResChange;
		}
	}

	void OnResChange(Resource res) {
		if (res.type != ResourceType.QUEST_POINT) {
			return;
		}

		UpdatePanel ();
	}

	void UpdatePanel() {

		District district = null;

		// The total mode wins when both flags are set.
		if (isShowAllQuestPoints) {
			questPointsAmount.text = ResourceManager.Instance.QuestPoint.ToString();
			return;
		}

		if (isShowQuestPointsForDistrict) {
			
			//если не указан id района для которого будет выводится точки квестов, то определяем район по kb текущему district id
			if (districtID == DistrictID.NONE) {

				// The fallback is stored, so later redraws keep this district even after the
				// current district changes.
				districtID = StoryLineController.Instance.currentDistrictID;

			}

			// If the district is not found, the text is left as it was.
			if (StoryLineController.Instance.districts.TryGetValue(districtID, out district))
			{
				questPointsAmount.text = district.unlockQP.count.ToString ();
			}

			return;
		}
	
		if (StoryLineController.Instance.districts.TryGetValue(districtID, out district))
		{
			// A locked district shows only its count, such as 3. An unlocked one shows count over
			// maximum, such as 3/10. The icons are optional.
			if (district.Locked)
			{
				questPointsAmount.text = district.unlockQP.count.ToString ();
				questPointsAmount.color = colorLocked;
				if (unlockedIcon != null) {
					unlockedIcon.SetActive (false);
				}
				if (lockedIcon != null) {
					lockedIcon.SetActive (true);
				}
			}
			else
			{
				questPointsAmount.text = district.unlockQP.count + "/" + district.unlockQP.maxCount;
				questPointsAmount.color = colorUnlocked;
				if (unlockedIcon != null) {
					unlockedIcon.SetActive (true);
				}
				if (lockedIcon != null) {
					lockedIcon.SetActive (false);
				}
			}
		} else {
			
            // An unknown district shows empty text with the locked colour and icon.
            questPointsAmount.color = colorLocked;
            questPointsAmount.text = string.Empty;
			if (unlockedIcon != null) {
				unlockedIcon.SetActive(false);
			}
			if (lockedIcon != null) {
				lockedIcon.SetActive(true);
			}
		}
	}
}
