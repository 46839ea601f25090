/*
 * New level reached by the player at a given seat position.
 */
namespace Assets.Scripts.API.ServerData
{
	public class PlayerNewLevelData
	{
		public byte Position;
		public int NewLevel;
	}
}
