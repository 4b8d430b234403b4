/*
 * Plays a reward effect in which five currency icons and ten tinted particles burst from a start
 * position and then fly, one after another, to the matching counter on screen. CurrencyFeedback
 * picks the target widget from the currency and starts a CurrencyAnimation coroutine. That
 * coroutine moves the target's container under this object for the length of the effect and then
 * returns it to its recorded parent. Icons and particles come from two pools of children that are
 * reused once inactive, and a shared count of running coroutines lets overlapping calls use one
 * object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CurrenciesFeedback : MonoBehaviour
{
	[SerializeField] private GameObject iconSprite;
	[SerializeField] private GameObject particleSprite;
	[SerializeField] private GameObject playerExpContainer;
	/// <summary>
	/// Indexed by (int)Currency, as are currencyLabels and currencyColors, so the entries must
	/// follow the enum's order.
	/// </summary>
	[SerializeField] private string[] currenciesSpriteNames = { "Moeda", "Diamante", "icon_exp", "icone_exp" };
	[SerializeField] private UILabel[] currencyLabels;
	[SerializeField] private Color[] currencyColors;

	private HeadingUI headingUI;
	private PopupQuests popupQuests;
    
	private List<GameObject> iconsList = new List<GameObject>();
	private List<GameObject> particlesList = new List<GameObject>();
	/// <summary>
	/// Maps each moved container to the parent it had before being moved under this object.
	/// </summary>
	private Dictionary<Transform, Transform> originParents = new Dictionary<Transform, Transform>();
	private int runningAnimations;

	void Awake()
	{
		headingUI = FindObjectOfType<HeadingUI>();
	}

	public void CurrencyFeedback(int amount, Currency currency, Vector3 initPos)
	{
		if (headingUI == null)
			return;

		GameObject targetObj = null;
		switch (currency)
		{
			case Currency.Gold:
				targetObj = headingUI.GoldContainer;
				break;
			case Currency.Diamond:
				targetObj = headingUI.DiamondContainer;
				break;
			case Currency.HeroExp:
				// Looked up on the first hero exp request only, then kept for later calls.
				if (popupQuests == null)
				{
					popupQuests = FindObjectOfType<PopupQuests>();
				}
				targetObj = popupQuests.HeroExpContainer;
				break;
			case Currency.PlayerExp:
				targetObj = headingUI.LevelContainer;
				break;
		}

		StartCoroutine(CurrencyAnimation(amount, (int)currency, initPos, targetObj));
	}

	private IEnumerator CurrencyAnimation(int amount, int currencyIndex, Vector3 initPos, GameObject targetObj)
	{
		// The container that gets moved is the target's parent, not the target itself.
		var targetContainer = targetObj.transform.parent;
		// A container that an earlier animation still holds keeps the parent recorded then.
		if (targetContainer.parent != transform)
			originParents[targetContainer] = targetContainer.parent;
		// Read back from the map, so overlapping calls on one container all restore the parent
		// seen first.
		var targetOriginParent = originParents[targetContainer];
		runningAnimations++;
		FocusCurrency(targetContainer.gameObject, transform);

        if (currencyIndex == (int)Currency.PlayerExp)
        {
            playerExpContainer.SetActive(true);
        }
        currencyLabels[currencyIndex].text = "+" + amount.ToString();
		currencyLabels[currencyIndex].MarkAsChanged();

        UISprite[] iconSprites = new UISprite[5];
		for (int i = 0; i < iconSprites.Length; i ++)
		{
			iconSprites[i] = GetPooledObj(iconSprite, iconsList).GetComponent<UISprite>();
			iconSprites[i].spriteName = currenciesSpriteNames[currencyIndex];
			iconSprites[i].transform.position = initPos;

			float width = iconSprites[i].GetAtlasSprite().width;
			float height = 80f;
			float ratio = width / iconSprites[i].GetAtlasSprite().height;

			// Height is fixed at 80 and width follows the atlas sprite's aspect: a 120 by 60
			// sprite gives a ratio of 2 and a 160 by 80 icon.
			iconSprites[i].SetDimensions(Mathf.RoundToInt(height * ratio), Mathf.RoundToInt(height));
			
			// Each icon drifts over 2 seconds to a random point up to 0.2 units sideways and 0.1
			// to 0.5 units up.
			var endPos = iconSprites[i].transform.position + new Vector3(Random.Range(-0.2f, 0.2f), Random.Range(0.1f, 0.5f));
			iTween.MoveTo(iconSprites[i].gameObject, iTween.Hash("position", endPos, "time", 2f, "easetype", "easeOutCirc"));
		}

		UISprite[] particleSprites = new UISprite[10];
		for (int i = 0; i < particleSprites.Length; i ++)
		{
			particleSprites[i] = GetPooledObj(particleSprite, particlesList).GetComponent<UISprite>();
			particleSprites[i].color = currencyColors[currencyIndex];
			particleSprites[i].transform.position = initPos;

			float scale = Random.Range(0.75f, 1f);
			particleSprites[i].transform.localScale = new Vector3(scale, scale, 1);
			var endPos = particleSprites[i].transform.position + new Vector3(Random.Range(-0.2f, 0.2f), Random.Range(0.1f, 0.5f));
			iTween.MoveTo(particleSprites[i].gameObject, iTween.Hash("position", endPos, "time", 2f, "easetype", "easeOutQuint"));
		}

		yield return new WaitForSeconds(0.5f);

		var index = 0;
		var targetPos = targetObj.transform.position;

		// Each 0.1 seconds one particle, and in the first five steps one icon, starts a 0.75
		// second flight to the target, so the last flight starts 0.9 seconds in.
		while (index < 10)
		{
			if (index < 5)
				iTween.MoveTo(iconSprites[index].gameObject, iTween.Hash("position", targetPos, "time", 0.75f, "easetype", "easeInBack"));

			iTween.MoveTo(particleSprites[index].gameObject, iTween.Hash("position", targetPos, "time", 0.75f, "easetype", "easeInBack"));

			index ++;
			yield return new WaitForSeconds(0.1f);
		}

		yield return new WaitForSeconds(1f);

		// Deactivating hands them back to the pools, since GetPooledObj reuses inactive children.
		foreach (UISprite _iconSprite in iconSprites)
			_iconSprite.gameObject.SetActive(false);

		foreach (UISprite _particleSprite in particleSprites)
			_particleSprite.gameObject.SetActive(false);

        if (currencyIndex == (int)Currency.PlayerExp)
        {
            playerExpContainer.SetActive(false);
        }

		FocusCurrency(targetContainer.gameObject, targetOriginParent);

		yield return new WaitForSeconds(0.25f);

		// Only the last running animation hides the object, since hiding stops the others too.
		if (--runningAnimations == 0)
			gameObject.SetActive(false);
	}

	/// <summary>
	/// Toggling after the reparent makes the NGUI widgets under it go through disable and enable
	/// under their new parent.
	/// </summary>
	private void FocusCurrency(GameObject targetObj, Transform newParent)
	{
		targetObj.transform.parent = newParent;
		NGUITools.SetActive(targetObj, false);
		NGUITools.SetActive(targetObj, true);
	}

	/// <summary>
	/// Returns the first inactive object in the list, activated; when none is inactive,
	/// instantiates the prefab under this object and adds it to the list.
	/// </summary>
	private GameObject GetPooledObj(GameObject prefab, List<GameObject> goList)
	{
		for (int i = 0; i < goList.Count; i ++)
		{
			if (!goList[i].activeInHierarchy)
			{
				goList[i].SetActive(true);
				return goList[i];
			}
		}

		GameObject instance = Instantiate(prefab, transform);
		instance.SetActive(true);
		goList.Add(instance);

		return instance;
	}
}
