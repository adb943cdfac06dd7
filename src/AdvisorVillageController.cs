using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Advisor village controller.
/// </summary>
public class AdvisorVillageController : MonoBehaviour
{
	/// <summary>
	/// The advice button.
	/// </summary>
	public Button adviceButton;

	/// <summary>
	/// The advice text.
	/// </summary>
	public Text adviceText;

	void OnEnable()
	{
		// Shows the current advice at once, then follows changes until OnDisable.
		OnAdviceChanged(AManager<AdvisorManager>.Instance.CurrentAdvice);
		AManager<AdvisorManager>.Instance.adviceChanged += OnAdviceChanged;
	}
	
	/// <summary>
	/// Raises the disable event.
	/// </summary>
	void OnDisable()
	{
		if(AManager<AdvisorManager>.Exist)
			AManager<AdvisorManager>.Instance.adviceChanged -= OnAdviceChanged;
	}
	
	/// <summary>
	/// Raises the advice changed event.
	/// </summary>
	/// <param name="advice">Advice.</param>
	private void OnAdviceChanged(Advice advice)
	{
		// A null advice leaves the last text in place.
		if(advice == null)
			return;

		adviceText.text = advice.dataType.head;
	}
}
