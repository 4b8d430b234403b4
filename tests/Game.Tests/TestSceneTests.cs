using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The test scene's jobs: the player walks by tap or click, by joystick or WASD, and through a room's edge to the next
// room. The camera looks down on the ground with 100 pixels to the unit; the screen's centre is the origin.
public class TestSceneTests : IDisposable
{
	readonly string dataDir = Path.Combine (Path.GetTempPath (), "game-tests", Guid.NewGuid ().ToString ("N"));

	public TestSceneTests ()
	{
		Boot.Start (dataDir, null, Scenes.sceneTest);
		Host.Frame ();
	}

	public void Dispose () => Directory.Delete (dataDir, true);

	static Transform Player => Commands.Find ("Player").transform;

	static GameObject[] Rooms => Host.Roots.Where (go => go.name.StartsWith ("Room")).ToArray ();

	[Fact]
	public void ATapOrAClickOnTheGroundWalksThePlayerThereOverTime ()
	{
		Commands.Touch (740, 460);
		Assert.Equal ("Player at (0.05, 0.00, 0.05) facing 45", Commands.Where ("Player"));
		Host.Run (1);
		// It stops within half a unit of the point.
		Assert.InRange (Vector3.Distance (Player.position, new Vector3 (1, 0, 1)), 0.3f, 0.5f);

		Commands.Click (540, 260);
		Host.Run (2);
		Assert.InRange (Vector3.Distance (Player.position, new Vector3 (-1, 0, -1)), 0.3f, 0.5f);
		Assert.Equal (225, Player.rotation.eulerAngles.y, 1);
	}

	[Fact]
	public void TheJoystickAndTheKeysMoveAndTurnThePlayer ()
	{
		Assert.True (Commands.Stick ("Joystick", 150, 0, 0.5f));
		Host.Run (1);
		Assert.Equal ("Player at (1.00, 0.00, 0.00) facing 90", Commands.Where ("Player"));

		Commands.Key ("s", 0.5f);
		Assert.Equal ("Player at (1.00, 0.00, -1.00) facing 180", Commands.Where ("Player"));
	}

	[Fact]
	public void WalkingIntoAnEdgeMakesTheNextRoomThatWayAndLocksInputUntilItArrives ()
	{
		var first = Rooms.Single ();
		Commands.Key ("w", 1);
		var next = Rooms.Single ();
		Assert.True (first == null);
		Assert.Equal (next.transform, Player.parent);
		Assert.InRange (next.transform.position.z, 0.1f, 4.5f);
		Commands.Key ("d", 0.2f);
		Assert.Equal (new Vector3 (0, 0, -1.35f), Player.localPosition);

		Host.Run (0.5f);
		Assert.Equal ("Player at (0.00, 0.00, -1.35) facing 0", Commands.Where ("Player"));
		Assert.Equal (Vector3.zero, next.transform.position);

		// Input is back: the left edge makes a room to the left.
		Commands.Key ("a", 1);
		Host.Run (0.5f);
		Assert.Equal ("Player at (1.35, 0.00, 0.00) facing 270", Commands.Where ("Player"));
		Assert.True (next == null);
	}

	[Fact]
	public void AClickBesideTheGroundLeavesThePlayerWhereItIs ()
	{
		Commands.Click (100, 700);
		Host.Run (1);
		Assert.Equal ("Player at (0.00, 0.00, 0.00) facing 0", Commands.Where ("Player"));
	}
}
