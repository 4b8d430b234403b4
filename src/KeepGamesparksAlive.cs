using UnityEngine;

/// <summary>
/// Simply destroys gamesparks connection if it is a copy
/// </summary>
public class KeepGamesparksAlive : MonoBehaviour
{
    /// <summary>
    /// When more than one copy exists, only the one FindObjectOfType returns is kept, and every
    /// other copy destroys its whole game object.
    /// </summary>
    private void OnEnable()
    {
        if (FindObjectOfType<KeepGamesparksAlive>() != this)
        {
            Destroy(gameObject);
        }
    }
}
