/// <summary>
/// Localized text for a LangKeys value, whose name is the localization key. None gives empty text.
/// </summary>
public static class LocalizationManager
{
	public static string GetKeys(LangKeys key)
	{
		return key == LangKeys.None ? string.Empty : Localization.Get(key.ToString());
	}
}
