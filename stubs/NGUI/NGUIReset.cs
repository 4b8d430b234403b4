// Stand-in support for NGUI: clears NGUI's static state when the stand-in engine resets.
using System.Runtime.CompilerServices;
using UnityEngine;

static class NGUIReset
{
	[ModuleInitializer]
	internal static void Init()
	{
		Host.Resetting += Clear;
	}

	static void Clear()
	{
		UIRoot.list.Clear();
		UIButton.current = null;
		UIToggle.current = null;
		UIInput.current = null;
		UICamera.hoveredObject = null;
		UICamera.lastHit = default(RaycastHit);
		UICamera.lastWorldPosition = Vector3.zero;
		Localization.Clear();
	}
}
