using System;
using System.IO;
using Assets.Scripts;
using Assets.Scripts.API.ClientForms;
using Assets.Scripts.Scenes;
using Assets.Scripts.Scenes.Payment;
using Assets.Scripts.Scenes.Root;
using Assets.Scripts.Scenes.Shared;
using Xunit;

namespace KyVuong.Tests
{
    /// <summary>
    /// The payment dialog's jobs, from the client against the game server stand-in: every payment answers unpaid.
    /// </summary>
    public class PaymentJobsTests
    {
        [Fact]
        public void ScratchCardShowsEachCarriersRatesAndIsRefused()
        {
            using (var game = new Game())
            {
                OpenPayment(game);
                var card = UI.GetDialog<PaymentController>().Card;
                // The first carrier, on by default, lists its own rates; choosing another turns
                // the first off and changes the first rate shown.
                Assert.Equal("25.000 lượng", card.lstExchangeRate.Items[0].lblRate.text);
                game.Click("Card/VMS");
                Assert.True(game.Shows("Card/VTE [toggle off]"));
                Assert.Equal("30.000 lượng", card.lstExchangeRate.Items[0].lblRate.text);

                game.Type("txtCardNo", "123456789012");
                game.Type("txtCardSerial", "987654321");
                game.Click("btnPrepaid");
                Assert.True(game.WaitFor("Nạp tiền lỗi. Vui lòng kiểm tra lại số thẻ và số seri đã nhập."));
                // Each log line reads as user, request type, then answer type.
                Assert.Contains("an EXECUTE_SCRATCHCARD_REQ -> EXECUTE_SCRATCHCARD_FAILURE", game.Log.ToString());
            }
        }

        [Theory]
        [InlineData("", "987654321", "Vui lòng nhập số thẻ.")]
        [InlineData("123456789012", "", "Vui lòng nhập số seri.")]
        public void AnEmptyCardNumberOrSerialBringsItsMessage(string cardNo, string serial, string message)
        {
            using (var game = new Game())
            {
                OpenPayment(game);
                game.Type("txtCardNo", cardNo);
                game.Type("txtCardSerial", serial);
                game.Click("btnPrepaid");
                Assert.True(game.WaitFor(message));
                // An empty field is caught in the client, so no request reaches the server log.
                Assert.DoesNotContain("EXECUTE_SCRATCHCARD_REQ", game.Log.ToString());
            }
        }

        [Fact]
        public void SmsPackOpensTheSmsAppWithTheShortCodeAndContent()
        {
            using (var game = new Game())
            {
                OpenPayment(game);
                game.Click("tabSms");
                Assert.True(game.Shows("lstSMSPay/content/prefabItem(Clone)/lblTelNo 8785"));

                var output = new StringWriter();
                var console = Console.Out;
                // OpenURL is observed on standard output, so that output is captured around the
                // click and restored right after it.
                Console.SetOut(output);
                // The #2 suffix picks the second element matching the path.
                game.Click("lstSMSPay/content/prefabItem(Clone)/btnPurchase#2");
                Console.SetOut(console);
                // Spaces in the SMS body are percent-encoded as %20, and the body ends with the
                // player's name.
                Assert.Contains("OpenURL sms:8785?body=KV%20NAP%20an", output.ToString());
            }
        }

        [Fact]
        public void InAppPurchaseIsDeclinedAndAPendingReceiptIsRefusedAtLogIn()
        {
            using (var game = new Game())
            {
                OpenPayment(game);
                game.Click("tabIap");
                game.Click("lstIAP/content/prefabItem(Clone)/btnSelect");
                Assert.True(game.WaitFor("Giao dịch không thành công. Vui lòng thử lại sau."));

                // a purchase whose receipt the server has not answered yet is sent again at the next log-in
                Globals.Settings.AddIAPReceipt(new IAPReceiptForm { PlayerName = "an", OsType = "android", PurchaseInfo = "{\"Store\":\"GooglePlay\"}", PackageName = "android.kyvuong" });
                game.LogOut();
                game.LogIn("an", "secret1");
                Assert.True(Game.Run(() => ScreenManager.Active.CurrentSceneId == SceneIds.MainHall));
                // The stored receipt is sent at the next log-in and then cleared from the
                // settings, even though the server's answer refuses it.
                Assert.Contains("an VERIFY_GOOGLE_IAP -> VERIFY_GOOGLE_IAP", game.Log.ToString());
                Assert.Empty(Globals.Settings.GetIAPReceipts("an"));
            }
        }

        /// <summary>
        /// Registers and opens the payment dialog from the footer's add-coins button.
        /// </summary>
        static void OpenPayment(Game game)
        {
            game.Start();
            game.Register("an", "secret1");
            game.Click("footer/btnAddCoins");
            // The first carrier toggled on shows the dialog has opened on its card tab.
            Assert.True(game.WaitFor("Card/VTE [toggle on]"));
        }
    }
}
