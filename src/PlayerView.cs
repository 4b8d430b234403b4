/*
 * A component whose Start and Update contain no statements.
 */
using UnityEngine;

public class PlayerView : MonoBehaviour {

	 void Start() {
		
	 }
	
	 void Update() {
	 	
	 }
}
