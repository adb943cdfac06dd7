using System.Linq;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

using UnityEngine.UI;


/// <summary>
/// Achievements entry builder.
/// </summary>
public class AchievementsEntryBuilder : UIView<List<AchievementData>>
{
	/// <summary>
	/// The achievement entry prefab.
	/// </summary>
	private GameObject achievementEntryPrefab;

	/// <summary>
	/// The achievements panel.
	/// </summary>
	public Transform panel;

	/// <summary>
	/// The main panel.
	/// </summary>
	public Transform mainPanel;

	/// <summary>
	/// The scroll rect.
	/// </summary>
    public ScrollRect scrollRect;

	/// <summary>
	/// The loading overlay.
	/// </summary>
	public GameObject loadingOverlay;

	/// <summary>
	/// Static and shared: BuildView resets it to null, and entry views fill it while they are
	/// created.
	/// </summary>
	public static AchievementData firstActiveItemData;

	/// <summary>
	/// The data.
	/// </summary>
	private List<AchievementData> data = null;
	
	/// <summary>
	/// Gets the views.
	/// </summary>
	/// <value>The views.</value>
	public List<AchievementEntryView> Views
	{
		get 
		{
			// Only children that carry an AchievementEntryView are returned.
			return panel.Cast<Transform>()
				.Select((Transform child) => { return child.GetComponent<AchievementEntryView>(); })
					.Where( view => view != null)
					.ToList();  
		}
	}

	#region VIEW_IMPLEMENTATION

	/// <summary>
	/// Raises the enable event.
	/// </summary>
	void OnEnable()
	{
		// The list is rebuilt on every enable, and the main panel is moved last so it draws above
		// its siblings.
		Refresh();

		if(mainPanel)
			mainPanel.SetAsLastSibling();
	}
	

	/// <summary>
	/// Raises the disable event.
	/// </summary>
	void OnDisable()
	{
	}

	/// <summary>
	/// Sets the data.
	/// </summary>
	/// <param name="data">Data.</param>
	public override void SetData(List<AchievementData> data)
	{
		// Null is treated as an empty list.
		if(data == null)
			data = new List<AchievementData>();
		this.data = GetSortedData(data);
	}
	
	/// <summary>
	/// Clear this instance.
	/// </summary>
	public override void Clear()
	{
		panel.ClearViewList();
		data = null;
	}

	/// <summary>
	/// Refresh this instance.
	/// </summary>
	public override void Refresh()
	{
		// Clear sets data to null, which BuildView needs; with data still set, BuildView returns
		// without building.
		Clear();
		StartCoroutine(showHelper());
	}

	/// <summary>
	/// Shows the helper.
	/// </summary>
	/// <returns>The helper.</returns>
	IEnumerator showHelper()
	{
		// The build waits one frame.
		yield return null;
		BuildView();
	}

	/// <summary>
	/// Builds the view.
	/// </summary>
	private void BuildView()
	{
		// Non-null data means the list was already built since the last Clear.
		if(data != null)
			return;

		SetData(AManager<AchievementsController>.Instance.achievementsData );
		// Reset before the entries are created so that entry views can record the first claimable
		// one.
		firstActiveItemData = null;

		achievementEntryPrefab = AManager<AngoriaAssetsStore>.Instance.Load("Prefabs/UI/Achievements/AchievementsEntry");
		panel.CreateViewList<AchievementEntryView, AchievementData>(achievementEntryPrefab, data);
		
		StartCoroutine(scrollBarFix());
	}

	#endregion

	/// <summary>
	/// Gets the sorted data.
	/// </summary>
	/// <returns>The sorted data.</returns>
	/// <param name="data">Data.</param>
	private List<AchievementData> GetSortedData(List<AchievementData> data)
	{
		// Sorts a copy so the controller's list keeps its order.
		List<AchievementData> sortedData = new List<AchievementData>(data);
		sortedData.Sort( (AchievementData a, AchievementData b) =>
		                {
							AchievementsController controller = AManager<AchievementsController>.Instance;
		                    var progressA = controller.GetAchievementPercentProgress(a);
                            var progressB = controller.GetAchievementPercentProgress(b);

		                    // Higher percent progress sorts first.
		                    return progressB.CompareTo(progressA);
		                } );
		
		return sortedData;
	}

	/// <summary>
	/// Scrolls the bar fix.
	/// </summary>
	/// <returns>The bar fix.</returns>
	IEnumerator scrollBarFix()
	{
		// Waits a frame after building before setting the scrollbar size to 0.
		yield return null;
		scrollRect.verticalScrollbar.size = 0;
	}
}
