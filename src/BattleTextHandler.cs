/*
 * Shows floating combat text over heroes from two pools: a fixed-size pool of damage texts built
 * in Start, and a label pool that grows on demand. Each Show method takes a free pooled item,
 * places it at the hero's parent, sets its text and colour and starts a tween. A pooled item
 * becomes free again once it is inactive. When every damage text is busy, the request is dropped.
 */
using System.Collections.Generic;
using UnityEngine;

public class BattleTextHandler : MonoBehaviour {
	[SerializeField] GameObject damagePoolParent;
	[SerializeField] GameObject damageTextPrefab;
	/// <summary>
	/// Fixed size of the damage text pool; zero means damage text is never shown.
	/// </summary>
	[SerializeField] int damagePoolAmount;

	[SerializeField] GameObject uiPoolParent;
	[SerializeField] UILabel uiLabelPrefab;

	List<DamageTextFeedback> damagePoolList = new List<DamageTextFeedback> ();
	List<UILabel> uiLabelPoolList = new List<UILabel>(); 

    public Color[] textColors;

	// Use this for initialization
	void Start () {
		for (int i = 0; i < damagePoolAmount; i++) {
			GameObject damage = Instantiate (damageTextPrefab, damagePoolParent.transform);
			damage.SetActive (false);
			damagePoolList.Add (damage.GetComponent<DamageTextFeedback> ());
		}
	}

	/// <summary>
	/// Scans in order and returns the first inactive item. maxLayer holds the sorting order of the
	/// last active item before it, so the new text draws one above: active items at orders 3 and 4
	/// give 5. Returns null when all items are active.
	/// </summary>
	DamageTextFeedback GetPooledDamageText(Vector3 _newPos){
		int maxLayer = 0;
		for (int i = 0, l = damagePoolList.Count; i < l; i++) {
			DamageTextFeedback damage = damagePoolList[i];
			if(damage.gameObject.activeInHierarchy)
				maxLayer = damage.Canvas.sortingOrder;
			else {
				damage.gameObject.SetActive (true);
				damage.transform.position = _newPos;
				damage.Canvas.sortingOrder = (maxLayer + 1);
				return damage;
			}
		}
		return null;
	}

	/// <summary>
	/// A reused label has its alpha reset to 1 because the fade leaves it at 0. If no label is
	/// free, a new child is added, so this method never returns null.
	/// </summary>
	UILabel GetPooledUILabel(){
		for (int i = 0, l = uiLabelPoolList.Count; i < l; i++) {
			if (!uiLabelPoolList [i].gameObject.activeInHierarchy) {
				uiLabelPoolList [i].gameObject.SetActive (true);
				uiLabelPoolList [i].alpha = 1.0f;
				return uiLabelPoolList [i];
			}
		}

		GameObject newPooledLabel = NGUITools.AddChild (uiPoolParent, uiLabelPrefab.gameObject);
		UILabel label = newPooledLabel.GetComponent<UILabel> ();
		uiLabelPoolList.Add (label);
		return label;
	}

	void TextAnimation(DamageTextFeedback _damage){
		Vector3 pos = _damage.transform.localPosition;
		// Raises the text half a unit over 0.5 seconds, then calls BeginDeactivateSelf with 1.0.
		pos.y += 0.500f; 
		TweenPosition tween = TweenPosition.Begin (_damage.gameObject, 0.5f, pos);
		tween.method = UITweener.Method.EaseOut;
		_damage.BeginDeactivateSelf (1.0f);
	}

	void LabelAnimation(GameObject target, Vector3 targetPos){
		TweenPosition tweenPos = TweenPosition.Begin (target, 0.5f, targetPos, true);
		tweenPos.method = UITweener.Method.EaseOut;

		// Fades to transparent over 0.25 seconds after a 0.5 second delay, so the fade starts once
		// the move ends.
		TweenAlpha.Begin (target, 0.25f, 0.0f, 0.5f);
	}

	public void ShowDamage(GameObject goHero, int damageAmount, Color color)
    {
		DamageTextFeedback damageTextFeedback  = GetPooledDamageText(goHero.transform.parent.position);

		if (damageTextFeedback == null)
			return;

		// Negative amounts are shown as positive; -25 prints 25.
		damageAmount = Mathf.Abs (damageAmount);
		TextAnimation (damageTextFeedback);
        damageTextFeedback.TextUI.text = damageAmount.ToString();

        damageTextFeedback.TextUI.color = color;
	}

    public void ShowArmorReduction(GameObject goHero, int armorAmount, Color color)
    {
        DamageTextFeedback damageTextFeedback = GetPooledDamageText(goHero.transform.parent.position);

        if (damageTextFeedback == null)
            return;

        TextAnimation(damageTextFeedback);
        damageTextFeedback.TextUI.text = "(" + armorAmount.ToString() + ")";

        damageTextFeedback.TextUI.color = color;
    }

    public void ShowBlock(GameObject goHero)
    {
        DamageTextFeedback damageTextFeedback = GetPooledDamageText(goHero.transform.parent.position);

        if (damageTextFeedback == null)
            return;

        Vector3 posx = damageTextFeedback.transform.localPosition;

        // Clamps local x to between -2 and 2; for example, 3.4 becomes 2 and -5 becomes -2.
        if (posx.x > 2.0f) posx.x = 2.0f;
        else if (posx.x < -2.0f) posx.x = -2.0f;

        damageTextFeedback.transform.localPosition = posx;

        TextAnimation(damageTextFeedback);
        damageTextFeedback.TextUI.text = string.Format("({0})", Localization.Get("Block_Gameplay"));

        damageTextFeedback.TextUI.color = textColors[8];
    }

    public void ShowCustomText(string text, GameObject goHero)
    {

        DamageTextFeedback damageTextFeedback = GetPooledDamageText(goHero.transform.parent.position);

        if (damageTextFeedback == null)
            return;

        Vector3 posx = damageTextFeedback.transform.localPosition;

        if (posx.x > 2.0f) posx.x = 2.0f;
        else if (posx.x < -2.0f) posx.x = -2.0f;

        damageTextFeedback.transform.localPosition = posx;

        TextAnimation(damageTextFeedback);
        damageTextFeedback.TextUI.text = text;

        // Block and custom text read textColors entries 8 and 10, so the array needs at least 11
        // colours.
        damageTextFeedback.TextUI.color = textColors[10];
    }


    public void ShowScoreText(GameObject goHero, Vector3 targetPos, int scoreAmount, Color color){
		UILabel label = GetPooledUILabel();

		// Places the label over the hero's parent in UI space, then zeroes z.
		NGUIMath.OverlayPosition(label.transform, goHero.transform.parent);
		Vector3 newPos = label.transform.localPosition;
		newPos.z = 0;
		label.transform.localPosition = newPos;

		label.text = "+" + scoreAmount.ToString ();
		label.color = color;

		LabelAnimation(label.gameObject, targetPos);
	}

    public void RPCShowEffect()
    {

    }
}
