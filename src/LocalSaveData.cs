/// <summary>
/// Gives the whole app one shared LocalData and one TutorialData instance.
/// </summary>
public static class LocalSaveData
{
	public static LocalData   LocalData   = new LocalData();
	public static TutorialData TutorialData = new TutorialData();
}
