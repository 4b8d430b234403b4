/*
 * A component whose methods perform no actions.
 */
using UnityEngine;

public class TestScene : MonoBehaviour {

	void Start() {
		
	}
	
	void Update() {
	    	
        if(Input.GetKeyDown(KeyCode.A)) {
            
        }

	}
}
