/*
 * Times out an effect object after it becomes active: on each enable it replays its optional
 * particles and, TimeToDestroy seconds later, destroys the object or, with onlyDisable set as by
 * default, deactivates it for reuse.
 */
using UnityEngine;
using System.Collections;

public class DestroyOnTime : MonoBehaviour
{
    public float TimeToDestroy;

    private Transform parent;

    public ParticleSystem particles;
    public float delayToStopParticle;

    public bool onlyDisable = true;

    void OnEnable()
    {
        if (particles != null)
            particles.Play();

        BeginDestroySelf();
    }

    public void BeginDestroySelf()
    {
        StartCoroutine(DestroySelf());
    }

    IEnumerator DestroySelf()
    {
        yield return new WaitForSeconds(TimeToDestroy);

        if (!onlyDisable)
        {
            Destroy(gameObject);
        }
        else
        {
            if (particles != null)
            {
                // Stopping emission and waiting delayToStopParticle lets live particles finish
                // before the object is hidden.
                particles.Stop();
                yield return new WaitForSeconds(delayToStopParticle);
                gameObject.SetActive(false);
            }
            else
            {
                gameObject.SetActive(false);
            }
        }
    }
}
