/*
 * Wires the matchmaking screen's buttons: edit deck and edit team load their scenes and mark that
 * the player may return to the arena, while back and the Escape key go to the main screen.
 * Enabling and disabling the object force a garbage collection and unload unused assets.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using com.zaltelio.standards;

public class MatchMakingHandler : MonoBehaviour
{
    [SerializeField] private SimpleMatchMaker simpleMatchMaker;
    [SerializeField] private UIButton btnEditCard;
    [SerializeField] private UIButton btnEditTeam;
    [SerializeField] private UIButton btnBack;

    private void OnEnable()
    {
        System.GC.Collect();
        Resources.UnloadUnusedAssets();
    }

    private void OnDisable()
    {
        System.GC.Collect();
        Resources.UnloadUnusedAssets();
    }

    private void Start()
    {
        // EventDelegate.Set replaces any delegates already on the button.
        EventDelegate.Set(btnEditCard.onClick, new EventDelegate.Callback(OnClickEditCard));
        EventDelegate.Set(btnEditTeam.onClick, new EventDelegate.Callback(OnClickEditTeam));
        EventDelegate.Set(btnBack.onClick, new EventDelegate.Callback(OnClickBack));

        if (LocalGameData.GeneralData.FirstPlay)
        {
            UIUtils.SetButtonChildrenStates(btnBack, false, false);
            UIUtils.SetButtonChildrenStates(btnEditCard, false, false);
            UIUtils.SetButtonChildrenStates(btnEditTeam, false, false);
        }
    }

    private void Update()
    {
        /// BACK
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnClickBack();
        }
    }

    private void OnClickEditCard()
    {
        SceneManager.LoadScene("DeckScreen");
        SceneLoader.Instance.CanReturnToArena = true;
    }

    private void OnClickEditTeam()
    {
        SceneManager.LoadScene("Tavern");
        SceneLoader.Instance.CanReturnToArena = true;
    }

    private void OnClickBack()
    {
        // Back does nothing during the first play or while the matchmaker is joining a room;
        // Escape goes through this same check.
        if (!LocalGameData.GeneralData.FirstPlay && !simpleMatchMaker.IsJoiningRoom)
        {
            SceneLoader.Load(SceneLoader.sceneMainScreen);
        }
    }
}
