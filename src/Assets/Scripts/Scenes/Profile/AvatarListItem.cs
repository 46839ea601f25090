/*
 * List row for an owned avatar item: binding loads the sprite for ItemId and shows the remaining
 * time, and the highlight image marks the selection.
 */
using Assets.Scripts.API.ServerData;
using Assets.Scripts.Scenes.Shared.SimpleList;
using Assets.Scripts.Unity;
using UnityEngine.UI;
using PlayerItem = Assets.Scripts.API.ServerData.PlayerItemsData.PlayerItem;

namespace Assets.Scripts.Scenes.Profile
{
	public class AvatarListItem : ListItemBaseGeneric<PlayerItem>
	{
		#region Inspector Fields

		public Image imgHighlight;
		public Image imgAvatar;
		public Text lblExpire;
		#endregion

		#region Utilities
		/// <summary>
		/// The highlight is cleared on every bind, so a reused row never keeps the previous item's
		/// selection.
		/// </summary>
		protected override void BindDataGeneric(PlayerItem data, int index)
		{
			imgAvatar.sprite = Globals.Resource.GetAvatarImage(data.ItemId);
			lblExpire.text = Globals.Formats.ItemRemains(data.RemainTime);
			imgHighlight.Hide();
		}
		public override void Deselect()
		{
			imgHighlight.Hide();
		}
		public override void Select()
		{
			imgHighlight.Show();
		}
		#endregion
	}
}
