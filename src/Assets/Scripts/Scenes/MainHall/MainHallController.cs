/*
 * Runs the main hall scene. On awake it shows the cached name and avatar, then asks the server for
 * the main profile; InitProfileInfo fills the labels and badges and calls OnReady. When the player
 * comes straight from Login, it first shows a daily bonus dialog or an alert and then the news.
 * ShowNews downloads the event page, pulls entries out of meta tags with a regex and opens a news
 * dialog. The profile is kept in a field shared with the push handler and UpdateAnnoucements,
 * which both allow it to be null. Buttons load other scenes or quick-join a game.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

using Assets.Scripts.Scenes.Shared;
using Assets.Scripts.Unity;
using Assets.Scripts.Scenes.Root;
using Assets.Scripts.API.ServerData;
using Assets.Scripts.API.Enums;
using Assets.Scripts.Scenes.GameHall;
using Assets.Scripts.Scenes.Profile;
using System.Text.RegularExpressions;
using System.Linq;
using System;
using System.Collections;
using Assets.Scripts.API;

namespace Assets.Scripts.Scenes.MainHall
{
    public class MainHallController : SceneBase
    {
        // User Info
        public Image imgUserAvatar;
        public TextMeshProUGUI lblUserName;
        public Text lblEloCoTuong;
        public Text lblEloCoUp;
        public Button btnAvatar;
        public Button btnUserInfo;
        // Announcements
        public CategoryItem btnAnnoucements;
        // Social
        public CategoryItem btnFriends;
        public CategoryItem btnMessages;
        // Top Users
        public Button btnTopRanks;
        // Shop
        public Button btnShop;
        public Button btnRewards;
        // Game Types
        public Button btnCoTuongNhanh;
        public Button btnCoTuongCham;
        public Button btnCoUpNhanh;
        public Button btnCoUpCham;
        // Daily Bonus Dialog
        public GameObject prefabDailyBonusDialog;
        public GameObject prefabDailyNewsDialog;

        /// <summary>
        /// Null until InitProfileInfo runs. The push handler and UpdateAnnoucements check it
        /// because an event can arrive before the profile reply.
        /// </summary>
        private MainProfileData data;

        public MainHallController(): base(SceneIds.MainHall)
        {
        }

        /// <summary>
        /// Avatar and user info both open the current user's own profile. The four game buttons
        /// share JoinGame and differ only in game id and mode. PlayerNameChanged gets a named
        /// method, so OnSceneDestroy can remove it.
        /// </summary>
        protected override void RegisterUIEvents()
        {
            btnAvatar.OnClick(() => LoadProfile());
            btnUserInfo.OnClick(() => LoadProfile());
            btnAnnoucements.button.OnClick(btnAnnoucements_Click);
            btnTopRanks.OnClick(btnTopRanks_Click);
            btnShop.OnClick(btnShop_Click);
            btnFriends.button.OnClick(btnFriends_Click);
            btnMessages.button.OnClick(btnMessages_Click);
            btnRewards.OnClick(btnRewards_Click);
            btnCoTuongNhanh.OnClick(() => JoinGame(GameIds.CoTuong, GameModes.Fast));
            btnCoTuongCham.OnClick(() => JoinGame(GameIds.CoTuong, GameModes.Slow));
            btnCoUpNhanh.OnClick(() => JoinGame(GameIds.CoUp, GameModes.Fast));
            btnCoUpCham.OnClick(() => JoinGame(GameIds.CoUp, GameModes.Slow));
            // ELO change events rewrite the labels with the same number format that
            // InitProfileInfo uses.
            Globals.Events.EloCoTuongChanged += (value) => lblEloCoTuong.text = Globals.Formats.Number(value);
            Globals.Events.EloCoUpChanged += (value) => lblEloCoUp.text = Globals.Formats.Number(value);
            Globals.Events.PlayerNameChanged += UpdateUserName;
            // IsReviewVersion comes from the server settings, so the announcements button is
            // recomputed when they arrive.
            Globals.Events.ServerSettingsReady += () => UpdateAnnoucements();
        }

        private void UpdateUserName(string name)
        {
            lblUserName.text = name;
        }

        protected override void OnSceneDestroy()
        {
            Globals.Events.PlayerNameChanged -= UpdateUserName;
        }

        /// <summary>
        /// Counts the new event locally, so the badge appears without fetching the profile again.
        /// If the profile hasn't arrived yet, the count is dropped and the badge stays off.
        /// </summary>
        protected override void RegisterPushEvents(ApiPushEvents events)
        {
            // a new event on the news page: the announcements' badge shows it
            events.AdminNotifyNewEventHTML += e =>
            {
                if (data != null)
                {
                    data.NumberOfUnreadEvent++;
                }
                UpdateAnnoucements();
            };
        }

        /// <summary>
        /// The review version disables announcements. The notice needs the button enabled, a loaded
        /// profile and at least one unread event; for example, 3 unread in a normal build shows it.
        /// Apply pushes both flags to the CategoryItem.
        /// </summary>
        private void UpdateAnnoucements()
        {
            btnAnnoucements.disabled = Globals.Settings.Server.IsReviewVersion;
            btnAnnoucements.ShowNotice(!btnAnnoucements.disabled && data != null && data.NumberOfUnreadEvent > 0);
            btnAnnoucements.Apply();
        }

        private void LoadProfile()
        {
            LoadScene(SceneIds.Profile, new ProfileParams { PlayerName = Globals.App.User.Username });
        }

        /// <summary>
        /// Cached values keep the hall from looking blank while GetMainProfile is in flight.
        /// InitProfileInfo later overwrites them with the server's data.
        /// </summary>
        protected override void OnAwake()
        {
            imgUserAvatar.sprite = Globals.Resource.GetAvatarImage(Globals.App.User.AvatarId);
            lblUserName.text = Globals.App.User.Username;

            Globals.Net.Out.GetMainProfile(InitProfileInfo);
        }


        /// <summary>
        /// Callback for GetMainProfile. It stores the profile and runs the welcome sequence only on
        /// arrival from Login. It then refreshes avatar, name, ELO labels and badges and calls
        /// OnReady without waiting for any dialog.
        /// </summary>
        private void InitProfileInfo(MainProfileData data)
        {
            this.data = data;

            if (ScreenManager.Active.PrevSceneId == SceneIds.Login)
            {
                // A positive login streak on a non-fake account opens the daily bonus dialog, and
                // the news follow when it closes. If the dialog can't be created, no news are
                // shown.
                if (data.ContinuousDays > 0 && !Globals.App.User.Data.UserData.IsFake)
                {
                    var dailyBonus = UI.CreateDialog<DailyBonusController>(prefabDailyBonusDialog);

                    if (dailyBonus != null)
                    {
                        dailyBonus.Open(data.ContinuousDays);
                        dailyBonus.Closed += _ => ShowNews();
                    }
                }
                else if (Globals.App.User.Data.UserData.IsFake && Globals.App.User.IsNewAccount)
                {
                    // The flag is cleared before the alert, so a new fake account sees it once;
                    // the news follow its OK button.
                    Globals.App.User.IsNewAccount = false;

                    CommonDialogs.Alert("Bạn đăng ký nhiều hơn 1 tài khoản trên cùng 1 thiết bị. Các tài khoản đăng ký sau sẽ không được áp dụng bất cứ loại điểm thưởng nào.", ok: () => ShowNews());
                }
                else
                {
                    // Every other case, such as a zero streak, goes straight to the news.
                    ShowNews();
                }
            }

            // The server's active avatar replaces the cached id before the sprite is loaded again.
            Globals.App.User.AvatarId = data.ActiveAvatar;
            lblUserName.text = Globals.App.User.Username;
            imgUserAvatar.sprite = Globals.Resource.GetAvatarImage(Globals.App.User.AvatarId);
            lblEloCoTuong.text = Globals.Formats.Number(Globals.App.User.EloCoTuong);
            lblEloCoUp.text = Globals.Formats.Number(Globals.App.User.EloCoUp);
            btnFriends.ShowNotice(data.NumberOfFriendRequests > 0);
            btnMessages.ShowNotice(data.NumberOfUnreadMail > 0);

            UpdateAnnoucements();           

            OnReady();
        }

        /// <summary>
        /// The review version shows no news. The coroutine runs on RootScene rather than on this
        /// component, so it keeps going if this scene object goes away. GetNewsToShow then drops
        /// the news when the scene is no longer MainHall.
        /// </summary>
        private void ShowNews()
        {
            if (Globals.Settings.Server.IsReviewVersion)
            {
                return;
            }

            RootScene.Active.StartCoroutine(ReadNews());
        }

        /// <summary>
        /// Downloads the page at Globals.Settings.EventUrl. A network error shows nothing, and the
        /// request is disposed either way.
        /// </summary>
        IEnumerator ReadNews()
        {
            var www = new WWW(Globals.Settings.EventUrl);

            yield return www;

            if (www.isDone && string.IsNullOrEmpty(www.error))
            {
                var news = ParseNews(www.text);

                news = GetNewsToShow(news);

                if (news.Length > 0)
                {
                    var dlg = UI.CreateDialog<DailyNewsDialog>(prefabDailyNewsDialog);

                    if(dlg != null)
                    {
                        dlg.Open(news);
                    }
                }
            }
            www.Dispose();
        }

        /// <summary>
        /// Returns nothing if the player has left the main hall or the page had no entries. Returns
        /// everything when NewsSkipDate is before today, and otherwise only entries marked force.
        /// For example, with a skip date of today, only force="true" entries remain.
        /// </summary>
        DailyNews[] GetNewsToShow(DailyNews[] news)
        {
            if (!ScreenManager.Active.Is(SceneIds.MainHall))
            {
                return new DailyNews[0];
            }

            if (news.Length == 0)
            {
                return new DailyNews[0];
            }

            if (Globals.Settings.NewsSkipDate < DateTime.Today)
            {
                return news;
            }

            return news.Where(m => m.Force).ToArray();
        }

        /// <summary>
        /// A match needs a meta tag with a numeric newsId and a title, an optional force of true or
        /// false, and content up to the next '&lt;'. Case is ignored. For example, &lt;meta
        /// newsId="7" title="Hi" force="true"&gt;Text gives Id 7, Title Hi, Content Text and Force
        /// true. With no force attribute, the empty group is converted with the default false.
        /// </summary>
        DailyNews[] ParseNews(string html)
        {
            var regex = new Regex("\\<meta\\s+newsId=\"(?<id>\\d+)\"\\s+title=\"(?<title>.*?)\"\\s*(force=\"(?<force>true|false)\")?\\s*\\>(?<content>[^\\<]+)", RegexOptions.IgnoreCase);

            return regex.Matches(html).OfType<Match>().Select(m => new DailyNews
            {
                Id = m.Groups["id"].Value,
                Title = m.Groups["title"].Value,
                Content = m.Groups["content"].Value,
                Force = Globals.Convert.To<bool>(m.Groups["force"].Value, false)
            }).ToArray();
        }

        private void btnFriends_Click()
        {
            LoadScene(SceneIds.Friends);
        }

        private void btnMessages_Click()
        {
            LoadScene(SceneIds.Mailbox);
        }

        /// <summary>
        /// In the review version the disabled button opens the under-construction dialog instead of
        /// the events scene.
        /// </summary>
        private void btnAnnoucements_Click()
        {
            if (btnAnnoucements.disabled)
            {
                CommonDialogs.UnderConstruction();
            }
            else
            {
                LoadScene(SceneIds.Events);
            }
        }

        private void btnTopRanks_Click()
        {
            LoadScene(SceneIds.TopPlayers);
        }

        private void btnShop_Click()
        {
            LoadScene(SceneIds.Shop);
        }

        private void btnAssociations_Click()
        {
            CommonDialogs.UnderConstruction();
        }

        private void btnTournament_Click()
        {
            CommonDialogs.UnderConstruction();
        }

        private void btnRewards_Click()
        {
            LoadScene(SceneIds.Rewards);
        }

        /// <summary>
        /// Shows loading and asks the server for a quick room, then opens the game hall on its
        /// first tab for that room. The lambda's data is the join reply, not the profile field.
        /// </summary>
        private void JoinGame(GameIds id, GameModes mode)
        {
            UI.StartLoading();

            Globals.Net.Out.JoinGameQuick(id, mode, data =>
            {
                LoadScene(SceneIds.GameHall, new GameHallParams
                {
                    GameId = id,
                    GameMode = mode,
                    RoomId = data.RoomId,
                    TabIndex = 0
                });
            });
        }

        /// <summary>
        /// Asks for confirmation first. On OK it sends the server logout through Bypass and clears
        /// the local session. It also logs out of Facebook if signed in, then goes back to Login.
        /// </summary>
        public override void OnExit(Action callback)
        {
            CommonDialogs.Confirm("Bạn muốn dừng cuộc chơi?", "Tạm biệt và hẹn gặp lại", () =>
            {
                Globals.Net.Out.Bypass(() => { Globals.Net.Out.Logout(); });
                Globals.App.Logout();

                if (Facebook.Unity.FB.IsLoggedIn)
                {
                    Facebook.Unity.FB.LogOut();
                }

                ScreenManager.Active.GoBack(SceneIds.Login);

            });
        }
    }
}
