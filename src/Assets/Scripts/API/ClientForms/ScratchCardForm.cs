/*
 * Scratch card top-up input: card number, serial and the telecom provider type.
 */
using Assets.Scripts.API.Enums;

namespace Assets.Scripts.API.ClientForms
{
	public class ScratchCardForm
	{
		public string CardNo;
		public string Serial;
		public TelecomProviders TelcoType;
	}
}
