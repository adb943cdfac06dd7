using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Action button view.
/// </summary>
public class ActionButtonView : MonoBehaviour
{
	/// <summary>
	/// References only; AdviceView hides the resource view and binds the button.
	/// </summary>
	public ResourceView resourceView;
	public Button actionButton;
	public Text actionText;
}
