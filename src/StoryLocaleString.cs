/*
 * In Awake, replaces the attached Text's content, used as a story key, with its translated story
 * text.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class StoryLocaleString : MonoBehaviour {

    public Text textComp;

    void Awake() {
        if (textComp == null) {
            textComp = GetComponent<Text>();
        }
        textComp.text = AManager<LocaleManager>.Instance.StoryText(textComp.text);
    }
}
