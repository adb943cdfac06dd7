/*
 * Plain holder of UI references for an accelerate info view: unit texts, gem texts, timer text,
 * training panel and unit text wrapper; it has no logic.
 */
using UnityEngine;
using UnityEngine.UI;

public class AccelerateInfoView : MonoBehaviour {
	public Text unitFirstPart;
	public Text unitNamePart;
	public Text unitSecondClosePart;
	
	public Text gemsText;
	public Text gemsCountText;
	
	public Text timerInfoText;
	public TrainingProcessPanel trainingProcessPanel;
	public GameObject unitTextWrapper;
}
