/*
 * Lucky box outcome code together with an amount.
 */
namespace Assets.Scripts.API.ServerData
{
	public class LuckyBoxResultData
	{
		public LuckyBoxCodes Code;
		public int Amount;
	}
}
