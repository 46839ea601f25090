using System.Linq;
using Assets.Scripts.API.Enums;
using Assets.Scripts.API.ServerData;
using Assets.Scripts.Scenes.Shared;
using Assets.Scripts.Scenes.Shared.SimpleList;
using Assets.Scripts.Scenes.Shared.Tabs;
using Assets.Scripts.Unity;
using UnityEngine.UI;
using static Assets.Scripts.API.Logics.AchievementLogics;
using PlayerItem = Assets.Scripts.API.ServerData.PlayerItemsData.PlayerItem;

namespace Assets.Scripts.Scenes.Profile
{
	/// <summary>
	/// A player's profile (personal info, avatars, wands) and achievements in a game.
	/// Hosted by the Profile scene (own profile) and by ProfileDialogNew (read only).
	/// </summary>
	public class ProfilePage : PageBase<ProfilePage.ProfileParameters>
	{
		public enum MainTabIndex
		{
			Profile,
			Achievements
		}

		public class ProfileParameters
		{
			public string PlayerName;
			public MainTabIndex MainTab;
			public GameIds GameId;
			public bool ReadOnly;
		}

		#region Inspector Fields

		public TabBase tabs;
		public Button btnClose;

		// Profile
		public Image imgAvatar;
		public Text lblPlayerName;
		public Text lblCoins;
		public FormField fldFullName;
		public FormField fldGender;
		public FormField fldEmail;
		public FormField fldBirthDate;
		public FormField fldHomeTown;
		public FormField fldStatus;
		public ListBase lstAvatars;
		public ListBase lstWands;

		// Achievements
		public Text lblGame;
		public Text lblElo;
		public Text lblRank;
		public Text lblWinCount;
		public Text lblLoseCount;
		public Text lblDrawCount;
		public TrophyList lstTrophies;
		#endregion

		#region Life

		protected override void OnFirstLoad()
		{
			this.OnClick(btnClose, OnClosed);

			lstAvatars.ItemSelected += item =>
			{
				var avatar = (PlayerItem)item.Data;
				CommonDialogs.AvatarDetail(avatar.ItemId, avatar.RemainTime, !Params.ReadOnly, id =>
				{
					Globals.App.User.AvatarId = id;
					imgAvatar.sprite = Globals.Resource.GetAvatarImage(id);
				});
			};

			lstWands.ItemSelected += item =>
			{
				var wand = (PlayerItem)item.Data;
				CommonDialogs.WandDetail(wand.ItemId, wand.RemainTime);
			};
		}

		public override void OnInit()
		{
			var name = Params.PlayerName;

			lblPlayerName.text = name;

			Globals.Net.Out.GetProfile(name, profile =>
			{
				BindProfile(profile);

				Globals.Net.Out.GetPlayerAchievement(name, achievements =>
				{
					BindAchievement(achievements.FirstOrDefault(m => m.GameId == Params.GameId) ?? achievements.FirstOrDefault());

					Globals.Net.Out.GetPlayerItems(name, PlayerItemsData.PlayerItemsDataType.Avatar, avatars =>
					{
						lstAvatars.Bind(avatars.Items);

						Globals.Net.Out.GetPlayerItems(name, PlayerItemsData.PlayerItemsDataType.GameItem, wands =>
						{
							lstWands.Bind(wands.Items);

							tabs.InitTab((int)Params.MainTab);
							OnReady();
						});
					});
				});
			});
		}
		#endregion

		#region Utilities

		private void BindProfile(ProfileData profile)
		{
			imgAvatar.sprite = Globals.Resource.GetAvatarImage(profile.AvatarId);
			lblCoins.text = Globals.Formats.Coins(profile.Coins);
			fldFullName.SetValue(profile.Fullname);
			fldGender.SetValue(((byte)profile.Gender).ToString());
			fldEmail.SetValue(profile.Email);
			fldBirthDate.SetValue(Globals.Formats.IsNull(profile.BirthDate, "{0:dd/MM/yyyy}", string.Empty));
			fldHomeTown.SetValue(profile.HomeTown);
			fldStatus.SetValue(profile.Status);
		}

		private void BindAchievement(PlayerArchivementData data)
		{
			if (data == null)
			{
				data = new PlayerArchivementData { GameId = Params.GameId };
			}

			lblGame.text = Localization.Res.Text(data.GameId);
			lblElo.text = Globals.Formats.Number(data.Elo);
			lblRank.text = Globals.Formats.EloRank(data.Elo);
			lblWinCount.text = Globals.Formats.Number(data.WinCount);
			lblLoseCount.text = Globals.Formats.Number(data.LoseCount);
			lblDrawCount.text = Globals.Formats.Number(data.DrawCount);

			lstTrophies.Bind(new[]
			{
				new TrophyData { Type = TrophyTypes.BigWin, Level = GetLevel(data.BigWinCountRecord) },
				new TrophyData { Type = TrophyTypes.FastWin, Level = GetLevel(data.FastWinCountRecord) },
				new TrophyData { Type = TrophyTypes.ToughWin, Level = GetLevel(data.ToughWinCountRecord) }
			});
		}
		#endregion
	}
}
