/*
 * Tab strip for the top-players scene that shows selection by reparenting each tab button. The
 * highlighted tab moves under frontItems with its toggle on and a white image. A tab losing the
 * highlight moves under backItems with its toggle off and a light grey tint. Component lookups on
 * the buttons go through a ComponentCache.
 */
using Assets.Scripts.Forms;
using Assets.Scripts.Scenes.Shared;
using Assets.Scripts.Scenes.Shared.Tabs;
using Assets.Scripts.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Scenes.TopPlayers
{
    public class TopPlayerTabs : SlideTab
    {
        public GameObject backItems;
        public GameObject frontItems;

        ComponentCache cc = new ComponentCache();

        protected override void Unhighlight(Button tab)
        {
            // The tab is reparented before its toggle and colour change. The toggle lookup is not
            // null-checked, so each tab needs a uiToggle.
            backItems.AddChild(tab.gameObject, false);

            cc.GetComponent<uiToggle>(tab).Off();
            var img = cc.GetComponent<Image>(tab);
            if (img != null)
                img.color = new Color(0.75686276f, 0.75686276f, 0.75686276f);
        }

        protected override void Highlight(Button tab)
        {
            // Moving the tab under frontItems is what separates it from the tabs under backItems.
            frontItems.AddChild(tab.gameObject, false);

            cc.GetComponent<uiToggle>(tab).On();
            var img = cc.GetComponent<Image>(tab);
            if (img != null)
                img.color = Color.white;
        }
    }
}
