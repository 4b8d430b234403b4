/*
 * Shows an emoji picked from a pop-up box over the local player and sends its index by Photon RPC
 * to the other clients, which show the same emoji on the opponent side. The box fades in, then
 * fades out after three seconds or on a second toggle, and each shown emoji scales in and shrinks
 * away after two seconds.
 */
using System.Collections;
using UnityEngine;

public class EmojiHandler : Photon.MonoBehaviour
{
    [SerializeField]
    private GameObject emojiBox;

    [SerializeField]
    private UIButton[] btnEmojis;

    [SerializeField]
    private GameObject playerEmoji;

    [SerializeField]
    private UISprite spritePlayerEmoji;

    [SerializeField]
    private GameObject opponentEmoji;

    [SerializeField]
    private UISprite spriteOpponentEmoji;

    [SerializeField]
    private string[] emojiSpriteNames;

    [SerializeField]
    private AudioClip emojiSound;

    private UISprite currentSprite;

    private bool isOpen = false;
    // Use this for initialization
    void Start()
    {
        for (int i = 0; i < btnEmojis.Length; i++)
        {
            // The handler is bound by method name with the button's index as its argument, so each
            // button sends its own emoji index.
            EventDelegate ed = new EventDelegate(this, "OnClickEmoji");
            ed.parameters[0].value = i;
            EventDelegate.Add(btnEmojis[i].onClick, ed);
        }
    }

    public void ShowEmojiBox()
    {
        if (!emojiBox.activeSelf)
        {
            emojiBox.SetActive(true);
        }

        // isOpen tracks the fade, not activity: the box stays active and is hidden only by alpha.
        if (isOpen)
        {
            CancelInvoke("HideEmojiBox");
            HideEmojiBox();
        }
        else
        {
            TweenAlpha.Begin(emojiBox, 0.3f, 1f, 0f);
            Invoke("HideEmojiBox", 3f);
        }

        isOpen = !isOpen;
    }

    private void HideEmojiBox()
    {
        TweenAlpha.Begin(emojiBox, 0.3f, 0f, 0f);
    }

    private void OnClickEmoji(int _emojiIndex)
    {
        CancelInvoke("HideEmojiBox");
        HideEmojiBox();

        ShowEmoji(playerEmoji, spritePlayerEmoji, _emojiIndex, true);

        ShowEmojiToOpponent(_emojiIndex);
    }

    private void ShowEmojiToOpponent(int _emojiIndex)
    {
        photonView.RPC("RpcShowEmojiToOpponent", PhotonTargets.Others, _emojiIndex);
    }

    [PunRPC]
    public void RpcShowEmojiToOpponent(int _emojiIndex)
    {
        // Indices from the network are checked against the sprite list before use.
        if (emojiSpriteNames == null || _emojiIndex < 0 || _emojiIndex >= emojiSpriteNames.Length)
            return;
        ShowEmoji(opponentEmoji, spriteOpponentEmoji, _emojiIndex, false);
    }

    private void ShowEmoji(GameObject _emoji, UISprite _sprite, int _emojiIndex, bool _isPlayer)
    {
        // Cancelling the pending hide lets a repeated emoji stay its full two seconds.
        if (_isPlayer)
        {
            CancelInvoke("HidePlayerEmoji");
        }
        else
        {
            CancelInvoke("HideOpponentEmoji");
        }

        _emoji.transform.localScale = Vector3.zero;
        _sprite.spriteName = emojiSpriteNames[_emojiIndex];
        _emoji.SetActive(true);
        TweenScale.Begin(_emoji, 0.1f, Vector3.one).method = UITweener.Method.EaseInOut;

        SoundManager.Instance.PlaySound(emojiSound, 2f);

        currentSprite = _sprite;
        StartCoroutine(UpdateSpriteAnchor());

        if (_isPlayer)
        {
            Invoke("HidePlayerEmoji", 2f);
        }
        else
        {
            Invoke("HideOpponentEmoji", 2f);
        }
    }

    IEnumerator UpdateSpriteAnchor()
    {
        // Waits past the 0.1 s scale tween before refreshing the anchors of the last shown sprite.
        yield return new WaitForSeconds(.15f);
        currentSprite.UpdateAnchors();
    }

    private void HidePlayerEmoji()
    {
        TweenScale.Begin(playerEmoji, 0.2f, Vector3.zero);
    }

    private void HideOpponentEmoji()
    {
        TweenScale.Begin(opponentEmoji, 0.2f, Vector3.zero);
    }
}
