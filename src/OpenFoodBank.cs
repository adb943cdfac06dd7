using UnityEngine;

/// <summary>
/// Open food bank.
/// </summary>
public class OpenFoodBank : MonoBehaviour
{
	/// <summary>
	/// Raises the click event.
	/// </summary>
	public void OnClick()
	{
		// Plays the click itself, then opens the food bank.
		AManager<AudioSystem>.Instance.OnClick(0.9f);
		AManager<UIManager>.Instance.OpenBankWindow(ResourceType.FOOD, null);
	}
}
