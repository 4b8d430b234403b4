/*
 * Animates a level-up indicator. Start anchors it to its parent, ping-pongs the border's alpha
 * toward 0.3 over one-second legs, and starts a coroutine that scrolls the arrow texture. The
 * coroutine object is kept, so OnEnable can restart it when the object is re-enabled. On the first
 * enable it is still null, so Start is what launches it the first time.
 */
using System.Collections;
using UnityEngine;

public class CardLevelUpView : MonoBehaviour
{
    [SerializeField] private UISprite borderSprite;

    [SerializeField] private UITexture arrowTexture;

    private IEnumerator animationCoroutine;

    private void OnEnable()
    {
        if (animationCoroutine != null)
        {
            StartCoroutine(animationCoroutine);
        }
    }

    private void Start()
    {
        GetComponent<UIWidget>().SetAnchor(transform.parent);
        var tween = TweenAlpha.Begin(borderSprite.gameObject, 1, 0.3f, 0);
        tween.style = UITweener.Style.PingPong;

        animationCoroutine = ArrowAnimCoroutine();
        StartCoroutine(animationCoroutine);
    }

    IEnumerator ArrowAnimCoroutine()
    {
        while (true)
        {
            Rect newRect = arrowTexture.uvRect;
            // The UV moves 0.01 every 0.05 s, which is 0.2 per second. After dropping below -1
            // (about 5 s), it wraps back to 0.
            newRect.y = newRect.y - 0.01f;
            if (newRect.y < -1)
            {
                newRect.y = 0;
            }
            arrowTexture.uvRect = newRect;

            yield return new WaitForSeconds(0.05f);
        }
    }
}
