/*
 * Dialog that lists waiting tables other than the current one and refreshes them every five
 * seconds while open. Open stores the table to exclude, opens the dialog and starts the polling
 * coroutine. Closing the dialog stops the coroutine. Picking a table closes the dialog as
 * confirmed and raises TableSelected with that table.
 */
using Assets.Scripts.Common.Extensions;
using Assets.Scripts.API.ServerData;
using Assets.Scripts.Forms;
using Assets.Scripts.Scenes.GameHall;
using System;
using System.Linq;
using System.Collections;
using UnityEngine;

namespace Assets.Scripts.Scenes.InGameNew.Dialogs
{
    public class WaitingRoomDialog : uiDialog
    {
        const float REFRESH_TIMEOUT = 5f;

        public int tableId;
        public RoomList waitingRoom;

        private IEnumerator refreshCoroutine;

        public event Action<RoomTableData> TableSelected;

        protected override void OnAwake()
        {
            waitingRoom.JoinTable += (item) =>
            {
                // Closing first stops the refresh before listeners handle the chosen table.
                Close(cancelled: false);
                TableSelected.Raise(item);
            };
        }

        private IEnumerator RefreshRoutine()
        {
            int i = 0;
            while (true)
            {
                // The loading indicator starts only on the first pass. Each response calls
                // FinishLoading and rebinds the list in place.
                if (i == 0) 
                    UI.StartLoading();

                Globals.Net.Out.GetWaitingTables((data) =>
                {
                    // Drops the table whose id was passed to Open so it does not appear in the
                    // list.
                    data = data.Where(m => m.TableId != tableId).ToArray();
                    waitingRoom.Bind(data);

                    UI.FinishLoading();
                    ShowInView();
                });
                        
                i++;
                // A new request is sent every five seconds whether or not the previous response
                // has arrived.
                yield return new WaitForSeconds(REFRESH_TIMEOUT);
            }
        }

        public void Open(int tableId)
        {
            this.tableId = tableId;

            Open();

            // The enumerator is kept so OnClosed can stop this same coroutine.
            refreshCoroutine = RefreshRoutine();
            StartCoroutine(refreshCoroutine);
        }

        protected override void OnClosed(bool cancelled)
        {
            StopCoroutine(refreshCoroutine);
            base.OnClosed(cancelled);
        }
    }
}
