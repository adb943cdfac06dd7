/*
 * Toggles platform Social sign-in through SocialManager and colours its label by
 * Social.localUser.authenticated, reusing the Facebook login and logout texts.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;
public class GooglePlusButton : MonoBehaviour {

	public Color connectedColor;
	public Color notConnectedColor;
	private Text btnText;

	void Awake(){
		btnText = GetComponentInChildren<Text>();
		UpdateButtonText();
	}

	public void OnClick(){
		if(!Social.localUser.authenticated){
			// The label is not refreshed after login; it is updated only in Awake and after
			// logout.
			SocialManager.Instance.GameCenterLogin();
		}
		else{
			SocialManager.Instance.LogOut();
			UpdateButtonText();
		}
		
	}

	public void UpdateButtonText(){
		if(!Social.localUser.authenticated){
			btnText.text = LocaleManager.Instance.Text(Txt.STR_FB_LOGIN);
			btnText.color = notConnectedColor;
		}else{
			btnText.text = LocaleManager.Instance.Text(Txt.STR_FB_LOGOUT);
			btnText.color = connectedColor;
		}
	}
}
