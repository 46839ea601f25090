/*
 * Keeps a row of tab buttons in step with either one panel per tab or a single shared panel.
 * OpenTab records the old index and may wait for the delay from OnBeforeHidingTab. It then moves
 * the highlight and hides the old panel through the overridable HidePanel. HidePanel's callback
 * raises SelectedIndexChanged, and unless a handler set IsLoading, Switch then shows the new
 * panel. Subclasses change the look through Highlight, Unhighlight, HidePanel and ShowPanel.
 * InitTab sets a state with no transition.
 */
using System;
using Assets.Scripts.Common.Extensions;
using Assets.Scripts.Effects;
using Assets.Scripts.Forms;
using Assets.Scripts.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Scenes.Shared.Tabs
{
    public class TabBase : MonoBehaviour, IAppliable
    {
        public event Action<int> SelectedIndexChanged;
        /// <summary>
        /// -1 means no tab is selected; NoTab opens that index.
        /// </summary>
        public int selectedIndex = -1;

        public Button[] tabs;
        public GameObject[] panels;
        public bool singlePanel = false;

        protected virtual void OnSelectedIndexChanged(int index)
        {
            if (this.gameObject != null)
                this.Raise(SelectedIndexChanged, index);
        }

        /// <summary>
        /// Reset to false just before SelectedIndexChanged is raised; a handler that sets it true
        /// stops the automatic Switch, so the new panel stays hidden until Switch is called.
        /// </summary>
        public bool IsLoading { get; set; }

        void Awake()
        {
            for (int i = 0; i < tabs.Length; i++)
            {
                // The OnClick extension passes each button's own index i to the handler.
                this.OnClick(tabs[i], i, (index) =>
                                            {
                                                OpenTab(index);
                                            });      
            }
            OnAwake();
        }

        protected virtual void OnAwake()
        {}

        public void InitTab(int index, bool raiseChanged = false)
        {
            for (int i = 0; i < tabs.Length; i++)
            {
                Unhighlight(tabs[i]);
            }
            for (int i = 0; i < panels.Length; i++)
            {
                panels[i].Hide();                
            }
            oldIndex = index;;
            selectedIndex = index;
            
            if (selectedIndex >= 0 && selectedIndex < tabs.Length)
                Highlight(tabs[selectedIndex]);

            // Uses the one-argument ShowPanel, which clears the panel and sets its
            // anchoredPosition to (0, 0), undoing any slide offset.
            if (!singlePanel)
            {
                if (selectedIndex >= 0 && selectedIndex < panels.Length)
                    ShowPanel(panels[selectedIndex]);
            }
            else
            {
                if (panels.Length > 0)
                    ShowPanel(panels[0]);
            }

            if (raiseChanged)
                OnSelectedIndexChanged(selectedIndex);
        }

        public bool isSwitching { get; set; }

        public void OpenTab(int index, bool force = false)
        {
            // Reopening the current index is ignored unless force is set; a forced reopen runs
            // hide and show with equal old and new indexes.
            if (!force && selectedIndex == index)
                return;

            oldIndex = selectedIndex;
            selectedIndex = index;
            isSwitching = true;
            // A positive value returned for the old index postpones the switch through WaitThen;
            // otherwise it runs at once.
            var delay = OnBeforeHidingTab != null
                            ? OnBeforeHidingTab(oldIndex)
                            : 0f;
            if (delay > 0)
                this.WaitThen(delay, () => SwitchTab(index));
            else
                SwitchTab(index);
        }
        private void SwitchTab(int index)
        {
            // Indexes outside the tab range, such as -1 from NoTab, skip highlighting and panel
            // lookup.
            if (oldIndex >= 0 && oldIndex < tabs.Length)
                Unhighlight(tabs[oldIndex]);
            // Runs once the old panel is hidden; it raises the change and then shows the new panel
            // unless IsLoading was set.
            Action sw = () =>
            {
                IsLoading = false;
                OnSelectedIndexChanged(index);
                if (!IsLoading)
                    Switch();
            };
            if (index >= 0 && index < tabs.Length)
                Highlight(tabs[index]);

            // The else belongs to the inner range check: with a valid old panel, sw runs from
            // HidePanel's callback, and otherwise it runs at once.
            if (!singlePanel)
                if (oldIndex >= 0 && oldIndex < panels.Length)
                    HidePanel(panels[oldIndex], oldIndex, index, sw);
                else
                    sw();
            else
            {
                // In single-panel mode the same panel is hidden and then shown again, so
                // subclasses can animate it.
                if (panels.Length > 0)
                    HidePanel(panels[0], oldIndex, index, sw);
                else
                    sw();
            }
        }
        /// <summary>
        /// Called from sw or, after IsLoading held it back, by outside code. OnShowingTab's return
        /// value is ignored. oldIndex is updated last so the next switch knows which way to move.
        /// </summary>
        public void Switch()
        {
            isSwitching = false;
            if (OnShowingTab != null)
                OnShowingTab(this.selectedIndex);
            if (!singlePanel && selectedIndex >= 0 && selectedIndex < panels.Length)
                ShowPanel(panels[selectedIndex], oldIndex, selectedIndex);
            else if (singlePanel && panels.Length > 0)
                ShowPanel(panels[0], oldIndex, selectedIndex);
            oldIndex = selectedIndex;
        }
        public void NoTab()
        {
            OpenTab(-1);
        }

        protected virtual void Unhighlight(Button tab)
        { }

        protected virtual void Highlight(Button tab)
        { }

        /// <summary>
        /// Hides the panel at once and raises the callback at once.
        /// </summary>
        protected virtual void HidePanel(GameObject panel, int oldIndex, int newIndex, Action callback = null)
        {
            this.Hide(panel);
            this.Raise(callback);
        }
        protected virtual void ShowPanel(GameObject panel, int oldIndex, int newIndex)
        {
            panel.Show();
        }

        /// <summary>
        /// Given the index being left; its return value is the wait passed to WaitThen before
        /// switching.
        /// </summary>
        public Func<int, float> OnBeforeHidingTab;
        
        public Func<int, float> OnShowingTab;

        /// <summary>
        /// Among these classes it is invoked only from SlideTab's show animation; TabBase's
        /// ShowPanel does not call it.
        /// </summary>
        public Func<int, float> OnAfterShowingTab;

        protected virtual void ShowPanel(GameObject panel)
        {            
            panel.Clear(true);
            panel.Show();
            var rect = panel.GetComponent<RectTransform>();
            rect.anchoredPosition = new Vector2(0, 0);
        }

        private int oldIndex = 0;
        /// <summary>
        /// Hides every panel through HidePanel with equal indexes (no slide in SlideTab), then
        /// rebuilds the current selection with InitTab.
        /// </summary>
        public void Apply()
        {
            foreach (var t in tabs)
                Unhighlight(t);
            foreach (var p in panels)
                HidePanel(p, 0, 0);
            InitTab(selectedIndex);
        }
    }
}
