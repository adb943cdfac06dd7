using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds the texts for finishing training at once; it has no logic.
/// </summary>
public class InstantInfoView : MonoBehaviour {
	public Text unitFirstPart;
	public Text unitNamePart;
	public Text unitSecondClosePart;

	public Text gemsText;
	public Text gemsCountText;
}
