/*
 * Button handler that schedules the test local notification through its controller.
 */
using UnityEngine;

public class SetNotifiButton : MonoBehaviour 
{
    public void Set()
    {
        AManager<LocalNotificationsController>.Instance.SetTestNotification();
    }
}
