// Stands in for Photon PUN (classic) rooms, players and event options: a room lives only in this process; the other
// player in it is played by a test's own calls (PhotonNetwork.TestOpponent*).
public class RoomOptions
{
	public byte MaxPlayers;
}

public class RaiseEventOptions
{
	public static readonly RaiseEventOptions Default = new RaiseEventOptions();
}

public class PhotonPlayer
{
	public int ID;
	public bool IsMasterClient;

	public PhotonPlayer(int id, bool isMasterClient)
	{
		ID = id;
		IsMasterClient = isMasterClient;
	}
}

public class Room
{
	public string Name;
	public byte MaxPlayers;
	public int PlayerCount;
}

/// One event raised by this client (PhotonNetwork.SentEvents), for a test playing the other player to read.
public class PhotonSentEvent
{
	public byte Code;
	public object Content;
}
