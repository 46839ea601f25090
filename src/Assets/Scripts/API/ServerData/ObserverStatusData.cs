/*
 * A seat position with an observer flag.
 */
namespace Assets.Scripts.API.ServerData
{

	public class ObserverStatusData
	{
		public byte Position
		{
			get;
			set;
		}

		public bool IsObserver;
	}
}
