using UnityEngine;

public class GameVersion : MonoBehaviour
{
    /// <summary>
    /// A fixed build number.
    /// </summary>
    private int version = 67;

    public int Version
    {
        get
        {
            return version;
        }
    }

    /// <summary>
    /// Redirects user to the store
    /// </summary>
    public void GoToStore()
    {
        Application.OpenURL(BatlURL.GetStoreURL());
    }
}
