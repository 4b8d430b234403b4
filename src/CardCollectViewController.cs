/*
 * Runs the collection of forged cards. Start prepares five card slots while the panel is briefly
 * active, caching their ActionCards and binding each click. OnCollectBoosters, also reached
 * through RushForge after paying diamonds to finish early, gets the current forge's cards from the
 * server, stores the new data, resets the forge to idle and opens the panel. CollectAnim grows and
 * opens the pack, deals the cards in reverse order and enables their animators one by one; each
 * click reveals a card, and after the last one the close button appears half a second later.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using com.zaltelio.standards;

public class CardCollectViewController : BlacksmithElement {

	[SerializeField] private GameObject collectPanel;

	/// <summary>
	/// Card slots; Start uses the first five and CollectAnim the first cardsAmount, and slot i
	/// shows actionCards[i].
	/// </summary>
	[SerializeField] private GameObject[] collectCards;
	/// <summary>
	/// Particle prefabs indexed by card rarity value.
	/// </summary>
	[SerializeField] private GameObject[] collectParticles;

	[SerializeField] private ParticleSystem cardPackParticle;
	/// <summary>
	/// Pack 0 is used for three cards or fewer, pack 1 for more.
	/// </summary>
	[SerializeField] private GameObject[] cardPacks;
	[SerializeField] private UISprite[] cardsGlows;

	[SerializeField] private AudioClip openCardPackSound;

	[SerializeField] private UIButton closeCollectButton;

	/// <summary>
	/// Glow colors indexed by card rarity value.
	/// </summary>
	[SerializeField] private Color[] glowColors;

    public UIButton CloseCollectButton { get { return closeCollectButton; } }
	public bool IsCollectOpen { get; private set; }

    /// <summary>
    /// ActionCard of each slot, cached by Start.
    /// </summary>
    private ActionCard[] actionCards = new ActionCard[5];

    private GameObject currentCardPack;

    /// <summary>
    /// Slots clicked in the current collect; reset to 0 after the last one.
    /// </summary>
    private int collectCount;
	private int cardsAmount;

	#region PUBLIC_METHODS

	void Start () {
		EventDelegate.Set(closeCollectButton.onClick, delegate(){
			CloseCollectPanel();
		});

		// The panel is activated during setup so GetComponentInChildren, which skips inactive
		// objects by default, finds the ActionCards, then it is hidden again.
		collectPanel.SetActive(true);
        for (int i = 0; i < 5; i++) {
            GameObject collectCard = collectCards[i];
            ActionCard actionCard = collectCard.GetComponentInChildren<ActionCard>();
            actionCard.ToggleCardInteraction(false, true);
            actionCards[i] = actionCard;
            EventDelegate.Set(collectCard.GetComponent<UIButton>().onClick, delegate () {
                // Each delegate keeps its own collectCard, because collectCard is declared inside
                // the loop body.
                OnClickedCollectCard(collectCard.transform);
            });

            // Animators stay off until CollectAnim enables them in turn.
            collectCard.GetComponent<Animator>().enabled = false;
            collectCard.SetActive(false);
        }

		collectPanel.SetActive(false);
	}

	/// <summary>
	/// On first play the cards come from manager.model.cardsList and forge 0 in the model gets
	/// booster type -1, which UpdateForgeInfos skips. Otherwise the reply replaces balance,
	/// blacksmith and deck data, any legendary card unlocks an achievement, then the forge goes
	/// idle, the panel opens and the IDs join the new-cards list. Loading is closed by
	/// OpenCollectPanel or on error.
	/// </summary>
	public void OnCollectBoosters() {
        Modals.ShowLoadingPopup();

        if (LocalGameData.GeneralData.FirstPlay) {
            manager.model.ForgeList[0] = new Game.Backend.DataModels.BlacksmithData.ForgeData(false, -1, DateTime.UtcNow, true);
            SetForgeIdleStatus();
            OpenCollectPanel(manager.model.cardsList);
        }
        else {
            new LogEventRequest().SetEventKey("COLLECT_FORGE_BOOSTER").SetEventAttribute("forgeIndex", manager.controller.CurForge).Send(delegate (LogEventResponse response) {
                if (!response.HasErrors) {
                    LocalGameData.CurrencyData.FromGSData("balance", response.ScriptData);
                    LocalGameData.BlacksmithData.FromGSData("blacksmith", response.ScriptData);

                    LocalGameData.DeckData.FromGSData("deck", response.ScriptData);

                    // IDs are taken from the cardID field of each entry in the reply's cards list.
                    var cardsIDs = response.ScriptData.GetGSDataList("cards").Select(gs => gs.GetInt("cardID").Value);

                    if (cardsIDs.Any(c => CachedResources.GetCachedCards()[c].rarity == Rarity.Legendary)) {
                        GamePlatform.UnlockAchievement("YOUR_LEGENDARY_ACHIEVEMENT_ID");
                    }

                    SetForgeIdleStatus();
                    OpenCollectPanel(cardsIDs.ToList());
                    StoreNewCards(cardsIDs);
                }
                else {
                    Modals.CloseLoading();
                    Modals.ShowWarning(null, LangKeys.SomethingWrong, LangKeys.Ok);
                }
            });

            if (!LocalGameData.GeneralData.FirstPlay) {
                // Submitted right after the request is sent, with the deck card count held locally
                // at that moment.
                GamePlatform.SubmitScore("YOUR_CARD_LEADERBOARD_ID", LocalGameData.DeckData.TotalCardsList.Length);
            }
        }
    }

    /// <summary>
    /// Finishing early costs diamonds; confirming calls RushForge.
    /// </summary>
    public void OnClickedFinish(int _cost) {
        Modals.ShowPaymentConfirmation(_cost, Currency.Diamond, RushForge, LangKeys.ConfirmPayment, LangKeys.Yes, LangKeys.No);
    }

    /// <summary>
    /// After a successful rush the cards are collected right away through OnCollectBoosters, which
    /// shows loading again.
    /// </summary>
    private void RushForge () {
        Modals.ShowLoadingPopup();
        new LogEventRequest().SetEventKey("RUSH_FORGE").SetEventAttribute("forgeIndex", manager.controller.CurForge).Send(delegate (LogEventResponse response) {
            if (!response.HasErrors) {
                LocalGameData.CurrencyData.FromGSData("balance", response.ScriptData);
                LocalGameData.BlacksmithData.FromGSData("blacksmith", response.ScriptData);

                OnCollectBoosters();
            }
            else {
                Modals.CloseLoading();
                Modals.ShowWarning(null, LangKeys.SomethingWrong, LangKeys.Ok);
            }
        });
    }

    /// <summary>
    /// Sets the current forge back to IDLE and hides its animation, alert and timer label, so
    /// UpdateForgeInfos starts it afresh when a new booster is bought.
    /// </summary>
    private void SetForgeIdleStatus() {
        manager.controller.ForgeObjList[manager.controller.CurForge].CurrentForgeStatus = ForgeObj.ForgeStatus.IDLE;
        manager.view.ForgeAnims[manager.controller.CurForge].SetActive(false);
        manager.view.SmithAlerts[manager.controller.CurForge].SetActive(false);
        manager.view.SmithTimeLabels[manager.controller.CurForge].gameObject.SetActive(false);
    }

    /// <summary>
    /// Appends to the saved list and assigns it back through the setter; duplicate IDs are kept.
    /// </summary>
    private void StoreNewCards(IEnumerable<int> _list) {
        List<int> cardsList = LocalSaveData.LocalData.NewCardsID;
        cardsList.AddRange(_list);
        LocalSaveData.LocalData.NewCardsID = cardsList;
    }

    /// <summary>
    /// Pack choice follows the card count: 3 cards use pack 0, 5 cards use pack 1.
    /// </summary>
    private void OpenCollectPanel(List<int> _gottenCards) {
        Modals.CloseLoading();
        
        IsCollectOpen = true;
		collectPanel.SetActive(true);
        
		cardsAmount = _gottenCards.Count();

		cardPacks[0].SetActive(cardsAmount <= 3);
		cardPacks[1].SetActive(cardsAmount > 3);
		currentCardPack = cardsAmount <= 3 ? cardPacks[0] : cardPacks[1];
		

		StartCoroutine(CollectAnim(_gottenCards));
	}

	/// <summary>
	/// Returns every slot to its clickable start state, then, if the card-upgrade tutorial may
	/// show, calls its Init once for each card below level 29 holding at least its required amount.
	/// </summary>
	private void CloseCollectPanel() {
        IsCollectOpen = false;
		collectPanel.SetActive(false);

		closeCollectButton.gameObject.SetActive(false);
		for (int i = 0; i < collectCards.Length; i++) {
			collectCards[i].GetComponent<UISprite>().enabled = true;
			collectCards[i].GetComponent<BoxCollider>().enabled = true;
			collectCards[i].GetComponent<Animator>().enabled = false;

			collectCards[i].SetActive(false);
		}

        if (LocalSaveData.TutorialData.CanShowTutorialCardUpgrade) {
            for (int i = 0; i < LocalGameData.DeckData.TotalCardsList.Length; i++) {
                var cardData = LocalGameData.DeckData.TotalCardsList[i];
                // The float cast keeps the fraction: 9 of 10 gives 0.9 and fails, 10 of 10 gives
                // 1.0 and passes.
                if (cardData.Level < 29 && (float)cardData.GetUpgradableCardAmount() / cardData.RequiredAmount >= 1) {
                    Singleton<TutorialManager>.Instance.controller.Init(false, false, true);
                }
            }
        }
    }
    
	#endregion

	#region COMMON_METHODS

	/// <summary>
	/// Cards are dealt in reverse: with three cards, slot 0 shows the last ID and slot 2 the first.
	/// </summary>
	private IEnumerator CollectAnim (List<int> _gottenCards) {
		yield return new WaitForSeconds(0.1f);
		currentCardPack.transform.localPosition = Vector3.zero;
		currentCardPack.transform.localScale = Vector3.one;

		iTween.MoveTo(currentCardPack, Vector3.zero, 1);
		iTween.ScaleTo(currentCardPack, new Vector3(1.5f, 1.5f, 1), 1);
		yield return new WaitForSeconds(1);
		Singleton<SoundManager>.Instance.PlaySound(openCardPackSound, 3f);
		currentCardPack.SetActive(false);
		cardPackParticle.Play();

        // spawning cards
		for (int i = 0; i < cardsAmount; i++) {
			GameObject card = collectCards[i];
			card.SetActive(true);
			card.GetComponent<UIWidget>().height = card.transform.parent.GetComponent<UIWidget>().height;
			card.transform.position = Vector3.zero;
			TweenPosition.Begin(card, 0.2f, Vector3.zero).method = UITweener.Method.EaseOut;

			// should be inversed
			int reversedIndex = cardsAmount - 1 - i;

			int cardID = _gottenCards[reversedIndex];
            actionCards[i].SetVisuals(CachedResources.GetCachedCards()[cardID]);
            // Zero x scale keeps the card hidden until the click handler tweens the slot's first
            // child to scale 1.
            actionCards[i].transform.localScale = new Vector3(0f, 1f, 1f);
            // Glow color is chosen by the card's rarity value.
            cardsGlows[i].color = glowColors[(int)actionCards[i].CardVisual.Card.rarity];
		}

		yield return new WaitForSeconds(0.1f);
		// Animators start 0.3 seconds apart.
		for (int i = 0; i < cardsAmount; i++) {
			yield return new WaitForSeconds(0.3f);
			collectCards[i].GetComponent<Animator>().enabled = true;
		}
	}

	/// <summary>
	/// Spawns the rarity's particle in front of the card at z -1 for 2 seconds, plays its sound,
	/// makes the slot unclickable and scales its first child up.
	/// </summary>
	private void OnClickedCollectCard(Transform sender) {
		Vector3 particlePos = sender.position;
		particlePos.z = -1;
        int rarity = (int)sender.GetComponentInChildren<ActionCardVisual>().Card.rarity;

		var particle = GameObject.Instantiate(collectParticles[rarity], particlePos, Quaternion.identity);
		Destroy(particle, 2);

        Singleton<SoundManager>.Instance.PlayCardSounds(rarity, 2);

        sender.GetComponent<UISprite>().enabled = false;
		sender.GetComponent<BoxCollider>().enabled = false;

        TweenScale.Begin(sender.GetChild(0).gameObject, 0.5f, Vector3.one).method = UITweener.Method.BounceIn;

		collectCount++;

		// Needs one click per dealt card; disabling the slot's collider keeps each slot from
		// counting twice.
		if (collectCount == cardsAmount) {
			StartCoroutine(WaitActivateCloseButton());
		}
	}

	/// <summary>
	/// Resets the counter for the next collect before showing the close button.
	/// </summary>
	private IEnumerator WaitActivateCloseButton () {
		yield return new WaitForSeconds(0.5f);
		collectCount = 0;
		closeCollectButton.gameObject.SetActive(true);
	}

	#endregion
}
