/*
 * Runs the shop scene, which has two tabs: avatars at index 0 and wands at index 1. Selecting a
 * tab fetches that type's items from the server once, sorts them by ID, passes them to
 * Globals.Settings and binds them to the matching list. Picking a list entry opens a purchase
 * confirmation dialog. A successful purchase removes that entry from the list it came from. The
 * two loaded flags are the state shared between the tab handler and the server callbacks.
 */
using Assets.Scripts.API.Enums;
using Assets.Scripts.API.ServerData;
using Assets.Scripts.Scenes.Shared;
using Assets.Scripts.Scenes.Shared.Tabs;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.Scenes.Shop
{
    public class ShopController : SceneBase
    {
        public TabBase tabs;
        public GameItemList lstGameItem;
        public AvatarList lstAvatar;
        public GameObject dlgPurchaseConfirmation;
        /// <summary>
        /// Set only inside the server callback. Once it is true, the avatar tab is not fetched
        /// again for this scene instance.
        /// </summary>
        private bool avatarLoaded;
        private bool wandLoaded;

        public ShopController()
            : base(SceneIds.Shop, true)
        {

        }

        #region Event handlers
        protected override void RegisterUIEvents()
        {
            // Both list handlers pass the row's Data together with the list's item type. The type
            // later decides which list loses the item after a purchase.
            lstGameItem.ItemSelected += (item) =>
            {
                OpenConfirmDialog(ShoppingItemTypes.Wand, item.Data);
            };

            lstAvatar.ItemSelected += (item) =>
            {
                OpenConfirmDialog(ShoppingItemTypes.Avatar, item.Data);
            };

            tabs.SelectedIndexChanged += (index) =>
            {
                // Indices other than 0 and 1 trigger no load.
                switch (index)
                {
                    case 0: LoadAvatars(); break;
                    case 1: LoadWands(); break;
                }
            };
        }

        private void LoadAvatars()
        {
            if (!avatarLoaded)
            {
                // The loading state begins here and ends only in the callback. The callback also
                // calls tabs.Switch after the list has been bound.
                UI.StartLoading();
                tabs.IsLoading = true;

                // Load items
                Globals.Net.Out.GetShoppingItemsInfo(ShoppingItemTypes.Avatar, (data) =>
                {
                    // Sorting by ID fixes the row order, whatever order the server returns the
                    // items in.
                    data = data.OrderBy(m => m.ID).ToArray();

                    avatarLoaded = true;
                    Globals.Settings.UpdateItems(data);

                    // Bind
                    lstAvatar.Bind(data, false);

                    OnReady();

                    // Show
                    tabs.Switch();
                    UI.FinishLoading();
                });
            }
        }

        /// <summary>
        /// Mirrors LoadAvatars for the wand tab, using wandLoaded and lstGameItem instead.
        /// </summary>
        private void LoadWands()
        {
            if (!wandLoaded)
            {
                UI.StartLoading();
                tabs.IsLoading = true;

                // Load items
                Globals.Net.Out.GetShoppingItemsInfo(ShoppingItemTypes.Wand, (data) =>
                {
                    data = data.OrderBy(m => m.ID).ToArray();
                            
                    wandLoaded = true;
                    Globals.Settings.UpdateItems(data);

                    lstGameItem.Bind(data, false);

                    OnReady();

                    tabs.Switch();
                    UI.FinishLoading();
                });
            }
        }
        #endregion

        #region Overridables
        protected override void OnAwake()
        {
            // Both flags start false, so the first selection of each tab triggers a fetch.
            avatarLoaded = false;
            wandLoaded = false;

            tabs.InitTab(0, true);
        }

        protected override void OnSceneDestroy()
        {
            lstAvatar.ClearItems();
            lstGameItem.ClearItems();
            
            base.OnSceneDestroy();
        }
        #endregion

        #region Helper functions
        /// <summary>
        /// Copies DaysToLive and Price from each info entry onto the item in si.Items that has the
        /// same ID. Entries with no matching ID are skipped. si itself is modified and then
        /// returned.
        /// </summary>
        ShoppingItem UpdateData(ShoppingItem si, ShoppingItemInfoData[] newInfo)
        {
            foreach (var info in newInfo)
            {
                var asset = si.Items.FirstOrDefault(m => m.ID == info.ID);

                if (asset != null)
                {
                    asset.DaysToLive = info.DaysToLive;
                    asset.Price = info.Price;
                }
            }

            return si;
        }

        void OpenConfirmDialog(ShoppingItemTypes type, ShoppingItemInfoData data)
        {
            // If CreateDialog returns null, no dialog opens and no handler is attached.
            var dlg = UI.CreateDialog<PurchaseComfirmationController>(dlgPurchaseConfirmation, true, false);
            
            if (dlg != null)
            {
                // The handler is attached before Open. type and data are captured, so the row
                // removed is the one that was clicked.
                dlg.BuyItemSuccess += () =>
                    {
                        if (type == ShoppingItemTypes.Avatar)
                        {
                            lstAvatar.RemoveItem(data);
                        }
                        else if(type == ShoppingItemTypes.Wand)
                        {
                            lstGameItem.RemoveItem(data);
                        }
                    };

                dlg.Open(type, data);
            }
        }
        #endregion
    }
}
