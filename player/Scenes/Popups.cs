// The dialog prefabs that Modals loads from Resources/PopupModals: each carries a PopupModal, whose labels and
// buttons are blank placeholders.
using UnityEngine;

public static partial class Scenes
{
	static readonly string[] dialogs = {
		"ShowLoadingPopup", "ShowWarningPopup", "ShowNoMoneyPopup", "ShowPaymentConfirmation",
		"ShowCoinVideoPopup", "ShowQuestionPopup", "ShowWatchVideo", "ShowTutorialPopup"
	};

	static void Popups ()
	{
		foreach (var dialog in dialogs) {
			string name = dialog;
			Resources.Register ("PopupModals/" + name, () => new GameObject (name, typeof (PopupModal)));
		}
	}
}
