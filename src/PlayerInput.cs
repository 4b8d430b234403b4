/*
 * While input is allowed, each frame turns a first-touch tap or a left click into a raycast target
 * for PlayerMovement.MoveTo. Joystick or WASD input becomes a direction for Move. The sources are
 * checked independently, so more than one can act in the same frame.
 */
using UnityEngine;

[RequireComponent(typeof(PlayerMovement))]
public class PlayerInput : MonoBehaviour {

     [SerializeField] private VirtualJoystick joystick;
     private IMovement movement;

     private bool canInput = true;

	 void Start() {
             movement = GetComponent<PlayerMovement>();
	 }
	
	 void Update() {
          if(canInput) {
                if(Input.touchCount > 0) {
                     if(Input.GetTouch(0).phase == TouchPhase.Began) {
                          RaycastHit hit;
                          Ray ray = Camera.main.ScreenPointToRay(Input.GetTouch(0).position);

                          if(Physics.Raycast(ray, out hit)) {
                              if (hit.collider != null) {
                                  movement.MoveTo(hit.point);
                              }
                          }
                     }
                }

                if(joystick.inputDir.magnitude != 0) {
                    movement.Move(joystick.inputDir);
                }

                // Only the four letter keys open this branch, and the axes then supply the
                // direction values.
                if(Input.GetKey("a") || Input.GetKey("w") || Input.GetKey("s") || Input.GetKey("d")) {
                    Vector3 dir = new Vector3(Input.GetAxis("Horizontal"), 0, Input.GetAxis("Vertical"));
                    movement.Move(dir);
                }

              if (Input.GetMouseButtonDown(0))
              {
                  RaycastHit hit;
                  Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

                  if (Physics.Raycast(ray, out hit))
                  {
                      if (hit.collider != null)
                      {
                          movement.MoveTo(hit.point);
                      }
                  }
              }
          }
	 }

	 /// <summary>
	 /// Called by name through BroadcastMessage from PlayerTeleport, which passes false while a
	 /// teleport runs and true afterwards.
	 /// </summary>
	 private void Teleporting(bool allowInput) {
	 	 canInput = allowInput;
	 }
}
