/*
 * Each time the panel is enabled it rebuilds one button per available language, and clicking one
 * asks UIManager to show the change for that language.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class ChooseLanguagePanel : UIBuilder {

    #region Unity
    void OnEnable() {
        // Clearing first keeps buttons from piling up across repeated enables.
        container.ClearViewList();

        foreach (KeyValuePair<SystemLanguage, string> avaliableLenguage in LocaleManager.Instance.AvaliableLanguages) {
            GameObject view = Instantiate(viewPrefab);
            Text text = view.GetComponentInChildren<Text>();
            text.text = avaliableLenguage.Value;

            // Copied so each click handler captures its own pair rather than the shared loop
            // variable.
            var currentLanguage = avaliableLenguage;
            view.GetComponent<Button>().onClick.AddListener(() => {
                UIManager.Instance.ShowChangeLanguage(currentLanguage.Key);
            });
            view.transform.SetParent(container, false);
        }
    }
    #endregion Unity
}
