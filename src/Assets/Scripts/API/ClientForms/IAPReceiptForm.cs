/*
 * Serializable client payload carrying an in-app purchase receipt, its package name, a count and
 * the player's name.
 */
using System;

namespace Assets.Scripts.API.ClientForms
{
	[Serializable]
	public class IAPReceiptForm
	{
		public string PlayerName;
		public string OsType;
		public string PurchaseInfo;
		public string PackageName;
		public int Count;
	}
}
