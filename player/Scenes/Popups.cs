// The dialog prefabs that Modals loads from Resources/PopupModals: each carries a PopupModal, whose labels and
// buttons are blank placeholders.
using UnityEngine;

public static partial class Scenes
{
	static readonly string[] dialogs = {
		"ShowLoadingPopup", "ShowWarningPopup", "ShowNoMoneyPopup", "ShowPaymentConfirmation",
		"ShowCoinVideoPopup", "ShowQuestionPopup", "ShowWatchVideo"
	};

	static void Popups ()
	{
		foreach (var dialog in dialogs) {
			string name = dialog;
			Resources.Register ("PopupModals/" + name, () => new GameObject (name, typeof (PopupModal)));
		}
		// The King's tutorial popup is left only by its one button: it has no close or second button.
		Resources.Register ("PopupModals/ShowTutorialPopup", () => {
			var popup = new GameObject ("ShowTutorialPopup", typeof (PopupModal));
			foreach (var button in new[] { "closeBtn", "negBtn" }) {
				Set (popup.GetComponent<PopupModal> (), button, InactiveChild (popup, button, typeof (UIButton)).GetComponent<UIButton> ());
			}
			return popup;
		});
	}
}
