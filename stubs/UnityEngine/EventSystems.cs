// Stand-in for Unity's UnityEngine.EventSystems (not the real engine): pointer handler interfaces and ExecuteEvents, so a
// test can send a pointer event to an object's active and enabled handlers.
using System.Linq;

namespace UnityEngine.EventSystems
{
	public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerEnterHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }

	public class EventSystem : MonoBehaviour { }

	public class PointerEventData
	{
		public bool eligibleForClick;

		public PointerEventData(EventSystem eventSystem) { }
	}

	public static class ExecuteEvents
	{
		public delegate void EventFunction<T>(T handler, PointerEventData eventData);

		public static EventFunction<IPointerDownHandler> pointerDownHandler { get { return (h, d) => h.OnPointerDown(d); } }
		public static EventFunction<IPointerUpHandler> pointerUpHandler { get { return (h, d) => h.OnPointerUp(d); } }
		public static EventFunction<IPointerClickHandler> pointerClickHandler { get { return (h, d) => h.OnPointerClick(d); } }

		public static bool Execute<T>(GameObject target, PointerEventData eventData, EventFunction<T> functor)
		{
			var handlers = target.m_Components.OfType<T>().Where(h => !(h is Behaviour) || ((Behaviour)(object)h).isActiveAndEnabled).ToArray();
			foreach (var h in handlers) functor(h, eventData);
			return handlers.Length > 0;
		}
	}
}
