using UnityEngine;
using System.Collections;

public class Mill : MonoBehaviour
{
    [SerializeField] private float millSpeed;

    private WaitForSeconds wait = new WaitForSeconds(0.1f);

    private IEnumerator Start()
    {
        while (true)
        {
            transform.Rotate(new Vector3(0, 0, millSpeed * Time.deltaTime));

            yield return wait;
        }
    }
}
