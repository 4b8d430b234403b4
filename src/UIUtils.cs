/// <summary>
/// Helpers for NGUI widgets.
/// </summary>
public static class UIUtils
{
	/// <summary>
	/// Enables or disables the button, and shows its child widgets full or half faded to match.
	/// includeInactive also fades children that are hidden at the moment.
	/// </summary>
	public static void SetButtonChildrenStates(UIButton button, bool isEnabled, bool includeInactive)
	{
		button.isEnabled = isEnabled;
		foreach (var widget in button.GetComponentsInChildren<UIWidget>(includeInactive))
			widget.alpha = isEnabled ? 1f : 0.5f;
	}
}
