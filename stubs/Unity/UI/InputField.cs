// Stand-in for Unity's UnityEngine.UI.InputField: keeps its text; a change of the text invokes
// onValueChanged, and onEndEdit is what the end of typing (a touch elsewhere) invokes.
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class InputField : Selectable
	{
		public class OnChangeEvent : UnityEvent<string>
		{
		}

		public class SubmitEvent : UnityEvent<string>
		{
		}

		string m_Text = string.Empty;

		public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();

		public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();

		public string text
		{
			get { return m_Text; }
			set
			{
				value = value ?? string.Empty;
				if (m_Text == value)
					return;
				m_Text = value;
				onValueChanged.Invoke(m_Text);
			}
		}
	}
}
