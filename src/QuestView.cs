/*
 * Draws one quest row in the point panel. SetData stores the quest and then sets the done star,
 * the texts, the action panel and the tooltip from it. A locked quest shows generic locked text
 * and no action panel, and its tooltip button gets no listener.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuestView :  UIView<AQuest>
{
	/// <summary>
	/// Returns the quest last passed to SetData.
	/// </summary>
	public override AQuest Data {
		get {
			return this.questData;
		}
	}

	private AQuest questData;
	public Image starBG;
	public Image starFB;
	public Text title;
	public Text description;
	public ActionButton actionButton;
	public GameObject actionPanel;
	public Text actionBTNText;
	public Text progressInfo;
	public Text doneText;
	public GameObject doneCont;
	public Button tooltipBtn;

	public override void SetData(AQuest data) 
	{
		this.questData = data;
		ConfigureStar ();
		ConfigureTextFields ();
		ConfigureActionButton();
		ConfigureTolltipBtn();
	}

	private void ConfigureStar() 
	{
		// A done quest shows the star and done container and hides the action button.
		bool done = questData.Done();
		starFB.gameObject.SetActive(done);
		actionButton.gameObject.SetActive (!done);
		doneCont.gameObject.SetActive (done);
	}

	private void ConfigureTextFields() 
	{
        string title;
		string description;
		var localeManager = LocaleManager.Instance;
        // A locked quest shows the generic locked strings instead of its own name and description.
        if (questData.locked) {
            title = localeManager.StoryText(StoryTxt.STR_QUEST_LOCKED_TITLE);
            description = localeManager.StoryText(StoryTxt.STR_QUEST_LOCKED_MESSAGE);
        } else {
			title = localeManager.StoryText(this.Data.name);
			description = localeManager.StoryText(this.Data.description);
        }


		this.title.text = title;
		this.description.text = description;

		// The title is filled but its object is hidden, so only the description is shown.
		this.title.gameObject.SetActive(false);
	}

	private void ConfigureActionButton() 
	{
		// The action panel and progress text appear only for unlocked quests.
		if (questData.locked) {
			actionPanel.gameObject.SetActive (false);
		}
		else {
			actionPanel.gameObject.SetActive (true);
			actionButton.Init (questData);
			progressInfo.text = questData.GetCurrentProgress ();
			// Only a quest that is not done gets white progress text; a done one keeps its
			// existing colour.
			if (!questData.Done ()) {
				progressInfo.color = Color.white;
			}
		}
	}

	private void ConfigureTolltipBtn()
	{
		// Only unlocked quests get a tooltip, and only one listener however often SetData runs.
		tooltipBtn.onClick.RemoveListener (ShowTooltip);
		if (!questData.locked) {
			tooltipBtn.onClick.AddListener (ShowTooltip);
		}
	}

	private void ShowTooltip()
	{
		var rt = this.transform as RectTransform;
		// The tooltip is placed above the row's pivot by a quarter of its height, and it shows the
		// quest's requirement text.
		float height = rt.GetHeight () / 4.0f;
		Vector3 pos = new Vector3 (rt.transform.position.x, rt.transform.position.y + height, rt.transform.position.z);
		UIManager.Instance.ShowTooltip (pos, LocaleManager.Instance.StoryText(questData.GetReqDescription ()));
	}

	private void OnProgressChanged()
	{
		// Reapplies every part of the row for the same quest.
		SetData (this.questData);
	}
}
