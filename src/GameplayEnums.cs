using UnityEngine;

/// <summary>
/// It only has empty Unity lifecycle methods.
/// </summary>
public class GameplayEnums : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
