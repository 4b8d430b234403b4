/*
 * Holds the caravan screen's local state: the stats and active flags for the three tutorial slots,
 * and the diamond cost to rush a restock, which is never below 1. Its Start launches the
 * controller and keeps the saved refresh time at the later of the stored and server values.
 */
using UnityEngine;

public class CaravanModel : CaravanElement
{
    private HeroStats[] localHeroesStats = new HeroStats[3];
    private bool[] isSlotsActive = new bool[3];
    private int mRenewDiamondCost;
	
	public HeroStats[] LocalHeroesStats
	{
		get { return localHeroesStats; }
		set {localHeroesStats = value;}
	}
	
	public bool[] IsSlotsActive
	{
		get { return isSlotsActive; }
		set { isSlotsActive = value; }
	}

    public int RenewDiamondCost
    {
        get
        {
            return mRenewDiamondCost;
        }

        set
        {
            mRenewDiamondCost = value;
            if (mRenewDiamondCost <= 0)
            {
                mRenewDiamondCost = 1;
            }
        }
    }

	void Start()
	{
        manager.controller.StartController();
        if (LocalGameData.CaravanData.LastRefreshedTime > LocalSaveData.LocalData.CaravanLastRefreshedTime)
        {
            LocalSaveData.LocalData.CaravanLastRefreshedTime = LocalGameData.CaravanData.LastRefreshedTime;
        }
	}
}
