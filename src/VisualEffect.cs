/*
 * Plays a one-shot effect. It places the object at a per-team start position, can tween it to a
 * per-team end position, and can shake the screen and play a sound. The object destroys itself
 * after timeToDestroy seconds.
 */
using UnityEngine;

public class VisualEffect : MonoBehaviour
{
    [ContextMenu("Test Effect")]
    public void TestEffect()
    {
        StartEffect(0);
    }

    public bool isLocalStartPosition;
    public Vector3[] startPosition;
    public bool tweenToEnd;
    public float tweenDuration;
    public bool isLocalEndPosition;
    public Vector3[] EndPosition;

    public bool hasShakeScreen;
    public float shakeDuration;
    public float shakeSpeed;
    public float shakeMagnitude;
    public bool shakeAtEnd;

    public bool playSFX;
    public AudioClip sfx;

    public float timeToDestroy = 1;

    /// <summary>
    /// teamID indexes both startPosition and EndPosition, so each array needs an entry for every
    /// team that uses the effect.
    /// </summary>
    public void StartEffect(int teamID)
    {
        if (hasShakeScreen && !shakeAtEnd)
        {
            PerlinShake.instance.PlayShake(shakeDuration, shakeSpeed, shakeMagnitude);
        }
        if (isLocalStartPosition)
        {
            gameObject.transform.localPosition = startPosition[teamID];
        }
        else
        {
            gameObject.transform.position = startPosition[teamID];
        }

        if (tweenToEnd)
        {
            // The last argument is the inverse of isLocalEndPosition, so the end point is taken in
            // world space unless it is marked local.
            TweenPosition.Begin(gameObject, tweenDuration, EndPosition[teamID], !isLocalEndPosition);
        }

        if (playSFX && sfx != null)
        {
            SoundManager.Instance.PlaySound(sfx, 1f);
        }

        // The shake at the end, if any, plays when the object is destroyed, timeToDestroy seconds
        // after the start.
        Invoke("DestroyThis", timeToDestroy);
    }


    void DestroyThis()
    {
        if (hasShakeScreen && shakeAtEnd)
        {
            PerlinShake.instance.PlayShake(shakeDuration, shakeSpeed, shakeMagnitude);
        }

        Destroy(gameObject);
    }

}
