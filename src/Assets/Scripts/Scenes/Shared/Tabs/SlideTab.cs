/*
 * Adds horizontal slide animations and swipe navigation to SimpleTab. OnAwake puts a SwipeDetector
 * on each panel, so a left swipe opens the next tab and a right swipe the previous one. HidePanel
 * slides the old panel one width away from the new index, hides it and then runs TabBase's
 * callback, which leads to Switch and ShowPanel. ShowPanel places the new panel two widths away on
 * the other side and slides it to x 0, then reports OnAfterShowingTab. In edit mode both fall back
 * to TabBase's instant show and hide.
 */
using Assets.Scripts.Common.Extensions;
using Assets.Scripts.Effects;
using Assets.Scripts.Unity;
using UnityEngine;

namespace Assets.Scripts.Scenes.Shared.Tabs
{
    public class SlideTab: SimpleTab
    {
        public AnimationCurve curve;

        protected override void OnAwake()
        {
            base.OnAwake();

            // Swipes are wired only when tab and panel counts match or in single-panel mode, where
            // the one panel gets the detector.
            if (tabs.Length == panels.Length || singlePanel)
                for (int i = 0; i < panels.Length; i++)
                {
                    SwipeDetector swipe = panels[i].AcquireComponent<SwipeDetector>();
                    swipe.Swiped += (direction) =>
                            {
                                // For example, with selectedIndex 2, Left gives 3 and Right gives
                                // 1. Up or Down gives 2, which the next check rejects, as it does
                                // indexes outside the tab range, so swiping past either end does
                                // nothing.
                                int index = selectedIndex +
                                            (direction == SwipeDirection.Left ? +1 : (direction == SwipeDirection.Right ? -1 : 0));
                                if (index != selectedIndex && index >= 0 && index < tabs.Length)
                                    OpenTab(index);
                            };
                }
        }

        protected override void HidePanel(GameObject panel, int oldIndex, int newIndex, System.Action callback = null)
        {
            if (Unity.ExApplication.IsEditMode)
            {
                base.HidePanel(panel, oldIndex, newIndex, callback);
                return;
            }

            // Scroll bars inside the panel are hidden before it slides away.
            ScrollView[] svs = panel.GetComponentsInChildren<ScrollView>();
            foreach (var sv in svs)
            {
                sv.HideScrolls();
            }
            
            if (oldIndex < newIndex)
            {
                var rt = cache.GetComponent<RectTransform>(this);
                // The target keeps the current anchor x minus the width and forces y to 0; for
                // example, x 0 with width 720 goes to (-720, 0), off to the left when moving to a
                // higher index.
                var pos = rt.AnchorPos().AddX(-rt.Width()).UpdateY(0);
                // The lambda hides the panel and then raises TabBase's callback, which runs the
                // rest of the switch.
                panel.MoveTo(pos, 0.25f, curve, 0f, () =>
                {
                    panel.Hide();
                    callback.Raise();
                }, false, true, false, false);
            }
            else if (oldIndex > newIndex)
            {
                var rt = cache.GetComponent<RectTransform>(this);
                var pos = rt.AnchorPos().AddX(rt.Width()).UpdateY(0);
                panel.MoveTo(pos, 0.25f, curve, 0f, () =>
                {
                    panel.Hide();
                    callback.Raise();
                }, false, true, false, false);
            }
            else
            {
                // With equal indexes there is no animation: the panel is hidden and the callback
                // raised at once.
                panel.Hide();
                this.Raise(callback);
            }
        }

        protected override void ShowPanel(GameObject panel, int oldIndex, int newIndex)
        {
            if (Unity.ExApplication.IsEditMode)
            {
                base.ShowPanel(panel, oldIndex, newIndex);
                return;
            }

            // Shown before moving so it is visible during the slide; with equal indexes it stays
            // where it is and OnAfterShowingTab is not called.
            panel.Show();
            if (oldIndex < newIndex)
            {
                var panelRect = cache.GetComponent<RectTransform>(this);
                // For example, with width 720 the panel jumps to x 1440 and slides to (0, 0) from
                // the right.
                cache.GetComponent<RectTransform>(panel)
                      .AnchorPosX(2*panelRect.Width());
                panel.MoveTo(panelRect.AnchorPos().UpdateY(0).UpdateX(0),
                             0.25f, 
                             curve, 
                             0f, 
                             () =>
                                 {
                                     if (OnAfterShowingTab != null)
                                         OnAfterShowingTab(newIndex);
                                 },
                             false,
                             false,
                             false,
                             true);
            }
            else if (oldIndex > newIndex)
            {
                var panelRect = cache.GetComponent<RectTransform>(this);
                cache.GetComponent<RectTransform>(panel)
                     .AnchorPosX(-2 * panelRect.Width());
                panel.MoveTo(panelRect.AnchorPos().UpdateX(0).UpdateY(0),
                             0.25f, 
                             curve, 
                             0f, 
                             () =>
                                 {
                                     if (OnAfterShowingTab != null)
                                         OnAfterShowingTab(newIndex);
                                 },
                             false,
                             false,
                             false,
                             true);
            }
        }
    }
}
