/*
 * Opens a ProfilePage for the player named in ProfileParams, always on the Profile tab and
 * editable. The page's Ready event drives the scene's OnReady, and its Closed event goes back.
 */
using Assets.Scripts.Scenes.Shared;

namespace Assets.Scripts.Scenes.Profile
{
	/// <summary>
	/// The Profile scene: the player's own profile page, opened with <see cref="ProfileParams"/>.
	/// </summary>
	public class ProfileController : SceneBase
	{
		#region Inspector Fields

		public ProfilePage profile;
		#endregion

		public ProfileController() : base(SceneIds.Profile, true)
		{
		}

		#region Life

		protected override void RegisterUIEvents()
		{
			profile.Ready += () => OnReady();
			profile.Closed += () => GoBack();
		}

		protected override void OnAwake()
		{
			// GameId and ReadOnly keep their defaults.
			profile.Params = new ProfilePage.ProfileParameters
			{
				PlayerName = GetParams<ProfileParams>().PlayerName,
				MainTab = ProfilePage.MainTabIndex.Profile
			};
			profile.OnInit();
		}
		#endregion
	}
}
