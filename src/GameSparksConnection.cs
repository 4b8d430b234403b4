/*
 * Drives the GameSparks session. Once the service reports it is available, the component
 * authenticates by device ID, or through Facebook when ConnectWithFacebook is called, and then
 * loads the player's data into LocalGameData. A successful authentication starts
 * LoadDataFromAuthenticationResponse, which either creates a new player or requests all stored
 * data. It then waits a second, refreshes cached heroes and cards, and requests metadata,
 * achievements, localization and virtual goods. IsPlayerDataLoaded and IsEssentialDataLoaded let
 * other code poll progress. After the first authentication, each newly loaded scene triggers a
 * reconnect if the service is unavailable or unauthenticated.
 */
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using Game.Backend.DataModels;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Facebook.Unity;
using System.Collections;
using System.Text;

public class GameSparksConnection : MonoBehaviour
{
    public event Action OnConnectedToGS = null;
    /// <summary>
    /// Unlike OnConnectedToGS, this is a plain delegate field that other code can assign or clear
    /// directly. It is invoked after a successful Facebook connect request.
    /// </summary>
    public Action OnFacebookConnected = null;

    public bool IsPlayerDataLoaded { get; private set; }

    /// <summary>
    /// Set once authentication data starts loading; until then, scene loads do not attempt
    /// reconnects.
    /// </summary>
    private bool hasInit = false;
    private bool isMetadataLoaded = false;
    private bool isAchievementDataLoaded = false;

    private void OnEnable()
    {
        // Subscribed here and removed in OnDisable, so a disabled or destroyed instance stops
        // receiving scene callbacks.
        SceneManager.sceneLoaded += OnSceneLoaded;

        if (!FB.IsInitialized)
        {
            FB.Init();
        }
    }

    private void OnDisable()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if (!hasInit)
        {
            return;
        }

        if (!GameSparks.Core.GS.Available || !GameSparks.Core.GS.Authenticated)
        {
            GameSparks.Core.GS.Reconnect();
        }
    }

    private void Start()
    {
        // The availability handler is only attached when the player is not already authenticated,
        // and it detaches itself on its first call.
        if (!GameSparks.Core.GS.Authenticated)
        {
            GameSparks.Core.GS.GameSparksAvailable += ConnectToGamesparks;
        }

    }

    public void ConnectWithFacebook()
    {
        if (!FB.IsInitialized)
        {
            FB.Init(FacebookLogin);
        }
        else
        {
            FacebookLogin();
        }
    }

    private void FacebookLogin()
    {
        // A user who is already logged in gets no new login attempt, so GameSparksLogin is not
        // reached from here.
        if (!FB.IsLoggedIn)
        {
            FB.ActivateApp();
            FB.LogInWithReadPermissions(new string[] { "public_profile", "email", "user_friends" }, GameSparksLogin);
        }
    }

    private void GameSparksLogin(ILoginResult result)
    {
        if (FB.IsLoggedIn)
        {
            // The Facebook token is sent to GameSparks with account switching allowed. On failure,
            // the warning's retry action falls back to device authentication.
            new FacebookConnectRequest().SetAccessToken(result.AccessToken.TokenString)
                .SetDoNotLinkToCurrentPlayer(false)
                .SetSwitchIfPossible(true)
                .Send((fbauth_response) =>
                {
                    if (fbauth_response.HasErrors)
                    {
                        Modals.ShowWarning(() => AuthenticateDevice(), LangKeys.NotAuthenticated, LangKeys.Retry);
                    }
                    else
                    {
                        StartCoroutine(LoadDataFromAuthenticationResponse(fbauth_response));

                        if (OnFacebookConnected != null)
                        {
                            OnFacebookConnected();
                        }
                    }
                });

            // These two Graph queries are sent alongside the GameSparks request and run
            // independently of its result.
            FB.API("me?fields=gender", HttpMethod.GET, GenderCallback);
            FB.API("me?fields=age_range", HttpMethod.GET, AgeRangeCallback);
        }
    }

    private void GenderCallback(IGraphResult result)
    {
        if (!string.IsNullOrEmpty(result.Error))
        {
            return;
        }

        Debug.Log("FacebookLogin.GenderCallBack():");
        var jsonData = result.ResultDictionary;
        string gender = jsonData["gender"].ToString();

        if (gender.Equals("male") || gender.Equals("female"))
        {
            AnalyticsController.Instance.TrackPlayerGender(gender);
        }
        else
        {
            AnalyticsController.Instance.TrackPlayerGender("unknown");
        }
        Debug.Log("Gender set: " + gender);
    }

    private void NameCallback(IGraphResult result)
    {
        if (!string.IsNullOrEmpty(result.Error))
        {
            return;
        }

        var jsonData = result.ResultDictionary;
        string name = jsonData["first_name"].ToString();

        // The display name is only taken from Facebook when the player has none, and the local
        // name only changes after the server accepts it.
        if (string.IsNullOrEmpty(LocalGameData.PersonalData.PlayerName))
        {
            new ChangeUserDetailsRequest().SetDisplayName(name).Send((response) =>
            {
                if (!response.HasErrors)
                {
                    LocalGameData.PersonalData.PlayerName = name;
                }
            });
        }
    }

    private void AgeRangeCallback(IGraphResult result)
    {
        if (!string.IsNullOrEmpty(result.Error))
        {
            return;
        }

        var jsonData = result.ResultDictionary;

        StringBuilder playerAge = new StringBuilder();

        // Every key in the result is flattened into one string of "key: value | " segments, so
        // keys a and b give "a: ... | b: ... | ". SendStorePurchase later reports this string as
        // the age range.
        foreach (var field in jsonData)
        {
            playerAge.Append(field.Key + ": " + field.Value + " | ");
        }

        LocalGameData.PersonalData.AgeRange = playerAge.ToString();
    }

    private void ConnectToGamesparks(bool connectionResult)
    {
        // Unsubscribing first means later availability changes do not re-run authentication. A
        // false result leaves the player unauthenticated, with no retry from here.
        GameSparks.Core.GS.GameSparksAvailable -= ConnectToGamesparks;
        if (connectionResult)
        {
            AuthenticateDevice();

            if (OnConnectedToGS != null)
            {
                OnConnectedToGS.Invoke();
            }
        }
    }

    private void AuthenticateDevice()
    {
        // A saved device ID is only set when present; otherwise the request goes out without
        // SetId. On failure, the retry reloads the loading scene.
        string deviceID = LocalSaveData.LocalData.DeviceId;
        ExtendedDeviceAuthentication deviceAuth = new ExtendedDeviceAuthentication();
        if (!string.IsNullOrEmpty(deviceID))
        {
            deviceAuth.SetId(deviceID);
        }

        deviceAuth.Send((response) =>
        {
            if (response.HasErrors)
            {
                Modals.ShowWarning(() => { SceneManager.LoadScene(SceneLoader.sceneLoading); }, LangKeys.NotAuthenticated, LangKeys.Retry);
            }
            else
            {
                StartCoroutine(LoadDataFromAuthenticationResponse(response));
            }
        });
    }

    /// <summary>
    /// Authenticates with a device ID supplied by the player. On success the data load runs with
    /// recovery on, so the currency balance is also restored, and the new ID is saved locally.
    /// </summary>
    public void RecoverAuthentication(string newDeviceId)
    {
        ExtendedDeviceAuthentication deviceAuth = new ExtendedDeviceAuthentication();

        deviceAuth.SetId(newDeviceId);

        deviceAuth.Send((response) =>
        {
            if (response.HasErrors)
            {
                Modals.ShowWarning(null, LangKeys.RecoverIdNotFound, LangKeys.Retry);
            }
            else
            {
                StartCoroutine(LoadDataFromAuthenticationResponse(response, true));
                SceneManager.LoadScene(SceneLoader.sceneLoading);

                LocalSaveData.LocalData.DeviceId = newDeviceId;

                MainScreenViewController.canShowIntro = true;
            }
        });
    }


    private IEnumerator LoadDataFromAuthenticationResponse(AuthenticationResponse response, bool isRecovery = false)
    {
        // From now on, hasInit enables reconnects on scene loads. IsPlayerDataLoaded stays false
        // until one of the data requests below succeeds.
        hasInit = true;
        IsPlayerDataLoaded = false;
        LocalGameData.GeneralData.SetUserID(response.UserId);
        LocalGameData.PersonalData.PlayerName = response.DisplayName;

        bool hasPlayerData = response.ScriptData.GetBoolean("hasPlayerData").Value;

        if (!hasPlayerData)
        {
            // New players are created on the server with the Unity device identifier, which is
            // then saved as the local device ID for later device authentication.
            string deviceId = SystemInfo.deviceUniqueIdentifier;
            new LogEventRequest().SetEventKey("NEW_PLAYER_CREATE")
                .SetEventAttribute("deviceId", deviceId)
                .Send((x) =>
                {
                    if (x.HasErrors)
                    {
                        return;
                    }

                    LocalGameData.CurrencyData.FromGSData("balance", x.ScriptData);
                    // Most sections are read from the nested data object, while balance is read
                    // from the top-level script data.
                    LocalGameData.BlacksmithData.FromGSData("blacksmith", x.ScriptData.GetGSData("data"));
                    LocalGameData.CaravanData.FromGSData("caravan", x.ScriptData.GetGSData("data"));
                    LocalGameData.DeckData.FromGSData("deck", x.ScriptData.GetGSData("data"));
                    LocalGameData.GeneralData.FromGSData("general", x.ScriptData.GetGSData("data"));
                    LocalGameData.HeroData.FromGSData("heroes", x.ScriptData.GetGSData("data"));
                    LocalGameData.StoreData.FromGSData("store", x.ScriptData.GetGSData("data"));
                    LocalGameData.SpecialEventData.FromGSData("specialEvent", x.ScriptData.GetGSData("data"));

                    IsPlayerDataLoaded = true;
                    LocalSaveData.LocalData.DeviceId = deviceId;
                    // First access time is stored in local time, and both upgrade tutorials are
                    // enabled only for a newly created player.
                    LocalSaveData.LocalData.FirstAccessTime = DateTime.Now;

                    LocalSaveData.TutorialData.CanShowTutorialHeroUpgrade = true;
                    LocalSaveData.TutorialData.CanShowTutorialCardUpgrade = true;
                });
        }
        else
        {
            new LogEventRequest().SetEventKey("REQUEST_PLAYER_DATA")
                .SetEventAttribute("adress", "all")
                .Send((x) =>
                {
                    if (x.HasErrors)
                    {
                        return;
                    }

                    LocalGameData.BlacksmithData.FromGSData("blacksmith", x.ScriptData.GetGSData("data"));
                    LocalGameData.CaravanData.FromGSData("caravan", x.ScriptData.GetGSData("data"));
                    LocalGameData.DeckData.FromGSData("deck", x.ScriptData.GetGSData("data"));
                    LocalGameData.GeneralData.FromGSData("general", x.ScriptData.GetGSData("data"));
                    LocalGameData.HeroData.FromGSData("heroes", x.ScriptData.GetGSData("data"));
                    LocalGameData.RankingData.FromGSData("ranking", x.ScriptData);
                    LocalGameData.StoreData.FromGSData("store", x.ScriptData.GetGSData("data"));
                    LocalGameData.SpecialEventData.FromGSData("specialEvent", x.ScriptData.GetGSData("data"));

                    // Currency is only reloaded for a recovery; ranking, like balance, is read
                    // from the top-level script data.
                    if (isRecovery)
                    {
                        LocalGameData.CurrencyData.FromGSData("balance", x.ScriptData);
                    }

                    IsPlayerDataLoaded = true;
                });
        }

        // The refreshes below start after a fixed one-second wait, whether or not the player-data
        // request above has answered.
        yield return new WaitForSeconds(1);

        foreach (var hero in CachedResources.GetCachedHeroes())
        {
            hero.Value.Refresh();
        }

        foreach (var card in CachedResources.GetCachedCards())
        {
            card.Value.Refresh();
        }

        LocalGameData.MetaData.Refresh(OnMetadataRefreshed);
        // Achievement loading is tracked through this event, which unsubscribes itself on its
        // first call, rather than through the Refresh callback.
        LocalGameData.AchievementsData.OnAchievementsRefresh += OnAchievementRefreshed;
        LocalGameData.AchievementsData.Refresh(null);
        LocalGameData.LocalizationData.Refresh();
        LocalGameData.VirtualGoodsData.Refresh();
    }

    private void OnMetadataRefreshed()
    {
        isMetadataLoaded = true;
    }

    private void OnAchievementRefreshed()
    {
        LocalGameData.AchievementsData.OnAchievementsRefresh -= OnAchievementRefreshed;
        isAchievementDataLoaded = true;
    }

    /// <summary>
    /// True only once both metadata and achievements have reported a refresh; player data is
    /// tracked separately by IsPlayerDataLoaded.
    /// </summary>
    public bool IsEssentialDataLoaded()
    {
        return isMetadataLoaded && isAchievementDataLoaded;
    }

    public bool IsFacebookLoggedIn()
    {
        return FB.IsLoggedIn;
    }
}
