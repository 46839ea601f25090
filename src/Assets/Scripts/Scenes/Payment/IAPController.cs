/*
 * Init registers one consumable product per IAPData item and starts the store. The store then
 * calls OnInitialized, which keeps the controller and raises Ready; a later Init raises Ready at
 * once. BuyProductID starts a purchase, and ProcessPurchase sends the receipt to the game server,
 * adds the coins it reports and shows the result. Any failure hides the loading indicator and
 * shows the same alert.
 */
using System;
using Assets.Scripts.Common.Extensions;
using Assets.Scripts.Scenes.Shared;
using UnityEngine;
using UnityEngine.Purchasing;

namespace Assets.Scripts.Scenes.Payment
{
    /// <summary>
    /// In-app purchase of the coin packs of <see cref="IAPData"/> through the store; the receipt is verified by the game server.
    /// </summary>
    public class IAPController : MonoBehaviour, IStoreListener
    {
        /// <summary>
        /// The product id is filled with the item's image id, so image id 3 gives
        /// "kyvuong.coins.3".
        /// </summary>
        const string PRODUCT_ID = "kyvuong.coins.{0}";

        /// <summary>
        /// This stays null until OnInitialized and serves as the sign that Init has completed.
        /// </summary>
        private IStoreController store;

        public event Action Ready;

        public void Init()
        {
            if (store != null)
            {
                Ready.Raise();
                return;
            }

            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

            foreach (var item in IAPData.GetAllItems())
            {
                builder.AddProduct(GetProductId(item.ImageId), ProductType.Consumable);
            }

            UnityPurchasing.Initialize(this, builder);
        }

        public void BuyProductID(byte imageId)
        {
            // A store that is not initialized, an unknown id, or an unavailable product all end in
            // PurchaseFailed.
            var product = store != null ? store.products.WithID(GetProductId(imageId)) : null;

            if (product == null || !product.availableToPurchase)
            {
                PurchaseFailed();
                return;
            }

            store.InitiatePurchase(product);
        }

        private static string GetProductId(byte imageId)
        {
            return string.Format(PRODUCT_ID, imageId);
        }

        private void PurchaseFailed()
        {
            UI.FinishLoading();
            CommonDialogs.Alert("Giao dịch không thành công. Vui lòng thử lại sau.");
        }

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            store = controller;
            Ready.Raise();
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            UI.FinishLoading();
            // The store stays null after this, so every later BuyProductID fails at once.
            CommonDialogs.Alert("Tính năng thanh toán IAP không được hỗ trợ trên dòng điện thoại này.");
        }

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            // Returning Complete right away tells the store the purchase is done before the
            // server's verification replies.
            Globals.Net.Out.VerifyTransactionGoogleIAP(Globals.Device.OSType, e.purchasedProduct.receipt, Globals.Settings.Server.IAPPackage,
                money =>
                {
                    UI.FinishLoading();
                    Globals.App.User.Coins += money;
                    CommonDialogs.Alert(string.Format("Giao dịch thành công.\r\nBạn đã được cộng thêm {0} lượng.", Globals.Formats.Number(money)));
                },
                PurchaseFailed);

            return PurchaseProcessingResult.Complete;
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
        {
            PurchaseFailed();
        }
    }
}
