/*
 * Every time the object is enabled, iTween punches its scale by 0.5 for 0.5 seconds.
 */
using UnityEngine;

public class AnimateTweenUI : MonoBehaviour
{
    void OnEnable()
    {
        iTween.PunchScale(gameObject, iTween.Hash("amount", new Vector3(0.5f, 0.5f, 0.5f), "time", 0.5f));
    }
}
