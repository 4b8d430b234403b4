/*
 * Shows the animated versus screen before a match, driven by two MatchFSM events. On pre-match it
 * waits, fills in both players' names, faction icons and colors from TableController, slides the
 * banners in from the screen edges and bounces in the versus graphic. On match start it fades
 * everything out, slides the banners back out and deactivates the container once the fade ends.
 * Single-player matches show the event banner in place of the top player's banner.
 */
using UnityEngine;
using System.Collections;

public class PreMatchPanel : MonoBehaviour {

    [SerializeField] private TableController tableController;
    [SerializeField] private MatchFSM matchFSM;
    [SerializeField] private GameObject prematchPanel;

    [SerializeField] private GameObject container;
    [SerializeField] private UIWidget eventWidget;
    [SerializeField] private UIWidget topPlayerWidget;
    [SerializeField] private UIWidget bottomPlayerWidget;

    [SerializeField] private UILabel topPlayerName;
    [SerializeField] private UILabel bottomPlayerName;
    [SerializeField] private UISprite topPlayerIcon;
    [SerializeField] private UISprite bottomPlayerIcon;

    [SerializeField] private UISprite topFactionColor;
    [SerializeField] private UISprite bottomFactionColor;

    [SerializeField] private GameObject vsContainer;

    [SerializeField] private Color[] factionColors;

    /// <summary>
    /// Set when pre-match starts and read again in FinishPreMatch, so both choose the same top
    /// banner.
    /// </summary>
    private bool isEventMatch;

    private void Awake()
    {
        matchFSM.onPreMatch += StartPreMatch;
        matchFSM.onStartMatch += FinishPreMatch;
    }

    public void StartPreMatch()
    {
        // Unsubscribes itself, so only the first pre-match event triggers the intro. onStartMatch
        // stays subscribed.
        matchFSM.onPreMatch -= StartPreMatch;
        isEventMatch = tableController.IsSinglePlayerMatch;
        StartCoroutine(PreMatchRoutine());
    }

    private IEnumerator PreMatchRoutine()
    {
        yield return new WaitForSeconds(1.5f);
        container.SetActive(true);
        // Resets alpha to 1 because FinishPreMatch fades the same panel to 0.
        prematchPanel.GetComponent<UIPanel>().alpha = 1f;

        SetPlayers();

        yield return new WaitForEndOfFrame();

        // Exactly one of the event and top-player banners is active, and that same one is animated
        // in.
        eventWidget.gameObject.SetActive(isEventMatch);
        topPlayerWidget.gameObject.SetActive(!isEventMatch);
        SetBannersAnimation(isEventMatch ? eventWidget : topPlayerWidget, true, true);
        SetBannersAnimation(bottomPlayerWidget, false, true);

        // The versus graphic stays at zero scale for half a second, then bounces up to full size.
        vsContainer.transform.localScale = Vector3.zero;
        yield return new WaitForSeconds(.5f);
        TweenScale.Begin(vsContainer, 0.5f, Vector3.one).method = UITweener.Method.BounceIn;
    }

    public void SetPlayers()
    {
        // T1 is shown at the bottom and T2 at the top. Only the bottom name falls back to "-" when
        // empty.
        bottomPlayerName.text = string.IsNullOrEmpty(tableController.T1Player.playerName) ? "-" : tableController.T1Player.playerName;

        int t1PlayerFactionID = (int)tableController.T1Player.faction;
        // The faction's integer value indexes both the sprite name table and factionColors, so
        // both must cover every faction value used.
        bottomPlayerIcon.spriteName = BatlURL.factionSpriteNames[t1PlayerFactionID];
        bottomFactionColor.color = factionColors[t1PlayerFactionID];

        topPlayerName.text = tableController.T2Player.playerName;

        // In case the faction come empty
        if(tableController.T2Player.faction < 0)
        {
            // The fallback is written back into T2Player itself, not only used for display.
            tableController.T2Player.faction = Faction.YELLOW;
        }

        int t2PlayerFactionID = (int)tableController.T2Player.faction;

        topPlayerIcon.spriteName = BatlURL.factionSpriteNames[t2PlayerFactionID];

        topFactionColor.color = factionColors[t2PlayerFactionID];
    }

    public void FinishPreMatch()
    {
        // The 1 s fade of the panel ends by calling DisablePanel, which deactivates the container.
        // The versus graphic fades faster, in 0.25 s.
        TweenAlpha.Begin(prematchPanel, 1f, 0f, 0f).AddOnFinished(DisablePanel);

        TweenAlpha.Begin(vsContainer, 0.25f, 0f, 0f);
        SetBannersAnimation(isEventMatch ? eventWidget : topPlayerWidget, true, false);
        SetBannersAnimation(bottomPlayerWidget, false, false);
    }

    public void DisablePanel()
    {
        container.SetActive(false);
    }

    private void SetBannersAnimation(UIWidget widget, bool isRightSide, bool isStart)
    {
        // The current position is taken as the resting place, so a slide-out assumes the banner
        // already sits there.
        Vector3 realPosition = widget.transform.localPosition;
        Vector3 outsidePosition = widget.transform.localPosition;

        // The off-screen point is one widget width away. For example, a right-side banner at x 0
        // with width 400 uses x 400.
        if (isRightSide)
            outsidePosition.x += widget.width;
        else
            outsidePosition.x -= widget.width;

        // Sliding in snaps to the off-screen point and tweens back to the current position;
        // sliding out tweens from the current position to the off-screen point.
        widget.transform.localPosition = isStart ? outsidePosition : realPosition;
        TweenPosition.Begin(widget.gameObject, 0.5f, isStart ? realPosition : outsidePosition, false).method = UITweener.Method.EaseOut;
    }
}
