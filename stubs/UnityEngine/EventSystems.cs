// Stand-in for Unity's UnityEngine.EventSystems pointer interfaces and event data.
namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour { }

	public interface IEventSystemHandler { }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }

	public abstract class AbstractEventData { }
	public class BaseEventData : AbstractEventData { }
	/// <summary>
	/// Only these two properties are given here; Unity's PointerEventData has many more.
	/// </summary>
	public class PointerEventData : BaseEventData
	{
		public Vector2 position { get; set; }
		public Camera pressEventCamera { get; set; }
	}
}
