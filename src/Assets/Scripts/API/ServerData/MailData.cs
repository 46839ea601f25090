/*
 * Mail message with id, date, sender, recipient, subject, content and a FullyLoaded flag; From and
 * To are virtual so that subclasses can pin one side.
 */
using System;

namespace Assets.Scripts.API.ServerData
{
	public class MailData
	{
		public string MailId
		{
			get;
			set;
		}

		public DateTime Date
		{
			get;
			set;
		}

		public virtual string From
		{
			get;
			set;
		}

		public virtual string To
		{
			get;
			set;
		}

		public string Subject
		{
			get;
			set;
		}

		public string Content
		{
			get;
			set;
		}

		public bool FullyLoaded
		{
			get;
			set;
		}
	}
}
