// Stand-in for Unity's UnityEngine.UI.Selectable and Button: the base of the widgets a touch acts on, and
// the button whose onClick a touch invokes.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour
	{
		public bool interactable { get; set; } = true;

		public Graphic targetGraphic { get; set; }
	}

	public class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent
		{
		}

		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
	}
}
