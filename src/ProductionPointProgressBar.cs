/*
 * Shows the progress and remaining time of one timed quest. It listens to QuestManager while
 * enabled and applies only the updates whose quest id matches the one set by Init.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProductionPointProgressBar : MonoBehaviour
{
    #region PUBLIC
	public Slider slider;
    public Text remainingTimer;
    #endregion

	#region PRIVATE
	private QuestID qID;
    #endregion

    #region UNITY
    public void Init(QuestID questID, bool destoryWhenFinish = false)
    {
		qID = questID;
    } 

	void OnEnable()
	{
		if (QuestManager.Exist)
		{
			QuestManager.Instance.onTimeQuestProgress += OnTimeQuestProgress;
		}
	}

	void OnDisable()
	{
		if (QuestManager.Exist)
		{
			QuestManager.Instance.onTimeQuestProgress -= OnTimeQuestProgress;
		}
	}
    #endregion

	private void OnTimeQuestProgress(QuestID questID, float progress, string remainingTimeText) {
		// Updates for other quests are dropped. Until Init runs, qID holds its default value.
		if (questID == qID) {
			slider.value = progress;
			remainingTimer.text = remainingTimeText;
		}
	}
}
