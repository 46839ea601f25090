/*
 * Marks the selected tab by fitting the shared imgHighLight rectangle to the tab's RectTransform
 * through Clone and showing it. It also switches the tab's Text between the global highlight and
 * normal colours. Text lookups go through a ComponentCache, which SlideTab also uses for its
 * rects.
 */
using Assets.Scripts.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Scenes.Shared.Tabs
{
    public class SimpleTab : TabBase
    {
        public RectTransform imgHighLight;

        protected ComponentCache cache = new ComponentCache();

        protected override void Highlight(Button tab)
        {
            if (imgHighLight != null)
            {
                imgHighLight.Clone(tab.GetComponent<RectTransform>());
                imgHighLight.Show();
            }
            cache.GetComponent<Text>(tab)
                .color = Globals.Resource.colors.highlightText;
        }

        protected override void Unhighlight(Button tab)
        {
            imgHighLight.Hide();
            cache.GetComponent<Text>(tab)
                .color = Globals.Resource.colors.normalText;
        }
    }
}
