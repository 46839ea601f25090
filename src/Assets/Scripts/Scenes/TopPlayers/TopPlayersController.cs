/*
 * Drives the top-players scene. Choosing a main tab stores the ranking category, updates the title
 * and re-initialises the sub tabs at index 0. Choosing a sub tab stores the sub-type and requests
 * the ranking from the server with GetTopPlayers_Success as the callback. The callback fills the
 * current user's own row, showing a different set of icons and values for each category and
 * sub-type, then binds the list and ends loading. Tapping a list entry or the user's avatar opens
 * a profile whose kind depends on the selected main tab.
 */
namespace Assets.Scripts.Scenes.TopPlayers
{
    using System;
    using UnityEngine;
    using UnityEngine.UI;

    using Assets.Scripts.Scenes;
    using Assets.Scripts.Scenes.Root;
    using Assets.Scripts.Scenes.Shared;
    using Assets.Scripts.Scenes.Shared.Layouts;
    using Assets.Scripts.Scenes.Shared.Tabs;
    using Assets.Scripts.Scenes.Shared.SimpleList;
    using Assets.Scripts.Unity;
    using Assets.Scripts.API.ServerData;
    using Assets.Scripts.API.Enums;
    using Assets.Scripts.API.Logics;

    public class TopPlayersController : SceneBase    
    {
        public TabBase tabMainCategories;
        public TabBase tabSubCategories;
        public PlayerList lstPlayers;
        public PlayerData player;

        public Text lblTitle;
        public RectTransform pnlTitle;

        /// <summary>
        /// Set from the main tab index. The server request reads it, so it must be set before the
        /// sub-tab handler fires.
        /// </summary>
        private TopPlayersData.TopCategory mainCategory;
        /// <summary>
        /// Starts as DAN_DAU, which matches sub tab index 0 set in OnAwake.
        /// </summary>
        private TopPlayersData.TopType subCategory = TopPlayersData.TopType.DAN_DAU;

        public TopPlayersController()
            : base(SceneIds.TopPlayers, true)
        {

        }

        protected override void RegisterUIEvents()
        {
            tabMainCategories.SelectedIndexChanged += (index) => {
                UI.StartLoading();
                this.UpdateTitle(this.GetTitle());
                // The cast assumes the main tab order matches the TopCategory values, for example
                // index 2 gives CO_TUONG.
                this.mainCategory = (TopPlayersData.TopCategory) index;
                this.tabMainCategories.IsLoading = true;
                // Resetting the sub tabs to index 0 makes each new category start on the DAN_DAU
                // sub-type.
                this.tabSubCategories.InitTab(0, true);
            };

            tabSubCategories.SelectedIndexChanged += (index) => {
                UI.StartLoading();
                // Only index 0 maps to DAN_DAU, and every other index maps to DANG_LEN.
                this.subCategory = index == 0 ? TopPlayersData.TopType.DAN_DAU : TopPlayersData.TopType.DANG_LEN;
                this.tabSubCategories.IsLoading = true;
                // The request pairs the category stored by the main tab handler with the sub-type
                // just chosen.
                Globals.Net.Out.GetTopPlayers(this.mainCategory, this.subCategory, this.GetTopPlayers_Success);
            };

            lstPlayers.ItemSelected += (item) => {
                TopPlayerSimpleListItem player = (TopPlayerSimpleListItem) item;
                this.ViewProfile(player.GenericData.PlayerName);
            };

            this.OnClick(this.player.btnAvatar, () =>
            {
                this.ViewProfile(Globals.App.User.Username);
            });

            // Keeps the user's row label in step with name changes. It is unsubscribed in
            // OnSceneDestroy.
            Globals.Events.PlayerNameChanged += UpdateUserName;
        }

        private void UpdateUserName(string name)
        {
            player.lblUserName.text = name;
        }

        private void UpdateTitle(string title)
        {
            this.lblTitle.text = title;
            // The canvas is rebuilt first so that preferredWidth reflects the new text before the
            // panel is sized.
            Canvas.ForceUpdateCanvases();
            // The panel is the text width plus 60, so a text width of 200 gives a 260-wide panel.
            this.pnlTitle.Width(this.lblTitle.preferredWidth + 60);
        }

        private string GetTitle()
        {
            switch (this.tabMainCategories.selectedIndex)
            {
                case 0:
                    return "Top đại gia";
                case 1:
                    return "Top nhiệt tình";                
                case 2:
                    return "Cao thủ cờ tướng";                    
                case 3:
                    return "Cao thủ cờ úp";    
            }
            // Any index outside 0 to 3 yields an empty title.
            return string.Empty;
        }

        /// <summary>
        /// Uses the tab's selectedIndex rather than mainCategory. DAI_GIA and NHIET_TINH open the
        /// general profile, the two chess categories open a game-specific profile, and any other
        /// value does nothing.
        /// </summary>
        private void ViewProfile(string username)
        {
            switch ((TopPlayersData.TopCategory)this.tabMainCategories.selectedIndex)
            {
                case TopPlayersData.TopCategory.DAI_GIA:
                case TopPlayersData.TopCategory.NHIET_TINH:
                    CommonDialogs.Profile(username);
                    break;
                case TopPlayersData.TopCategory.CO_TUONG:
                    CommonDialogs.Profile(username, GameIds.CoTuong);
                    break;
                case TopPlayersData.TopCategory.CO_UP:
                    CommonDialogs.Profile(username, GameIds.CoUp);
                    break;
            }
        }

        protected override void OnAwake()
        {            
            this.player.imgAvatar.sprite = Globals.Resource.GetAvatarImage(Globals.App.User.AvatarId);
            this.player.lblUserName.text = Globals.App.User.Username;
            // The sub tabs are set up before the main tabs, so the main tab initialisation finds
            // them ready.
            this.tabSubCategories.InitTab(0, false);
            this.tabMainCategories.InitTab(0, true);
        }

        protected override void OnSceneDestroy() {
            // The global event would otherwise keep a reference to this destroyed scene's handler.
            Globals.Events.PlayerNameChanged -= UpdateUserName;
            this.lstPlayers.Clear();
            base.OnSceneDestroy();
        }

        private void GetTopPlayers_Success(TopPlayersData data)
        {            
            // Position is zero-based, so a Position of 0 is shown as "1". A negative value or one
            // above 999999 is shown as "∞", for example -1 or 1000000.
            this.player.lblPosition.text = (data.Mine.Position >= 0 && data.Mine.Position <= 999999) ? (data.Mine.Position + 1).ToString() : "∞";
            // Every optional widget is hidden first, so only those switched on below for this
            // category and sub-type stay visible.
            this.Hide(this.player.imgFire, this.player.imgCoins, this.player.lblElo, this.player.lblValue, this.player.imgRank, this.player.lblRank, this.player.imgUp, this.player.imgDown);
            if (this.subCategory == TopPlayersData.TopType.DANG_LEN)
            {
                // Only the sign picks the arrow, and the magnitude is shown through Mathf.Abs. A
                // RisingPoint of -250 shows the down arrow with 250, and 0 shows the up arrow.
                if (data.Mine.RisingPoint >= 0)
                {
                    this.player.imgUp.Show();
                } else
                {
                    this.player.imgDown.Show();
                }
                
                switch (this.mainCategory)
                {
                    case TopPlayersData.TopCategory.DAI_GIA:
                        this.Show(this.player.imgCoins, this.player.lblValue);
                        this.player.lblValue.text = Globals.Formats.Coins(Mathf.Abs(data.Mine.RisingPoint));                        
                        break;

                    case TopPlayersData.TopCategory.NHIET_TINH:
                        this.Show(this.player.imgFire, this.player.lblValue);
                        this.player.lblValue.text = string.Format("{0} <color=#A29486>ván</color>", Globals.Formats.Number(Mathf.Abs(data.Mine.RisingPoint)));
                        break;

                    case TopPlayersData.TopCategory.CO_TUONG:
                    case TopPlayersData.TopCategory.CO_UP:
                        this.Show(this.player.lblElo, this.player.lblValue);                        
                        this.player.lblValue.text = Globals.Formats.Number(Mathf.Abs(data.Mine.RisingPoint));
                        break;
                }
            } else
            {
                switch (this.mainCategory)
                {
                    case TopPlayersData.TopCategory.DAI_GIA:
                        this.Show(this.player.imgCoins, this.player.lblValue, this.player.imgRank, this.player.lblRank);
                        // Unlike the other branches, the coin total is formatted without Mathf.Abs
                        // and also drives the coin rank label.
                        this.player.lblValue.text = Globals.Formats.Coins(data.Mine.TotalPoint);
                        this.player.lblRank.text = Globals.Formats.CoinRank(data.Mine.TotalPoint);
                        break;

                    case TopPlayersData.TopCategory.NHIET_TINH:
                        this.Show(this.player.imgFire, this.player.lblValue);                        
                        this.player.lblValue.text = string.Format("{0} <color=#A29486>ván</color>", Globals.Formats.Number(Mathf.Abs(data.Mine.TotalPoint)));
                        break;

                    case TopPlayersData.TopCategory.CO_TUONG:
                    case TopPlayersData.TopCategory.CO_UP:
                        this.Show(this.player.lblElo, this.player.lblValue, this.player.imgRank, this.player.lblRank);
                        this.player.lblValue.GetComponent<RectTransform>().Width(70);
                        // A TotalPoint of zero or below is replaced with
                        // ServerConstants.DEFAULT_ELO, and that value feeds both the number and
                        // the Elo rank.
                        int value = data.Mine.TotalPoint <= 0 ? ServerConstants.DEFAULT_ELO : data.Mine.TotalPoint;
                        this.player.lblValue.text = Globals.Formats.Number(value);
                        this.player.lblRank.text = Globals.Formats.EloRank(value);
                        break;
                }
            }
            // The stack layout is re-arranged after the visibility changes so that the shown
            // widgets reflow.
            this.player.layout.Arrange();             

            this.lstPlayers.Bind(data.TopPlayers);
            this.tabMainCategories.Switch();
            UI.FinishLoading();
            // Signals the base scene that data is loaded, after the list is bound and loading has
            // finished.
            base.OnReady();
        }

        /// <summary>
        /// Serializable so the own-row widgets can be assigned as one group on the scene's
        /// serialized field.
        /// </summary>
        [Serializable]
        public class PlayerData
        {
            public TMPro.TextMeshProUGUI lblPosition;
            public TMPro.TextMeshProUGUI lblUserName;
            public Image imgAvatar;
            public Button btnAvatar;

            public Text lblElo;
            public Image imgFire;
            public Image imgCoins;
            public Image imgUp;
            public Image imgDown;
            public Text lblValue;
            public Image imgRank;
            public Text lblRank;

            public StackLayout layout;            
        }        
    }
}
