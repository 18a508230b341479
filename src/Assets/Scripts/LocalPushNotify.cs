/*
 * Schedules local reminder notifications through DeviceNotifications and records each device id,
 * with its type and fire time, in SaveData.RegisteredPushes. This lets cancel remove every entry
 * of a given type later. A typed schedule first cancels older notifications of its type. The
 * exception is the come-back reminders, which are cleared once and then added one per entry in
 * reminderDays. Nothing is scheduled when PushQuestion is negative or the delay is not positive.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
///  Local notifications (reminders): schedules them on the device and keeps them in the save to cancel them later
/// </summary>
public class LocalPushNotify : ASingleton<LocalPushNotify>
{
	public enum PUSH_TYPE
	{
		PT_BAKER_MAX,
		PT_CHEST_READY,
		PT_MAGIC_READY,
		PT_FREE_CHEST,
		PT_DAYS
	}

	[Tooltip("Come back reminders, in days since the last visit")]
	public int[] reminderDays = new int[] { 1, 3, 7 };

	public void ScheduleBakerMax(int seconds)
	{
		schedule(PUSH_TYPE.PT_BAKER_MAX, "push_baker_max", seconds);
	}

	public void CancelBakerMax()
	{
		cancel(PUSH_TYPE.PT_BAKER_MAX);
	}

	public void ScheduleChestReadyToOpen(int seconds)
	{
		schedule(PUSH_TYPE.PT_CHEST_READY, "push_chest_ready", seconds);
	}

	public void CancelChestReadyToOpen()
	{
		cancel(PUSH_TYPE.PT_CHEST_READY);
	}

	public void ScheduleMagicSpellReady(int seconds)
	{
		schedule(PUSH_TYPE.PT_MAGIC_READY, "push_magic_ready", seconds);
	}

	public void CancelMagicSpellReady()
	{
		cancel(PUSH_TYPE.PT_MAGIC_READY);
	}

	/// <summary>
	/// The delay is the number of seconds until the next local midnight; for example, at 22:30 it
	/// is 5400.
	/// </summary>
	public void ScheduleFreeChest()
	{
		// the daily chest comes back on the next day
		schedule(PUSH_TYPE.PT_FREE_CHEST, "push_free_chest", (int)(DateTime.Today.AddDays(1) - DateTime.Now).TotalSeconds);
	}

	public void CancelFreeChest()
	{
		cancel(PUSH_TYPE.PT_FREE_CHEST);
	}

	public void ScheduleDays()
	{
		cancel(PUSH_TYPE.PT_DAYS);
		for (int i = 0; i < reminderDays.Length; i++)
		{
			// Days are turned into seconds, so 3 becomes 259200; replace is false so the other day
			// reminders are kept.
			schedule(PUSH_TYPE.PT_DAYS, "push_days_" + reminderDays[i], reminderDays[i] * 24 * 60 * 60, false);
		}
	}

	void schedule(PUSH_TYPE type, string textKey, int seconds, bool replace = true)
	{
		SaveData saveData = MonoBehaviourSingleton<PersistenceData>.Instance.SaveData;
		// the player refused notifications
		if (saveData.PlyStats.PushQuestion < 0 || seconds <= 0)
		{
			return;
		}
		if (replace)
		{
			cancel(type);
		}
		int id = DeviceNotifications.Schedule(Localization.Get("push_title"), Localization.Get(textKey), seconds);
		// The fire time is saved with the device id, so the save records what is still pending.
		saveData.RegisteredPushes.Add(new PushNotificationEntry(id, type, DateTime.Now.AddSeconds(seconds)));
		PersistenceData.saveOnNextFrame = true;
	}

	void cancel(PUSH_TYPE type)
	{
		List<PushNotificationEntry> pushes = MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.RegisteredPushes;
		// Walks backward so that RemoveAt does not skip the entry that follows.
		for (int i = pushes.Count - 1; i >= 0; i--)
		{
			if (pushes[i].type == type)
			{
				DeviceNotifications.Cancel(pushes[i].id);
				pushes.RemoveAt(i);
				PersistenceData.saveOnNextFrame = true;
			}
		}
	}
}
