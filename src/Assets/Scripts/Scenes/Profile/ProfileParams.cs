/*
 * A plain holder with one public field, a player's name.
 */
namespace Assets.Scripts.Scenes.Profile
{
	public class ProfileParams
	{
		public string PlayerName;
	}
}
