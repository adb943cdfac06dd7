/*
 * Translates a UI Text component's content once, in Awake. The text authored in the editor is
 * treated as a key, or as a comma-separated format spec when formatText is set, and is resolved
 * through LocaleManager for the chosen locale type. If no LocaleManager exists, the text stays as
 * authored, and a later language change does not update it.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class LocaleString : MonoBehaviour {

    public bool formatText;
    public LocaleType localeType;

    Text textComp;

    void Awake() {
        if (!AManager<LocaleManager>.Exist) {
            return;
        }
        if (textComp == null) {
            textComp = GetComponent<Text>();
        }

        switch (localeType) {
            case LocaleType.GENERAL:
                textComp.text = formatText ? AManager<LocaleManager>.Instance.FormatText(textComp.text, LocaleType.GENERAL) : AManager<LocaleManager>.Instance.Text(textComp.text);
                break;
            case LocaleType.TUTORIAL:
                textComp.text = formatText ? AManager<LocaleManager>.Instance.FormatText(textComp.text, LocaleType.TUTORIAL) : AManager<LocaleManager>.Instance.TutorialText(textComp.text);
                break;
            case LocaleType.STORY:
                textComp.text = formatText ? AManager<LocaleManager>.Instance.FormatText(textComp.text, LocaleType.STORY) : AManager<LocaleManager>.Instance.StoryText(textComp.text);
                break;
            case LocaleType.TECH:
                textComp.text = formatText ? AManager<LocaleManager>.Instance.FormatText(textComp.text, LocaleType.TECH) : AManager<LocaleManager>.Instance.TechText(textComp.text);
                break;
        }
    }
}
