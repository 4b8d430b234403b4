/*
 * Shows one text tooltip near a given point and hides it when a touch ends, with a flag that
 * decides whether that touch release may close it.
 */
using UnityEngine;

public class PopupTooltip : MonoBehaviour
{
    [SerializeField] private Transform tooltip;
    [SerializeField] private UILabel descriptionLabel;
    [SerializeField] private UIWidget boxWidget;

    /// <summary>
    /// True from enabling until the first ShowTooltip, so the first text after opening can be
    /// closed by the very next release.
    /// </summary>
    private bool _hasEnabled;
    private bool _canClose;

    public string DescriptionText { get { return descriptionLabel.text; } }

    private void OnEnable()
    {
        _hasEnabled = true;
    }

    private void Update()
    {
        if (Input.touchCount > 0)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Ended)
            {
                OnInputUp();
            }
        }
    }

    public void ShowTooltip(string text, Vector3 pos)
    {
        // Skip same text
        if (text.Equals(descriptionLabel.text))
        {
            // Asking again for the text already shown only arms closing.
            _canClose = true;
            return;
        }

        descriptionLabel.text = text;

        // Position Edit
        var position = tooltip.InverseTransformVector(pos);
        // The tooltip is placed 50 units below the point.
        position.y -= 50f;
        tooltip.localPosition = position;

        // Label Position Edit
        var labelPosition = descriptionLabel.transform.localPosition;
        // Near either side the label is shifted 150 units back toward the centre, e.g. a tooltip
        // at x 350 puts the label at -150.
        if (tooltip.localPosition.x > 300f)
        {
            labelPosition.x = -150f;
        }
        else if (tooltip.localPosition.x < -300f)
        {
            labelPosition.x = 150f;
        }
        else
        {
            labelPosition.x = 0f;
        }

        descriptionLabel.transform.localPosition = labelPosition;

        // Box Widget Edit
        boxWidget.UpdateAnchors();

        if (_hasEnabled)
        {
            _hasEnabled = false;
            _canClose = true;
        }
        else
        {
            // When the text changes while already open, the next release is ignored, because
            // OnInputUp only arms closing then; the release after that closes it.
            _canClose = false;
        }
    }

    private void OnInputUp()
    {
        if (_canClose)
        {
            descriptionLabel.text = string.Empty;
            NGUITools.SetActive(gameObject, false);
        }

        _canClose = true;
    }
}
