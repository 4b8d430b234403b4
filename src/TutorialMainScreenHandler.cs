/*
 * Stages the main screen during the tutorial: first an intro animation, then a locked screen where
 * single buildings are revealed and the login panels are later restored. The coroutines wait for
 * the end of a frame before reading panel sizes or moving widgets. Several sequences end by
 * calling Step on the tutorial controller, so they must run in the order the tutorial expects.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialMainScreenHandler : MonoBehaviour
{
    [SerializeField] private UIWidget[] buildings = null;
    [SerializeField] private UIButton[] sceneBtns = null;
    [SerializeField] private GameObject overlay = null;
    [SerializeField] private UIWidget titleWidget = null;
    [SerializeField] private UIWidget dummyWidget = null;
    [SerializeField] private GameObject blockPanel = null;
    [SerializeField] private GameObject introObj = null;
    [SerializeField] private GameObject blockObj = null;
    [SerializeField] private GameObject gameServicesPanel = null;
    [SerializeField] private GameObject loginPanel = null;
    [SerializeField] private UIButton btnConfig = null;
    [SerializeField] private UIButton btnProfile = null;
    [SerializeField] private UIScrollView mainSV = null;
    [SerializeField] private UITable table = null;

    private void Start()
    {
        if (!Modals.Instance.HasInitTutorial)
            return;

        // A tutorial resumed past its first part advances one step when this screen starts.
        if (TutorialManager.Instance.controller.CurrentTutorialPart > 0)
            TutorialManager.Instance.controller.Step();
    }

    /// <summary>
    /// Hides the intro and shows the block object, then slides the title up by its own height over
    /// 3 seconds and the content down by the panel height over 4 seconds. It waits 4.25 seconds so
    /// both tweens finish before Init and the next step.
    /// </summary>
    public IEnumerator FirstAccessAnim()
    {
        yield return new WaitForEndOfFrame();

        blockObj.SetActive(true);
        introObj.SetActive(false);
        gameServicesPanel.SetActive(false);
        titleWidget.alpha = 0;

        yield return new WaitForEndOfFrame();
        TweenPosition.Begin(titleWidget.gameObject, 3, new Vector3(0, titleWidget.height + titleWidget.transform.localPosition.y, 0));
        TweenPosition.Begin(dummyWidget.gameObject, 4, new Vector3(0, -mainSV.panel.height, 0));

        yield return new WaitForSeconds(4.25f);

        Init();
        MainScreenViewController.canShowIntro = false;
        TutorialManager.Instance.controller.Step();
    }

    /// <summary>
    /// Locks the screen: the overlay goes on, every scene button is disabled, and the content is
    /// moved to its final intro position a frame later.
    /// </summary>
    public void Init()
    {
        titleWidget.gameObject.SetActive(false);
        gameServicesPanel.SetActive(false);
        blockPanel.SetActive(false);
        overlay.SetActive(true);

        for (int i = 0; i < sceneBtns.Length; i++)
            sceneBtns[i].isEnabled = false;

        StartCoroutine(WaitInitPosition());
    }

    public IEnumerator WaitInitPosition()
    {
        yield return new WaitForEndOfFrame();
        // Uses the same position that the FirstAccessAnim tween ends at.
        dummyWidget.transform.localPosition = new Vector3(0, -mainSV.panel.height, 0);
    }

    public void PrePositionForArena()
    {
        StartCoroutine(WaitPrePosition());
    }

    private IEnumerator WaitPrePosition()
    {
        yield return new WaitForEndOfFrame();
        Vector3 newPos = dummyWidget.transform.localPosition;
        // Moves the content down 300 more units after a frame, then advances the tutorial.
        newPos.y -= 300f;
        dummyWidget.transform.localPosition = newPos;
        TutorialManager.Instance.controller.Step();
    }

    /// <summary>
    /// Enables one scene button and raises its building to depth 100 and the label to 101, so they
    /// draw above widgets at lower depths; scrolling stops while they are shown. It returns the
    /// result of TransformPoint applied to the button's position shifted 100 units in x.
    /// </summary>
    public Vector3 ShowBuilding(int buildingIndex)
    {
        sceneBtns[buildingIndex].isEnabled = true;
        buildings[buildingIndex].depth = 100;
        buildings[buildingIndex].GetComponentInChildren<UILabel>().depth = 101;
        mainSV.enabled = false;

        Vector3 screenPos = sceneBtns[buildingIndex].transform.position;
        screenPos.x += 100f;
        return sceneBtns[buildingIndex].transform.TransformPoint(screenPos);
    }

    public void OpenLogin()
    {
        loginPanel.SetActive(true);
        gameServicesPanel.SetActive(true);
        overlay.SetActive(false);
        UIUtils.SetButtonChildrenStates(btnConfig, true, false);
        UIUtils.SetButtonChildrenStates(btnProfile, true, false);

        for (int i = 0; i < sceneBtns.Length; i++)
            if(sceneBtns[i].enabled)    
                sceneBtns[i].isEnabled = true;
    }

    private void TutorialStep()
    {
        TutorialManager.Instance.controller.Step();
    }
}
