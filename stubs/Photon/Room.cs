// Stand-in for PUN classic's room and lobby types: RoomInfo, Room, RoomOptions, TypedLobby and their enums.

public enum LobbyType { Default, SqlLobby }

public enum MatchmakingMode { RandomMatching }

public enum DisconnectCause { DisconnectByServerTimeout }

public class TypedLobby
{
	public string Name;
	public LobbyType Type;

	public TypedLobby(string name, LobbyType type)
	{
		Name = name;
		Type = type;
	}
}

public class RoomOptions
{
	public byte MaxPlayers { get; set; }
	public bool IsOpen { get; set; } = true;
	public ExitGames.Client.Photon.Hashtable CustomRoomProperties { get; set; }
	public string[] CustomRoomPropertiesForLobby { get; set; }
}

public class RoomInfo
{
	public string Name { get; internal set; }
	public int PlayerCount { get; internal set; }
	/// <summary>
	/// Setting IsOpen only stores it; PUN's Room.IsOpen setter also sends the change to the server.
	/// </summary>
	public bool IsOpen { get; set; }
	public byte MaxPlayers { get; internal set; }
	public ExitGames.Client.Photon.Hashtable CustomProperties { get; internal set; }
}

public class Room : RoomInfo
{
	internal Room(string name, RoomOptions options)
	{
		options = options ?? new RoomOptions();
		Name = name;
		PlayerCount = 1;
		IsOpen = options.IsOpen;
		MaxPlayers = options.MaxPlayers;
		CustomProperties = new ExitGames.Client.Photon.Hashtable();
		if (options.CustomRoomProperties != null)
			foreach (var pair in options.CustomRoomProperties)
				CustomProperties[pair.Key] = pair.Value;
	}
}
