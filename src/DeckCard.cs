/*
 * Represents one card tile on the deck screen. InitCard depends on the widget cached in Awake: it
 * sizes the tile, spawns an ActionCard child from the prefab anchored to fill the tile, and stores
 * the click callback and the rarity's pack sprite names. OnClickSelf plays the click sound, hides
 * the new marker and passes this tile and its ActionCard to the callback. ShowAmount and
 * UpdateAmount drive the copy-count label and the stacked-pack sprite.
 */
using UnityEngine;
using System;

public class DeckCard : MonoBehaviour {

	 public Action<DeckCard, ActionCard> OnClickedCard;

	 [SerializeField] private GameObject actionCardPrefab;
	 [SerializeField] private GameObject amountObj;
	 [SerializeField] private UILabel amountLabel;
	 [SerializeField] private AudioClip clickSound;
	 [SerializeField] private GameObject newText;
	 [SerializeField] private UISprite cardsPackSprite;

	 private string[] cardsVolumeSpriteNames;
	 private UIWidget mWidget;
	 private int _cardID;

	 public int CardID {
	 	get { return _cardID; }
	 	private set {
	 		_cardID = value;
	 		// The object name follows the id with at least two digits, so id 7 gives DeckCard07
	 		// and id 12 gives DeckCard12.
	 		name = "DeckCard" + _cardID.ToString("00");
	 	}
	 }

	 public ActionCard CurrentActionCard { get; private set; }
	 public BoxCollider ThisBoxCollider { get; private set; }
	 public Animator ThisAnimator { get; private set; }
	 public GameObject NewText { get { return newText; } }
     public bool CanShowUse { get { return amountObj.activeSelf; } } 
     public string AmountText { get { return amountLabel.text; } }

	 private void Awake() {
		  ThisBoxCollider = GetComponent<BoxCollider>();
		  ThisAnimator = GetComponent<Animator>();
		  mWidget = GetComponent<UIWidget>();
	 }

	 public void InitCard(int id, int width, int height, Action<DeckCard, ActionCard> callback, string[] cardsVolume) {
	 	 CardID = id;

	 	 mWidget.SetDimensions(width, height);

	 	 GameObject actionCard = NGUITools.AddChild(gameObject, actionCardPrefab);
	 	 actionCard.AddComponent<UIDragScrollView>();

	 	 UIWidget actionCardWidget = actionCard.GetComponent<UIWidget>();
	 	 // Zero offsets on every side make the child fill this widget. Because anchors update only
	 	 // on enable, SetWidgetSize re-anchors the visual after a resize.
	 	 actionCardWidget.SetAnchor(gameObject, 0, 0, 0, 0);
	 	 actionCardWidget.updateAnchors = UIRect.AnchorUpdate.OnEnable;

		 CurrentActionCard = actionCard.GetComponent<ActionCard>();
		 CurrentActionCard.SetVisuals(CachedResources.GetCachedCards()[id]);
		 CurrentActionCard.ToggleCardInteraction(false, false);

		 this.cardsVolumeSpriteNames = cardsVolume;

		 // Assignment replaces any callback set earlier rather than adding another one.
		 OnClickedCard = callback;
	 }

	 public void OnClickSelf() {
	 	SoundManager.Instance.PlaySound(clickSound, 2f);

	 	if(newText.activeSelf) {
	 		newText.SetActive(false);
	 	}

		if(OnClickedCard != null) {
			OnClickedCard(this, CurrentActionCard);
		}
	 }

	 public void SetWidgetSize(Transform _parent = null) {
	 	if(_parent) {
		     mWidget.SetDimensions(_parent.GetComponent<UIWidget>().width, _parent.GetComponent<UIWidget>().height);
	 	}

	 	if(transform.childCount > 0) {
	 	     gameObject.GetComponentInChildren<ActionCardVisual>(true).AnchorToParent(false);
	 	}
	 }

	 public void ShowAmount(bool active) {
	 	 amountObj.SetActive(active);
	 	 cardsPackSprite.gameObject.SetActive(active);
	 }

	 public void UpdateAmount(int amount) {
	 	 amountLabel.text = amount.ToString();
	 	 // A count of 0 or 1 hides the pack sprite, while a count of 3 shows it using the second
	 	 // name in the stored array.
	 	 cardsPackSprite.gameObject.SetActive(amount > 1);

	 	 if(amount > 1) {
	 	    // These amounts are starting from 2, so we must subtract by 2, otherwise we will get an outOfRange Exception
	 	     cardsPackSprite.spriteName = cardsVolumeSpriteNames[amount - 2];
	 	 }
	 }
}
