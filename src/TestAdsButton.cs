/*
 * Button handler that opens the chest info screen through UIManager.
 */
using UnityEngine;

public class TestAdsButton : MonoBehaviour
{
    public void TestAdsButtonClick()
    {
        AManager<UIManager>.Instance.ShowChestInfo();
    }
}
