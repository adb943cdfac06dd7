/*
 * Button handler that cancels the test local notification through its controller.
 */
using UnityEngine;

public class CancelNotifiButton : MonoBehaviour {
    public void Cancel()
    {
        AManager<LocalNotificationsController>.Instance.CancelTestNotification();
    }
}
