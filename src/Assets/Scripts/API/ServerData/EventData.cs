/*
 * Event entry holding an id, a timestamp and an unread flag.
 */
using System;

namespace Assets.Scripts.API.ServerData
{
	public class EventData
	{
		public int EventId;
		public DateTime Datetime;
		public bool Unread;
	}
}
