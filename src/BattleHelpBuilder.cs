/*
 * Splits the localized battle help text at each "{enter}" marker and shows one text view for each
 * piece, rebuilding the list every time the object is enabled.
 */
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Battle help builder.
/// </summary>
public class BattleHelpBuilder : UIBuilder
{
	/// <summary>
	/// The SEPARATOR.
	/// </summary>
	private const string SEPARATOR = "{enter}";

	/// <summary>
	/// Raises the enable event.
	/// </summary>
	void OnEnable()
	{
		var tip = AManager<LocaleManager>.Instance.Text(Txt.STR_WIN_BATHELP_TAGTEXT_1);
		List<string> textArray = tip.Split(new string[] { SEPARATOR },System.StringSplitOptions.RemoveEmptyEntries).ToList();
		// Walks backwards so that RemoveAt does not shift entries that have not been checked yet.
		for (int i = textArray.Count - 1; i >= 0; i--)
		{
			if(textArray[i].Length == 0){
				textArray.RemoveAt(i);
			}
		}
		container.ClearViewList();
		container.CreateViewList<BattleHelpTextView, string>(viewPrefab, textArray);
		// Hides the first Image found under the container's last child.
		container.GetChild(container.childCount - 1).GetComponentInChildren<UnityEngine.UI.Image>().enabled = false;
	}
}
