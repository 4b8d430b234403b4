/*
 * Sets Application.targetFrameRate on Start from the inspector field, which defaults to 60.
 */
using UnityEngine;

public class FramerateLock : MonoBehaviour
{
	public int framerate = 60;

    void Start()
    {
        Application.targetFrameRate = framerate;
    }
}
