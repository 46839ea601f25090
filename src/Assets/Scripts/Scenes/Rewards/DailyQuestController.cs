/*
 * Runs the daily quest screen: on awake it fetches the task list, sorts it by name, binds it and
 * signals readiness, and a claim on any row asks the server for that task's bonus.
 */
using System.Linq;
using Assets.Scripts.API.ServerData;
using Assets.Scripts.Scenes.Shared;
using static Assets.Scripts.Globals;

namespace Assets.Scripts.Scenes.Rewards
{
    /// <summary>
    /// Điều khiển những diễn biến của Nhiệm vụ hàng ngày ở màn hình chính của game...
    /// </summary>
    public class DailyQuestController : SceneBase
    {
        public DailyQuestList lstDailyQuest;

        public DailyQuestController()
            : base(SceneIds.DailyQuests, true)
        {
        }

        protected override void RegisterUIEvents()
        {
            lstDailyQuest.ItemSelected += item =>
            {
                Net.Out.RequestDailyTaskBonus(item.Data.TaskId, data =>
                {
                    if (data.BonusMoney > 0)
                    {
                        UI.Toast(string.Format("Nhận thưởng nhiệm vụ {0}.", item.Data.Name));
                        App.User.Coins += data.BonusMoney;
                    }
                    // A follow-up task from the server replaces the claimed row in place rather
                    // than adding a new one.
                    if (data.NextTask != null)
                    {
                        lstDailyQuest.UpdateItem(item, data.NextTask);
                    }
                });
            };
        }

        protected override void OnAwake()
        {
            Net.Out.GetDailyTaskList(data =>
            {
                data = data.OrderBy(m => m.Name).ToArray();

                // With this server flag set, tasks with ids 8 to 14 inclusive are left out.
                if (Settings.Server.IsReviewVersion)
                {
                    data = data.Where(m => m.TaskId < 8 || m.TaskId > 14).ToArray();
                }

                lstDailyQuest.Bind(data, false);
                // OnReady runs only after the list has arrived and been bound.
                OnReady();
            });
        }
    }
}
