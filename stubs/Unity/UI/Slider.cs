// Stand-in for Unity's UnityEngine.UI.Slider: keeps its value; a change of it invokes onValueChanged.
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Slider : Selectable
	{
		public class SliderEvent : UnityEvent<float>
		{
		}

		float m_Value;

		public SliderEvent onValueChanged { get; set; } = new SliderEvent();

		public virtual float value
		{
			get { return m_Value; }
			set
			{
				if (m_Value == value)
					return;
				m_Value = value;
				onValueChanged.Invoke(m_Value);
			}
		}
	}
}
