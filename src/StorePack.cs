/*
 * Drives one store pack button. SetPackInfos stores the rewards, cost, currency and product ID and
 * fills the labels, and a click either spends diamonds or starts a real-money purchase. Diamond
 * packs go through a payment confirmation whose callback adds the gold and removes the diamonds.
 * Money packs listen for the purchase result and send the Google receipt to GameSparks. Only a
 * reply without errors refreshes currencies and records the sale.
 */
using UnityEngine;
using com.dod.standards;
using System.Linq;
using UnityEngine.Events;
using Game.Scripts.Mechanics.Multiplayer.NetworkProvider;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using System;

public class StorePack : MonoBehaviour
{
	[SerializeField] private UILabel goldRewardLabel;
	[SerializeField] private UILabel diamondRewardLabel;
	[SerializeField] private UILabel costLabel;
	[SerializeField] private bool isPromoPack;

	private Currency _currencyType;
	private string _productID;
	private string _defaultPrice;
	private int _goldReward;
	private int _goldPackCost;


	private void Start ()
	{
		EventDelegate.Set (GetComponent<UIButton> ().onClick, () => {
			OnClickedPack ();
		});
	}

	public void SetPackInfos (int goldReward, int diamondReward, int goldPackCost, Currency currency, string productID = "", string defaultPrice = "")
	{
		_goldReward = goldReward;
		_goldPackCost = goldPackCost;
		_currencyType = currency;
		_productID = productID;
		_defaultPrice = defaultPrice;
		if (goldReward > 0) {
			goldRewardLabel.text = goldReward.ToString ();
		}
		if (diamondReward > 0) {
			diamondRewardLabel.text = diamondReward.ToString ();
		}
		costLabel.text = goldPackCost.ToString ();
		// For money packs the cost label shows the store's localized price. When that reads
		// exactly "0.99 $", the defaultPrice passed in is shown instead.
		if (currency == Currency.Money && !string.IsNullOrEmpty (_productID)) {
			costLabel.text = UM_InAppPurchaseManager.GetProductById (_productID).LocalizedPrice;
			if (costLabel.text.Equals ("0.99 $")) {
				costLabel.text = _defaultPrice;
			}
		}
	}

	private void OnClickedPack ()
	{
		if (_currencyType == Currency.Diamond) {
			Modals.ShowPaymentConfirmation (_goldPackCost, Currency.Diamond, GoldPurchase);
		} else if (_currencyType == Currency.Money) {
			// The handler is added on each click and removed as soon as a result arrives, so each
			// click handles exactly one result.
			UM_InAppPurchaseManager.Client.OnPurchaseFinished += OnPurchaseFlowFinishedAction;
			UM_InAppPurchaseManager.Client.Purchase (_productID);
		}
	}

	private void GoldPurchase ()
	{
		LocalGameData.CurrencyData.AddGold (_goldReward);
		// _goldPackCost is taken as diamonds here, the same amount the confirmation popup was
		// given.
		LocalGameData.CurrencyData.RemoveDiamond (_goldPackCost);
	}

	private void OnPurchaseFlowFinishedAction (UM_PurchaseResult result)
	{
		UM_InAppPurchaseManager.Client.OnPurchaseFinished -= OnPurchaseFlowFinishedAction;
		if (result.isSuccess) {
			new GooglePlayBuyGoodsRequest ()
				.SetSignature (result.Google_PurchaseInfo.Signature)
				.SetSignedData (result.Google_PurchaseInfo.OriginalJson)
				.Send ((response) => {
					PurchaseValidated (result, response);
				})
			;
			// The promo pack is hidden as soon as the store reports success, before the server
			// validation replies.
			if (isPromoPack) {
				LocalSaveData.LocalData.IsComboPackAvailable = false;
				Modals.I.PopupStore.CheckPromoPack ();
			}
		} else {
			Debug.Log ("Product " + result.product.id + " purchase Failed");
		}
	}

	private void PurchaseValidated (UM_PurchaseResult result, BuyVirtualGoodResponse response)
	{
		if (!response.HasErrors) {
			LocalGameData.CurrencyData.Refresh (Modals.I.PopupStore.UpdateDiamondPacks);
			// Records the store's actual price together with the short code of the first bought
			// item.
			LocalGameData.StoreData.SendStorePurchase (result.product.ActualPrice, response.BoughtItems.ElementAt (0).ShortCode);
			if (response.CurrenciesAdded.BaseData.ContainsKey ("playerExp")) {
				var xpAmount = Convert.ToInt32 (response.CurrenciesAdded.BaseData ["playerExp"]);
				Modals.ShowCurrenciesFeedback (xpAmount, Vector3.zero, Currency.PlayerExp);
			}
		} else {
			Debug.Log (response.JSONString);
		}
	}
}
