/*
 * Moves the player in two ways. Move steps the CharacterController along a direction scaled by
 * speed. MoveTo sets a ground-level target, and Update slides toward it until within 0.5 units.
 */
using UnityEngine;

[RequireComponent(typeof(CharacterController))]
public class PlayerMovement : MonoBehaviour, IMovement {

     [SerializeField] private float speed;

     private CharacterController controller;
     private Vector3 moveVector;
     private float distanceLeft;

	 void Start() {
         controller = GetComponent<CharacterController>();
	 }
	
	 void Update() {
	 	 // Move-to-point runs until within 0.5 units of the target; distanceLeft holds the distance
	 	 // left.
	 	 if(distanceLeft > 0.5f) {
	         // The distance is measured before the step, so the loop stops on the frame after the
	         // player gets within 0.5 units.
	         distanceLeft = Vector3.Distance(moveVector, transform.position);
	         // MoveTowards never overshoots, and it moves the transform directly rather than
	         // through the CharacterController.
	         transform.position = Vector3.MoveTowards(transform.position, moveVector, speed * Time.deltaTime);
          }
	 }

     public void Move(Vector3 pos) {

		 moveVector = pos;
		 moveVector *= speed;

		  if (moveVector != Vector3.zero) {
		 	  transform.rotation = Quaternion.LookRotation(moveVector);
	 	  }

	 	 controller.Move(moveVector * Time.deltaTime);
     }

     public void MoveTo(Vector3 pos) {
     	 pos.y = 0f;
		 moveVector = pos;
         distanceLeft = Vector3.Distance(pos, transform.position);
         transform.LookAt(pos);
     }
}
