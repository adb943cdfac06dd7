// Stand-in for the device's local notification service: scheduled notifications are kept in memory by id.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class LocalNotifications
{
    static readonly Dictionary<int, DateTime> scheduled = new Dictionary<int, DateTime>();

    public static IDictionary<int, DateTime> Scheduled { get { return scheduled; } }

    public static void Schedule(int id, string title, string message, DateTime fireTime)
    {
        scheduled[id] = fireTime;
        Debug.Log("Notification " + id + " at " + fireTime + ": " + title + " - " + message);
    }

    public static void Cancel(int id)
    {
        scheduled.Remove(id);
    }
}
