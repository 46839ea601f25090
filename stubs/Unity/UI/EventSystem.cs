// Stand-in for Unity's UnityEngine.EventSystems: EventSystem, the event data, RaycastResult and the drag
// handler interfaces. There is no drawing here, so a raycast hits nothing; the selection is only kept.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public class EventSystem : UIBehaviour
	{
		static EventSystem s_Current;

		GameObject m_CurrentSelected;

		/// The event system of the scene; one is made when the scene has none yet.
		public static EventSystem current
		{
			get
			{
				// Unity gives null when no event system is enabled; this stub makes one.
				if (s_Current == null)
					s_Current = new GameObject("EventSystem").AddComponent<EventSystem>();
				return s_Current;
			}
			set { s_Current = value; }
		}

		public GameObject currentSelectedGameObject
		{
			get { return m_CurrentSelected; }
		}

		public void SetSelectedGameObject(GameObject selected)
		{
			m_CurrentSelected = selected;
		}

		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
		{
			raycastResults.Clear();
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			if (s_Current == null)
				s_Current = this;
		}

		protected override void OnDisable()
		{
			if (s_Current == this)
				s_Current = null;
			base.OnDisable();
		}
	}

	public abstract class AbstractEventData
	{
	}

	public class BaseEventData : AbstractEventData
	{
		public BaseEventData(EventSystem eventSystem)
		{
		}
	}

	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem eventSystem) : base(eventSystem)
		{
		}

		public Vector2 position { get; set; }

		public Vector2 delta { get; set; }

		public GameObject pointerDrag { get; set; }
	}

	public struct RaycastResult
	{
		public int depth;

		public GameObject gameObject { get; set; }

		public bool isValid
		{
			get { return gameObject != null; }
		}
	}

	public interface IEventSystemHandler
	{
	}

	public interface IInitializePotentialDragHandler : IEventSystemHandler
	{
		void OnInitializePotentialDrag(PointerEventData eventData);
	}

	public interface IBeginDragHandler : IEventSystemHandler
	{
		void OnBeginDrag(PointerEventData eventData);
	}

	public interface IDragHandler : IEventSystemHandler
	{
		void OnDrag(PointerEventData eventData);
	}

	public interface IEndDragHandler : IEventSystemHandler
	{
		void OnEndDrag(PointerEventData eventData);
	}
}
