using UnityEngine;
using UnityEngine.UI;

public class OpenTrainingPanel : OpenPanel {
	/// <summary>
	/// Opening the training panel is left to UIManager.
	/// </summary>
	public override void Open() {
		UIManager.Instance.OpenTrainingPanel();
	}
}
