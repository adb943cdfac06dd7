/*
 * Opens the PvP panel priced at one life, then hides the PvP hint.
 */
using UnityEngine;

public class OpenPvpPanel : OpenPanel {
    public override void Open() {
        AManager<UIManager>.Instance.OpenPvpPanel(new Resource(ResourceType.LIFE, 1), null);
        AManager<StoryLineController>.Instance.HidePvpHint();
    }
}
