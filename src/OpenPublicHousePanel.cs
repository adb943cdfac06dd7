/*
 * Opening this panel asks UIManager to show the public house.
 */
using UnityEngine;

public class OpenPublicHousePanel : OpenPanel {
    public override void Open() {
        AManager<UIManager>.Instance.OpenPublicHouse();
    }
}
