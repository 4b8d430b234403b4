/*
 * Drives the event screen: it shows reward progress, decides whether the player may fight now or
 * must wait or pay to skip the cooldown, and handles reward collection. Progress and cooldown come
 * from LocalGameData.SpecialEventData, which the COLLECT_EVENT_REWARD and RUSH_EVENT GameSparks
 * calls refresh from script data before the view is redrawn. A fight opens a single-player Photon
 * room, and joining it loads the gameplay scene. The panel slides in on enable and deactivates
 * itself after sliding out, which stops the countdown.
 */
using com.zaltelio.standards;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class HalloweenEvent : Photon.PunBehaviour
{
    [SerializeField]
    private PhotonConnection photonConnection;

    [SerializeField]
    private GameObject loadingPopup;

    [SerializeField]
    private UISprite splash;

    [SerializeField]
    private GameObject container;

    [SerializeField]
    private GameObject cardsPack;

    [SerializeField]
    private HeroCard heroCard;

    [SerializeField]
    private GameObject fightButtonContainer;

    [SerializeField]
    private GameObject fightContainer;

    [SerializeField]
    private GameObject awaitContainer;

    [SerializeField]
    private UILabel highestScoreLabel;

    [SerializeField]
    private UILabel coinLabel;

    [SerializeField]
    private UILabel diamondLabel;

    [SerializeField]
    private UILabel progressLabel;

    [SerializeField]
    private UISprite progressBar;

    [SerializeField]
    private GameObject rewardItem;

    [SerializeField]
    private GameObject rewardComplete;

    [SerializeField]
    private TweenScale pumpkinTweenScale;

    [SerializeField]
    private UILabel waitTimeLabel;

    [SerializeField]
    private UILabel cooldownCostLabel;

    [SerializeField]
    private GameObject feedbackParticle;

    [SerializeField]
    private GameObject finishedContainer;

    [SerializeField]
    private UILabel descriptionLabel;

    [Header("CARD COLLECT")]
    [SerializeField]
    private GameObject collectPanel;

    [SerializeField]
    private GameObject collectTitleContainer;

    [SerializeField]
    private GameObject cardContainer;

    [SerializeField]
    private GameObject cardBack;

    [SerializeField]
    private GameObject[] collectParticles;

    [SerializeField]
    private GameObject closeCollectButton;

    [SerializeField]
    private ActionCard actionCard;

    [SerializeField]
    private HeroCard collectHeroCard;

    [SerializeField]
    private ParticleSystem collectParticle;

    [SerializeField]
    private AudioClip openCardPackSound;

    [SerializeField]
    private UISprite cardGlow;

    [SerializeField]
    private Color[] glowColors;

    /// <summary>
    /// Kept so that OnDisable stops exactly the countdown that OnEnable started.
    /// </summary>
    private IEnumerator coroutineUpdateTime;
    private int halloweenRushPrice;

    /// <summary>
    /// Set once CheckUpdateTime sees the cooldown expire; it ends the WaitUpdateTime loop.
    /// </summary>
    private bool hasRefreshed;
    private bool canFight;
    private bool canCollectReward;

    private UIButton fightButton;
    private UIButtonScale rewardButtonScale;

    private HeroStats heroStats;

    /// <summary>
    /// One shared 0.25-second wait, used by both slide directions in WaitShowHide.
    /// </summary>
    readonly WaitForSeconds wait = new WaitForSeconds(0.25f);

    private void OnEnable()
    {
        // Fights are open while PlayedCount is at most 5. Past that, the screen counts down to the
        // next refresh, unless the last reward has been reached, in which case the progress label
        // shows the max text.
        if (LocalGameData.SpecialEventData.PlayedCount <= 5)
        {
            canFight = true;
            fightContainer.SetActive(true);
            awaitContainer.SetActive(false);
        }
        else
        {
            if (!LocalGameData.SpecialEventData.IsLastReward)
            {
                if (coroutineUpdateTime == null)
                {
                    coroutineUpdateTime = WaitUpdateTime();
                }

                // Reusing one enumerator means a re-enable resumes the stopped loop, and once the
                // loop has finished it does not run again.
                StartCoroutine(coroutineUpdateTime);
            }
            else
            {
                progressLabel.text = LocalizationManager.GetKeys(LangKeys.Max);
            }
        }

        descriptionLabel.text = LocalGameData.SpecialEventData.IsLastReward ? "-" : LocalizationManager.GetKeys(LangKeys.NextReward);

        highestScoreLabel.text = LocalizationManager.GetKeys(LangKeys.Highscore) + " " +  LocalGameData.SpecialEventData.HighestScore;
        StartCoroutine(WaitShowHide(Vector3.zero, false));
    }

    private void OnDisable()
    {
        if (coroutineUpdateTime != null)
        {
            StopCoroutine(coroutineUpdateTime);
        }
    }

    private void Start()
    {
        fightButton = fightButtonContainer.GetComponent<UIButton>();
        rewardButtonScale = rewardItem.GetComponent<UIButtonScale>();

        // The rush price is read once, on Start, from the meta data.
        halloweenRushPrice = LocalGameData.MetaData.HalloweenRushPrice;
        cooldownCostLabel.text = halloweenRushPrice.ToString();

        UpdateView();

        // A room still held from an earlier match is left first. The fight button stays disabled
        // until OnLeftRoom rejoins the lobby and OnJoinedLobby enables it again.
        if (!PhotonNetwork.insideLobby && PhotonNetwork.inRoom)
        {
            UIUtils.SetButtonChildrenStates(fightButton, false, false);
            PhotonNetwork.LeaveRoom(false);
        }
    }

    private void UpdateView()
    {
        int rewardHero = LocalGameData.SpecialEventData.RewardHeroId;
        int rewardCard = LocalGameData.SpecialEventData.RewardCardId;
        int rewardGold = LocalGameData.SpecialEventData.RewardGold;
        int rewardDiamond = LocalGameData.SpecialEventData.RewardDiamond;

        // Each reward field shows "-" when its value is zero or negative, and the card pack and
        // hero card only appear for positive IDs.
        coinLabel.text = rewardGold > 0 ? rewardGold.ToString() : "-";
        diamondLabel.text = rewardDiamond > 0 ? rewardDiamond.ToString() : "-";
        cardsPack.SetActive(rewardCard > 0);
        heroCard.gameObject.SetActive(rewardHero > 0);

        // heroStats is kept for CollectCardAnimation, which shows the hero being collected.
        if (rewardHero > 0)
        {
            heroStats = CachedResources.GetCachedHeroes()[rewardHero];
            heroCard.SetVisuals(heroStats, true);
        }

        // Once the last reward is reached, fighting and collecting are both switched off and the
        // finished panel replaces the fight button.
        if (LocalGameData.SpecialEventData.IsLastReward)
        {
            descriptionLabel.text = "-";
            progressBar.fillAmount = 1f;

            canFight = false;
            canCollectReward = false;
            
            finishedContainer.SetActive(true);
            fightButtonContainer.SetActive(false);
            rewardComplete.SetActive(false);
            pumpkinTweenScale.enabled = false;
            rewardButtonScale.enabled = false;
        }
        else
        {
            float playerScore = LocalGameData.SpecialEventData.Score;
            float requiredScore = LocalGameData.SpecialEventData.RewardScoreRequired;
            // Example: a score of 30 out of 50 gives 0.6, the label "30/50" and a 60% bar. A score
            // of 60 gives 1.2, which enables collecting while the bar is clamped to full.
            float progress = playerScore / requiredScore;

            canCollectReward = progress >= 1;

            progressLabel.text = playerScore + "/" + requiredScore;
            progressBar.fillAmount = Mathf.Clamp(progress, 0, 1);
            rewardComplete.SetActive(canCollectReward);
            pumpkinTweenScale.enabled = canCollectReward;
            rewardButtonScale.enabled = canCollectReward;
        }
    }

    public void OnClose()
    {
        StartCoroutine(WaitShowHide(new Vector3(0, -1400, 0), true));
    }

    public void OnClickFight()
    {
        // With canFight set, this opens a single-player room and OnJoinedRoom then loads the
        // gameplay scene. Otherwise the player is offered a payment of halloweenRushPrice
        // diamonds, confirmed through ConfirmRushEvent.
        if (canFight)
        {
            loadingPopup.SetActive(true);
            photonConnection.CreateSinglePlayerRoom();
        }
        else
        {
            Modals.ShowPaymentConfirmation(halloweenRushPrice, Currency.Diamond, ConfirmRushEvent, LangKeys.ConfirmPayment, LangKeys.Yes, LangKeys.No);
        }
    }

    public void OnClickCollect()
    {
        if (!canCollectReward)
        {
            return;
        }

        Modals.ShowLoadingPopup();

        new LogEventRequest().SetEventKey("COLLECT_EVENT_REWARD").Send((response) =>
        {
            if (!response.HasErrors)
            {
                // Reward IDs are read before the response overwrites SpecialEventData, so the
                // feedback and animation show what was just collected, not the next reward.
                int rewardHero = LocalGameData.SpecialEventData.RewardHeroId;
                int rewardCard = LocalGameData.SpecialEventData.RewardCardId;
                int rewardGold = LocalGameData.SpecialEventData.RewardGold;
                int rewardDiamond = LocalGameData.SpecialEventData.RewardDiamond;

                if (rewardGold > 0)
                {
                    Modals.ShowCurrenciesFeedback(rewardGold, coinLabel.transform.position, Currency.Gold);
                }

                if (rewardDiamond > 0)
                {
                    Modals.ShowCurrenciesFeedback(rewardDiamond, diamondLabel.transform.position, Currency.Diamond);
                }

                if (rewardCard > 0 || rewardHero > 0)
                {
                    // The coroutine runs synchronously up to its first wait, so the hero path
                    // reads heroStats before the UpdateView below replaces it.
                    StartCoroutine(CollectCardAnimation(rewardCard, rewardHero));
                }

                LocalGameData.SpecialEventData.FromGSData("specialEvent", response.ScriptData);
                LocalGameData.CurrencyData.FromGSData("balance", response.ScriptData);
                LocalGameData.DeckData.FromGSData("deck", response.ScriptData);
                LocalGameData.HeroData.FromGSData("heroes", response.ScriptData);
                UpdateView();
                GameObject particle = NGUITools.AddChild(rewardItem, feedbackParticle);
                Destroy(particle, 3);
            }
            else
            {
                Debug.Log(response.JSONString);
                Modals.ShowWarning(null, LangKeys.SomethingWrong, LangKeys.Ok);
            }

            // The loading popup closes on success and on error alike.
            Modals.CloseLoading();
        });
    }

    private void ConfirmRushEvent()
    {
        Modals.ShowLoadingPopup();

        new LogEventRequest().SetEventKey("RUSH_EVENT").Send((response) =>
        {
            if (!response.HasErrors)
            {
                LocalGameData.SpecialEventData.FromGSData("specialEvent", response.ScriptData);
                LocalGameData.CurrencyData.FromGSData("balance", response.ScriptData);

                // On success the cooldown is checked at once against the refreshed event data,
                // which can open the fight button.
                CheckUpdateTime();
            }
            else
            {
                Debug.Log(response.JSONString);
                Modals.ShowWarning(null, LangKeys.SomethingWrong, LangKeys.Ok);
            }

            Modals.CloseLoading();
        });
    }

    private IEnumerator WaitUpdateTime()
    {
        // Ticks once a second in real time, so the countdown keeps running while Time.timeScale is
        // zero.
        while (!hasRefreshed)
        {
            CheckUpdateTime();
            yield return new WaitForSecondsRealtime(1);
        }
    }

    private void CheckUpdateTime()
    {
        // Remaining time is LastPlayedTime plus EventRefreshInterval minus the UTC now. For
        // example, last played at 10:00 with a 4-hour interval, at 13:30 the label shows 0:30:00.
        TimeSpan remainingTime = LocalGameData.SpecialEventData.LastPlayedTime + LocalGameData.MetaData.EventRefreshInterval - DateTime.UtcNow;
        
        if (remainingTime.TotalSeconds < 0)
        {
            hasRefreshed = true;
            canFight = true;
            fightContainer.SetActive(true);
            awaitContainer.SetActive(false);
            waitTimeLabel.text = "0:00:00";
        }
        else
        {
            // Days are folded into the hours, so a wait of 25h shows as 25:00:00.
            waitTimeLabel.text = string.Format("{0:0}:{1:00}:{2:00}", (int)remainingTime.TotalHours, remainingTime.Minutes, remainingTime.Seconds);
        }
    }

    private IEnumerator WaitShowHide(Vector3 pos, bool isClosing)
    {
        // Opening: the splash snaps to transparent and the container is parked at y -1400, then
        // after a wait the splash fades in while the container slides to pos.
        if (!isClosing)
        {
            if (splash.alpha > 0f)
            {
                TweenAlpha.Begin(splash.gameObject, 0f, 0f, 0f);
            }

            if (container.transform.position.y > -1400)
            {
                container.transform.position = new Vector3(0, -1400, 0);
            }

            yield return wait;

            TweenAlpha.Begin(splash.gameObject, 0.25f, 1, 0.2f);
        }

        TweenPosition.Begin(container, 0.25f, pos).method = UITweener.Method.EaseOut;

        // Closing: once the slide-out starts, the splash fades and a quarter second later the
        // object deactivates, which triggers OnDisable.
        if (isClosing)
        {
            TweenAlpha.Begin(splash.gameObject, 0.1f, 0, 0f);

            yield return wait;

            gameObject.SetActive(false);
        }
    }

    private IEnumerator CollectCardAnimation(int cardId, int heroId)
    {
        collectPanel.SetActive(true);
        cardContainer.gameObject.transform.localScale = Vector3.zero;

        // The card back is shown and clickable only for a card reward, and in that case the close
        // button stays hidden until OnClickedCollectCard reveals the card.
        cardBack.GetComponent<UISprite>().enabled = cardId > 0;
        cardBack.GetComponent<BoxCollider>().enabled = cardId > 0;
        
        if (cardId > 0)
        {
            closeCollectButton.SetActive(false);
        }
        else if (heroId > 0)
        {
            collectTitleContainer.SetActive(false);
            collectHeroCard.gameObject.SetActive(true);
            collectHeroCard.SetVisuals(heroStats, true);
            // glowColors and collectParticles are indexed by rarity cast to int, so each needs an
            // entry for every rarity value used.
            cardGlow.color = glowColors[(int)heroStats.rarity];
        }

        yield return new WaitForSeconds(0.1f);

        SoundManager.Instance.PlaySound(openCardPackSound, 3f);
        collectParticle.Play();
        iTween.ScaleTo(cardContainer, Vector3.one, 0.25f);

        if (cardId > 0)
        {
            yield return new WaitForSeconds(0.5f);
            
            actionCard.gameObject.SetActive(true);
            actionCard.SetVisuals(CachedResources.GetCachedCards()[cardId]);
            actionCard.ToggleCardInteraction(false, true);
            // The card starts with zero X scale, edge-on, and grows to full size in
            // OnClickedCollectCard.
            actionCard.transform.localScale = new Vector3(0, 1, 1);
            cardGlow.color = glowColors[(int)actionCard.CardVisual.Card.rarity];
        }
        else if (heroId > 0)
        {
            // For a hero, the particles and the close button appear after a half-second pause,
            // with no further click needed.
            yield return new WaitForSeconds(0.5f);
            
            CreateCollectParticles((int)CachedResources.GetCachedHeroes()[heroId].rarity);
            closeCollectButton.SetActive(true);
        }
    }

    public void OnClickedCollectCard()
    {
        CreateCollectParticles((int)actionCard.CardVisual.Card.rarity);
        // Hiding the back and disabling its collider stops a second tap from replaying the reveal.
        cardBack.GetComponent<UISprite>().enabled = false;
        cardBack.GetComponent<BoxCollider>().enabled = false;
        TweenScale.Begin(actionCard.gameObject, 0.5f, Vector3.one).method = UITweener.Method.BounceIn;

        closeCollectButton.SetActive(true);
    }

    private void CreateCollectParticles(int rarity)
    {
        Vector3 particlePos = cardBack.transform.position;
        particlePos.z = -1f;

        GameObject particle = Instantiate(collectParticles[rarity], particlePos, Quaternion.identity);
        Destroy(particle, 2f);
        SoundManager.Instance.PlayCardSounds(rarity, 2f);
    }

    public override void OnJoinedRoom()
    {
        SceneManager.LoadScene("GameplayHalloween");
    }

    public override void OnJoinedLobby()
    {
        UIUtils.SetButtonChildrenStates(fightButton, true, false);
    }

    public override void OnLeftRoom()
    {
        // Leaving a room always rejoins the SQL lobby named rankedLobby, which in turn enables the
        // fight button again through OnJoinedLobby.
        PhotonNetwork.JoinLobby(new TypedLobby("rankedLobby", LobbyType.SqlLobby));
    }
}
