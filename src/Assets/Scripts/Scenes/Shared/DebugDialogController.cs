/*
 * Debug dialog that shows the shared log as one rich-text label. Awake fills the label from the
 * existing logs and subscribes to LogAdded. The handler only queues entries under locker, and
 * OnUpdate appends the queued entries and empties the queue, so the label changes only in the
 * dialog's update. OnDestroy unsubscribes.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Forms;
using Assets.Scripts.Unity;
using static Assets.Scripts.Globals;
using UnityEngine.UI;

namespace Assets.Scripts.Scenes.Shared
{
    public class DebugDialogController : uiDialog
    {
        public Text lblLogs;
        public Button btnClearLogs;

        private object locker = new object();
        private List<DebugLog> newLogs = new List<DebugLog>();

        private void Awake()
        {
            this.OnClick(btnClearLogs, () =>
            {
                // Clears the shared log, the pending queue and the label together, so entries
                // queued before the click are not appended afterwards.
                Debug.ClearLogs();
                lock (locker)
                {
                    newLogs.Clear();
                }
                lblLogs.text = string.Empty;
            });
            
            Debug.LogAdded += Debug_LogAdded;

            lblLogs.text = string.Join("\r\n", Debug.Logs.Select(m => string.Format("<b>{0:HH:mm:ss}</b>: {1}", m.LoggedAt, m.Content)).ToArray());

            base.Awake();
        }

        protected override void OnUpdate()
        {
            lock (locker)
            {
                foreach (var log in newLogs)
                {
                    lblLogs.text += string.Format("\r\n<b>{0:HH:mm:ss}</b>: {1}", log.LoggedAt, log.Content);
                }
                newLogs.Clear();
            }
        }

        private void Debug_LogAdded(DebugLog log)
        {
            lock (locker)
            {
                newLogs.Add(log);
            }
        }

        void OnDestroy()
        {
            Debug.LogAdded -= Debug_LogAdded;
        }
    }
}
