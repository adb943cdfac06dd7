/*
 * Binds the settings screen: music and sound toggles write straight to AudioSystem, the language
 * button opens the language chooser, the feedback button opens feedback, and the user id and
 * current language name are shown. Start wires the listeners that OnDestroy removes.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

public class SettingsView : MonoBehaviour {

	public Toggle musicToggle;
	public Toggle soundToggle;
	public Button languageButton;
	public Button feedbackButton;
	public Text languageText;
	public Text userIdText;

	private AudioSystem audioSystem;

	void Start(){
		LocaleManager localManager = LocaleManager.Instance;
		audioSystem = AudioSystem.Instance;

		musicToggle.onValueChanged.AddListener(OnMusicChanged);
		soundToggle.onValueChanged.AddListener(OnSoundChanged);

		// Listeners are already attached, so setting isOn fires OnMusicChanged or OnSoundChanged
		// with the stored value; audioSystem must be assigned before this.
		musicToggle.isOn = audioSystem.BGMusicOnOff;
		soundToggle.isOn = audioSystem.SFXOnOff;

		musicToggle.GetComponent<ToggleActivator>().Toggle(audioSystem.BGMusicOnOff);
		soundToggle.GetComponent<ToggleActivator>().Toggle(audioSystem.SFXOnOff);

		languageButton.onClick.AddListener(ChooseLanguage);
		languageText.text = localManager.GetLanguageName(PersistenceManager.Instance.Language);
		this.userIdText.text = PersistenceManager.Instance.UserId.ToString();

		feedbackButton.onClick.AddListener(OnFeedbackClick);
	}

	private void ChooseLanguage() {
		UIManager.Instance.ShowChooseLanguage();
	}
	void OnDestroy(){
		// The audio listeners are removed only while AudioSystem still exists.
		if (AudioSystem.Exist) {
			musicToggle.onValueChanged.RemoveListener(OnMusicChanged);
			soundToggle.onValueChanged.RemoveListener(OnSoundChanged);
		}
		languageButton.onClick.RemoveListener(ChooseLanguage);
		feedbackButton.onClick.RemoveListener(OnFeedbackClick);
	}

	private void OnMusicChanged(bool value) {
		audioSystem.BGMusicOnOff = value;
	}

	private void OnSoundChanged(bool value) {
		audioSystem.SFXOnOff = value;
	}

	private void OnFeedbackClick() {
		UIManager.Instance.ShowFeedback();
	}
}
