/*
 * Daily task bonus: the task id, its bonus money and the next task's data.
 */
namespace Assets.Scripts.API.ServerData
{
	public class DailyTaskBonusData
	{
		public byte TaskId;
		public int BonusMoney;
		public DailyTaskData NextTask;
	}
}
