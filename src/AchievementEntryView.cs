using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;


/// <summary>
/// Achievement entry view.
/// </summary>
public class AchievementEntryView : UIView<AchievementData>
{
	/// <summary>
	/// Entry icon.
	/// </summary>
	public Image achIcon;
	
	/// <summary>
	/// Name text.
	/// </summary>
	public Text nameText;
	
	/// <summary>
	/// Description text.
	/// </summary>
	public Text descriptionText;
		
	/// <summary>
	/// Progress text.
	/// </summary>
	public Text progressText;
	
	/// <summary>
	/// Resource view.
	/// </summary>
	public ResourceView resourceView;

	/// <summary>
	/// Accept button.
	/// </summary>
	public GameObject acceptButton;
	
	/// <summary>
	/// Progress panel.
	/// </summary>
	public GameObject progressPanel;
	
	/// <summary>
	/// Full progess panel.
	/// </summary>
	public GameObject fullProgessPanel;
	
	/// <summary>
	/// Reward panel.
	/// </summary>
	public GameObject rewardPanel;
	
	/// <summary>
	/// Progress bar.
	/// </summary>
	public Slider progressBar;
	
	/// <summary>
	/// The stars.
	/// </summary>
	public Image[] stars;
	
	/// <summary>
	/// Full star texture.
	/// </summary>
	public Sprite fullStarTexture;

	/// <summary>
	/// Icons are matched by sprite name containing data.spriteName; the first match in array order
	/// wins, and no match leaves the icon empty.
	/// </summary>
	public Sprite[] achIconsList;

	#region implemented abstract members of UIView

	private AchievementData data;
	
	/// <summary>
	/// Gets the data.
	/// </summary>
	/// <value>The data.</value>
	public override AchievementData Data 
	{
		get { return data; }
	}
	
	/// <summary>
	/// Sets the data.
	/// </summary>
	/// <param name="data">Data.</param>
	public override void SetData(AchievementData data)
	{
		this.data = data;
		int progress = AManager<AchievementsController>.Instance.GetAchievementProgress(data);
		int reached = AManager<AchievementsController>.Instance.GetAchievementState(data.id).acceptedLevel;

		nameText.text = AManager<LocaleManager>.Instance.Text(data.nameId);
		descriptionText.text = AManager<LocaleManager>.Instance.Text(data.descriptionId);

		// Set achievement icon
		achIcon.sprite = Array.Find(achIconsList, (s => s.name.Contains(data.spriteName)));

		// Listeners are cleared on every bind so that rebinding, including the SetData call in
		// OnAcceptClick, never stacks a second OnAcceptClick handler.
		acceptButton.GetComponent<Button>().onClick.RemoveAllListeners();
		
		// An accepted level of 5 counts as fully complete: only the full-progress panel shows,
		// with no reward, stars or button.
		if(reached == Constants.Achievements.MAX_LEVEL)
		{
			progressPanel.SetActive(false);
			rewardPanel.SetActive(false);
			fullProgessPanel.SetActive(true);
			acceptButton.gameObject.SetActive(false);
		}
		else
		{
			int task = AManager<AchievementsController>.Instance.GetAchievementTask(data);
			// Only the first reward resource is shown.
			rewardResource = AManager<AchievementsController>.Instance.GetAchievementReward(data)[0];
			resourceView.SetData(rewardResource);
			
			fullProgessPanel.SetActive(false);
			
			// Stars below the accepted level get the full sprite; the others keep whatever sprite
			// they already have.
			for(int i = 0; i < Constants.Achievements.MAX_LEVEL; i++)
			{
				if(i < reached)
				{
					stars[i].GetComponent<Image>().sprite = fullStarTexture;
				}
			}
			
			if(progress >= task)
			{
				acceptButton.gameObject.SetActive(true);
				progressPanel.SetActive(false);
				
				acceptButton.GetComponent<Button>().onClick.AddListener(OnAcceptClick);
				
				// The first claimable entry bound since the builder reset this field is recorded;
				// later claimable entries leave it unchanged.
				if( AchievementsEntryBuilder.firstActiveItemData == null)
					AchievementsEntryBuilder.firstActiveItemData = data;
			}
			else
			{
				progressText.text = progress + "/" + task;
				// Guards the division; with a task of 0 the bar keeps its previous value. Progress
				// 3 of task 12 gives 0.25.
				if(task != 0)
					progressBar.value = (float)progress / (float)task;
				
				acceptButton.gameObject.SetActive(false);
				progressPanel.SetActive(true);
			}
		}
	}

	#endregion
	
	private Resource rewardResource;

	/// <summary>
	/// Raises the accept click event.
	/// </summary>
	public void OnAcceptClick()
	{
		// Accept first so the rebind below shows the new level, then show the congrats with the
		// current icon.
		AManager<AchievementsController>.Instance.AcceptAchievement(data.id);
		AManager<GameControl>.Instance.UpdateAchievements();
		SetData(data);
		AManager<UIManager>.Instance.ShowAchievementCongrats(data, achIcon.sprite);
	}
}
