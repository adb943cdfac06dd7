using UnityEngine;

/// <summary>
/// Open battle info.
/// </summary>
public class OpenBattleInfo : OpenPanel
{
	public override void Open()
	{
		// Help is not shown while a tutorial is running.
		if(!AManager<GameControl>.Instance.TutorialInAction)
			AManager<UIManager>.Instance.ShowBattleHelp();
	}
}
