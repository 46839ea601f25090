/*
 * A news dialog that lists news titles and shows the selected item's content beside them. Opening
 * binds the given news and selects the first entry. Every close records whether the player chose
 * to hide news for today.
 */
using System;
using Assets.Scripts.Forms;
using Assets.Scripts.Scenes.Shared.Layouts;
using Assets.Scripts.Scenes.Shared.SimpleList;
using Assets.Scripts.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Scenes.MainHall
{
    public class DailyNews
    {
        public string Id;
        public string Title;
        public string Content;
        public bool Force;
    }

    public class DailyNewsDialog : uiDialog
    {
        public ListBase lstNews;
        public Text lblContent;
        public Toggle chkHideNews;
        public Button btnClose;
        public StackLayout contentLayout;

        protected override void OnAwake()
        {
            // Selection shows the chosen news content. It then forces a canvas update so the
            // layout measures the new text before arranging it.
            lstNews.ItemSelected += item =>
            {
                lstNews.SelectItem(item, false);
                var news = item.GetData<DailyNews>();
                lblContent.text = news.Content;

                //ensure content was laid-out properly
                Canvas.ForceUpdateCanvases();
                contentLayout.Arrange();
            };

            btnClose.OnClick(() => Close(showCloseEffect: false));

            // Runs on every close, cancel included: a ticked box stores today's date as the skip
            // date, and an unticked one resets it to DateTime.MinValue.
            Closed += canceled =>
            {
                Globals.Settings.NewsSkipDate = chkHideNews.isOn
                    ? DateTime.Today
                    : DateTime.MinValue;
            };
        }

        public void Open(DailyNews[] news)
        {
            Open();

            //reset states
            lstNews.Clear();

            //bind data
            lstNews.Bind(news);
            // With an empty array no item is selected, and the content text keeps its previous
            // value.
            if (news.Length > 0)
            {
                lstNews.DeselectAll();
                lstNews.SelectItem(news[0], true);
            }
        }
    }
}
