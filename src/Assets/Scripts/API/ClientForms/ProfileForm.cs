/*
 * Profile fields the client fills in: full name, gender, email, birth date, home town and status
 * text.
 */
using Assets.Scripts.API.Enums;
using System;

namespace Assets.Scripts.API.ClientForms
{
	public class ProfileForm
	{
		public string FullName;
		public Enums.Genders Gender;
		public string Email;
		public DateTime BirthDate;
		public string HomeTown;
		public string Status;
	}
}
