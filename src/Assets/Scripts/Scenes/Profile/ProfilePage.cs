/*
 * Shows a player's personal info, avatars, wands and one game's achievements. OnInit chains four
 * server requests in order (profile, achievements, avatars, wands), and only after the last reply
 * does it pick the tab and call OnReady. OnFirstLoad wires the list and button handlers. StartEdit
 * and Save toggle the personal-info fields between shown values and editors. BindAchievement fills
 * trophyPoints, which the trophy handler reads.
 */
using System;
using System.Globalization;
using System.Linq;
using Assets.Scripts.API.ClientForms;
using Assets.Scripts.API.Enums;
using Assets.Scripts.API.ServerData;
using Assets.Scripts.Scenes.Shared;
using Assets.Scripts.Scenes.Shared.SimpleList;
using Assets.Scripts.Scenes.Shared.Tabs;
using Assets.Scripts.Unity;
using UnityEngine;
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
		public FormFieldGender fldGender;
		public FormField fldEmail;
		public FormField fldBirthDate;
		public FormField fldHomeTown;
		public FormField fldStatus;
		public ListBase lstAvatars;
		public ListBase lstWands;
		public Button btnEdit;
		public Button btnSave;
		public Button btnRemoveFriend;

		// Achievements
		public Text lblGame;
		public Text lblElo;
		public Text lblRank;
		public Text lblWinCount;
		public Text lblLoseCount;
		public Text lblDrawCount;
		public TrophyList lstTrophies;
		public GameObject prefabTrophyDialog;
		#endregion

		#region Internal Fields

		// The points of each trophy (by TrophyTypes) of the achievements shown
		private int[] trophyPoints;
		#endregion

		#region Life

		protected override void OnFirstLoad()
		{
			this.OnClick(btnClose, OnClosed);

			lstAvatars.ItemSelected += item =>
			{
				var avatar = (PlayerItem)item.Data;
				// Passes !ReadOnly as the dialog's editable flag. The callback sets the local
				// user's avatar id and the shown image.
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

			lstTrophies.ItemSelected += item =>
			{
				// When CreateDialog returns null, no dialog opens.
				var dialog = UI.CreateDialog<TrophyDialog>(prefabTrophyDialog, true, false);
				if (dialog != null)
				{
					// Indexing by the cast type relies on the BigWin, FastWin, ToughWin order of
					// trophyPoints in BindAchievement matching the TrophyTypes values.
					dialog.Open(item.Data.Type, trophyPoints[(int)item.Data.Type]);
				}
			};

			this.OnClick(btnEdit, StartEdit);
			this.OnClick(btnSave, Save);
			this.OnClick(btnRemoveFriend, () =>
			{
				UI.StartLoading();
				// After the server's reply, the message is toasted and the page closes.
				Globals.Net.Out.RemoveFriend(Params.PlayerName, message =>
				{
					UI.FinishLoading();
					UI.Toast("{0}", message);
					OnClosed();
				});
			});
		}

		/// <summary>
		/// The personal info's fields turn to their editors.
		/// </summary>
		public void StartEdit()
		{
			foreach (var field in Fields)
			{
				field.StartEdit();
			}
			btnEdit.Hide();
			btnSave.Show();
		}

		/// <summary>
		/// Saves what the fields' editors hold (UPDATE_PROFILE_REQUEST), then shows it; a birth date not in the
		/// form dd/MM/yyyy is refused (an empty one clears it).
		/// </summary>
		public void Save()
		{
			DateTime birthDate;
			// An empty birth date fails the parse but passes this check, so birthDate stays
			// default(DateTime). A value in another order, such as one with a 13th month, is
			// refused before anything is sent.
			if (!DateTime.TryParseExact(fldBirthDate.GetEditValue(), "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out birthDate)
				&& !string.IsNullOrEmpty(fldBirthDate.GetEditValue()))
			{
				UI.Toast("Ngày sinh không hợp lệ. Vui lòng nhập theo dạng ngày/tháng/năm.");
				return;
			}
			var form = new ProfileForm
			{
				FullName = fldFullName.GetEditValue(),
				Gender = (Genders)Globals.Convert.To<byte>(fldGender.GetEditValue(), (byte)Genders.Unknown),
				Email = fldEmail.GetEditValue(),
				BirthDate = birthDate,
				HomeTown = fldHomeTown.GetEditValue(),
				Status = fldStatus.GetEditValue()
			};

			UI.StartLoading();
			// The fields leave edit mode and show their edited values only in the success
			// callback, which is also where loading ends.
			Globals.Net.Out.UpdateProfile(form, () =>
			{
				foreach (var field in Fields)
				{
					field.SetValue(field.GetEditValue());
					field.EndEdit();
				}
				btnSave.Hide();
				btnEdit.Show();
				UI.FinishLoading();
			});
		}

		public override void OnInit()
		{
			var name = Params.PlayerName;

			lblPlayerName.text = name;

			// Each request starts inside the previous one's callback, so the four run one after
			// another and OnReady comes only after all four have replied.
			Globals.Net.Out.GetProfile(name, profile =>
			{
				BindProfile(profile);

				Globals.Net.Out.GetPlayerAchievement(name, achievements =>
				{
					// Prefers the achievements for Params.GameId, then any game's. A null is
					// handled by BindAchievement.
					BindAchievement(achievements.FirstOrDefault(m => m.GameId == Params.GameId) ?? achievements.FirstOrDefault());

					Globals.Net.Out.GetPlayerItems(name, PlayerItemsData.PlayerItemsDataType.Avatar, avatars =>
					{
						lstAvatars.Bind(avatars.Items);

						Globals.Net.Out.GetPlayerItems(name, PlayerItemsData.PlayerItemsDataType.GameItem, wands =>
						{
							lstWands.Bind(wands.Items);

							// The tab is chosen only after every list is bound.
							tabs.InitTab((int)Params.MainTab);
							OnReady();
						});
					});
				});
			});
		}
		#endregion

		#region Utilities

		private FormField[] Fields
		{
			// Builds a new array on each access. StartEdit, Save and BindProfile all walk the same
			// six fields in this order.
			get { return new[] { fldFullName, fldGender, fldEmail, fldBirthDate, fldHomeTown, fldStatus }; }
		}

		private void BindProfile(ProfileData profile)
		{
			imgAvatar.sprite = Globals.Resource.GetAvatarImage(profile.AvatarId);
			lblCoins.text = Globals.Formats.Coins(profile.Coins);
			fldFullName.SetValue(profile.Fullname);
			fldGender.SetValue(((byte)profile.Gender).ToString());
			fldEmail.SetValue(profile.Email);
			// Uses the same dd/MM/yyyy format that Save parses, and shows an empty string when
			// there is no birth date.
			fldBirthDate.SetValue(Globals.Formats.IsNull(profile.BirthDate, "{0:dd/MM/yyyy}", string.Empty));
			fldHomeTown.SetValue(profile.HomeTown);
			fldStatus.SetValue(profile.Status);
			foreach (var field in Fields)
			{
				field.EndEdit();
			}
			// The edit button is shown only on an editable page. Remove-friend is shown only on a
			// read-only page for a friend.
			btnEdit.gameObject.SetActive(!Params.ReadOnly);
			btnSave.Hide();
			btnRemoveFriend.gameObject.SetActive(Params.ReadOnly && profile.IsFriend);
		}

		private void BindAchievement(PlayerArchivementData data)
		{
			if (data == null)
			{
				// With no achievements at all, the requested game is shown with zeroed counts.
				data = new PlayerArchivementData { GameId = Params.GameId };
			}

			lblGame.text = Localization.Res.Text(data.GameId);
			lblElo.text = Globals.Formats.Number(data.Elo);
			lblRank.text = Globals.Formats.EloRank(data.Elo);
			lblWinCount.text = Globals.Formats.Number(data.WinCount);
			lblLoseCount.text = Globals.Formats.Number(data.LoseCount);
			lblDrawCount.text = Globals.Formats.Number(data.DrawCount);
			// The order here must match TrophyTypes, since the trophy handler indexes this array
			// by that type.
			trophyPoints = new[] { data.BigWinCountRecord, data.FastWinCountRecord, data.ToughWinCountRecord };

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
