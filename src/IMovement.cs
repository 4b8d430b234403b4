using UnityEngine;

/// <summary>
/// Moves the player: Move along a direction, MoveTo towards a point.
/// </summary>
public interface IMovement
{
	void Move(Vector3 pos);
	void MoveTo(Vector3 pos);
}
