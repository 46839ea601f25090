/*
 * Runs a two-tab events screen: tab 0 lists events and tab 1 shows the selected event's web page
 * in a UniWebView placed over the detailHtml rect. Picking a list item binds it into detail, marks
 * it read and opens tab 1. Once tab 1 is shown, LoadEvent reports the read to the server and opens
 * the URL, and hiding tab 1 destroys the web view. Alerts that SurpressAlert accepts while tab 1
 * is open wait in alertQueue and are shown one by one when tab 0 is selected again.
 * GetEvents_Success merges server data into the cached event details and rebinds the list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using Assets.Scripts.API.ServerData;
using Assets.Scripts.Common.Extensions;
using Assets.Scripts.Scenes.Shared;
using Assets.Scripts.Scenes.Root;
using Assets.Scripts.Scenes.Shared.Tabs;
using Assets.Scripts.Scenes.Shared.Lists;
using Assets.Scripts.Unity;
using Assets.Scripts.Scenes.Events;

namespace Assets.Scripts.Scenes.Events
{
    public partial class EventController : SceneBase
    {
        const string EVENT_TAG = "meta";
        const string EVENT_URL_TAG = "eventUrlId";
        const string EVENT_TITLE_TAG = "eventTitleId";

        public TabBase tabs;
        public EventList list;
        public EventListItem detail;
        public RectTransform detailHtml;
        public FooterPanelController footer;

        /// <summary>
        /// Alerts deferred while the detail tab is open, shown first-in first-out by
        /// ShowPendingAlerts.
        /// </summary>
        Queue<AlertRequest> alertQueue = new Queue<AlertRequest>();
        /// <summary>
        /// Cached event details keyed by event id; GetEvents_Success keeps only server entries
        /// whose id is a key here.
        /// </summary>
        Dictionary<int, EventDataDetail> events;
        UniWebView webView;

        public EventController() : base(SceneIds.Events, true)
        {
        }

        void DestroyWebView()
        {
            Destroy(webView);
        }

        /// <summary>
        /// Hides the view before destroying it so it is not left on screen when the scene
        /// deactivates.
        /// </summary>
        public override void OnDeactivate()
        {
            if (webView != null)
            {
                webView.Hide();
                Destroy(webView);
            }
        }

        /// <summary>
        /// Only while the detail tab (index 1) is selected, hides the web view on pause and shows
        /// it again on resume.
        /// </summary>
        void OnApplicationPause(bool isPaused)
        {
            if (tabs.selectedIndex == 1)
            {
                if (isPaused)
                {
                    webView.Hide();
                }
                else
                {
                    webView.Show();
                }
            }
        }

        /// <summary>
        /// Each call configures the web view through InitWebView before assigning the URL.
        /// </summary>
        void OpenUrl(string url)
        {
            InitWebView();

            webView.url = url;
        }

        void InitWebView()
        {
            webView = this.AcquireComponent<UniWebView>();
            webView.SetTransparentBackground(true);
            webView.loadOnStart = true;
            webView.autoShowWhenLoadComplete = true;

            // On failure, shows a toast saying the content could not be viewed; on success,
            // reapplies the insets.
            webView.OnLoadComplete += (sender, success, error) =>
            {
                if (!success)
                {
                    UI.Toast("Không xem được nội dung thông báo. Vui lòng thử lại sau.");
                }
                else
                {
                    ShowWebView();
                }                
            };

            // A close request from the web view switches back to the list tab; returning true lets
            // the view close.
            webView.OnWebViewShouldClose += (sender) =>
            {
                tabs.OpenTab(0);
                return true;
            };

            // Insets are applied at once, so the view is placed even before loading completes.
            ShowWebView();
        }

        /// <summary>
        /// Sets only the insets, not visibility, so the web view covers the detailHtml rect plus 15
        /// pixels of padding on each side.
        /// </summary>
        void ShowWebView()
        {
            if (webView == null)
            {
                return;
            }

            var detailBound = detailHtml.CanvasBound(detailHtml.Bound());
            // Canvas width in canvas units, with the height fixed at Globals.CANVAS_HEIGHT; for a
            // canvas height of 720 on a 1920x1080 screen this gives 720 * 1920 / 1080 = 1280.
            float screenWidth = Globals.CANVAS_HEIGHT * ((float)UniWebViewHelper.screenWidth / (float)UniWebViewHelper.screenHeight); // treat screen height as base     
            // Insets are top, left, bottom, right in screen pixels, with y measured from the top;
            // the right inset reuses xMin, so the view is centred horizontally. For yMin 100,
            // canvas height 720 and screen height 1080, top = 15 + 100 * 1080 / 720 = 165.
            UniWebViewEdgeInsets edge = new UniWebViewEdgeInsets(
                15 + (int)(detailBound.yMin * (float)UniWebViewHelper.screenHeight / Globals.CANVAS_HEIGHT),
                15 + (int)(detailBound.xMin * (float)UniWebViewHelper.screenWidth / screenWidth),
                15 + (int)((Globals.CANVAS_HEIGHT - (detailBound.yMax - 5)) * (float)UniWebViewHelper.screenHeight / Globals.CANVAS_HEIGHT),
                15 + (int)(detailBound.xMin * (float)UniWebViewHelper.screenWidth / screenWidth));           
            webView.insets = edge;        
        }

        /// <summary>
        /// Does nothing on an empty queue; each dismissal raises that alert's OK and then recurses,
        /// so alerts appear one at a time.
        /// </summary>
        void ShowPendingAlerts()
        {
            if (alertQueue.Count > 0)
            {
                var alert = alertQueue.Dequeue();

                CommonDialogs.SysAlert(alert.Content, alert.Title, () =>
                {
                    alert.OK.Raise();
                    ShowPendingAlerts();
                });
            }
        }

        protected override void RegisterUIEvents()
        {
            // The list tab shows the footer buttons and flushes queued alerts; the detail tab
            // hides the buttons.
            tabs.SelectedIndexChanged += (index) =>
            {
                switch (index)
                {
                    case 0:
                        footer.btnAddCoins.Show();
                        footer.btnOptions.Show();
                        ShowPendingAlerts();
                        break;
                    case 1:
                        footer.btnAddCoins.Hide();
                        footer.btnOptions.Hide();
                        break;
                }
            };

            tabs.OnBeforeHidingTab += (index) =>
            {
                if (index == 1)
                {
                    DestroyWebView();
                }
                return 0f;
            };

            tabs.OnAfterShowingTab += (index) =>
            {
                if (index == 1)
                {
                    LoadEvent();
                }
                return 0f;
            };

            // Detail must be bound before tab 1 opens, because LoadEvent reads detail.Data once
            // the tab is shown.
            list.ItemSelected += (item) =>
            {
                if (tabs.isSwitching)
                {
                    return;
                }

                detail.Bind(item.Data, 0);
                item.SetRead(true);
                tabs.OpenTab(1);
            };
        }  

        void LoadEvent()
        {
            Globals.Net.Out.MarkAsReadEventHTML(detail.Data.Id, null);

            OpenUrl(detail.Data.Url);            
        }

        protected override void OnAwake()
        {
            alertQueue.Clear();

            tabs.InitTab(0, false);

            StartCoroutine(ParseEvents());
        }

        protected override void OnSceneDestroy()
        {
            list.ClearItems();

            base.OnSceneDestroy();
        }

        /// <summary>
        /// Copies time and unread state onto matching cached details and drops unknown ids. The
        /// list sorts unread first, then newest first, and OnReady runs even when the list is
        /// empty.
        /// </summary>
        void GetEvents_Success(EventData[] data)
        {
            var eventsWithData = new List<EventDataDetail>();

            foreach (var e in data)
            {
                if (events.ContainsKey(e.EventId))
                {
                    var eventDetail = events[e.EventId];
                    eventDetail.DateTime = e.Datetime;
                    eventDetail.UnRead = e.Unread;
                    eventsWithData.Add(eventDetail);
                }
            }

            list.ClearItems();

            if (eventsWithData.Count > 0)
            {
                list.Bind(eventsWithData.OrderByDescending(d => d.UnRead).ThenByDescending(d => d.DateTime).ToArray());
            }

            base.OnReady();
        }

        /// <summary>
        /// From the detail tab, Back returns to the list instead of leaving the scene.
        /// </summary>
        public override void GoBack()
        {
            if (tabs.selectedIndex == 0)
            {
                base.GoBack();
                return;
            }
            tabs.OpenTab(0);
        }

        // this returns false if tabs.selectedIndex == 0
        public bool SurpressAlert(string content, string title, Action ok)
        {
            if (tabs.selectedIndex == 0)
            {
                return false;
            }

            // True tells the caller the alert will appear only after the list tab is selected
            // again.
            alertQueue.Enqueue(new AlertRequest { Content = content, Title = title, OK = ok });

            return true;
        }

        public void SwitchToList()
        {
            tabs.OpenTab(0);
        }
    }
    /// <summary>
    /// One deferred alert; OK is raised after the user dismisses it.
    /// </summary>
    public class AlertRequest
    {
        public string Content;
        public string Title;
        public Action OK;
    }
}
