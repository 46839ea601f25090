/*
 * Dialog with a content label and two buttons, Wifi and 3G, whose click handlers are registered in
 * Awake.
 */
using Assets.Scripts.Unity;
using UnityEngine;
using Assets.Scripts.Forms;
using UnityEngine.UI;

namespace Assets.Scripts.Scenes.Shared.Dialogs
{
	public class NoNetworkDialog: uiDialog
	{
		public Text lblContent;
		public Button btnWifi;
		public Button btn3G;
		
		void Awake()
		{
			this.OnClick(btnWifi, () =>
			{
			});
			this.OnClick(btn3G, () =>
			{
			});
		}
	}
}
