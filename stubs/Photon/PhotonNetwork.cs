// Stand-in for PUN classic's PhotonNetwork: one local client, offline; connect, lobbies, rooms it is alone in, Instantiate; callbacks by name on a later frame.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;

public static class PhotonNetwork
{
	enum State { Disconnected, Connecting, Master, Lobby, Joining, Room, Leaving }

	static State state;
	static int epoch;                     // bumped by Disconnect and Reset: answers still queued from before are dropped
	static PhotonPlayer localPlayer;
	static int lastViewId;
	static readonly List<GameObject> instantiated = new List<GameObject>();
	static bool online;

	[ModuleInitializer]
	internal static void Init()
	{
		Clear();
		Host.Resetting += Clear;
	}

	static void Clear()
	{
		epoch++;
		state = State.Disconnected;
		room = null;
		lobby = null;
		autoJoinLobby = true;
		autoCleanUpPlayerObjects = true;
		localPlayer = new PhotonPlayer(1);
		lastViewId = 0;
		instantiated.Clear();
		online = true;
	}

	// Test hook, the device's network: false drops the connection and fails each connect a second later; true lets
	// the next connect through.
	public static bool Online
	{
		get { return online; }
		set
		{
			online = value;
			if (!value)
				Disconnect();
		}
	}

	public static bool connected { get { return state != State.Disconnected && state != State.Connecting; } }
	public static bool inRoom { get { return state == State.Room; } }
	public static bool insideLobby { get { return state == State.Lobby; } }
	public static bool isMasterClient { get { return true; } }   // the only client there is
	public static bool autoJoinLobby { get; set; }
	public static bool autoCleanUpPlayerObjects { get; set; }
	public static TypedLobby lobby { get; set; }
	public static Room room { get; private set; }
	public static PhotonPlayer[] otherPlayers { get { return new PhotonPlayer[0]; } }

	public static bool ConnectUsingSettings(string gameVersion)
	{
		if (state != State.Disconnected)
		{
			Debug.LogWarning("ConnectUsingSettings() failed: already connected or connecting.");
			return false;
		}
		state = State.Connecting;
		if (online)
		{
			Later(ReachMaster);
			return true;
		}
		// Offline, the failure comes after about one second of frames: with a FrameTime of 0.02,
		// frames starts at 50 and the fail step queues itself again until the count runs out.
		int frames = (int)(1 / Host.FrameTime);
		Action fail = null;
		fail = () =>
		{
			if (--frames > 0)
			{
				Later(fail);
				return;
			}
			state = State.Disconnected;
			Send("OnFailedToConnectToPhoton", DisconnectCause.DisconnectByServerTimeout);
			Send("OnDisconnectedFromPhoton");
		};
		Later(fail);
		return true;
	}

	// Like PUN: with autoJoinLobby the client goes on into the lobby (OnJoinedLobby), else OnConnectedToMaster.
	static void ReachMaster()
	{
		state = State.Master;
		if (!autoJoinLobby)
		{
			Send("OnConnectedToMaster");
			return;
		}
		if (lobby == null)
			lobby = new TypedLobby("", LobbyType.Default);
		state = State.Lobby;
		Send("OnJoinedLobby");
	}

	public static bool JoinLobby(TypedLobby typedLobby)
	{
		if (state != State.Master && state != State.Lobby)
		{
			Debug.LogWarning("JoinLobby() failed: only possible on the master server, not in a room. State: " + state);
			return false;
		}
		lobby = typedLobby ?? new TypedLobby("", LobbyType.Default);
		Later(() =>
		{
			if (state != State.Master && state != State.Lobby)
				return;
			state = State.Lobby;
			Send("OnJoinedLobby");
		});
		return true;
	}

	public static bool LeaveLobby()
	{
		if (state != State.Lobby)
			return false;
		Later(() =>
		{
			if (state != State.Lobby)
				return;
			state = State.Master;
			Send("OnLeftLobby");
		});
		return true;
	}

	public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
	{
		if (state != State.Master && state != State.Lobby)
		{
			Debug.LogError("CreateRoom() failed: the client is not on the master server (or is already joining a room). State: " + state);
			return false;
		}
		state = State.Joining;
		// The typedLobby argument is ignored and the room is always created; PUN answers
		// OnPhotonCreateRoomFailed when a room of that name already exists, which cannot happen
		// with no other client.
		string name = string.IsNullOrEmpty(roomName) ? Guid.NewGuid().ToString() : roomName;
		Later(() =>
		{
			room = new Room(name, roomOptions);
			state = State.Room;
			Send("OnCreatedRoom");
			Send("OnJoinedRoom");
		});
		return true;
	}

	// There is no other client, so no room is ever found: PUN then answers OnPhotonRandomJoinFailed.
	public static bool JoinRandomRoom(ExitGames.Client.Photon.Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers, MatchmakingMode matchingType, TypedLobby typedLobby, string sqlLobbyFilter, string[] expectedUsers = null)
	{
		if (state != State.Master && state != State.Lobby)
		{
			Debug.LogError("JoinRandomRoom() failed: the client is not on the master server (or is already joining a room). State: " + state);
			return false;
		}
		State before = state;
		state = State.Joining;
		Later(() =>
		{
			state = before;
			Send("OnPhotonRandomJoinFailed", (object)new object[] { (short)32760, "No match found" });
		});
		return true;
	}

	public static bool LeaveRoom(bool becomeInactive = true)
	{
		if (state != State.Room)
		{
			Debug.LogWarning("LeaveRoom() ignored: not in a room. State: " + state);
			return false;
		}
		state = State.Leaving;
		Later(() =>
		{
			CleanUpRoom();
			Send("OnLeftRoom");          // still on the way back to the master server here: JoinLobby fails, as in PUN
			state = State.Master;
			if (autoJoinLobby)
				Later(() =>
				{
					if (state != State.Master)
						return;
					state = State.Lobby;
					Send("OnJoinedLobby");
				});
			else
				Send("OnConnectedToMaster");
		});
		return true;
	}

	// Only a test calls this: it stands for the connection dropping (OnConnectionFail, then OnDisconnectedFromPhoton).
	public static void Disconnect()
	{
		if (state == State.Disconnected)
			return;
		CleanUpRoom();
		state = State.Disconnected;
		epoch++;
		Later(() =>
		{
			Send("OnConnectionFail", DisconnectCause.DisconnectByServerTimeout);
			Send("OnDisconnectedFromPhoton");
		});
	}

	/// <summary>
	/// The argument is ignored: this client stays master and the result is just whether it is in a
	/// room, where PUN would ask the server to move the master role to that player.
	/// </summary>
	public static bool SetMasterClient(PhotonPlayer masterClientPlayer)
	{
		return inRoom;
	}

	/// <summary>
	/// The group argument is ignored here, unlike PUN, which uses it as the object's interest
	/// group.
	/// </summary>
	public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group)
	{
		if (!inRoom)
		{
			Debug.LogError("PhotonNetwork.Instantiate(\"" + prefabName + "\") failed: not in a room.");
			return null;
		}
		var prefab = Resources.Load(prefabName) as GameObject;
		if (prefab == null)
		{
			Debug.LogError("PhotonNetwork.Instantiate(\"" + prefabName + "\") failed: no such GameObject in Resources.");
			return null;
		}
		GameObject copy = UnityEngine.Object.Instantiate(prefab, position, rotation);
		PhotonView view = copy.GetComponent<PhotonView>();
		if (view == null)
			view = copy.AddComponent<PhotonView>();
		view.viewID = localPlayer.ID * 1000 + ++lastViewId;
		instantiated.Add(copy);

		var info = new PhotonMessageInfo(localPlayer);
		foreach (var component in copy.GetComponents<UnityEngine.MonoBehaviour>())
		{
			MethodInfo method = FindCallback(component.GetType(), "OnPhotonInstantiate", 1);
			if (method == null)
				continue;
			try
			{
				method.Invoke(component, method.GetParameters().Length == 1 ? new object[] { info } : null);
			}
			catch (TargetInvocationException e)
			{
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
			}
		}
		return copy;
	}

	static void CleanUpRoom()
	{
		if (room != null && autoCleanUpPlayerObjects)
			foreach (var go in instantiated)
				if (go != null)
					UnityEngine.Object.Destroy(go);
		instantiated.Clear();
		room = null;
	}

	static void Later(Action action)
	{
		int at = epoch;
		Host.Later(() => { if (at == epoch) action(); });
	}

	// Sends a callback by name to every active MonoBehaviour that has a method of that name (any visibility), as PUN's
	// SendMonoMessage does; a method with no parameter also takes a message sent with one.
	static void Send(string message, object argument = null)
	{
		int count = argument == null ? 0 : 1;
		foreach (var component in UnityEngine.Object.FindObjectsOfType<UnityEngine.MonoBehaviour>())
		{
			if (component == null)
				continue;
			MethodInfo method = FindCallback(component.GetType(), message, count);
			if (method == null)
				continue;
			try
			{
				method.Invoke(component, method.GetParameters().Length == 0 ? null : new[] { argument });
			}
			catch (TargetInvocationException e)
			{
				Debug.LogError(e.InnerException.ToString());
			}
		}
	}

	static MethodInfo FindCallback(Type type, string name, int argumentCount)
	{
		MethodInfo fallback = null;
		for (; type != null && type != typeof(UnityEngine.MonoBehaviour); type = type.BaseType)
		{
			foreach (var method in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (method.Name != name)
					continue;
				int n = method.GetParameters().Length;
				if (n == argumentCount)
					return method;
				if (n == 0 && fallback == null)
					fallback = method;
			}
		}
		return fallback;
	}

	internal static bool ArgumentsFit(ParameterInfo[] parameters, object[] args)
	{
		if (parameters.Length != args.Length)
			return false;
		for (int i = 0; i < args.Length; i++)
		{
			Type type = parameters[i].ParameterType;
			if (args[i] == null ? type.IsValueType : !type.IsInstanceOfType(args[i]))
				return false;
		}
		return true;
	}
}
