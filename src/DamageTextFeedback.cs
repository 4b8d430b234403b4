/*
 * Shows a floating damage text that can be retired on a timer: BeginDeactivateSelf waits the given
 * seconds, FadeOut fades the Text to transparent over fadeoutTime, and DeactivateSelf then
 * disables the GameObject instead of destroying it.
 */
using UnityEngine;
using UnityEngine.UI;

public class DamageTextFeedback : MonoBehaviour
{
    [SerializeField]
    private Text textUI;

    [SerializeField]
    private Canvas canvas;

    [SerializeField]
    private float fadeoutTime = 0.5f;

    public Text TextUI
    {
        get
        {
            return textUI;
        }
    }

    public Canvas Canvas
    {
        get
        {
            return canvas;
        }
    }

    public void BeginDeactivateSelf(float time)
    {
        // Invoke works by method name, so renaming FadeOut without updating this string stops the
        // fade from ever running.
        Invoke("FadeOut",time);
    }

    private void FadeOut()
    {
        textUI.CrossFadeAlpha(0, fadeoutTime, true);
        // Deactivation is scheduled for the same duration as the fade, so the object turns off
        // just as the text reaches zero alpha.
        Invoke("DeactivateSelf", fadeoutTime);
    }

    private void DeactivateSelf()
    {
        gameObject.SetActive(false);
    }
}
