using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using System.Linq;
using UnityEngine;
using com.zaltelio.standards;

public class PopupStarterPack : MonoBehaviour, IClosable
{
    [SerializeField] private UILabel priceLabel;
    [SerializeField] private UILabel cardLabel;
    [SerializeField] private UILabel heroLabel;
    [SerializeField] private UILabel goldLabel;
    [SerializeField] private UILabel diamondLabel;
    [SerializeField] private UILabel heroExpLabel;
    [SerializeField] private ActionCardVisual actionCardVisual;
    [SerializeField] private HeroCardVisual heroCardVisual;
    private string _productId;

    int kingId = 18;
    int excaliburId = 13;

    #region CALLBACKS
    public void ClosePopup()
    {
        gameObject.SetActive(false);
    }

    private void Start()
    {
        Game.Backend.DataModels.VirtualGoodsData.VirtualGood starterPack = LocalGameData.VirtualGoodsData.StarterPack;
        if (starterPack.Gold > 0)
        {
            goldLabel.text = starterPack.Gold.ToString();
        }

        if (starterPack.Diamond > 0)
        {
            diamondLabel.text = starterPack.Diamond.ToString();
        }

        if (starterPack.HeroExp > 0)
        {
            heroExpLabel.text = starterPack.HeroExp.ToString();
        }

        _productId = starterPack.ProductId;

        int index = 0;
        switch(_productId){
            case "com.batlgame.starterpack1":
                index = 0;
                break;
            case "com.batlgame.starterpack2":
                index = 1;
                break;
            case "com.batlgame.starterpack3":
                index = 2;
                break;
        }

        if (!string.IsNullOrEmpty(_productId))
        {
            priceLabel.text = UM_InAppPurchaseManager.GetProductById(_productId).LocalizedPrice;
            if( priceLabel.text.Equals("0.99 $") ){
                priceLabel.text = BatlURL.starterPackDefaultPrices[index];
            }
        }
        else{
            priceLabel.text = BatlURL.starterPackDefaultPrices[index];
        }
        

        CardModel card = CachedResources.GetCachedCards().Values.FirstOrDefault(x => x.CardID == excaliburId);
        cardLabel.text = card.cardName;
        actionCardVisual.SetVisuals(card, false);

        HeroStats hero = CachedResources.GetCachedHeroes().Values.FirstOrDefault(x => x.heroID == kingId);
        heroLabel.text = hero.heroName;
        heroCardVisual.SetVisuals(hero, true, 0);
    }

    public void OnClickBuy()
    {
        UM_InAppPurchaseManager.Client.OnPurchaseFinished += OnPurchaseFlowFinishedAction;
        UM_InAppPurchaseManager.Client.Purchase(_productId);
    }

    private void OnPurchaseFlowFinishedAction(UM_PurchaseResult result)
    {
        UM_InAppPurchaseManager.Client.OnPurchaseFinished -= OnPurchaseFlowFinishedAction;
        if (result.isSuccess)
        {
            var request = new GooglePlayBuyGoodsRequest()
                   .SetSignature(result.Google_PurchaseInfo.Signature)
                   .SetSignedData(result.Google_PurchaseInfo.OriginalJson);
            request.Send((response) => {
                PurchaseValidated(result, response);
            });
        }
        else
        {
            Debug.Log("Product " + result.product.id + " purchase Failed");
        }
    }

    private void PurchaseValidated(UM_PurchaseResult result, BuyVirtualGoodResponse response)
    {
        Modals.ShowLoadingPopup();
        if (!response.HasErrors)
        {
            LocalGameData.CurrencyData.Refresh();
            if (response.CurrenciesAdded.BaseData.ContainsKey("playerExp"))
            {
                var exp = System.Convert.ToInt32(response.CurrenciesAdded.BaseData["playerExp"]);
                Modals.ShowCurrenciesFeedback(exp, Vector3.zero, Currency.PlayerExp);
            }

			LocalGameData.StoreData.SendStorePurchase(result.product.ActualPrice, response.BoughtItems.ElementAt(0).ShortCode);
            new LogEventRequest().SetEventKey("PURCHASE_STARTERPACK")
                                    .SetEventAttribute("heroId", kingId)
                                    .SetEventAttribute("cardId", excaliburId)
                                    .Send((x) =>
                                    {
                                        if (!x.HasErrors)
                                        {
                                            LocalGameData.HeroData.FromGSData("heroes", x.ScriptData);
                                            LocalGameData.CaravanData.FromGSData("caravan", x.ScriptData);
                                            LocalGameData.DeckData.FromGSData("deck", x.ScriptData);
                                            GamePlatform.SubmitScore("YOUR_LEADERBOARD_ID_COLLECTIBLES", LocalGameData.HeroData.AllHeroes.Distinct().Count());
#if UNITY_ANDROID
                                            GamePlatform.SubmitScore("YOUR_LEADERBOARD_ID_GRAVEYARD", LocalGameData.DeckData.TotalCardsList.Length);
                                            GamePlatform.UnlockAchievement("YOUR_ACHIEVEMENT_ID_COLLECTOR");
                                            GamePlatform.UnlockAchievement("YOUR_ACHIEVEMENT_ID_HORDE");
#endif
                                            Modals.CloseLoading();
                                            ClosePopup();
                                        }
                                        else
                                        {
                                            Debug.Log(response.JSONString);
                                        }
                                                                
                                    });
        }
        else
        {
            Debug.Log(response.JSONString);
        }
    }
    #endregion CALLBACKS
}
