/*
 * Daily task state: progress toward a target amount, the bonus, a received flag and a name.
 */
namespace Assets.Scripts.API.ServerData
{
	public class DailyTaskData
	{
		public byte TaskId;
		public int BonusMoney;
		public int TargetAmount;
		public int CurrentAmount;
		public bool Received;
		public string Name;
	}
}
