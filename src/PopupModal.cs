/*
 * Drives one reusable modal dialog that is set up for a single use by calling one of its setup
 * methods, such as Warning, Payment, Question or Tutorial. Each setup method fills the labels,
 * stores up to two actions in callback1 and callback2, and binds the buttons with
 * EventDelegate.Set, which replaces whatever an earlier setup bound. A click runs ConfirmCallback1
 * or ConfirmCallback2, which plays a sound, asks the modal to close and then runs the stored
 * action. Payment puts CheckPayment in front of the positive action so the balance is tested
 * first. CanBlockClose stops every close path here: Escape, the close button and the confirm
 * handlers.
 */
using System;
using UnityEngine;
using com.zaltelio.standards;

public class PopupModal : MonoBehaviour, IClosable
{
    [SerializeField] private AudioClip confirmSound;
    [SerializeField] private AudioClip clickSound;

    [SerializeField] private UILabel bodyText;
    [SerializeField] private UILabel posBtnText;
    [SerializeField] private UILabel negBtnText;
    [SerializeField] private UILabel diamondCostText;
    [SerializeField] private GameObject[] diamondGOs;
    [SerializeField] private UILabel goldCostText;
    [SerializeField] private GameObject[] goldGOs;

    [SerializeField] private UIButton posBtn;
    [SerializeField] private UIButton negBtn;
    [SerializeField] private UIButton closeBtn;

    [SerializeField] private UISprite kingSprite;

    /// <summary>
    /// Action run by the positive button; most setup methods fall back to ClosePopup when given
    /// null.
    /// </summary>
    private Action callback1;
    /// <summary>
    /// Action run by the negative button, set by Payment, CoinVideo, Question and Rate.
    /// </summary>
    private Action callback2;
    /// <summary>
    /// When true, ClosePopup returns without closing, yet ConfirmCallback1 and ConfirmCallback2
    /// still run their stored actions afterwards.
    /// </summary>
    public bool CanBlockClose { get; set; }

    public void ClosePopup()
    {
        if (CanBlockClose)
        {
            return;
        }
        Modals.ClosePopup(gameObject);
    }

    private void Start()
    {
        // The close button is optional; Unity's object bool check skips the binding when it is not
        // assigned.
        if (closeBtn)
        {
            EventDelegate.Set(closeBtn.onClick, ClosePopup);
        }        
    }

    private void Update()
    {
        // Escape closes the modal unless the tutorial has started, so tutorial dialogs cannot be
        // dismissed from the keyboard.
        if (!Input.GetKeyDown(KeyCode.Escape) || Singleton<Modals>.Instance.HasInitTutorial)
        {
            return;
        }
        ClosePopup();
    }

    public void SetTexts(string newBodyText, string newBtnText)
    {
        bodyText.text = newBodyText;
        posBtnText.text = newBtnText;
    }

    public void SetBodyText(string newBodyText)
    {
        bodyText.text = newBodyText;
    }

    public string GetBodyText()
    {
        return bodyText.text;
    }

    public void ToggleButton(bool enabled)
    {
        UIUtils.SetButtonChildrenStates(posBtn, enabled, false);
    }

    public void DeactivateButtons()
    {
        posBtn.gameObject.SetActive(false);
    }

    public void Warning(Action confirmCallback, string bodyText, string posBtnText)
    {
        this.bodyText.text = bodyText;
        this.posBtnText.text = posBtnText;

        // Null falls back to ClosePopup, so the button still has an action to run after the sound
        // and close.
        callback1 = confirmCallback ?? ClosePopup;

        EventDelegate.Set(posBtn.onClick, delegate
        {
            ConfirmCallback1(false);
        });
    }

    public void Payment(int cost, Currency currency, Action confirmCallback, string bodyText, string posBtnText, string negBtnText)
    {
        this.bodyText.text = bodyText;
        this.posBtnText.text = posBtnText;
        this.negBtnText.text = negBtnText;

        // Only the icons of the chosen currency stay active; for Diamond every gold object is
        // hidden and every diamond object is shown.
        for (int i = 0; i < goldGOs.Length; i++)
        {
            goldGOs[i].SetActive(currency == Currency.Gold);
        }

        for (int i = 0; i < diamondGOs.Length; i++)
        {
            diamondGOs[i].SetActive(currency == Currency.Diamond);
        }

        // The label of the other currency is blanked, e.g. a cost of 50 in Gold gives gold text
        // "50" and empty diamond text.
        goldCostText.text = currency == Currency.Gold ? cost.ToString() : string.Empty;
        diamondCostText.text = currency == Currency.Diamond ? cost.ToString() : string.Empty;

        callback1 = confirmCallback;

        // The delegate finds CheckPayment by its name, so renaming that method breaks the button;
        // parameters 0 and 1 are filled as cost then currency to match its signature.
        EventDelegate eventDelegate = new EventDelegate(this, "CheckPayment");
        eventDelegate.parameters[0].value = cost;
        eventDelegate.parameters[1].value = currency;

        EventDelegate.Set(posBtn.onClick, eventDelegate);

        EventDelegate.Set(negBtn.onClick, delegate
        {
            ConfirmCallback2();
        });

        // Set after the binding, which still works because the lambda reads callback2 only at
        // click time; here the negative button just closes.
        callback2 = ClosePopup;
    }

    private void CheckPayment(int cost, Currency currency)
    {
        // A balance equal to the cost passes; e.g. 40 gold against a cost of 50 closes this modal
        // and opens the no-money popup instead of confirming. Any other currency skips the check.
        if (currency == Currency.Gold)
        {
            if (LocalGameData.CurrencyData.Gold < cost)
            {
                ClosePopup();
                Modals.ShowNoMoneyPopup(LangKeys.NoGold, LangKeys.Ok, LangKeys.Shop);
                return;
            }
        }
        else if (currency == Currency.Diamond)
        {
            if (LocalGameData.CurrencyData.Diamond < cost)
            {
                ClosePopup();
                Modals.ShowNoMoneyPopup(LangKeys.NoDiamond, LangKeys.Ok, LangKeys.Shop);
                return;
            }
        }

        ConfirmCallback1(true);
    }

    public void NoMoney(string bodyText, string posBtnText, string storeBtnText)
    {
        this.bodyText.text = bodyText;
        this.posBtnText.text = posBtnText;
        this.negBtnText.text = storeBtnText;

        EventDelegate.Set(posBtn.onClick, delegate
        {
            ConfirmCallback1(false);
        });

        callback1 = ClosePopup;
        
        // Here the negative button leads to the store rather than to a stored action: it opens the
        // store popup and then closes this modal.
        EventDelegate.Set(negBtn.onClick, delegate
        {
            Modals.ShowStorePopup(true);

            ClosePopup();
        });
    }

    public void CoinVideo(int coinCost, Currency currency, Action videoCallback, Action coinCallback, string bodyText)
    {
        this.bodyText.text = bodyText;
        // In this layout the negative button shows the coin price, while the positive button runs
        // videoCallback.
        this.negBtnText.text = coinCost.ToString();

        for (int i = 0; i < goldGOs.Length; i++)
        {
            goldGOs[i].SetActive(currency == Currency.Gold);
        }

        for (int i = 0; i < diamondGOs.Length; i++)
        {
            diamondGOs[i].SetActive(currency == Currency.Diamond);
        }

        callback1 = videoCallback ?? ClosePopup;
        callback2 = coinCallback ?? ClosePopup;

        EventDelegate.Set(posBtn.onClick, delegate
        {
            ConfirmCallback1(false);
        });

        EventDelegate.Set(negBtn.onClick, delegate
        {
            ConfirmCallback2();
        });
    }

    public void Question(Action posCallback, Action negCallback, string bodyText, string posBtnText, string negBtnText)
    {
        this.bodyText.text = bodyText;
        this.posBtnText.text = posBtnText;
        this.negBtnText.text = negBtnText;

        callback1 = posCallback ?? ClosePopup;
        callback2 = negCallback ?? ClosePopup;

        EventDelegate.Set(posBtn.onClick, delegate
        {
            ConfirmCallback1(false);
        });

        EventDelegate.Set(negBtn.onClick, delegate
        {
            ConfirmCallback2();
        });
    }

    public void WatchVideo(Action confirmCallback, int reward)
    {
        goldCostText.text = reward.ToString();

        callback1 = confirmCallback ?? ClosePopup;

        EventDelegate.Set(posBtn.onClick, delegate
        {
            ConfirmCallback1(false);
        });
    }

    public void Tutorial(Action confirmCallback, King kingMood, string bodyText, string posBtnText)
    {
        this.bodyText.text = bodyText;
        this.posBtnText.text = posBtnText;

        // The mood decides which king sprite is shown; GetKingMoodSpriteName also assigns it
        // itself for known moods.
        kingSprite.spriteName = GetKingMoodSpriteName(kingMood);

        callback1 = confirmCallback ?? ClosePopup;

        EventDelegate.Set(posBtn.onClick, delegate
        {
            ConfirmCallback1(false);
        });
    }

    public void Rate(Action confirmCallback)
    {
        kingSprite.spriteName = GetKingMoodSpriteName(King.Happy);

        callback1 = confirmCallback ?? ClosePopup;
        callback2 = ClosePopup;

        EventDelegate.Set(posBtn.onClick, delegate
        {
            ConfirmCallback1(false);
        });

        EventDelegate.Set(negBtn.onClick, ConfirmCallback2);
    }
    
    /// <summary>
    /// Maps a mood to a sprite name; moods other than Happy, Sad and Surprised return the Happy
    /// name without touching the sprite.
    /// </summary>
    private string GetKingMoodSpriteName(King kingMood)
    {
        switch (kingMood)
        {
            case King.Happy:
                var spriteName = "rei2";
                kingSprite.spriteName = spriteName;
                return spriteName;
            case King.Sad:
                spriteName = "rei3";
                kingSprite.spriteName = spriteName;
                return spriteName;
            case King.Surprised:
                spriteName = "rei1";
                kingSprite.spriteName = spriteName;
                return spriteName;
            default:
                return "rei2";
        }
    }

    /// <summary>
    /// Shared handler for the positive button: the confirm sound with argument 2 is played only
    /// after a passed payment check, every other path plays the click sound with argument 1.
    /// </summary>
    private void ConfirmCallback1(bool _confirmPayment)
    {
        if (_confirmPayment)
        {
            Singleton<SoundManager>.Instance.PlaySound(confirmSound, 2f);
        }
        else
        {
            Singleton<SoundManager>.Instance.PlaySound(clickSound, 1f);
        }
        
        // Closing is requested before the stored action, so an action that opens another modal
        // runs after this one has been asked to close.
        ClosePopup();
        callback1();
    }

    private void ConfirmCallback2()
    {
        Singleton<SoundManager>.Instance.PlaySound(clickSound, 1f);
        ClosePopup();
        callback2();
    }
}
