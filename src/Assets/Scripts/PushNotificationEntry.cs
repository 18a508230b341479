using System;

/// <summary>
///  A local notification scheduled on the device, kept in the save so that it can be cancelled later
/// </summary>
[Serializable]
public class PushNotificationEntry
{
	public int id;
	public LocalPushNotify.PUSH_TYPE type;
	public DateTime fireDate;

	public PushNotificationEntry() { }
	public PushNotificationEntry(int id, LocalPushNotify.PUSH_TYPE type, DateTime fireDate)
	{
		this.id = id;
		this.type = type;
		this.fireDate = fireDate;
	}
}
