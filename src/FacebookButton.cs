/*
 * Toggles the Facebook session through SocialManager and sets its label text and colour from the
 * login state.
 */
using UnityEngine;
using UnityEngine.UI;
public class FacebookButton : MonoBehaviour {

	public Color connectedColor;
	public Color notConnectedColor;
	private Text btnText;

	void Awake(){
		btnText = GetComponentInChildren<Text>();
		UpdateButtonText();
	}

	public void OnClick(){
		if(!SocialManager.Instance.FBIsLoggedIn()){
			// No callback is passed, so the label is not refreshed here; it changes on the next
			// OnEnable or an outside UpdateButtonText call.
			SocialManager.Instance.FBLogin(null);
		}
		else{
			SocialManager.Instance.FBLogout();
			UpdateButtonText();
		}
	}

	public void UpdateButtonText(){
		if(!SocialManager.Instance.FBIsLoggedIn()){
			btnText.text = LocaleManager.Instance.Text(Txt.STR_FB_LOGIN);
			btnText.color = notConnectedColor;
		}else{
			btnText.text = LocaleManager.Instance.Text(Txt.STR_FB_LOGOUT);
			btnText.color = connectedColor;
		}
	}
	void OnEnable(){
		UpdateButtonText();
	}
}
