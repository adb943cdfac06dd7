using UnityEngine;
using UnityEngine.UI;

public class OpenShopPanel : OpenPanel {
	/// <summary>
	/// Opening the shop panel is left to UIManager.
	/// </summary>
	public override void Open() {
		UIManager.Instance.OpenShopPanel();
	}
}
