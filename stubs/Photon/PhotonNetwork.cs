// Stands in for Photon PUN (classic) PhotonNetwork, ClientState and TypedLobby: offline, never connected, in no room.
// Test hook: PhotonNetwork.TestSetConnected(connected, isMasterClient) puts this client in the lobby (or back offline);
// the TestOpponent* hooks below let a test play the other player of a room (create/join/send/leave).
public enum ClientState { Disconnected, JoinedLobby }

public class TypedLobby
{
}

public static class PhotonNetwork
{
	public static bool connected { get; private set; }
	public static bool connectedAndReady => connected;
	public static ClientState connectionStateDetailed => connected ? ClientState.JoinedLobby : ClientState.Disconnected;
	public static bool isMasterClient { get; private set; }
	public static TypedLobby lobby { get; set; }

	/// False when offline or in no room.
	public static bool LeaveRoom()
	{
		if (room == null) return false;
		room = null;
		otherPlayer = null;
		isMasterClient = false;
		Broadcast("OnLeftRoom");
		return true;
	}

	// ---- rooms and events, kept in this process (added for NetworkManager / NetworkGameLogic) ----
	public delegate void EventCallback(byte eventCode, object content, int senderId);
	public static EventCallback OnEventCall;

	public static Room room { get; private set; }
	public static bool inRoom => room != null;
	static PhotonPlayer otherPlayer;
	static bool opponentRoomWaiting;

	/// Events this client raised, in order (a test playing the other player reads them).
	public static readonly System.Collections.Generic.List<PhotonSentEvent> SentEvents = new System.Collections.Generic.List<PhotonSentEvent>();

	/// No server here: connecting fails unless a test's own call has connected this client (TestSetConnected).
	public static bool ConnectUsingSettings(string gameVersion)
	{
		if (!connected) Broadcast("OnFailedToConnectToPhoton", "no network");
		return connected;
	}

	public static bool JoinRandomRoom()
	{
		if (!connected || room != null) return false;
		if (opponentRoomWaiting)
		{
			opponentRoomWaiting = false;
			room = new Room { Name = "test-room", MaxPlayers = 2, PlayerCount = 2 };
			otherPlayer = new PhotonPlayer(1, true);
			isMasterClient = false;
			Broadcast("OnJoinedRoom");
		}
		else Broadcast("OnPhotonRandomJoinFailed", new object[] { (short)32760, "no match found" });
		return true;
	}

	public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
	{
		if (!connected || room != null) return false;
		room = new Room { Name = roomName ?? "room", MaxPlayers = roomOptions != null ? roomOptions.MaxPlayers : (byte)0, PlayerCount = 1 };
		isMasterClient = true;
		Broadcast("OnCreatedRoom");
		Broadcast("OnJoinedRoom");
		return true;
	}

	public static bool RaiseEvent(byte eventCode, object eventContent, bool sendReliable, RaiseEventOptions options)
	{
		if (room == null) return false;
		SentEvents.Add(new PhotonSentEvent { Code = eventCode, Content = eventContent });
		return true;
	}

	/// Test hook: the other player has created a room, so this client's next JoinRandomRoom joins it as the client.
	public static void TestOpponentCreatesRoom() => opponentRoomWaiting = true;

	/// Test hook: the other player joins this client's room.
	public static void TestOpponentJoins()
	{
		if (room == null || otherPlayer != null) return;
		otherPlayer = new PhotonPlayer(2, false);
		room.PlayerCount = 2;
		Broadcast("OnPhotonPlayerConnected", otherPlayer);
	}

	/// Test hook: the other player raises an event that reaches this client.
	public static void TestOpponentSends(byte eventCode, object content)
	{
		if (room == null || otherPlayer == null) return;
		OnEventCall?.Invoke(eventCode, content, otherPlayer.ID);
	}

	/// Test hook: the other player leaves the room; this client becomes its master.
	public static void TestOpponentLeaves()
	{
		if (room == null || otherPlayer == null) return;
		PhotonPlayer left = otherPlayer;
		otherPlayer = null;
		room.PlayerCount = 1;
		isMasterClient = true;
		Broadcast("OnPhotonPlayerDisconnected", left);
	}

	/// Photon calls its callbacks by name on every active object, as Unity's SendMessage.
	static void Broadcast(string callback, object arg = null)
	{
		foreach (UnityEngine.GameObject go in UnityEngine.Object.FindObjectsOfType(typeof(UnityEngine.GameObject)))
			go.SendMessage(callback, arg);
	}

	public static void TestSetConnected(bool connected, bool isMasterClient)
	{
		PhotonNetwork.connected = connected;
		PhotonNetwork.isMasterClient = connected && isMasterClient;
		lobby = connected ? new TypedLobby() : null;
	}
}
