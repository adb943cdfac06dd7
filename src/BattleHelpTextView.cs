using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Battle help text view.
/// </summary>
public class BattleHelpTextView : UIView<string>
{
	public Text textInfo;
	
	#region implemented abstract members of UIView
	
	/// <summary>
	/// Sets the data.
	/// </summary>
	/// <param name="data">Data.</param>
	public override void SetData(string data)
	{
		// Shows one piece of the split help text.
		textInfo.text = data;
	}

	#endregion
}
