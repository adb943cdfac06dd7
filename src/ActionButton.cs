/*
 * Sets up one quest's action button: its label, its click handler and the fight cost shown beside
 * it, based on the quest's type. The click handler is always the quest's own ActionButton method,
 * and the listeners are removed when the button is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

public class ActionButton : MonoBehaviour
{
	public Sprite attackSprite;
	public Sprite searchSprite;
	public Button thisButton;
	public Text btnText;
	public ResourceView resourceView;

	public void Init(AQuest questData)
	{
		switch (questData.type)
		{
			case QuestType.PAY_RES:
				{
					// The cast assumes a quest whose type is PAY_RES is always a PayResQuest; the
					// inBattle flag only picks the label, and no cost is shown for this type.
					PayResQuest payQuestData = questData as PayResQuest;
					if (payQuestData.requirements.requirementsInfo.inBattle)
					{
						btnText.text = AManager<LocaleManager>.Instance.StoryText(StoryTxt.STR_ATTACK_BTN);
					}
					else
					{
						btnText.text = AManager<LocaleManager>.Instance.StoryText(StoryTxt.STR_SHOW_PROD_POINT_BTN);
					}
					thisButton.onClick.AddListener(questData.ActionButton);
					resourceView.gameObject.SetActive(false);
					break;
				}
			case QuestType.DESTROY_GEM:
			case QuestType.SAVE_UNITS:
			case QuestType.WIN_BATTLE:
			case QuestType.TIME_QUEST:
			case QuestType.HAS_UNIT:
				thisButton.onClick.AddListener(questData.ActionButton);
				btnText.text = AManager<LocaleManager>.Instance.StoryText(StoryTxt.STR_ATTACK_BTN);
				// Only the first fight-cost entry is shown; a null or empty cost list hides the
				// resource view instead.
				if (questData.GetFightCost() != null && questData.GetFightCost().Count != 0)
				{
					resourceView.SetData(questData.GetFightCost()[0]);
				}
				else
				{
					resourceView.gameObject.SetActive(false);
				}
				break;
			default:
				{
					Debug.LogError("Unable to recognize quest type: " + questData.type);
					break;
				}
		}
	}

	/// <summary>
	/// Removes every listener, so it also drops any added elsewhere to this button.
	/// </summary>
	private void OnDestroy()
	{
		thisButton.onClick.RemoveAllListeners();
	}
}
