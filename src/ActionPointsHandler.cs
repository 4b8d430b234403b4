/*
 * Keeps the action-point meter for a match as a fraction from 0 to 1 and shows it as whole points
 * from 0 to 10 on a label and a progress bar. Awake hooks match events: match start begins a
 * coroutine that tops the fraction up every 0.1 s, fast mode switches it to a second rate, and
 * match end sets the rate multiplier to zero. Every change goes through the actionPoints setter,
 * which clamps the value, raises the gain events when the whole-point count changes, and redraws.
 */
using System;
using System.Collections;
using UnityEngine;

public class ActionPointsHandler : MonoBehaviour
{
	public static ActionPointsHandler instance;

	[SerializeField] private UIProgressBar actionProgressBar;
	[SerializeField] private GameObject apIcon;
	[SerializeField] private UILabel apLabel;
	[SerializeField] private float actionPointsFreq;
	[SerializeField] private float fastModeFreq;
	[SerializeField] private float m_actionPoints;
	[SerializeField] private UILabel noEnergyLabel;

	private bool isFastMode;
	private Color startColor;
	public Color UseFlashColor;
	public Color NotEnoughtFlashColor;
	public Action<int> OnAPGained;
	public Action OnApAdded;
	public int currentAPValue;
	public float apGainFrequencyModifier = 1f;

	/// <summary>
	/// The getter returns points (the fraction times 10), but the setter takes a fraction, so new
	/// values are built from m_actionPoints and not from this getter.
	/// </summary>
	public float actionPoints {
		get {
			return m_actionPoints * 10f;
		}
		set {
			value = Mathf.Clamp01 (value);
			// The events fire only when the floored point count changes: going from 0.47 to 0.52
			// moves 4 to 5, while going from 0.41 to 0.47 only redraws.
			if (Mathf.FloorToInt (value * 10f) != currentAPValue) {
				currentAPValue = Mathf.FloorToInt (value * 10f);
				if (OnAPGained != null) {
					OnAPGained.Invoke (Mathf.FloorToInt (value * 10f));
				}
				if (OnApAdded != null) {
					OnApAdded.Invoke ();
				}
				if (currentAPValue % 1f == 0f) {
					StartCoroutine (APIconAnim ());
				}
			}
			SetActionPoints (value);
		}
	}

	private void SetActionPoints (float fraction)
	{
		if (fraction > 1f) {
			fraction = 1f;
		} else if (fraction < 0f) {
			fraction = 0f;
		}
		m_actionPoints = fraction;
		apLabel.text = Mathf.FloorToInt (m_actionPoints * 10f).ToString ();
		actionProgressBar.Set (fraction, true);
	}

	private void Awake ()
	{
		instance = this;
		// Needs a MatchFSM in the scene when Awake runs.
		FindObjectOfType<MatchFSM> ().onStartMatch += StartGame;
		FindObjectOfType<MatchFSM> ().onFastMode += StartFastMode;
		FindObjectOfType<MatchFSM> ().onEndMatch += StopActionPoints;
	}

	private void StopActionPoints ()
	{
		apGainFrequencyModifier = 0f;
	}

	private void StartFastMode ()
	{
		isFastMode = true;
	}

	public void StartGame ()
	{
		// The bar colour is captured here, so a flash before the match starts has no stored colour
		// to tween back to.
		startColor = actionProgressBar.foregroundWidget.color;
		StartCoroutine (StartActionPoints ());
	}

	private IEnumerator StartActionPoints ()
	{
		while (true) {
			// Realtime waits keep points coming in while timeScale changes; after match end the
			// loop keeps running but adds zero.
			yield return new WaitForSecondsRealtime (0.1f);
			if (!isFastMode) {
				AddAPFreq (actionPointsFreq * apGainFrequencyModifier);
			} else {
				AddAPFreq (fastModeFreq * apGainFrequencyModifier);
			}
		}
	}

	public void AddAP (int ap)
	{
		// Whole points are scaled to a fraction, so 3 AP adds 0.3 and a negative value spends
		// points.
		actionPoints = m_actionPoints + ap / 10f;
		FlashAPUsage ();
	}

	public void AddAPFreq (float freq)
	{
		actionPoints = freq + m_actionPoints;
	}

	private IEnumerator APIconAnim ()
	{
		// Grows the icon to 1.2 over 0.1 s, then tweens it back to normal size.
		TweenScale.Begin (apIcon, 0.1f, new Vector3 (1.2f, 1.2f, 1.2f));
		yield return new WaitForSeconds (0.1f);
		TweenScale.Begin (apIcon, 0.1f, Vector3.one);
	}

	public void FlashNotEnoughAP ()
	{
		TweenColor tween = TweenColor.Begin (actionProgressBar.gameObject, 0.2f, NotEnoughtFlashColor);
		// When the flash finishes, the bar tweens back to the colour captured in StartGame.
		tween.SetOnFinished (ReturnToOriginalColor);
		if (!noEnergyLabel.gameObject.activeSelf) {
			noEnergyLabel.gameObject.SetActive (true);
		}
		noEnergyLabel.color = Color.white;
		TweenAlpha.Begin (noEnergyLabel.gameObject, 1f, 0f, 1f);
	}

	public void FlashAPUsage ()
	{
		TweenColor tween = TweenColor.Begin (actionProgressBar.gameObject, 0.2f, UseFlashColor);
		tween.SetOnFinished (ReturnToOriginalColor);
	}

	private void ReturnToOriginalColor ()
	{
		TweenColor.Begin (actionProgressBar.gameObject, 0.3f, startColor);
	}
}
