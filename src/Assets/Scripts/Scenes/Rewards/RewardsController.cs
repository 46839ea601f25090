/*
 * Runs the rewards scene. On awake it builds one list entry per reward type, filtered by settings,
 * and binds the entries to the list. Picking an entry either loads another scene or starts the
 * app-rating flow. Rating first makes sure the user's rating content is loaded, may show an
 * instruction dialog, and then opens the store page and asks the server for the bonus.
 */
using Assets.Scripts.API.ServerData;
using Assets.Scripts.Forms;
using Assets.Scripts.Scenes.Shared;
using Assets.Scripts.Unity;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Scenes.Rewards
{
    public class RewardsController : SceneBase
    {
        #region Inspector fields

        public GameObject dialogRateApp;
        public RewardManager Manager;
        public RewardList lstReward;

        #endregion
        private bool isRating = false;
        public RewardsController() : base(SceneIds.Rewards, true)
        {

        }

        protected override void RegisterUIEvents()
        {
            base.RegisterUIEvents();
            // Each selected item is routed by its reward type, and a type without a case here does
            // nothing.
            lstReward.ItemSelected += (e) =>
            {
                switch (e.Data.Type)
                {
                    case RewardListItemType.DailyQuest:
                        {
                            this.LoadScene(SceneIds.DailyQuests);
                            break;
                        }
                    case RewardListItemType.FacebookReward:
                        {
                            this.LoadScene(SceneIds.FacebookInvitation);
                            break;
                        }
                    case RewardListItemType.StoreRating:
                        {
                            // The rating content is fetched once and kept on the user, so later
                            // selections skip the request and go straight to the rating flow.
                            if (Globals.App.User.RateAppContent == null)
                            {
                                Globals.Net.Out.GetRateAppContent(Globals.App.ID, Globals.Device.ContentProviderId, (data) =>
                                {
                                    Globals.App.User.RateAppContent = data;
                                    // The flow starts only inside the server callback, after the
                                    // content it needs has been stored.
                                    this.StartRatingApp();
                                });
                            }
                            else
                            {
                                this.StartRatingApp();
                            }
                            break;
                        }
                    case RewardListItemType.LuckyBox:
                        {
                            this.LoadScene(SceneIds.LuckyBox);
                            break;
                        }
                }
            };
        }

        private void StartRatingApp()
        {
            
            if (Globals.Settings.EnableRateAppInstruction)
            {
                RateAppDialog d = UI.CreateDialog<RateAppDialog>(dialogRateApp, true, false);
                // If the dialog can't be created, control falls through to rate the app directly,
                // so the user still reaches the store page.
                if (d != null)
                {
                    d.Closed += (cancelled) =>
                    {
                        // Closing with cancel ends the flow without opening the store or
                        // contacting the server.
                        if (!cancelled)
                        {
                            this.RateApp();
                        }
                    };
                    d.Open(Globals.App.User.RateAppContent);
                    return;
                }
            }
            this.RateApp();
        }

        private void RateApp()
        {
            // Open url.
            Unity.Utilities.OpenWebUrl(Globals.Settings.AppUrl);

            // Notify server
            Globals.Net.Out.RateApp((bonus) =>
            {
                // On success the server's bonus is announced and added to the user's local coin
                // count.
                CommonDialogs.Alert(string.Format("Cảm ơn bạn đã bình chọn. Bạn nhận được {0} thưởng.", string.Format("{0} lượng", Globals.Formats.Number(bonus))));
                Globals.App.User.Coins += bonus;
            }, () =>
            {
                // The second callback only shows an alert and leaves the coin count unchanged.
                CommonDialogs.Alert("Bạn đã nhận thưởng bình chọn rồi.");
            });
        }

        protected override void OnAwake()
        {
            base.OnAwake();

            // Tạo data binding object.
            List<RewardData> datas = new List<RewardData>();
            foreach (RewardListItemType t in Enum.GetValues(typeof(RewardListItemType)))
            {
                // Rating and Facebook invite entries are hidden when they are disabled in settings
                // or when the server marks this as a review version. Every other enum value gets
                // an entry, in enum order.
                if (t == RewardListItemType.StoreRating && (Globals.Settings.EnableRateApp == false || Globals.Settings.Server.IsReviewVersion == true))
                    continue;
                if (t == RewardListItemType.FacebookReward && (Globals.Settings.EnableFacebookInvite == false || Globals.Settings.Server.IsReviewVersion == true))
                    continue;

                datas.Add(new RewardData()
                {
                    Type = t,
                    Icon = Manager.GetImage(t),
                    Title = Manager.GetTitle(t),
                    Description = Manager.GetDescription(t)
                });
            }

            lstReward.Bind(datas.ToArray(), false);

            // OnReady is called only after the list has been bound.
            base.OnReady();
        }

        public override void GoBack()
        {
            this.GoBackToScene(SceneIds.MainHall, null, (Action)null);
        }
    }
}
