// Stand-in for Unity's UnityEngine.UI.Mask: keeps whether the mask's own graphic shows.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Mask : UIBehaviour
	{
		public bool showMaskGraphic { get; set; } = true;
	}
}
