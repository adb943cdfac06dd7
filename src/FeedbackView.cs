/*
 * Collects a feedback theme, message, email and type, validates them, enforces a minimum gap
 * between sends and posts them through ServerManager. Submission runs CheckValues, then
 * CheckSendingPossible; only when both pass are the send time and email stored and the request
 * made. The field handlers keep each input's last text in a temp field and write it back when the
 * input is emptied.
 */
using UnityEngine;
using System;
using System.Text.RegularExpressions;
using UnityEngine.UI;
using SimpleJSON;
using UnityEngine.SocialPlatforms;

public class FeedbackView : MonoBehaviour {

	public InputField themeInput;
	public InputField messageInput;
	public InputField emailInput;	
	public Dropbox feedBackType;

	public Button submitButton;
	public Button cancelButton;
	public Transform errorsContainer;
	public Transform sendingContainer;

	private string tempThemeValue;
	private string tempMessageValue;
	private string tempEmailValue;

	private ModalPanel modalPanel;

	/// <summary>
	/// Length limits given to UIManager.CheckOrAddStringBoundaries for theme and message.
	/// </summary>
	private readonly int themeMinLenght = Constants.UI.Limitations.MIN_THEME_LENGHT;
	private readonly int themeMaxLenght = Constants.UI.Limitations.MAX_THEME_LENGHT;
	private readonly int messageMinLenght = Constants.UI.Limitations.MIN_MESSAGE_LENGHT;
	private readonly int messageMaxLenght = Constants.UI.Limitations.MAX_MESSAGE_LENGHT;
	private readonly Regex emailRegex = new Regex(@"^([\w\.\-]+)@([\w\-]+)((\.(\w){2,5})+)$");

	public ModalPanel ModalPanel {
		set {
			modalPanel = value;
		}
	}

	#region Unity
	void OnEnable() {
		LocaleManager localManager = LocaleManager.Instance;

		feedBackType.Clear();
		// Each entry's key is the Txt name and its label the localized text; OnSubmit sends the
		// selected key.
		feedBackType.AddEntry(Txt.STR_FEEDBACK_TYPE_ERROR.ToString(),localManager.Text(Txt.STR_FEEDBACK_TYPE_ERROR));
		feedBackType.AddEntry(Txt.STR_FEEDBACK_TYPE_PAYMENT.ToString(), localManager.Text(Txt.STR_FEEDBACK_TYPE_PAYMENT));
		feedBackType.AddEntry(Txt.STR_FEEDBACK_TYPE_QUESTION.ToString(), localManager.Text(Txt.STR_FEEDBACK_TYPE_QUESTION));
		feedBackType.Select(0);
		// Listeners are added on every enable and removed in OnDisable, so they never stack.
		this.submitButton.onClick.AddListener(OnSubmit);
		this.cancelButton.onClick.AddListener(OnCancel);

		this.themeInput.onValueChange.AddListener(OnThemeChanged);
		this.messageInput.onValueChange.AddListener(OnMessageChanged);
		this.emailInput.onValueChange.AddListener(OnEmailChanged);
		// The EndEdit handlers are registered on onValueChange after the Changed ones, so they run
		// on each edit and see the temp value those just updated.
		this.themeInput.onValueChange.AddListener(OnThemeEndEdit);
		this.messageInput.onValueChange.AddListener(OnMessageEndEdit);
		this.emailInput.onValueChange.AddListener(OnEmailEndEdit);
	}

	void OnDisable(){
		this.submitButton.onClick.RemoveListener(OnSubmit);
		this.cancelButton.onClick.RemoveListener(OnCancel);	
		this.themeInput.onValueChange.RemoveListener(OnThemeChanged);
		this.messageInput.onValueChange.RemoveListener(OnMessageChanged);
		this.emailInput.onValueChange.RemoveListener(OnEmailChanged);
		this.themeInput.onValueChange.RemoveListener(OnThemeEndEdit);
		this.messageInput.onValueChange.RemoveListener(OnMessageEndEdit);
		this.emailInput.onValueChange.RemoveListener(OnEmailEndEdit);
	}
	#endregion Unity

	#region Events
	private void OnSubmit(){
		string theme = this.themeInput.text;
		string message = this.messageInput.text;
		string email = this.emailInput.text;

		// Field errors are checked before the send interval, and errorsContainer is cleared only
		// in CheckValues, so both kinds of error can show together.
		if(!CheckValues(theme, message, email)) {
			return;
		}

		if (!CheckSendingPossible()) {
			return;
		}
		
		var itemInfo = feedBackType.GetCurrentItem();

        string feedBackTypeName = itemInfo.Key;

        sendingContainer.gameObject.SetActive(true);
        // Stored before the request, so a second tap while sending fails CheckSendingPossible.
        PersistenceManager.Instance.LastFeedbackSending = DateTime.Now;
        PersistenceManager.Instance.LastFeedbackEmail = email;
        ServerManager.Instance.SendFeedback(theme, message, email, feedBackTypeName, OnFeedBackResult);
    }

    /// <summary>
    /// The dialog closes once the feedback is sent. A failed request leaves it open and takes back
    /// the send time, so the player can send again at once.
    /// </summary>
    private void OnFeedBackResult(JSONNode responce, string error) {
		sendingContainer.gameObject.SetActive(false);
		if (error != null) {
			PersistenceManager.Instance.LastFeedbackSending = DateTime.Now.AddMinutes(-Constants.Server.RANGE_TO_SEND_FEEDBACK);
			return;
		}
		modalPanel.Close(true);
	}

	private void OnCancel(){
		modalPanel.Close(true);
	}
	#endregion Events

	#region Checkers
	private bool CheckValues(string theme, string message, string email) {
		LocaleManager localeManager = LocaleManager.Instance;
		bool result = true;

		this.errorsContainer.ClearViewList();

		// &= rather than && so every check runs and every failing field gets its own error.
		result &= UIManager.Instance.CheckOrAddStringBoundaries(themeMinLenght, themeMaxLenght, theme, Txt.STR_FEEDBACK_ERROR_THEME, this.errorsContainer.GetComponent<RectTransform>());
		result &= UIManager.Instance.CheckOrAddStringBoundaries(messageMinLenght, messageMaxLenght, message, Txt.STR_FEEDBACK_ERROR_MESSAGE, this.errorsContainer.GetComponent<RectTransform>());

		Match match = emailRegex.Match(email);
		if (!match.Success){
			UIManager.Instance.AddError(localeManager.Text(Txt.STR_FEEDBACK_ERROR_EMAIL), this.errorsContainer.GetComponent<RectTransform>());
			result = false;
		}

		return result;
	}

	private bool CheckSendingPossible() {

		TimeSpan diff = DateTime.Now - PersistenceManager.Instance.LastFeedbackSending;

		// Minutes are rounded to the nearest whole one: 4.4 becomes 4 and 4.6 becomes 5, so a send
		// a little under the range can pass.
		if ((int)Mathf.Round((float)diff.TotalMinutes) < Constants.Server.RANGE_TO_SEND_FEEDBACK) {

			string errorMessage = LocaleManager.Instance.Text(Txt.STR_FEEDBACK_ERROR_SEND);
			UIManager.Instance.AddError(string.Format(errorMessage, Constants.Server.RANGE_TO_SEND_FEEDBACK), this.errorsContainer.GetComponent<RectTransform>());

			return false;
		}

		return true;
	}
	#endregion Checkers
	
	#region Field Events
	/// <summary>
	/// Emptying a field whose temp text has two or more characters keeps that text in temp; shorter
	/// text is replaced, so a one-character field can be cleared.
	/// </summary>
	private void OnEmailChanged(string value) {
		if (String.IsNullOrEmpty(value) && tempEmailValue.Length > 1) {
			value = tempEmailValue;
		} else {
			tempEmailValue = value;
		}
	}

	private void OnMessageChanged(string value) {
		if (String.IsNullOrEmpty(value) && tempMessageValue.Length > 1) {
			value = tempMessageValue;
		} else {
			tempMessageValue = value;
		}
	}

	private void OnThemeChanged(string value) {
		if (String.IsNullOrEmpty(value) && tempThemeValue.Length > 1) {
			value = tempThemeValue;
		} else {
			tempThemeValue = value;
		}
	}

	private void OnThemeEndEdit(string value) {
		// Runs after OnThemeChanged on the same edit: when the field went empty but temp kept its
		// text, that text is put back into the input.
		if (value == string.Empty && tempThemeValue != string.Empty) {
			value = tempThemeValue;
			themeInput.text = tempThemeValue;
		}
	}

	private void OnMessageEndEdit(string value) {
		if (value == string.Empty && tempMessageValue != string.Empty) {
			value = tempMessageValue;
			messageInput.text = tempMessageValue;
		}
	}

	private void OnEmailEndEdit(string value) {
		if (value == string.Empty && tempEmailValue != string.Empty) {
			value = tempEmailValue;
			emailInput.text = tempEmailValue;
		}
	}
	#endregion Field Events
}
