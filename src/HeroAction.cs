using UnityEngine;

/// <summary>
/// Empty component; it holds no logic.
/// </summary>
public class HeroAction : MonoBehaviour {

	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
