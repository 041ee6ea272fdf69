// Stand-in for Unity's UI and event system (not rebuilt): only the members that the game's scripts call.
// Nothing is laid out or drawn; the host hands the pointer events in.
namespace UnityEngine.UI
{
	public class Text : Component
	{
		public string text;
	}

	/// <summary>
	/// Unity's Button has onClick; this one has only enabled.
	/// </summary>
	public class Button : Behaviour
	{
	}

	public class RawImage : Component
	{
		public Texture texture;
	}

	public class ScrollRect : Component
	{
		public RectTransform content;
	}

	public class GridLayoutGroup : Component
	{
	}

	public class CanvasScaler : Component
	{
		public Vector2 referenceResolution;
	}
}

namespace UnityEngine.EventSystems
{
	public class PointerEventData
	{
		public Vector2 position;
		public Vector2 pressPosition;
		public Camera enterEventCamera;
	}

	public interface IDragHandler
	{
		void OnDrag (PointerEventData eventData);
	}

	public interface IBeginDragHandler
	{
		void OnBeginDrag (PointerEventData eventData);
	}

	public interface IPointerDownHandler
	{
		void OnPointerDown (PointerEventData eventData);
	}

	public interface IPointerUpHandler
	{
		void OnPointerUp (PointerEventData eventData);
	}
}
