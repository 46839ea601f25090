// Stand-in for Unity's UnityEngine.UI.ScrollRect and Scrollbar. No layout is computed: the normalized
// position is the one last set, a change of it invokes onValueChanged, and a drag moves the content by the
// pointer's delta along the allowed axes and invokes onValueChanged.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		public class ScrollRectEvent : UnityEvent<Vector2>
		{
		}

		Vector2 m_NormalizedPosition = new Vector2(0f, 1f);
		ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

		public RectTransform content;

		public bool horizontal = true;

		public bool vertical = true;

		public Scrollbar horizontalScrollbar;

		public Scrollbar verticalScrollbar;

		public ScrollRectEvent onValueChanged
		{
			get { return m_OnValueChanged; }
			set { m_OnValueChanged = value; }
		}

		public Vector2 normalizedPosition
		{
			get { return m_NormalizedPosition; }
			set
			{
				if (m_NormalizedPosition.x == value.x && m_NormalizedPosition.y == value.y)
					return;
				m_NormalizedPosition = value;
				m_OnValueChanged.Invoke(m_NormalizedPosition);
			}
		}

		public virtual void OnInitializePotentialDrag(PointerEventData eventData)
		{
		}

		public virtual void OnBeginDrag(PointerEventData eventData)
		{
		}

		public virtual void OnDrag(PointerEventData eventData)
		{
			if (content != null)
			{
				var position = content.anchoredPosition;
				if (horizontal)
					position.x += eventData.delta.x;
				if (vertical)
					position.y += eventData.delta.y;
				content.anchoredPosition = position;
			}
			m_OnValueChanged.Invoke(m_NormalizedPosition);
		}

		public virtual void OnEndDrag(PointerEventData eventData)
		{
		}
	}

	public class Scrollbar : Selectable
	{
		public RectTransform handleRect;
	}
}
