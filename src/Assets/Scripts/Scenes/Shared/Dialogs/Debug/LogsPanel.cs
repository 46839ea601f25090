/*
 * Scrollable panel listing the shared debug log, one prefab item per entry. Awake subscribes to
 * LogAdded and builds items for the logs already present. The handler queues new entries under
 * locker, and Update turns them into items. The panel holds at most 200 items by dropping 100 at a
 * time, and it stays at the bottom only when the view was already there.
 */
using System.Collections.Generic;
using Assets.Scripts.Scenes.Shared.Layouts;
using Assets.Scripts.Unity;
using static Assets.Scripts.Globals;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using GridLayout = Assets.Scripts.Scenes.Shared.Layouts.GridLayout;

namespace Assets.Scripts.Scenes.Shared.Dialogs.Debug
{
    public class LogsPanel : MonoBehaviour
    {
        public ScrollRect scrollview;
        public GameObject prefabLogItem;
        public GridLayout layout;
        public Button btnClearLogs;

        private object locker = new object();
        private List<DebugLog> newLogs = new List<DebugLog>();
        private int count;

        void Awake()
        {
            this.OnClick(btnClearLogs, () => ClearLogs());
            Globals.Debug.LogAdded += Debug_LogAdded;

            layout.ClearItems();
            foreach (var item in Globals.Debug.Logs)
            {
                AddLog(item);
            }

            layout.Arrange();
            scrollview.ScrollToBottom();
        }

        private void AddLog(DebugLog log)
        {
            var item = layout.AddItem(prefabLogItem);
            var component = item.GetComponent<Text>();
            // The prefab may carry either a Text or a TextMeshProUGUI. An item with neither stays
            // blank but still counts toward the limit.
            if (component != null)
            {
                component.text = string.Format("<b>{0:HH:mm:ss}</b>: {1}", log.LoggedAt, log.Content);
            }
            else
            {
                var textMeshComponent = item.GetComponent<TextMeshProUGUI>();
                if (textMeshComponent != null)
                {
                    textMeshComponent.text = string.Format("<b>{0:HH:mm:ss}</b>: {1}", log.LoggedAt, log.Content);
                }
            }
            count++;

            // For example, the 201st item makes count 201, so the first 100 items from GetItems
            // are destroyed and count drops to 101.
            if (count > 200)
            {
                var items = layout.GetItems();
                for (int i = 0; i < 100; i++)
                {
                    UI.Destroy(items[i]);
                }
                count -= 100;
            }
        }
        
        void Update()
        {
            DebugLog[] logs = null;

            lock (locker)
            {
                // The queue is copied and cleared under the lock, and the items are built outside
                // it so LogAdded is not held up meanwhile.
                logs = newLogs.ToArray();
                newLogs.Clear();
            }

            if (logs.Length > 0)
            {
                // This is read before items are added. A y of 0 is the bottom of a ScrollRect, so
                // the view follows new entries only when it was already there.
                var atBottom = scrollview.normalizedPosition.y <= 0;
                foreach (var log in logs)
                {
                    AddLog(log);
                }

                Canvas.ForceUpdateCanvases();
                layout.Arrange();
                if (atBottom)
                    scrollview.ScrollToBottom();
            }
        }

        void OnDestroy()
        {
            Globals.Debug.LogAdded -= Debug_LogAdded;
        }

        private void Debug_LogAdded(DebugLog log)
        {
            lock (locker)
            {
                newLogs.Add(log);
            }
        }

        private void ClearLogs()
        {
            Globals.Debug.ClearLogs();
            lock (locker)
            {
                newLogs.Clear();
            }
            // The shared log, the pending queue, the items and the counter are reset together, so
            // the 200-item limit starts again from zero.
            layout.ClearItems();
            count = 0;
        }
    }
}
