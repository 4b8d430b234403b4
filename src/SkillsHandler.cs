using UnityEngine;

/// <summary>
/// It only has empty Unity lifecycle methods.
/// </summary>
public class SkillsHandler : MonoBehaviour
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
