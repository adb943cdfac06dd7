using UnityEngine;

/// <summary>
/// Open gold bank.
/// </summary>
public class OpenGoldBank : MonoBehaviour
{
	/// <summary>
	/// Raises the click event.
	/// </summary>
	public void OnClick()
	{
		// Plays the click itself, then opens the gold bank.
		AManager<AudioSystem>.Instance.OnClick(0.9f);
		AManager<UIManager>.Instance.OpenBankWindow(ResourceType.COIN, null);
	}
}
