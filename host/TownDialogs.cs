// Each town character's own lines: the talk and the talk cloud of every room that talks; called once from BuildTown.
using UnityEngine;

public static partial class Scenes
{
	/// Each room that talks gets its character's CharacterDialogs (src/Resources/CharacterDialogs/<Room>.json, the room's
	/// class without "Container"): the talk that OnShowTalk opens, and the cloud that the room's opening shows.
	static void TownDialogs(ContainerMapMenuLogic menu)
	{
		foreach (var room in menu.GetComponentsInChildren<TownRoomBaseContainer>(true))
		{
			if (room is SettingsContainer) continue; // its OnShowTalk is empty: no character
			room.characterDialogs = Resources.Load<CharacterDialogs>("CharacterDialogs/" + room.GetType().Name.Replace("Container", ""));
			if (room.GetType().GetField("talkCloud") is System.Reflection.FieldInfo field)
			{
				var cloud = Child<TalkCloud>(room.transform, "talkCloud");
				cloud.dialogsSO = room.characterDialogs;
				field.SetValue(room, cloud);
			}
		}
	}
}
