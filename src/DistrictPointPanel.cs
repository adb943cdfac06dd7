/*
 * Fills a point's detail panel: one view per quest in the point's quest list, the point's title
 * and description, and a star bar for completed quests. FillContainer decides which quests are
 * unlocked before it creates the views.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class DistrictPointPanel : MonoBehaviour {

	public Transform questContainer;
	public GameObject questViewPrefab;
	public Text title;
	public Text description;
	public Image  starsBG;
	public Image  starsFG;

	private List<QuestID> qIDList;
	private DistrictPoint point;

	public void Init(DistrictPoint dp)
	{
		point = dp;
		// The same list object as dp.quests is kept and read again by RefreshStars.
		qIDList = dp.quests;
		FillContainer ();
		RefreshPointDescription ();
		RefreshStars();
	}

	void OnDisable() 
	{
		// Clearing on disable means the next Init starts from an empty container.
		questContainer.ClearViewList();
	}

	private void FillContainer()
	{
		var list = new List<AQuest>();
		foreach (var qID in qIDList)
		{
			
			list.Add(QuestManager.Instance.GetQuestByID (qID));
		}
		// A NEW point unlocks its first quest.
		if (point.State == DistrictPointState.NEW)
		{
			list[0].locked = false;
		}
		// Each done quest unlocks the next one, stopping at the first quest not done. With A done
		// and B not, B is unlocked and C keeps its locked value.
		for (int i = 0; i < list.Count - 1; i++)
		{
			if (list[i].Done())
			{
				 list[i+1].locked = false;
			}
			else
			{
				break;
			}
		}
		questContainer.CreateViewList<QuestView, AQuest>(questViewPrefab, list);
	}

	private void RefreshStars()
	{
		int cnt = 0;
		foreach (var qID in qIDList)
		{
			var q = QuestManager.Instance.GetQuestByID(qID);
			if (q.Done())
			{
				cnt++;
			}
		}
		// Each done quest adds a third of the bar, so three give 0.99.
		float starWeight = 0.33f;
		starsFG.fillAmount = starWeight * cnt;
	}

	private void RefreshPointDescription()
	{
		title.text = LocaleManager.Instance.StoryText (point.name);
		description.text = LocaleManager.Instance.StoryText (point.description);
	}
}
