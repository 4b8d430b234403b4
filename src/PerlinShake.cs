/*
 * Shakes an assigned camera by moving its local position along smooth noise for a set time, then
 * puts it back. PlayShake stores duration, speed and magnitude and restarts the Shake coroutine;
 * the static instance points at the last component to run Awake.
 */
using UnityEngine;
using System.Collections;

public class PerlinShake : MonoBehaviour
{
    public static PerlinShake instance;
    public bool test;
    public Camera m_camera;

    public float duration = 0.5f;
    public float speed = 1.0f;
    public float magnitude = 0.1f;

    private bool isShaking;
    private Vector3 originalCamPos;

    public void PlayShake(float newDuration = 0.5f, float newSpeed = 1.0f, float newMagnitude = 0.1f)
    {
        duration = newDuration;
        speed = newSpeed;
        magnitude = newMagnitude;

        // A new shake replaces one that is still running and keeps the position saved before it.
        StopAllCoroutines();
        StartCoroutine("Shake");
    }

    void Awake()
    {
        instance = this;
    }

    IEnumerator Shake()
    {
        float elapsed = 0.0f;

        // isShaking is cleared only when a shake runs to its end, so an interrupted shake leaves
        // it set for the next one.
        if (!isShaking)
            originalCamPos = m_camera.transform.localPosition;
        isShaking = true;


        // A random offset into the noise gives each shake a different path.
        float randomStart = Random.Range(-1000.0f, 1000.0f);
        
        while (elapsed < duration)
        {
            elapsed += Time.deltaTime;          

            float percentComplete = elapsed / duration;         
            // Full strength for the first half, then a linear fade: at 75% done the damper is 0.5,
            // at 100% it is 0.
            float damper = 1.0f - Mathf.Clamp(2.0f * percentComplete - 1.0f, 0.0f, 1.0f);

            // map noise to [-1, 1]
            float alpha = randomStart + speed * percentComplete;
            float x = Util.Noise.GetNoise(alpha, 0, 0) * 2.0f - 1.0f;
            float y = Util.Noise.GetNoise(0, alpha, 0) * 2.0f - 1.0f;

            x *= magnitude * damper;
            y *= magnitude * damper;

            // The x and y are the noise values alone, not added to the saved position; only z is
            // kept.
            m_camera.transform.localPosition = new Vector3(x, y, originalCamPos.z);
            yield return null;
        }

        m_camera.transform.localPosition = originalCamPos;
        isShaking = false;
    }
}
