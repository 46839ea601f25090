/*
 * Dialog shown when the player lacks money, offering to add money, go to the rewards scene, or
 * cancel. The rewards route depends on the active scene: from a game it leaves the table, room and
 * game in that order before loading Rewards. From the game hall it leaves the room and game, and
 * elsewhere it loads Rewards directly.
 */
using Assets.Scripts.Unity;
using UnityEngine;
using Assets.Scripts.Forms;
using UnityEngine.UI;
using Assets.Scripts.Scenes.Shared;
using Assets.Scripts.Scenes.Shared.Layouts;
using Assets.Scripts.API.Enums;
using Assets.Scripts.Scenes.Root;

namespace Assets.Scripts.Scenes.Shared.Dialogs
{
	public class LackMoneyDialog: uiDialog
	{
		public Text lblContent;
		public uiExpandableContainer container;
		public StackLayout layout;
		public Button btnAddMoney;
		public Button btnRewards;
		public Button btnCancel;
		
		protected override void OnAwake()
		{
			this.OnClick(btnAddMoney, () =>
			{
				Close(false);
				CommonDialogs.AddMoney();
			});
			
			this.OnClick(btnRewards, () =>
			{
				Close(false);

                switch (UI.GetActiveScene().SceneId)
                {
                    case SceneIds.InGame:
                        UI.StartLoading();

                        // Each leave call runs from the previous one's success callback, so the
                        // scene only changes after all steps finish; if leaving the table is
                        // refused, the loading indicator is cleared and a toast is shown instead.
                        Globals.Net.Out.LeaveTable(false
                            , reason =>
                            {
                                Globals.Net.Out.LeaveRoom(() =>
                                {
                                    Globals.Net.Out.LeaveGame(() =>
                                    {
                                        UI.LoadScene(SceneIds.Rewards);
                                    });
                                });
                            }
                            , () => { UI.FinishLoading(); UI.Toast("Bạn không thể dời bàn khi ván cờ đã bắt đầu."); }
                        );

                        break;
                    case SceneIds.GameHall:
                        UI.StartLoading();

                        Globals.Net.Out.LeaveRoom(() =>
                        {
                            Globals.Net.Out.LeaveGame(() =>
                            {
                                UI.LoadScene(SceneIds.Rewards);
                            });
                        });

                        break;
                    default:
                        UI.LoadScene(SceneIds.Rewards);
                        break;
                }
			});
			
			this.OnClick(btnCancel, () =>
			{
				Close(true);
			});
		}
		public void Open(string message, string title = "Thông báo")
		{
			this.Show();
			SetTitle(title);
			lblContent.text = message;
			container.Expand();
			
			// The rewards button is hidden in the in-game scene and shown elsewhere, and
			// layout.Arrange runs after that so the stack reflects the button's visibility.
			if (ScreenManager.Active.IsActive(SceneIds.InGame))
				btnRewards.Hide();
			else
			 	btnRewards.Show();
			
			layout.Arrange();			
			base.Open();
		}
	}
}
