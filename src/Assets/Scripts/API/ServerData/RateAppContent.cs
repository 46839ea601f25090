/*
 * Rating prompt: whether the app was rated, a bonus, a title and content text.
 */
namespace Assets.Scripts.API.ServerData
{
	public class RateAppContent
	{
		public bool Rated;

		public int Bonus;

		public string Title;

		public string Content;
	}
}
