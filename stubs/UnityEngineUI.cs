// Stand-in for Unity's UI package (UnityEngine.UI, UnityEngine.EventSystems): the components the
// game sets. Nothing is drawn, so a raycast finds nothing.
using System.Collections.Generic;

namespace UnityEngine.UI
{
	public class Image : Behaviour
	{
		public Sprite sprite;
		public Color color = Color.white;
		public float fillAmount = 1f;
	}

	public class Text : Behaviour
	{
		public string text = "";
		public int fontSize = 14;
		public Color color = Color.white;
	}

	public class Button : Behaviour
	{
	}
}

namespace UnityEngine.EventSystems
{
	public class EventSystem : Behaviour
	{
		public static EventSystem current { get { return FindObjectOfType<EventSystem>(); } }

		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
		{
		}
	}

	public class PointerEventData
	{
		public Vector2 position;

		public PointerEventData(EventSystem eventSystem)
		{
		}
	}

	public struct RaycastResult
	{
	}
}
