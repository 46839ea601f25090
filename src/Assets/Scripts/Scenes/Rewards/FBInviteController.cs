/*
 * Lets the player pick Facebook friends to invite and rewards sent invites. On awake the scene
 * resets its counters and starts InitFacebook, which initializes the SDK, then logs in with
 * user_friends, then fetches from the game server the ids already invited, each stage calling
 * InitFacebook again once the previous one succeeds. Friends then arrive in pages from the Graph
 * API with invited ids skipped, and more pages are requested when the scroll reaches the bottom.
 * Tapping a row toggles it up to maxInvite picks, and the invite button sends a Facebook app
 * request whose success is reported to the game server for a coin bonus, after which the invited
 * rows are removed.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using Assets.Scripts.API.ServerData;
using Assets.Scripts.Common.Extensions;
using Assets.Scripts.Forms;
using Assets.Scripts.Scenes.Shared;
using Assets.Scripts.Unity;
using Facebook.Unity;
using static Assets.Scripts.Globals;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Scenes.Rewards
{
    /// <summary>
    /// Mời bạn chơi trên Facebook...
    /// </summary>
    public class FBInviteController : SceneBase
    {
        /// <summary>
        /// When invites leave fewer rows than this, another page is requested right away.
        /// </summary>
        const int max_loadedCount = 20;

        public FacebookList lstFacebook;
        public Text lblNotice;
        public ScrollRect scroll;

        /// <summary>
        /// Upper bound on rows checked at once; it also multiplies the per-invite bonus shown in
        /// the notice.
        /// </summary>
        private int maxInvite = 50;

        /// <summary>
        /// Friend ids already invited, from the server plus those invited in this scene;
        /// LoadFriendList drops rows whose id matches any entry ignoring case.
        /// </summary>
        List<string> invitedFriends = new List<string>();

        /// <summary>
        /// Number of checked rows, kept in step with row toggles and reset to zero after a
        /// successful invite.
        /// </summary>
        int checklstCount;
        /// <summary>
        /// Graph API after-cursor of the next page; empty means no further page is known, which
        /// stops LoadMoreFacebookFriends.
        /// </summary>
        string pagingToken;
        /// <summary>
        /// True while a friends request is in flight, so scroll events cannot start a second
        /// overlapping request.
        /// </summary>
        bool isPagingLoading;
        /// <summary>
        /// Rows checked when the invite button was pressed, removed from the list once the server
        /// confirms the invite.
        /// </summary>
        List<FacebookListItem> deletingList;


        public FBInviteController()
            : base(SceneIds.FacebookInvitation, true)
        {
        }


        protected override void RegisterUIEvents()
        {
            base.RegisterUIEvents();
            lstFacebook.ItemSelected += (item) =>
                {
                    // Checking a new row is refused at the limit before the counter or check mark
                    // changes, so toggling alone never pushes the count past maxInvite.
                    if (!item.Checked)
                    {
                        if (checklstCount >= maxInvite)
                        {
                            CommonDialogs.Alert(string.Format("Bạn chỉ được chọn tối đa {0} người trong một lần mới.",maxInvite));
                            return;
                        }
                        checklstCount++;
                    }
                    else
                    {
                        checklstCount--;
                    }
                    item.Checked = !item.Checked;
                    // Notice arguments are {0} checked count, {1} limit and {2} bonus for a full
                    // batch; with 100 per invite and a limit of 50 the total is 5000.
                    lblNotice.text = string.Format("Mời bạn chơi để nhận thưởng ngay {2} lượng / {1} lời mời.\r\nBạn đã chọn {0}/{1}",checklstCount,maxInvite, Formats.Number(Settings.FBInviteFriendBonus * maxInvite));
                };

            scroll.onValueChanged.AddListener(scroll_changed);

        }
        
        protected override void OnAwake()
        {
            base.OnAwake();

            checklstCount = 0;
            pagingToken = string.Empty;
            lblNotice.text = string.Format("Mời bạn chơi để nhận thưởng ngay {2} lượng / {1} lời mời.\r\nBạn đã chọn {0}/{1}",checklstCount,maxInvite, Formats.Number(Settings.FBInviteFriendBonus * maxInvite));
            isPagingLoading = false;

            lstFacebook.ClearItems();
            lstFacebook.content.HideNoData();

            InitFacebook();
            OnReady();

            UI.StartLoading();
        }

        protected override void OnSceneDestroy()
        {
            lstFacebook.ClearItems();
            base.OnSceneDestroy();
        }

        /// <summary>
        /// Advances one stage per call; after init or login succeeds, the callback calls it again,
        /// so a full pass reaches the server fetch. A failed init or login shows an alert, and a
        /// cancelled login shows a toast.
        /// </summary>
        private void InitFacebook()
        {
            if (!FB.IsInitialized)
            {
                FB.Init(() =>
                {
                    if (!FB.IsInitialized)
                    {
                        CommonDialogs.Alert("Không thể kết nối đến ứng dụng của Facebook.");
                    }
                    else
                    {
                        InitFacebook();
                    }
                });
            }
            else
            {
                // A login is also needed when the current token lacks user_friends.
                if (!FB.IsLoggedIn || !AccessToken.CurrentAccessToken.Permissions.Contains("user_friends"))
                {
                    FB.LogInWithReadPermissions(new string[] { "user_friends" }, result =>
                    {
                        if (!result.Cancelled)
                        {
                            if (!FB.IsLoggedIn)
                            {
                                CommonDialogs.Alert("Không thể kết nối đến tài khoản Facebook của bạn.");
                            }
                            else
                            {
                                InitFacebook();
                            }
                        }
                        else
                        {
                            UI.Toast("Bạn chưa cấp quyền xem danh sách bạn bè trên Facebook.");
                        }
                    });
                }
                else
                {
                    Net.Out.GetFacebookInviteFriends(AccessToken.CurrentAccessToken.UserId, invites =>
                    {
                        UI.FinishLoading();
                        invitedFriends.Clear();
                        invitedFriends.AddRange(invites);
                        RequestFacebookFriends();
                    });                    
                }
            }
        }

        void RequestFacebookFriends()
        {
            if (!isPagingLoading)
            {
                UI.StartLoading();
                isPagingLoading = true;
                // Each page asks for id, name and a 128x128 picture; the after cursor is appended
                // only when one is stored, so the first call fetches the first page.
                var query = "/me/invitable_friends?fields=id,name,picture.width(128).height(128)";
                if (!string.IsNullOrEmpty(pagingToken)) query += "&after=" + pagingToken;
                FB.API(query, HttpMethod.GET, LoadFriendList);  
            }
        }

        void LoadMoreFacebookFriends()
        {
            if (!string.IsNullOrEmpty(pagingToken) && !isPagingLoading)
            {
                RequestFacebookFriends();
            }
        }

        /// <summary>
        /// Parses the Graph response into FacebookFriendData rows, binds them, then stores the next
        /// cursor. isPagingLoading is cleared and loading finished whatever the result, including
        /// errors.
        /// </summary>
        void LoadFriendList(IResult result)
        {
            if (result != null && string.IsNullOrEmpty(result.Error))
            {
                var list = new List<FacebookFriendData>();

                var data = result.ResultDictionary;
                if (data != null)
                {
                    if (data.ContainsKey("data"))
                    {
                        var rows = data["data"] as List<object>;
                        if (rows != null)
                        {
                            foreach (Dictionary<string,object> row in rows)
                            {
                                var item = new FacebookFriendData();
                                item.id = row["id"].ToString();
                                item.name = row["name"].ToString();

                                // Already invited ids are skipped before the picture is read.
                                if (invitedFriends.Any(m => string.Compare(m, item.id, StringComparison.OrdinalIgnoreCase) == 0)) continue;

                                var picture = row["picture"] as Dictionary<string, object>;
                                picture = picture["data"] as Dictionary<string,object>;
                                item.avatarUrl = picture["url"].ToString();

                                list.Add(item);
                            }
                        }
                        lstFacebook.Bind(list.ToArray(), true);
                    }

                    if (data.ContainsKey("paging"))
                    {
                        var paging = data["paging"] as Dictionary<string,object>;
                        // A paging block without a next link leaves the cursor empty, ending
                        // further page loads.
                        pagingToken = string.Empty;

                        if (paging != null && paging.ContainsKey("next"))
                        {
                            paging = paging["cursors"] as Dictionary<string,object>;

                            if (paging.ContainsKey("after"))
                            {
                                pagingToken = paging["after"].ToString();
                            }
                            else
                            {
                                pagingToken = string.Empty;
                            }
                        }
                    }
                }
            }
            isPagingLoading = false;

            UI.FinishLoading();
        }

        public void scroll_changed(Vector2 value)
        {
            // A ScrollRect's vertical normalized position reaches 0 at the bottom, so reaching the
            // end of the list requests the next page.
            if (value.y <= 0)
            {
                LoadMoreFacebookFriends();
            }
        }

        public void btnInvite_Clicked()
        {
            if (checklstCount > maxInvite)
            {
                CommonDialogs.Alert(string.Format("Bạn mời quá nhiều người cùng lúc, tối đa chỉ được mời {0} người vào 1 thời điểm.",maxInvite));
                return;
            }

            // The checked rows are kept in deletingList so the success callback removes exactly
            // these rows.
            deletingList = lstFacebook.Items.Where(m => m.Checked).ToList();
            
            var ids = deletingList.Select(m => m.Data.id).ToList();
            
            if (ids.Count > 0)
            {
                FB.AppRequest(Settings.FBInviteFriendContent, ids.ToArray(), null, null, null, Settings.FBInviteFriendData, Settings.FBInviteFriendTitle, InvitationCallback);
            }
        }

        void InvitationCallback(IAppRequestResult result)
        {
            if (!result.Cancelled && string.IsNullOrEmpty(result.Error) && result.To != null)
            {
                // Names of rows checked at callback time are sent along with the recipient ids
                // Facebook returned.
                var friends = lstFacebook.Items.Where(m => m.Checked).Select(m => m.Data.name).ToList();
                Net.Out.FacebookInviteFriends(App.User.FacebookPrivateKey, AccessToken.CurrentAccessToken.UserId,
                    result.To.ToArray(),friends.ToArray(), data =>
                {
                    UI.Toast("Bạn được thưởng {0} cho {1} lời mời thành công.",string.Format("{0} lượng",data.BonusMoney.ToFullCoinString()),data.InvitedCount);
                    App.User.Coins += data.BonusMoney;

                    // Removed ids join invitedFriends so later pages do not show them again.
                    foreach (var item in deletingList)
                    {
                        invitedFriends.Add(item.Data.id);
                        lstFacebook.RemoveItem(item);
                    }
                    deletingList.Clear();
                    if (lstFacebook.Items.Count < max_loadedCount) LoadMoreFacebookFriends();

                    checklstCount = 0;
                    lblNotice.text = string.Format("Mời bạn chơi để nhận thưởng ngay {2} lượng / {1} lời mời.\r\nBạn đã chọn {0}/{1}",checklstCount,maxInvite, Formats.Number(Settings.FBInviteFriendBonus * maxInvite));
                });
            }
        }
    }


    public class FacebookFriendData
    {
        public string id;
        public string name;
        public string avatarUrl;
    }

    public class FacebookList : Shared.Lists.ListBase<FacebookListItem,FacebookFriendData>
    {
        
    }

    public class FacebookListItem : Shared.Lists.ListItemBase<FacebookFriendData>
    {
        public Text lblName;
        public Image imgAvatar;
        public Image imgCheck;

        public override void Bind(FacebookFriendData data, int index)
        {
            lblName.text = data.name;
            imgAvatar.sprite = null;
            StartCoroutine(GetFBPicture(data.avatarUrl));
            // Each bind clears the check mark, so fresh rows start unchecked.
            Checked = false;
        }

        /// <summary>
        /// Downloads the avatar and builds a sprite over the whole texture with a centered pivot.
        /// </summary>
        IEnumerator GetFBPicture(string urlString)
        {
            var www = new WWW(urlString);

            yield return www;

            imgAvatar.sprite = Sprite.Create(www.texture, new Rect(0,0,www.texture.width,www.texture.height),new Vector2(0.5f,0.5f));
        }

        /// <summary>
        /// The check state lives only in the check image's active flag; there is no separate field.
        /// </summary>
        public bool Checked
        {
            get { return imgCheck.gameObject.activeSelf; }
            set { imgCheck.gameObject.SetActive(value);}
        }
    }
}
