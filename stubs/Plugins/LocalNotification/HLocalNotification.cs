// Stand-in for the local notification SDK wrapper (HLocalNotification): it keeps the scheduled notifications (one per
// id) and logs each request to standard output with the prefix "[notification] "; nothing is shown.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class HLocalNotification
{
    sealed class Scheduled
    {
        public int id;
        public DateTime fireTime;
        public TimeSpan interval;
        public string title, text;
    }

    static readonly List<Scheduled> scheduled = new List<Scheduled>();

    public static void Initialize(bool isDebug)
    {
        Console.WriteLine("[notification] initialize" + (isDebug ? " (debug)" : ""));
    }

    public static void SendRepeatingNotification(int id, DateTime fireTime, TimeSpan interval, string title, string text,
        Color bgColor, string language, string tag)
    {
        scheduled.RemoveAll(n => n.id == id);
        scheduled.Add(new Scheduled { id = id, fireTime = fireTime, interval = interval, title = title, text = text });
        Console.WriteLine(string.Format("[notification] #{0} at {1:yyyy-MM-dd HH:mm:ss} every {2}: {3}: {4} ({5}, {6}); {7} scheduled",
            id, fireTime, interval, title, text, language, tag, scheduled.Count));
    }

    public static void ClearNotifications(List<int> ids)
    {
        int removed = scheduled.RemoveAll(n => ids.Contains(n.id));
        Console.WriteLine("[notification] clear " + string.Join(", ", ids) + ": " + removed + " removed, " + scheduled.Count + " scheduled");
    }
}
