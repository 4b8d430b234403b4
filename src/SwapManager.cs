using System;
using UnityEngine;

public class SwapManager : Photon.PunBehaviour
{
    public static SwapManager instance = null;
    public Slot[] t1;
    public Slot[] t2;

    public Action<HeroModel, HeroModel> OnSwapFailed;

    private HeroModel heroToSwap1, heroToSwap2;


    public class Swap
    {
        private Slot slot1, slot2;
    }

    private void Awake()
    {
        instance = this;
    }
    /// <summary>
    /// Executes the Swap process and inverts the position of the slots
    /// </summary>
    /// <param name="hero1"></param>
    /// <param name="hero2"></param>
    public void SwapHero(HeroModel hero1, HeroModel hero2)
    {
		// Only SlotID values are exchanged here; card feedback visibility is swapped first so the
		// effects move with the heroes.
		int h1Slot = hero1.SlotID;
		int h2Slot = hero2.SlotID;

		bool h1FXActive = hero1.slot.cardFeedback.activeInHierarchy;
		bool h2FXActive = hero2.slot.cardFeedback.activeInHierarchy;
		bool h1NegFXActive = hero1.slot.negativeCardFeedback.activeInHierarchy;
		bool h2NeFXActive = hero2.slot.negativeCardFeedback.activeInHierarchy;

		hero2.slot.negativeCardFeedback.gameObject.SetActive(h1NegFXActive);
		hero1.slot.negativeCardFeedback.gameObject.SetActive(h2NeFXActive);

		hero2.slot.cardFeedback.gameObject.SetActive(h1FXActive);
		hero1.slot.cardFeedback.gameObject.SetActive(h2FXActive);

		SwapHeroToSlot(hero1, h2Slot);
		SwapHeroToSlot(hero2, h1Slot);
    }

    public void SwapHeroByID(HeroModel heroModel, int slotID)
    {
        Slot[] slotSide;
        // Only the local human player's heroes map to t1; everything else resolves against t2.
        if (heroModel.isMine && heroModel.isHuman)
		{
			slotSide = t1;
		}
		else
		{
			slotSide = t2;
		}

        SwapHero(heroModel, slotSide[slotID].heroModel);
    }

	public void SwapInputFailed(HeroModel hero1, HeroModel hero2)
	{
		if (OnSwapFailed != null)
		{
		OnSwapFailed(hero1, hero2);
		}
	}

	private void SwapHeroToSlot (HeroModel hero, int slotID)
	{
		hero.SlotID = slotID;
	}
    /// <summary>
    /// Checks if the slots can be swapped: slots one or three apart,
    /// except slots 2 and 3.
    /// </summary>
    /// <param name="slot1">slot to swap</param>
    /// <param name="slot2">slot to be swapped</param>
    /// <returns>return true if swap is valid</returns>
    public bool CheckSwap(int slot1, int slot2)
    {
        // Accepts slots one or three apart plus the pair 1 and 4, then excludes the 2 and 3 pair.
        if (Mathf.Abs(slot1 - slot2) == 3 || Mathf.Abs(slot1 - slot2) == 1 || (slot1 == 4 && slot2 == 1) || (slot1 == 1 && slot2 == 4) )
        {
            if ((slot1 == 2 && slot2 == 3) || (slot1 == 3 && slot2 == 2))
                return false;
            return true;
        }
        else
            return false;
    }
}
