// Stand-in for the GameSparks SDK's GameSparksUnity component: keeps its object across scenes and brings the SDK up.
using GameSparks.Core;
using UnityEngine;

public class GameSparksUnity : MonoBehaviour
{
    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    // On a later frame GS becomes available and GameSparksAvailable(true) is raised, if the backend is online.
    void Start()
    {
        if (!GS.Available)
        {
            GS.Connect();
        }
    }
}
