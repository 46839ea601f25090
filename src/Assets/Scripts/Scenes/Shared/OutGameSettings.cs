/*
 * Drives the out-of-game settings menu, which has vibration, music and sound toggles plus profile
 * and report buttons. Open refreshes every control from global state before showing the menu. Each
 * toggle click flips its global setting, saves settings, and redraws only that toggle's label and
 * state. The profile button switches between two labels and states depending on the account.
 */
#region

using Assets.Scripts.Common.Extensions;
using Assets.Scripts.Effects;
using Assets.Scripts.Forms;
using Assets.Scripts.Scenes.Shared.Layouts;
using Assets.Scripts.Scenes.Shared.Popups;
using Assets.Scripts.Unity;
using UnityEngine;
using UnityEngine.UI;

#endregion

namespace Assets.Scripts.Scenes.Shared
{
	public class OutGameSettings : MenuBase
	{
		public Button btnReport;
		public Button btnProfile;
		public uiToggle chkViberation;
		public uiToggle chkMusic;
		public uiToggle chkSound;
		public GridLayout layout;

		public void UpdateStates()
		{
			ShowPersonalProfileSettings();
			ShowViberationSettings();
			ShowMusicSettings();
			ShowSoundSettings();
			UpdateSize();
		}

		public void ShowPersonalProfileSettings()
		{
			// State 0 with the first label applies when the profile can be updated or the user has
			// a Facebook account. Every other account gets state 1 with the password label.
			if (Globals.App.User.Data.UserData.CanUpdateProfile)
			{
				btnProfile.GetFirstChild<Text>().text = "Tài khoản liên kết";
				btnProfile.GetComponent<uiToggle>().SetState(0);
			}
			else
			{
				if (Globals.App.User.IsFacebookAccount)
				{
					btnProfile.GetFirstChild<Text>().text = "Tài khoản liên kết";
					btnProfile.GetComponent<uiToggle>().SetState(0);
				}
				else
				{
					btnProfile.GetFirstChild<Text>().text = "Đổi mật khẩu";
					btnProfile.GetComponent<uiToggle>().SetState(1);
				}
			}
		}

		public void ShowViberationSettings()
		{
			var on = Globals.Settings.VibrateEnabled;
			chkViberation.OnOff(on);
			chkViberation.GetFirstChild<Text>().text = on ? "Bật rung" : "Tắt rung";
		}

		public void ShowMusicSettings()
		{
			var on = Globals.Audio.MusicEnabled;
			chkMusic.OnOff(on);
			chkMusic.GetFirstChild<Text>().text = on ? "Bật nhạc nền" : "Tắt nhạc nền";
		}

		public void ShowSoundSettings()
		{
			var on = Globals.Audio.SoundEnabled;
			chkSound.OnOff(on);
			chkSound.GetFirstChild<Text>().text = on ? "Bật tiếng" : "Tắt tiếng";
		}

		private void UpdateSize()
		{
			// The grid is arranged first so the rect has its final size before it is placed from
			// the bottom.
			layout.Arrange();

			var rect = GetComponent<RectTransform>();
			rect.FromBottom(90.5f);
		}

		public override void Open(Button activeOwner)
		{
			// States are refreshed before the base shows the menu, so it never appears with stale
			// values.
			UpdateStates();
			base.Open(activeOwner);
		}

		private void Awake()
		{
			chkViberation.OnClick(() =>
				{
					Globals.Settings.VibrateEnabled = !Globals.Settings.VibrateEnabled;
					Globals.Settings.Save();
					ShowViberationSettings();
				}, Globals.Resource.sounds.click);

			chkMusic.OnClick(() =>
				{
					Globals.Audio.MusicEnabled = !Globals.Audio.MusicEnabled;
					Globals.Settings.Save();
					ShowMusicSettings();
				}, Globals.Resource.sounds.click);

			chkSound.OnClick(() =>
				{
					Globals.Audio.SoundEnabled = !Globals.Audio.SoundEnabled;
					Globals.Settings.Save();
					ShowSoundSettings();
				}, Globals.Resource.sounds.click);

			// The menu closes before the profile dialog opens.
			btnProfile.OnClick(() =>
				{
					Close();
					CommonDialogs.PersonalProfile();
				});

			btnReport.OnClick(() =>
			{
				Close();
				Unity.Utilities.SendMail(Globals.Settings.SupportEmail);
			});
		}
	}
}
