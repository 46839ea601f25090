/*
 * Detail popup for one avatar or wand. OpenAvatar and OpenWand fill the image, name, price, expiry
 * and description from the resource catalogue and open the dialog; an id with no catalogue entry
 * does not open it. The change-avatar button, wired once in OnAwake, sends the stored itemId to
 * the server. On reply it raises AvatarChanged with that id and closes.
 */
using System;
using Assets.Scripts.Common.Extensions;
using Assets.Scripts.Forms;
using Assets.Scripts.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Scenes.Profile
{
	public class ItemDetailDialog : uiDialog
	{
		#region Inspector Fields

		public Image imgItem;
		public Text lblName;
		public Text lblPrice;
		public Text lblExpire;
		public Text lblDescription;
		public Button btnChangeAvatar;
		public Button btnClose;
		#endregion

		#region Internal Fields

		#endregion

		#region Properties
		#endregion

		#region Getters

		#endregion

		#region Event Handlers
		public event Action<byte> AvatarChanged;
		/// <summary>
		/// Set by each open call and read later by the change-avatar handler.
		/// </summary>
		private byte itemId;
		#endregion

		#region Utilities

		#endregion

		#region Life
		protected override void OnAwake()
		{
			this.OnClick(btnClose, () => Close(true));
			this.OnClick(btnChangeAvatar, () =>
			                        {
			                        	UI.StartLoading();
			                        	Globals.Net.Out.SelectAvatar(itemId, () =>
			                        	                                     {
			                        	                                     	AvatarChanged.Raise(itemId);
			                        	                                     	Close(false);
			                        	                                     	UI.FinishLoading();
			                        	                                     });
			                        });
		}
		public void OpenAvatar(byte itemId, TimeSpan duration, bool canChange)
		{
			this.itemId = itemId;
			var item = Globals.Resource.GetAvatar(itemId);
			if (item != null)
			{
				imgItem.sprite = item.value;
				lblName.text = item.name;
				lblPrice.text = Globals.Formats.Price(item.price);
				lblExpire.text = Globals.Formats.ItemExpireIn(duration);
				// Without a description, the content height shrinks by the description label's
				// height, e.g. 80 less for an 80-unit label.
				if (item.description.IsNullOrWhitespace())
				{
					var rect = dialog.content.GetComponent<RectTransform>();
					rect.sizeDelta = rect.sizeDelta.AddY(-lblDescription.rectTransform.sizeDelta.y);
				}
				lblDescription.text = item.description;
				// When the avatar cannot be changed, the button is hidden and the close button is
				// moved to anchored x 0.
				if (canChange)
				{
					btnChangeAvatar.Show();
				}
				else
				{
					btnChangeAvatar.Hide();
					btnClose.GetComponent<RectTransform>().AnchorPosX(0);
				}
				Open();
			}
		}
		public void OpenWand(byte itemId, TimeSpan duration)
		{
			this.itemId = itemId;
			var item = Globals.Resource.GetWand(itemId);
			if (item != null)
			{
				imgItem.sprite = item.value;
				lblName.text = item.name;
				// Wand prices are formatted with Number, while avatar prices use Price.
				lblPrice.text = Globals.Formats.Number(item.price);
				lblExpire.text = Globals.Formats.ItemExpireIn(duration);
				if (item.description.IsNullOrWhitespace())
				{
					var rect = dialog.content.GetComponent<RectTransform>();
					rect.sizeDelta = rect.sizeDelta.AddY(-lblDescription.rectTransform.sizeDelta.y);
				}
				lblDescription.text = item.description;
				btnChangeAvatar.Hide();
				btnClose.GetComponent<RectTransform>().AnchorPosX(0);
				Open();
			}
		}
		#endregion
	}
}
