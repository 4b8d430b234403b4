/*
 * Builds the visual side of the blacksmith screen and exposes the smith animation, alert, lock and
 * time-label arrays so other blacksmith code can drive them. CreateForge instantiates a forge
 * entry under the container and hands the ForgeObj back to the caller, which wires its callbacks
 * and status. UnlockAnim plays a short staggered particle burst at a position. ShowHideHeading
 * raises or lowers the heading panel; CardSellViewController calls it with true when its panel
 * opens and with false when it closes.
 */
using System.Collections;
using System.Collections.Generic;
using Engine.Lib;
using Game.Managers;
using UnityEngine;

public class BlacksmithView : BlacksmithElement {

    [SerializeField] UIPanel panelHeading;
    [SerializeField] UIButton headingBackButton;
    [SerializeField] GameObject[] headingButtons;

    [SerializeField] GameObject forgePrefab;
	[SerializeField] GameObject forgeContainer;

	[Header("SMITHS")]
	[SerializeField] GameObject[] forgeAnims;
	public GameObject[] ForgeAnims {
		get { return forgeAnims; }
	}

	[SerializeField] GameObject[] smithAlerts;
	public GameObject[] SmithAlerts {
		get { return smithAlerts; }
	}

	[SerializeField] GameObject[] smithLocks;
	public GameObject[] SmithLocks {
		get { return smithLocks; }
	}

	[SerializeField] UILabel[] smithTimeLabels;
	public UILabel[] SmithTimeLabels {
		get { return smithTimeLabels; }
	}

    [SerializeField] GameObject[] unlockParticles;

    void Start() {

    }

    /// <summary>
    /// The label is numbered from one, so forgeIndex 0 reads as the forge key followed by " 1". The
    /// widget is anchored to the container so it stretches with it.
    /// </summary>
    public ForgeObj CreateForge(int forgeIndex) {
        var forge = NGUITools.AddChild(forgeContainer, forgePrefab).GetComponent<ForgeObj>();
        forge.ForgeName.text = LocalizationManager.GetKeys(LangKeys.Forge) + " " + (forgeIndex + 1);
        forge.GetComponent<UIWidget>().SetAnchor(forgeContainer);
        return forge;
    }

    /// <summary>
    /// Must be started as a coroutine and needs at least three entries in unlockParticles. Bursts
    /// appear 0.4 s, 0.5 s and 0.6 s after the start, and each one is destroyed 2 s after it
    /// spawns.
    /// </summary>
    public IEnumerator UnlockAnim(Vector3 _pos) {
        yield return new WaitForSeconds(.4f);
        Destroy(Instantiate(unlockParticles[0], _pos, Quaternion.identity), 2f);
        yield return new WaitForSeconds(.1f);
        Destroy(Instantiate(unlockParticles[1], _pos, Quaternion.identity), 2f);
        yield return new WaitForSeconds(.1f);
        Destroy(Instantiate(unlockParticles[2], _pos, Quaternion.identity), 2f);
    }

    /// <summary>
    /// With active true, the panel moves to the "Top" sorting layer at order 7, the back button is
    /// disabled and the heading buttons are hidden. With false, it returns to "Default" at order 1
    /// and the heading buttons show again.
    /// </summary>
    public void ShowHideHeading(bool active) {
        panelHeading.sortingLayerName = active ? "Top" : "Default";
        panelHeading.useSortingOrder = active;
        panelHeading.sortingOrder = active ? 7 : 1;
        UIUtils.SetButtonChildrenStates(headingBackButton, !active, false);
        foreach (var button in headingButtons) {
            button.SetActive(!active);
        }
    }
}
