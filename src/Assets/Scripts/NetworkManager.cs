using UnityEngine;

/// <summary>
///  Photon connection and matchmaking for the PvP duel: joins a random room or creates one and waits for a second player
/// </summary>
public class NetworkManager : MonoBehaviour
{
	public string gameVersion = "1";
	public NetworkGameLogic networkGame;

	bool findingRoom = false;

	void Awake()
	{
		// the town is loaded again: keep the first manager
		if (FindObjectsOfType(typeof(NetworkManager)).Length > 1)
		{
			Destroy(gameObject);
			return;
		}
		DontDestroyOnLoad(gameObject);
		if (networkGame == null)
		{
			networkGame = GetComponentInChildren<NetworkGameLogic>();
		}
	}

	public void Connect()
	{
		if (!PhotonNetwork.connected)
		{
			PhotonNetwork.ConnectUsingSettings(gameVersion);
		}
	}

	public void StartFindRoom()
	{
		findingRoom = true;
		PhotonNetwork.JoinRandomRoom();
	}

	public void StopFindRoom()
	{
		findingRoom = false;
		if (PhotonNetwork.inRoom)
		{
			PhotonNetwork.LeaveRoom();
		}
	}

	void OnPhotonRandomJoinFailed(object[] codeAndMsg)
	{
		if (findingRoom)
		{
			PhotonNetwork.CreateRoom(null, new RoomOptions() { MaxPlayers = 2 }, null);
		}
	}

	void OnJoinedRoom()
	{
		checkRoomFull();
	}

	void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
	{
		checkRoomFull();
	}

	void checkRoomFull()
	{
		if (findingRoom && PhotonNetwork.room.PlayerCount >= 2)
		{
			findingRoom = false;
			networkGame.SendPlayerInfo();
		}
	}
}
