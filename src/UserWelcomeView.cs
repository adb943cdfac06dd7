using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Assets.Scripts.UI.General
{
    /// <summary>
    /// Name entry. The okay button is usable only while the trimmed name is within the limits in
    /// Constants.UI.Limitations; pressing it stores the name in the user profile, saves it, closes
    /// the dialog and runs Callback.
    /// </summary>
    public class UserWelcomeView : MonoBehaviour
    {
        public InputField nameInput;
        public Button okayButton;

        private ModalPanel modalPanel;
        private UnityAction callback;

        public ModalPanel ModalPanel
        {
            set { modalPanel = value; }
        }

        public UnityAction Callback
        {
            set { callback = value; }
        }

        /// <summary>
        /// Wired in Awake, so these listeners run before the one UIManager adds after Show.
        /// </summary>
        void Awake()
        {
            okayButton.onClick.AddListener(OnOkay);
            nameInput.onValueChange.AddListener(OnNameChanged);
            OnNameChanged(nameInput.text);
        }

        private void OnNameChanged(string value)
        {
            okayButton.interactable = IsValidName(value.Trim());
        }

        private static bool IsValidName(string name)
        {
            return name.Length >= Constants.UI.Limitations.MIN_NAME_LENGHT
                && name.Length <= Constants.UI.Limitations.MAX_NAME_LENGHT;
        }

        private void OnOkay()
        {
            AManager<GameControl>.Instance.UserData.userName = nameInput.text.Trim();
            AManager<GameControl>.Instance.ForceUpdateUserProfile();

            modalPanel.Close(false);
            if (callback != null)
            {
                callback();
            }
        }
    }
}
