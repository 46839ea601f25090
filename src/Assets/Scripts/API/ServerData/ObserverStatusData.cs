namespace Assets.Scripts.API.ServerData
{
	using Scripts.Services;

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
