using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Progress bar and time left of a running activity (training, magic creation) or of a time quest.
/// </summary>
public class TrainingProcessPanel : MonoBehaviour
{
    public Slider progress;
    public Text timeText;

    private QuestID timeQuestId = QuestID.NONE;

    /// <summary>
    /// Polls the activity once a second until it has finished.
    /// </summary>
    public void SetData(string activityRequireId)
    {
        StopAllCoroutines();
        StartCoroutine(UpdateActivity(activityRequireId));
    }

    /// <summary>
    /// Follows QuestManager's progress events for this quest.
    /// </summary>
    public void SetData(QuestID timeQuestId)
    {
        StopAllCoroutines();
        this.timeQuestId = timeQuestId;
        QuestManager.Instance.onTimeQuestProgress -= OnTimeQuestProgress;
        QuestManager.Instance.onTimeQuestProgress += OnTimeQuestProgress;
    }

    void OnDestroy()
    {
        if (QuestManager.Exist)
        {
            QuestManager.Instance.onTimeQuestProgress -= OnTimeQuestProgress;
        }
    }

    private IEnumerator UpdateActivity(string activityRequireId)
    {
        while (true)
        {
            ActivityData activity = ActivityManager.Instance.GetActivityData(activityRequireId);
            if (activity == null)
            {
                progress.value = 1;
                timeText.text = Utils.TimeToStringClamp(0);
                yield break;
            }

            progress.value = activity.PercentageComplete;
            timeText.text = Utils.TimeToStringClamp(activity.RemainingTime);
            yield return new WaitForSeconds(1);
        }
    }

    private void OnTimeQuestProgress(QuestID questID, float questProgress, string remainingTimeText)
    {
        if (questID != timeQuestId)
            return;

        progress.value = questProgress;
        timeText.text = remainingTimeText;
    }
}
