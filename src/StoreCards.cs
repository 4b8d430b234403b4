/*
 * Shows three card offers from the store data. Each offer has its card visual, a gold or diamond
 * price looked up by rarity, and a quantity that grows with player level. While enabled, a
 * coroutine counts down to the next store refresh and, once the interval has passed, requests one
 * refresh whose callback redraws the offers. Clicking an offer opens a card description modal;
 * confirming sends a purchase event, and a successful reply reloads store, deck and balance data,
 * redraws and plays a purchase effect. GetCardSlotProperties loads one slot into instance fields
 * that the drawing and purchase code then read, so it must run first each time.
 */
using System;
using UnityEngine;
using System.Collections;
using Game.Backend.DataModels;
using static Game.Backend.DataModels.StoreData;

public class StoreCards : MonoBehaviour
{
	[SerializeField] UIButton[] productButtons;
	[SerializeField] ActionCard[] actionCards;

	[SerializeField] UILabel[] goldCostLabels;
	[SerializeField] GameObject[] goldIcons;

	[SerializeField] UILabel[] diamondCostLabels;
	[SerializeField] GameObject[] diamondIcons;

	[SerializeField] UILabel[] quantityLabels;
		
	[SerializeField] UILabel subtitleLabel;

    [SerializeField] GameObject[] purchaseParticles;

	/// <summary>
	/// One enumerator is kept across enable cycles, so re-enabling resumes the same countdown loop
	/// instead of starting a second one.
	/// </summary>
	private IEnumerator coroutineUpdateTime;

	void OnEnable(){
		if(coroutineUpdateTime == null)
			coroutineUpdateTime = WaitUpdateTime();

		StartCoroutine(coroutineUpdateTime);
	}

	void OnDisable(){
		StopCoroutine(coroutineUpdateTime);
	}

    // Use this for initialization
	void Start()
    {
		// Indices are fixed at 0 to 2, so this and every per-slot array need at least three
		// entries.
		EventDelegate.Set (productButtons [0].onClick, () => OnClickProduct (0));
		EventDelegate.Set (productButtons [1].onClick, () => OnClickProduct (1));
		EventDelegate.Set (productButtons [2].onClick, () => OnClickProduct (2));

		UpdateProducts ();
    }

	IEnumerator WaitUpdateTime()
	{
		while(true)
		{
			// Time left is refresh time plus interval minus now: refreshed at 10:00 with a 24-hour
			// interval, at 09:30 the next day 30 minutes remain and the label shows 0:30:00.
			TimeSpan timeSpan = LocalGameData.StoreData.StoreRefreshedTime + LocalGameData.MetaData.StoreCardsRefreshInterval - DateTime.UtcNow;

            // if countdown ends
            if (timeSpan.TotalSeconds < 0)
            {
                // hasRefreshed limits each expiry to one request; UpdateProducts clears it when
                // the refresh callback runs.
                if(!hasRefreshed)
                {
                    hasRefreshed = true;
                    Modals.ShowLoadingPopup();
					LocalGameData.StoreData.Refresh(UpdateProducts); // refresh local data
                }

                subtitleLabel.text = LocalizationManager.GetKeys(LangKeys.ShopCardsRefresh) + " 0:00:00";
            }
            else
            {
                // Days are folded into the hours, so a wait of 25h shows as 25:00:00.
                subtitleLabel.text = LocalizationManager.GetKeys(LangKeys.ShopCardsRefresh) + string.Format(" {0:0}:{1:00}:{2:00}", (int)timeSpan.TotalHours, timeSpan.Minutes, timeSpan.Seconds);
            }

            yield return new WaitForSecondsRealtime (1);
		}
	}

    private void UpdateProducts()
    {
        // UpdateProducts is the refresh callback, so it closes the loading popup opened before the
        // refresh.
        Modals.CloseLoading();

        hasRefreshed = false;

        for (int i = 0; i < 3; i++)
        {
            GetCardSlotProperties(i);

            this.actionCards[i].SetVisuals(this.cardModel);
            this.actionCards[i].CardVisual.DeactivateRankVisuals();

            // Only the icon and label of the slot's own currency stay active.
            this.goldIcons[i].SetActive(this.isGoldCost);
            this.goldCostLabels[i].gameObject.SetActive(this.isGoldCost);

            this.diamondIcons[i].SetActive(!this.isGoldCost);
            this.diamondCostLabels[i].gameObject.SetActive(!this.isGoldCost);

            if (this.isGoldCost)
                this.goldCostLabels[i].text = this.purchaseCost.ToString();
            else
                this.diamondCostLabels[i].text = this.purchaseCost.ToString();

            this.quantityLabels[i].text = this.cardsQuantity.ToString();

            // The slot's button follows the slot's active flag.
            UIUtils.SetButtonChildrenStates(this.productButtons[i], this.isActive, false);
        }
    }

    private void GetCardSlotProperties(int i)
    {
        CardSlot slot = LocalGameData.StoreData.CardSlots[i];

        this.cardModel = slot.CardModel;
        this.isActive = slot.IsActive;
        this.isGoldCost = slot.IsGoldCost;
        // Rarity's integer value indexes the cost arrays, so each needs an entry for every rarity.
        this.purchaseCost = this.isGoldCost
            ? LocalGameData.MetaData.CardsStoreGoldCosts[(int)this.cardModel.rarity]
            : LocalGameData.MetaData.CardsStoreDiamondCosts[(int)this.cardModel.rarity];

        int playerLevel = LocalGameData.CurrencyData.PlayerLevel;

        // At player level 7, Common gives 1 + 3 = 4, Rare 1 + 1 = 2, and UltraRare and Legendary
        // give 1; a rarity outside these cases keeps the quantity from the slot read before it.
        switch (this.cardModel.rarity)
        {
            case Rarity.Common:
                this.cardsQuantity = 1 + Mathf.FloorToInt((float)playerLevel / 2);
                break;
            case Rarity.Rare:
                this.cardsQuantity = 1 + Mathf.FloorToInt((float)playerLevel / 5);
                break;
            case Rarity.UltraRare:
                this.cardsQuantity = 1 + Mathf.FloorToInt((float)playerLevel / 10);
                break;
            case Rarity.Legendary:
                this.cardsQuantity = 1 + Mathf.FloorToInt((float)playerLevel / 15);
                break;
        }
    }

    private void OnClickProduct(int i)
    {
        // The slot index is kept for the purchase request, and reloading the slot makes cost and
        // quantity current at click time.
        this.slotIndex = i;

        this.GetCardSlotProperties(i);

		Modals.ShowCardDescription(this.cardModel, BuyCardsRequest, this.isGoldCost, this.purchaseCost);
    }

    private CardModel cardModel;
    private bool hasRefreshed;
    private bool isActive;
    private bool isGoldCost;
    private int slotIndex;
    private int cardsQuantity;
    private int purchaseCost;

    /* Requests */

    private void BuyCardsRequest()
    {
        Modals.ShowLoadingPopup();

        // The server gets the slot index and the quantity that was computed on this client.
        new GameSparks.Api.Requests.LogEventRequest()
            .SetEventKey("PURCHASE_CARDS")
            .SetEventAttribute("slotIndex", this.slotIndex)
            .SetEventAttribute("quantity", this.cardsQuantity)
            .Send((response) =>
            {
                if (!response.HasErrors)
                {
					// The reply's store, deck and balance sections are applied before redrawing.
					LocalGameData.StoreData.FromGSData("store", response.ScriptData);
					LocalGameData.DeckData.FromGSData("deck", response.ScriptData);
					LocalGameData.CurrencyData.FromGSData("balance", response.ScriptData);

                    // The rarity value also chooses the particle prefab and the card sound; it is read
                    // before UpdateProducts sets cardModel to each slot's card in turn.
                    int i = (int)this.cardModel.rarity;
                    this.UpdateProducts();

                    Vector3 pos = this.actionCards[this.slotIndex].transform.position;
                    pos.z = -1;

                    GameObject purchaseParticle = (GameObject)GameObject.Instantiate(this.purchaseParticles[i], pos,
                        Quaternion.identity);

                    // The particle object is destroyed after two seconds.
                    GameObject.Destroy(purchaseParticle, 2);

                    SoundManager.Instance.PlayCardSounds(i, 2.0f);
                }

                // Runs whether or not the reply has errors, so the loading popup always closes.
                Modals.CloseLoading();
            });
    }
}
