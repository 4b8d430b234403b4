// Stand-in for NGUI's UICamera: the input statics that the player's taps set.
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public static GameObject hoveredObject { get; set; }
	public static RaycastHit lastHit;
	public static Vector3 lastWorldPosition;
}
