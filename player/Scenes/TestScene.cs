// The test scene, one of its own that no other scene loads (start it with --scene TestScene): a room of ground with a
// teleport trigger on each edge, the player who walks on it by tap, click, joystick or WASD, the joystick and the camera.
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static partial class Scenes
{
	public const string sceneTest = "TestScene";

	static partial void Test ()
	{
		SceneManager.Register (sceneTest, TestRooms);
		Resources.Register ("TestScene/Room", RoomPrefab);
	}

	static void TestRooms ()
	{
		// Straight down from the height at which 100 pixels are one unit of ground: the screen's centre (640, 360) is the
		// origin, right is +x and up is +z.
		var camera = new GameObject ("Main Camera", typeof (Camera));
		camera.tag = "MainCamera";
		camera.transform.position = new Vector3 (0, 3.6f / (float) System.Math.Tan (System.Math.PI / 6), 0);
		camera.transform.rotation = Quaternion.Euler (90, 0, 0);

		// A 300-pixel joystick at the bottom left; the code reads its pointer from the corner (pivot 0).
		var joystick = Child (new GameObject ("Canvas", typeof (Canvas)), "Joystick", typeof (Image), typeof (VirtualJoystick));
		var rect = (RectTransform) joystick.transform;
		rect.pivot = Vector2.zero;
		rect.sizeDelta = new Vector2 (300, 300);
		rect.position = new Vector3 (50, 50);
		Child (joystick, "Knob", typeof (Image));

		var room = Resources.Load<GameObject> ("TestScene/Room");
		Object.Instantiate (room).name = room.name;

		var player = new GameObject ("Player", typeof (CharacterController), typeof (PlayerMovement), typeof (PlayerInput), typeof (PlayerTeleport));
		player.tag = "Player";
		Set (player.GetComponent<PlayerMovement> (), "speed", 2f);
		Set (player.GetComponent<PlayerInput> (), "joystick", joystick.GetComponent<VirtualJoystick> ());
		Set (player.GetComponent<PlayerTeleport> (), "ground", room);

		new GameObject ("TestScene", typeof (TestScene));
	}

	// A flat ground 4.5 units square with a trigger along each edge, in the order of TeleportTrigger's directions.
	static Object RoomPrefab ()
	{
		var room = new GameObject ("Room", typeof (BoxCollider));
		room.GetComponent<BoxCollider> ().size = new Vector3 (4.5f, 0, 4.5f);
		var edges = new[] { Vector3.forward, Vector3.right, Vector3.forward * -1, Vector3.right * -1 };
		for (int dir = 0; dir < edges.Length; dir++) {
			var trigger = Child (room, "Trigger" + dir, typeof (BoxCollider), typeof (TeleportTrigger));
			trigger.transform.localPosition = edges [dir] * 2.25f + Vector3.up * 0.5f;
			var box = trigger.GetComponent<BoxCollider> ();
			box.isTrigger = true;
			box.size = new Vector3 (edges [dir].x == 0 ? 4.5f : 0.5f, 1, edges [dir].z == 0 ? 4.5f : 0.5f);
			Set (trigger.GetComponent<TeleportTrigger> (), "dir", dir);
		}
		return room;
	}
}
