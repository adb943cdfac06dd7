using UnityEngine;
using UnityEngine.UI;

public class OpenSettings : OpenPanel {

	/// <summary>
	/// Delegates to UIManager.ShowSettings; this class holds no panel state.
	/// </summary>
	public override void Open() {
		UIManager.Instance.ShowSettings();
	}
}
