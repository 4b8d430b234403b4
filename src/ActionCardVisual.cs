/*
 * Drives the NGUI display of one action card. SetVisuals copies a card model's sprite,
 * action-point cost and rarity frame onto the widgets. It then derives the level text and star
 * ranks, switches the legendary particle effect on or off, and anchors the widget to its parent.
 * Awake caches the UIWidget that AnchorToParent needs. Start wires the info button to open the
 * description modal for the model most recently given to SetVisuals, so SetVisuals must run before
 * that button is clicked.
 */
using System;
using UnityEngine;

public class ActionCardVisual : MonoBehaviour
{
    /// <summary>
    /// ShowInfoButton invokes this with the info button's GameObject and false; listeners decide
    /// what to do with them.
    /// </summary>
    public Action<GameObject, bool> OnShowInfoButton;

    [SerializeField] private UISprite cardSprite;
    [SerializeField] private UISprite frameSprite;
    [SerializeField] private UISprite[] rankSprites;
    [SerializeField] private UILabel manaLabel;
    [SerializeField] private UILabel levelLabel;
    [SerializeField] private string _starFullSpriteName = "star_full";
    [SerializeField] private string _starEmptySpriteName = "star_empty";

    [SerializeField] private GameObject particleLegendary;
    [SerializeField] private UIButton btnInfo;

    /// <summary>
    /// Set only by SetVisuals; ShowDescription reads it when the info button is clicked.
    /// </summary>
    public CardModel Card { get; private set; }
    public GameObject InfoIcon { get { return btnInfo.gameObject; } }

    public UILabel ManaLabel { get { return manaLabel; } }

    private GameObject mParticle;

    private UIWidget myWidget;

    #region monobehaviour callbacks

    private void Awake()
    {
        myWidget = gameObject.GetComponent<UIWidget>();
    }

    private void Start()
    {
        EventDelegate.Set(btnInfo.onClick, () =>
        {
            ShowDescription();
        });
    }

    #endregion monobehaviour callbacks

    #region public functions

    /// <summary>
    /// When isGameplay is true, the passed curLevel is ignored and replaced by the level stored in
    /// deck data for this card ID. In that case the widget is also anchored with inset margins
    /// instead of zero values.
    /// </summary>
    public void SetVisuals(CardModel cardModel, bool isGameplay = false, int curLevel = 0)
    {
        Card = cardModel;
        
        cardSprite.spriteName = Card.SpriteName;
        manaLabel.text = Card.apCost.ToString();
        string raritySpriteName = EnumToSprite.RaritySpriteName(Card.rarity);
        // The frame sprite name is "frame_" followed by the rarity's sprite name from
        // EnumToSprite.
        frameSprite.spriteName = String.Concat("frame_", raritySpriteName);
        if (isGameplay)
        {
            curLevel = LocalGameData.DeckData.GetCardLevelById(cardModel.CardID);
        }
        UpdateLevel(curLevel);

        CheckCardParticles();

        AnchorToParent(isGameplay);
    }

    public void UpdateLevel(int curLevel)
    {
        // Levels are stored zero-based, so one is added for display: a stored 9 shows "Level 10"
        // and fills the first star.
        curLevel++;
        levelLabel.text = $"{LocalizationManager.GetKeys(LangKeys.Level)} {curLevel}";

        // Stars fill at displayed levels 10, 20 and 30; for example, displayed level 25 gives
        // full, full, empty. This needs at least three entries in rankSprites.
        rankSprites[0].spriteName = curLevel >= 10 ? _starFullSpriteName : _starEmptySpriteName;
        rankSprites[1].spriteName = curLevel >= 20 ? _starFullSpriteName : _starEmptySpriteName;
        rankSprites[2].spriteName = curLevel >= 30 ? _starFullSpriteName : _starEmptySpriteName;
    }

    public void AnchorToParent(bool isGameplay)
    {
        // In gameplay, fractional anchors keep the card between 0.05 and 0.95 horizontally and
        // between 0.074 and 0.925 vertically within its parent; otherwise every anchor value is 0.
        if (isGameplay)
            myWidget.SetAnchor(transform.parent.gameObject, 0.05f, 0.074f, 0.95f, 0.925f);
        else myWidget.SetAnchor(transform.parent.gameObject, 0, 0, 0, 0);
    }

    public void DeactivateRankVisuals()
    {
        foreach(var sprite in rankSprites)
        {
            sprite.gameObject.SetActive(false);
        }
    }

    private void CheckCardParticles()
    {
        if(Card.rarity == Rarity.Legendary)
        {
            // The particle is instantiated as a child only on first legendary use and is
            // reactivated afterwards. Non-legendary cards hide it instead of destroying it, so a
            // reused visual can switch rarity.
            if(mParticle == null)
            {
                mParticle = NGUITools.AddChild(gameObject, particleLegendary);
            }
            else
            {
                mParticle.SetActive(true);
            }

            // In the blacksmith scene the particle renderers are given sorting order 7.
            if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.Equals(SceneLoader.sceneBlacksmith))
            {
                ChangeParticlesSortingOrder(7);
            }
        }
        else
        {
            if (mParticle)
            {
                mParticle.SetActive(false);
            }
        }
    }

    public void ChangeParticlesSortingOrder(int order)
    {
        // Does nothing until a legendary card has created the particle instance.
        if (mParticle == null) return;

        //get all particle groups
        ParticleSystemRenderer[] renderers = mParticle.GetComponentsInChildren<ParticleSystemRenderer>();

        //set ordering
        foreach (ParticleSystemRenderer rend in renderers)
        {
            rend.sortingOrder = order;
        }
    }

    #endregion public functions

    #region private functions

    /// <summary>
    /// Public despite its region, and does nothing while no listener is attached.
    /// </summary>
    public void ShowInfoButton()
    {
        if(OnShowInfoButton != null)
            OnShowInfoButton.Invoke(btnInfo.gameObject, false);
    }

    private void ShowDescription()
    {
        Modals.ShowCardDescription(Card);
    }
   
    #endregion
}
