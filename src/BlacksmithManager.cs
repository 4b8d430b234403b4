/*
 * Holds references to the blacksmith model, view and controller, plus the card collect, sell and
 * booster view controllers, all assigned in the inspector. Each is exposed through a read-only
 * property so other components can reach them from one place.
 */
using UnityEngine;

public class BlacksmithManager : MonoBehaviour {
	[SerializeField]BlacksmithModel _model;
		public BlacksmithModel model {get{return _model;}}
	[SerializeField]BlacksmithView _view;
		public BlacksmithView view {get{return _view;}}
	[SerializeField]BlacksmithController _controller;
		public BlacksmithController controller {get{return _controller;}}

	[SerializeField]CardCollectViewController _cardCollectVC;
		public CardCollectViewController cardCollectVC {get{return _cardCollectVC;}}
	[SerializeField]CardSellViewController _cardSellVC ;
		public CardSellViewController cardSellVC {get{return _cardSellVC;}}
	[SerializeField]CardBoosterViewController _cardBoosterVC;
		public CardBoosterViewController cardBoosterVC {get{return _cardBoosterVC;}}
}
