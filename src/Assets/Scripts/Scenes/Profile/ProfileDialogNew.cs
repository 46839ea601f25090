/*
 * Hosts a ProfilePage: the page decides when the dialog is shown (Ready) and when it closes
 * (Closed). OpenProfile and OpenAchievement open read-only views on the profile or achievements
 * tab.
 */
using Assets.Scripts.API.Enums;
using Assets.Scripts.Forms;

namespace Assets.Scripts.Scenes.Profile
{
	public class ProfileDialogNew : uiDialog
	{
		#region Inspector Fields

		public ProfilePage profile;
		#endregion

		#region Life

		protected override void OnAwake()
		{
			profile.Ready += () => ShowInView();
			profile.Closed += () => Close(false);
		}
		/// <summary>
		/// Params must be set before OnInit, which runs after Open.
		/// </summary>
		public void Open(ProfilePage.ProfileParameters p)
		{
			profile.Params = p;
			Open();
			profile.OnInit();
		}
		public void OpenProfile(string playerName)
		{
			Open(new ProfilePage.ProfileParameters
			     {
			     	PlayerName = playerName,
			     	MainTab = ProfilePage.MainTabIndex.Profile,
			     	ReadOnly = true
			     });
		}
		public void OpenAchievement(string playerName, GameIds gameId)
		{
			Open(new ProfilePage.ProfileParameters
			     {
			     	PlayerName = playerName,
			     	MainTab = ProfilePage.MainTabIndex.Achievements,
			     	GameId = gameId,
			     	ReadOnly = true
			     });
		}
		#endregion
	}
}
