using UnityEngine;
using System.Collections;

public class Mill : MonoBehaviour
{
    [SerializeField] private float millSpeed;

    private WaitForSeconds wait = new WaitForSeconds(0.1f);

    /// <summary>
    /// Turns millSpeed degrees per second in 0.1 s steps; at 30 that is 3 degrees per step.
    /// </summary>
    private IEnumerator Start()
    {
        while (true)
        {
            // Each step turns by the 0.1 s that the wait lasts, not by one frame.
            transform.Rotate(new Vector3(0, 0, millSpeed * 0.1f));

            yield return wait;
        }
    }
}
