/*
 * Wait dialog showing a message under a title; Open clears dialog.closeOutside before setting the
 * text and opening.
 */
using Assets.Scripts.Unity;
using UnityEngine;
using Assets.Scripts.Forms;
using UnityEngine.UI;

namespace Assets.Scripts.Scenes.Shared.Dialogs
{
	public class ProgressDialog: uiDialog
	{
		public Text lblContent;
		
		public void Open(string content, string title = "Xin chờ trong giây lát")
		{
            dialog.closeOutside = false;
			SetTitle(title);
			lblContent.text = content;
			base.Open();
		}
	}
}
