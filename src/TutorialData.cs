/// <summary>
/// Keeps tutorial flags and progress in TutorialData.bytes, one tagged wrapper per value, read from
/// and written to disk on every property access.
/// </summary>
public class TutorialData
{
	const string fileName = "TutorialData.bytes";

    BoolPersistentData isTutorialActive                  = new BoolPersistentData(fileName, "isTutorialActive");
    BoolPersistentData canShowTutorialHeroUpgrade        = new BoolPersistentData(fileName, "canShowTutorialHeroUpgrade");
    BoolPersistentData canShowTutorialCardUpgrade        = new BoolPersistentData(fileName, "canShowTutorialCardUpgrade");
    IntPersistentData tutorialPart                       = new IntPersistentData(fileName, "tutorialPart");

	public TutorialData() { }

    /// <summary>
    /// Stored under "isTutorialActive"; LoadingScreen ORs it into GeneralData.FirstPlay to force
    /// the first-play tutorial.
    /// </summary>
    public bool IsTestTutorialActive
    {
        get { return isTutorialActive.PersistentData; }
        set { isTutorialActive.PersistentData = value; }
    }

    public bool CanShowTutorialHeroUpgrade {
        get { return canShowTutorialHeroUpgrade.PersistentData; }
        set { canShowTutorialHeroUpgrade.PersistentData = value; }
    }

    public bool CanShowTutorialCardUpgrade {
        get { return canShowTutorialCardUpgrade.PersistentData; }
        set { canShowTutorialCardUpgrade.PersistentData = value; }
    }

    public int TutorialPart
    {
        // A missing value reads as -1 and is replaced with 0 on disk, so the first read saves 0
        // and returns it after a second load.
        get { if (tutorialPart.PersistentData == -1) tutorialPart.PersistentData = 0 ; return tutorialPart.PersistentData; }
        set { tutorialPart.PersistentData = value; }
    }
}
