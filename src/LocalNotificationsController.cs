using System;

/// <summary>
/// Schedules and cancels local notifications; only the test notification is used.
/// </summary>
public class LocalNotificationsController : AManager<LocalNotificationsController> {
	private const int TEST_NOTIFICATION_ID = 1;
	private const int TEST_NOTIFICATION_DELAY_SEC = 10;

	protected override void Init() {
		DDOnLoad.Add(gameObject);
		base.Init();
	}

	public void SetTestNotification() {
		LocalNotifications.Schedule(TEST_NOTIFICATION_ID, "Test", "Test notification", DateTime.Now.AddSeconds(TEST_NOTIFICATION_DELAY_SEC));
	}

	public void CancelTestNotification() {
		LocalNotifications.Cancel(TEST_NOTIFICATION_ID);
	}
}
