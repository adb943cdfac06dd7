/*
 * Lets a drag across the star buttons act like clicks, since both begin-drag and drag click the
 * hovered button.
 */
using UnityEngine;

public class RateAppDrag : MonoBehaviour {
	
	public void BeginDrag (UnityEngine.EventSystems.BaseEventData data) {
		ClickButton(data);
	}

	public void Drag (UnityEngine.EventSystems.BaseEventData data) {
		ClickButton(data);
	}

	private void ClickButton(UnityEngine.EventSystems.BaseEventData data){
		UnityEngine.EventSystems.PointerEventData pointerData = (UnityEngine.EventSystems.PointerEventData) data;
		GameObject button = null;
		if(pointerData.hovered.Count == 0)
			return;
		// A first hovered object whose name contains Star is preferred; otherwise the last hovered
		// one is used, and it is clicked only if it has a Button.
		if(pointerData.hovered[0].name.Contains("Star"))
			button = pointerData.hovered[0];
		else
			button = pointerData.hovered[pointerData.hovered.Count-1];
		
		if(button.GetComponent<UnityEngine.UI.Button>() != null){
			button.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
		}
	}
}
