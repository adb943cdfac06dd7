/*
 * Builds the profile migration dialog for when a login account is already linked to another uid.
 * The linked profile's nick and medals appear beside the current profile's, with warnings cut from
 * one localized message. The login button keeps the linked profile: it deletes the current profile
 * on the server, switches the stored uid and restarts the game. The migrate button first copies
 * the current UserData onto the linked uid, and takes those same steps only when the copy
 * succeeds.
 */
using Facebook.Unity;
using SimpleJSON;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;

public class MigrationWindow : MonoBehaviour {

    public Image iconMigrationSystem;
    public Image backgroundMigrationSystem;
    public Text userNameMigrationSystem;
    public ResourceView medalsMigrationSystem;
    public Text warningTextMigrationSystem;

    public Image iconPlatform;
    public Image backgroundPlatform;
    public Text userNamePlatform;
    public ResourceView medalsPlatform;
    public Text warningTextPlatform;

    public Transform loginButtonContainer;
    
    public GameObject facebookButtonPrefab;
    public GameObject googleplayButtonPrefab;
    public GameObject gamecenterButtonPrefab;

    public Button migrateCurrentProfileButton;

    public Color facebookMigrationSystemColor;
    public Color googleplayMigrationSystemColor;
    public Color gamecenterMigrationSystemColor;

    public Color iOsPlatformColor;
    public Color androidPlatformColor;
    public Color winPhonePlatformColor;

    public Sprite iOsPlatformSprite;
    public Sprite androidPlatformSprite;
    public Sprite winPhonePlatformSprite;

    public Sprite facebookMigrationSystemSprite;
    public Sprite googleplayMigrationSystemSprite;
    public Sprite gamecenterMigrationSystemSprite;

    /// <summary>
    /// Set only by Show; OnMigrationCheck closes this panel.
    /// </summary>
    private ModalPanel modalPanel;

    void OnEnable() {
    }

    private void SetData(int userUid, string nick, int rating) {
        iconMigrationSystem.sprite = IconOfMigrationSystem;
        backgroundMigrationSystem.color = ColorOfMigrationSystem;
        userNameMigrationSystem.text = nick;
        medalsMigrationSystem.SetData(new Resource(ResourceType.MEDAL, rating));

        // The new button is not yet a child of loginButtonContainer, so clearing the container
        // cannot remove it; it is attached afterwards with worldPositionStays false.
        Button loginButton = Instantiate(ButtonPrefabOfMigrationSystem).GetComponent<Button>();
        loginButtonContainer.ClearViewList();
        loginButton.transform.SetParent(loginButtonContainer, false);

        iconPlatform.sprite = IconOfPlatform;
        backgroundPlatform.color = ColorOfPlatform;
        userNamePlatform.text = AManager<GameControl>.Instance.UserData.userName;
        medalsPlatform.SetData(AManager<ResourceManager>.Instance.GetRes(ResourceType.MEDAL));

        var textFromLocals = AManager<LocaleManager>.Instance.Text(Txt.STR_MIGRATION_MESSAGE);
        List<string> textPieaces = ParseText(textFromLocals);

        // Piece 0 keeps the {0} and {1} placeholders, filled here with nick and rating. Piece 1 is
        // used as is, and both warnings end with piece 2 on a new line.
        string migrationSystemText = textPieaces[0] + "\n" + textPieaces[2];
        migrationSystemText = string.Format(migrationSystemText, nick, rating);

        string currentPlatformText = textPieaces[1] + "\n" + textPieaces[2];

        this.warningTextMigrationSystem.text = migrationSystemText;
        this.warningTextPlatform.text = currentPlatformText;

        loginButton.onClick.AddListener(() => {
            // The current uid is read for deletion before UserId is reassigned; reversing these
            // steps would delete the linked profile instead.
            AManager<ServerManager>.Instance.DeleteProfileData(AManager<PersistenceManager>.Instance.UserId);

            AManager<PersistenceManager>.Instance.UserId = userUid;
            AManager<GameControl>.Instance.RestartGame();
        });

        // Copies the current UserData onto the linked uid first. The delete, switch and restart
        // happen only in the server response callback, once the copy succeeded.
        migrateCurrentProfileButton.onClick.AddListener(() => {
            OnResponse response = (m, e) => {
                if(e != null)
                    return;

                AManager<ServerManager>.Instance.DeleteProfileData(AManager<PersistenceManager>.Instance.UserId);

                AManager<PersistenceManager>.Instance.UserId = userUid;
                AManager<GameControl>.Instance.RestartGame();

            };
            AManager<ServerManager>.Instance.WriteToAnotherProfile(
                userUid,
                AManager<GameControl>.Instance.UserData,
                response, true);
        });
    }

    /// <summary>
    /// The migration system is always shown with the Facebook sprite, color and button prefab,
    /// whatever the platform.
    /// </summary>
    private Sprite IconOfMigrationSystem { get { return facebookMigrationSystemSprite; } }
    private Color ColorOfMigrationSystem { get { return facebookMigrationSystemColor; } }

    private Sprite IconOfPlatform {
        get {
            switch(Application.platform) {
                case RuntimePlatform.Android:
                    return androidPlatformSprite;
                case RuntimePlatform.IPhonePlayer:
                    return iOsPlatformSprite;
                case RuntimePlatform.WP8Player:
                    return winPhonePlatformSprite;
                // Platforms other than Android, iPhone and WP8 fall back to the Android sprite,
                // and likewise to the Android color below.
                default:
                    return androidPlatformSprite;
            }
        }
    }
    private Color ColorOfPlatform {
        get {
            switch(Application.platform) {
                case RuntimePlatform.Android:
                    return androidPlatformColor;
                case RuntimePlatform.IPhonePlayer:
                    return iOsPlatformColor;
                case RuntimePlatform.WP8Player:
                    return winPhonePlatformColor;
                default:
                    return androidPlatformColor;
            }
        }
    }

    private GameObject ButtonPrefabOfMigrationSystem { get { return facebookButtonPrefab; } }

    /// <summary>
    /// Splits the message into three trimmed pieces. For "Profile {0} with {1} medals found. Switch
    /// to it? All will be lost." the pieces are "Profile {0} with {1}?", then "Found. Switch to
    /// it?" (first letter capitalized), then "All will be lost.". The text must contain "{1}".
    /// </summary>
    private List<string> ParseText(string raw) {
        List<string> result = new List<string>();

        int index = raw.IndexOf("{1}", System.StringComparison.OrdinalIgnoreCase);
        int indexAfter = index + 3;

        result.Add(raw.Substring(0, index + 3) + "?");

        int indexAfter2 = indexAfter;
        int iteration = 0;
        bool wasSpace = false;
        // Counts word starts after {1} and stops on the first character of the second word, so the
        // word right after {1} falls into no piece. With fewer than two words, indexAfter2 stays
        // right after {1}.
        for(int i = indexAfter; i < raw.Length; i++) {

            if(!wasSpace) {
                if(!raw[i].Equals(' ')) {
                    iteration++;
                    wasSpace = true;
                }
            }

            if(wasSpace) {
                if(raw[i].Equals(' ')) {
                    wasSpace = false;
                }
            }

            if(iteration == 2) {
                indexAfter2 = i;
                break;
            }

        }

        // index2 is the first "?" in the whole text, so that "?" must come after the second word
        // for the length to be valid.
        int index2 = raw.IndexOf("?", System.StringComparison.OrdinalIgnoreCase);
        result.Add(Utils.CapitalizeFirst(raw.Substring(indexAfter2, index2 - indexAfter2 + 1)));

        result.Add(raw.Substring(index2 + 1));

        for(int i = 0; i < result.Count; i++) {
            result[i] = result[i].Trim();
        }

        return result;
    }

    void OnMigrationCheck(string response, string additionalInfo) {
        JSONNode json = JSONNode.Parse(response);
        int userUid = json["uid"].AsInt;

        // A positive uid that differs from the current one closes this panel and opens a migration
        // dialog for it. A positive uid equal to the current one only logs and closes. A uid of
        // zero or less only logs.
        if(userUid > 0 && userUid != AManager<PersistenceManager>.Instance.UserId) {
            modalPanel.Close(true);
            Show(userUid, json["nick"].ToString(), json["rating"].AsInt);
        } else if(userUid > 0) {
            Utils.Log("This platfor_id: " + AManager<PersistenceManager>.Instance.PlatformGameCenterID + " is assigned to the current uid: " + userUid);
            modalPanel.Close(true);
        } else
            Utils.Log("There is no user with platfor_id: " + AManager<PersistenceManager>.Instance.PlatformGameCenterID);
    }

    public static void Show(int userUid, string nick, int rating) {
        // Double quotes are stripped from the nick, e.g. "Bob" in quotes becomes Bob.
        nick = nick.Replace("\"", string.Empty);

        var modalPanel = ModalPanel.Instance();
        var localeManager = AManager<LocaleManager>.Instance;
        GameObject contentGameObject = Instantiate(AManager<AngoriaAssetsStore>.Instance.MigrationModalContent());

        // The content is filled and linked to the panel before ExpandContent, HideBackground and
        // Show display it.
        modalPanel.HeaderText = localeManager.Text(Txt.STR_MIGRATION_HEADER);
        var migrationWindow = contentGameObject.GetComponent<MigrationWindow>();
        migrationWindow.SetData(userUid, nick, rating);
        migrationWindow.modalPanel = modalPanel;
        modalPanel.ExpandContent(true, true);
        modalPanel.HideBackground();
        modalPanel.Show(contentGameObject);
    }
}
