/*
 * Runs the match state machine shared over Photon. The master client sets state through the state
 * property, which sends a buffered RPC; every client then records it, fires the event for that
 * state and switches music. Act ticks once a second and starts the coroutine for the current
 * state, where Prematch counts down and then has the master start the match. On StartMatch the
 * master runs an 80-second countdown, then a 30-second Fast one, broadcasting the remaining time
 * each second; if the state becomes Duel, a 30-second duel timer replaces either, and running out
 * in Fast or Duel sends a timeout to all clients.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MatchFSM : Photon.PunBehaviour
{
    #region VARIABLES
    public UILabel timerLabel;
    public UILabel timeTitleLabel;
    /// <summary>
    /// Writing this directly skips the events and music change that RpcInternalSetState performs.
    /// </summary>
    public FSMState m_state;
    public System.Action onPreMatch;
    public System.Action onStartMatch;
    public System.Action onEndMatch;
    public System.Action onDuel;
    public System.Action onGameTimeout;
    public System.Action normalMode;
    public System.Action onFastMode;

    /// <summary>
    /// Timer lengths in seconds, counted down one per second.
    /// </summary>
    public const int NormalModeDuration = 80;
    public const int FastModeDuration = 30;
    public const int DuelDuration = 30;

    /// <summary>
    /// Number of one-second Act ticks spent in Prematch before the match starts.
    /// </summary>
    public const int preMatchDuration = 7;
    int prematchTimer;

    float timer;

    #endregion

    // Networked state, buffered for all clients.
    public FSMState state
    {
        get { return m_state; }
        set
        {
            // Writes from other clients are dropped. The RPC is buffered, so clients joining later
            // replay the state changes.
            if (PhotonNetwork.isMasterClient)
            {
                photonView.RPC("RpcInternalSetState", PhotonTargets.AllBuffered, value);
            }
        }
    }

    // Called when state property gets a value
    [PunRPC]
    void RpcInternalSetState(FSMState state)
    {
        Debug.Log("Setting State: " + state);
        // Repeated values are ignored, so events and timer coroutines start once per state; since
        // m_state begins as CheckOponent, setting that state does nothing.
        if (state == m_state) return;
        m_state = state;

        if (state == FSMState.StartMatch)
        {
            if (onStartMatch != null)
                onStartMatch();

            // Only the master runs the countdown; others receive it through RPCSetTimerCount.
            if (PhotonNetwork.isMasterClient)
            {
                StartCoroutine(NormalMode());
            }
        }

        if (state == FSMState.EndMatch)
            if (onEndMatch != null)
                onEndMatch();

        if (state == FSMState.Duel)
            if (onDuel != null)
                onDuel();

        if (state == FSMState.Prematch)
            if (onPreMatch != null)
                onPreMatch();

        if (state == FSMState.Fast)
        {
            if (onFastMode != null)
                onFastMode();

            if (PhotonNetwork.isMasterClient)
            {
                StartCoroutine(FastMode());
            }
        }

        ChangeSong();
    }

    #region UNITY CYCLE
    // Use this for initialization
    void Start()
    {
        if (timeTitleLabel != null && timeTitleLabel.gameObject.activeInHierarchy)
            timeTitleLabel.text = Localization.Get("Time", true);

        prematchTimer = preMatchDuration;
        StartCoroutine(Act());
    }
    #endregion

    #region STATE DEFINITION
    IEnumerator CheckOponent()
    {
        yield return null;
    }

    IEnumerator Prematch()
    {
        // From the seventh tick on, the master sends the start request every tick until StartMatch
        // arrives; the duplicate check in RpcInternalSetState absorbs the repeats.
        prematchTimer--;
        if (prematchTimer <= 0)
        {
            if (PhotonNetwork.isMasterClient)
                photonView.RPC("RPCStartMatch", PhotonTargets.AllViaServer);
        }

        yield return null;
    }

    [PunRPC]
    void RPCStartMatch()
    {
        // Runs on every client, but the state setter only broadcasts on the master.
        state = FSMState.StartMatch;
    }

    IEnumerator StartMatch()
    {
        yield return null;
    }

    IEnumerator EndMatch()
    {
        yield return null;
    }

    IEnumerator Fast()
    {
        yield return null;
    }

    IEnumerator Duel()
    {
        yield return null;
    }

    #endregion

    IEnumerator Act()
    {
        while (true)
        {
            yield return new WaitForSeconds(1.0f);
            // A new coroutine is started each second; the stub states just yield once.
            StartCoroutine(state.ToString());
        }
    }

    /// <summary>
    /// Decrements before broadcasting, so the label shows 79 first and 0 last. Duel or EndMatch,
    /// checked once per tick, ends this loop, Duel handing over to DuelTimer; finishing moves the
    /// match to Fast.
    /// </summary>
    IEnumerator NormalMode()
    {
        timer = NormalModeDuration;

        while (timer > 0)
        {
            timer--;
            photonView.RPC("RPCSetTimerCount", PhotonTargets.AllBufferedViaServer, timer);

            if (state == FSMState.Duel)
            {
                StartCoroutine(DuelTimer());
                yield break;
            }
            else if (state == FSMState.EndMatch)
            {
                yield break;
            }

            yield return new WaitForSeconds(1.0f);
        }

        Debug.Log("Normal Mode FINISHED");
        if (state != FSMState.Fast)
            state = FSMState.Fast;

        yield break;
    }

    /// <summary>
    /// Same countdown as NormalMode over 30 seconds; reaching 0 without Duel or EndMatch times the
    /// game out on all clients.
    /// </summary>
    IEnumerator FastMode()
    {
        timer = FastModeDuration;

        Debug.Log("Starting FAST MODE!");
        photonView.RPC("SetOvertimeText", PhotonTargets.AllBufferedViaServer);

        while (timer > 0)
        {
            timer--;
            photonView.RPC("RPCSetTimerCount", PhotonTargets.AllBufferedViaServer, timer);

            if (state == FSMState.Duel)
            {
                StartCoroutine(DuelTimer());
                yield break;
            }
            else if (state == FSMState.EndMatch)
            {
                yield break;
            }

            yield return new WaitForSeconds(1.0f);
        }

        if (PhotonNetwork.isMasterClient)
        {
            photonView.RPC("RPCOnTimeout", PhotonTargets.AllViaServer);
        }
    }

    [PunRPC]
    void RPCSetTimerCount(float time)
    {
        if (time < 0)
        {
            time = 0;
        }
        // Non-master clients keep timer in sync through this call. The label shows minutes and
        // seconds, e.g. 75 becomes 01:15.
        timer = time;
        var minutes = Mathf.Floor(timer / 60).ToString("00");
        var seconds = Mathf.Floor(timer % 60).ToString("00");
        timerLabel.text = minutes + ":" + seconds;
    }

    [PunRPC]
    void RPCOnTimeout()
    {
        onGameTimeout();
    }

    [PunRPC]
    void SetOvertimeText()
    {
        if (timeTitleLabel != null && timeTitleLabel.gameObject.activeInHierarchy)
        {
            timeTitleLabel.text = Localization.Get("overtime", true);
            timeTitleLabel.color = Color.yellow;
        }
    }

    [PunRPC]
    void SetDuelText()
    {
        if (timeTitleLabel != null && timeTitleLabel.gameObject.activeInHierarchy)
        {
            timeTitleLabel.text = Localization.Get("Duel", true);
            timeTitleLabel.color = Color.red;
        }
    }

    /// <summary>
    /// Takes over from the normal or fast countdown once Duel is seen; only EndMatch stops it
    /// early.
    /// </summary>
    IEnumerator DuelTimer()
    {
        timer = DuelDuration;

        photonView.RPC("SetDuelText", PhotonTargets.AllBufferedViaServer);

        while (timer > 0)
        {
            timer--;
            photonView.RPC("RPCSetTimerCount", PhotonTargets.AllBufferedViaServer, timer);

            if (state == FSMState.EndMatch)
            {
                yield break;
            }

            yield return new WaitForSeconds(1.0f);
        }

        if (PhotonNetwork.isMasterClient)
        {
            photonView.RPC("RPCOnTimeout", PhotonTargets.AllViaServer);
        }
    }

    #region SOUNDS
    void ChangeSong()
    {
        // Duel and Fast share the overtime music; CheckOponent and EndMatch leave the current
        // music playing.
        switch (state)
        {
            case FSMState.Duel:
                SoundManager.Instance.PlayOvertime();
                break;
            case FSMState.Prematch:
                SoundManager.Instance.PlayBattleOpening();
                break;
            case FSMState.Fast:
                SoundManager.Instance.PlayOvertime();
                break;
            case FSMState.StartMatch:
                SoundManager.Instance.PlayMusic();
                break;
            default:

                break;
        }
    }

    #endregion
}
