/*
 * Shows the advisor's sorted advice as a list of views, and rebuilds it on enable and each time
 * AdvisorManager raises adviceChanged while the object is enabled. The handler added in OnEnable
 * is removed in OnDisable, which checks Exist first so teardown does not reach for a missing
 * manager.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Advisor panel builder.
/// </summary>
public class AdvisorPanelBuilder : MonoBehaviour
{
	public GameObject advicePrefab;
	public Transform advicePanel;
	
	#region ASSETS

	public Sprite[] adviceIconSprites;
	#endregion
	
	#region VIEW_IMPLEMENTATION

	void OnEnable()
	{
		FillView();
		AManager<AdvisorManager>.Instance.adviceChanged += OnAdviceChanged;
	}
	
	void OnDisable()
	{
		if(AManager<AdvisorManager>.Exist)
			AManager<AdvisorManager>.Instance.adviceChanged -= OnAdviceChanged;
	}
	
	private void OnAdviceChanged(Advice advice)
	{
		FillView();
	}

	private void FillView()
	{

		List<Advice> adviceList = AManager<AdvisorManager>.Instance.SortedAdvices;

		advicePanel.ClearViewList();
		advicePanel.CreateViewList<AdviceView, Advice>(advicePrefab, adviceList);

		// Marks the view at child index 0 of the panel as the important one.
		AdviceView adviceView = advicePanel.GetChild(0).GetComponent<AdviceView>();
		adviceView.IsImportant = true;
	}

	#endregion
}
