// Stands in for the device's local notification service: scheduled notifications are only kept in a list.
using System;
using System.Collections.Generic;

public static class DeviceNotifications
{
	public class Scheduled
	{
		public int Id;
		public string Title;
		public string Message;
		public DateTime FireDate;
	}

	static int nextId = 1;

	public static readonly List<Scheduled> Pending = new List<Scheduled>();

	public static int Schedule(string title, string message, int seconds)
	{
		Scheduled n = new Scheduled { Id = nextId++, Title = title, Message = message, FireDate = DateTime.Now.AddSeconds(seconds) };
		Pending.Add(n);
		return n.Id;
	}

	public static void Cancel(int id)
	{
		Pending.RemoveAll(n => n.Id == id);
	}
}
