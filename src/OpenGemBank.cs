using UnityEngine;

/// <summary>
/// Open gem bank.
/// </summary>
public class OpenGemBank : MonoBehaviour
{
	/// <summary>
	/// Raises the click event.
	/// </summary>
	public void OnClick()
	{
		// Plays the click itself, then opens the gem bank.
		AManager<AudioSystem>.Instance.OnClick(0.9f);
		AManager<UIManager>.Instance.OpenBankWindow(ResourceType.DIAMOND, null);
	}
}
