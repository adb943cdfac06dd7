using UnityEngine;

/// <summary>
/// Open advisor panel.
/// </summary>
public class OpenAdvisorPanel : OpenPanel 
{
	/// <summary>
	/// Open this instance.
	/// </summary>
	public override void Open()
	{
		// Opening is left to UIManager.
		AManager<UIManager>.Instance.OpenAdvisorPanel();
	}
}
