/*
 * Drives the Login screen end to end through the Game harness: each test starts the client, clicks
 * and types into screen objects named by their path, waits for a text to appear, then checks the
 * test server's accounts (read under Server.Lock), the saved Globals.Settings and the server's
 * request log. A client run depends on a device folder, and that folder can be edited before the
 * start. URLs the client asks the phone to open are written to the console, so Capture gathers the
 * OpenURL lines that an action produces.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using Assets.Scripts;
using Assets.Scripts.API;
using Assets.Scripts.Scenes.Root;
using Assets.Scripts.Scenes.Shared;
using UnityEngine;
using Xunit;

namespace KyVuong.Tests
{
    /// <summary>
    /// The Login screen's jobs, from the client against the game server stand-in.
    /// </summary>
    public class LoginJobsTests
    {
        /// <summary>
        /// Each row inserts one setting, plus an update URL, into the device's settings.json, and
        /// expects the message that this setting brings up once the settings are downloaded.
        /// </summary>
        [Theory]
        [InlineData("\"version\": \"9.9\"", "Chúng tôi đã ra mắt phiên bản mới 9.9")]
        [InlineData("\"minversion\": \"9.9\"", "Phiên bản 1.0 hiện tại đã không còn được hỗ trợ. Vui lòng cập nhật phiên bản mới nhất 9.9.")]
        [InlineData("\"informtext\": \"Bảo trì lúc 23:00\"", "Bảo trì lúc 23:00")]
        public void SettingsDownloadBringsTheUpdateChecks(string setting, string message)
        {
            // The replacement ends with the same key it replaced, so the rest of the JSON is left
            // whole and the server address setting is still read.
            using (var game = new Game(dir => Edit(Path.Combine(dir, "settings.json"),
                "\"serveripaddress\"", setting + ", \"appupdateurl\": \"http://127.0.0.1/update\", \"serveripaddress\"")))
            {
                // Start, both dialogs and the short run afterwards all happen inside Capture, so
                // any OpenURL written while the update prompt is answered is caught.
                var output = Capture(() =>
                {
                    game.Start();
                    Assert.True(game.WaitFor(message));
                    game.Click("btnYes");
                    game.Click("dialog-alert(Clone)/btnOK");
                    // The condition never holds, so this only lets the client run for the 0.3
                    // timeout, giving a late OpenURL time to reach the captured output.
                    Game.Run(() => false, 0.3);
                });

                // The server address from the downloaded settings is kept in PlayerPrefs under the
                // key prefixed with S_.
                Assert.Contains("127.0.0.1", PlayerPrefs.GetString("S_serveripaddress"));
                // The informtext row only shows a notice, so nothing is opened. The version rows
                // both open the update URL after btnYes.
                Assert.Equal(setting.Contains("informtext") ? "" : "OpenURL http://127.0.0.1/update", output);
            }
        }

        /// <summary>
        /// The operator's drop cuts the client's link. The client then resumes with the reconnect
        /// request and stays on the main hall. A login for the same account from a second
        /// connection, with a different client id, then sends the first client back to Login.
        /// </summary>
        [Fact]
        public void DroppedLinkResumesTheSessionAndASecondLoginEndsIt()
        {
            using (var game = new Game())
            {
                game.Start();
                game.Register("an", "secret1");

                game.Server.Operator("drop an");
                // Game.Log holds one line per handled request, in the form "user REQUEST ->
                // replies".
                Assert.True(Game.Run(() => game.Log.ToString().Contains("an RESUME_GAME_RECONNECT_REQUEST -> RESUME_GAME_RECONNECT_SUCCESS")));
                Assert.Equal(SceneIds.MainHall, ScreenManager.Active.CurrentSceneId);

                using (var other = game.Connect())
                {
                    // The LOGIN arguments are username, password, client id and version, in that
                    // order.
                    other.Send(new ApiEvent(ApiEventTypes.LOGIN, 0, new object[] { "an", "secret1", "ADR_other", "1.0" }).Packet);
                    Assert.Equal(ApiEventTypes.LOGIN_SUCCESS, Game.Receive(other).Type);
                    Assert.True(Game.Run(() => ScreenManager.Active.CurrentSceneId == SceneIds.Login));
                }
            }
        }

        /// <summary>
        /// With every account cleared, the reconnect after the drop cannot find the session, so the
        /// client shows the lost-connection message and falls back to Login.
        /// </summary>
        [Fact]
        public void DroppedLinkThatCannotResumeGoesBackToLogin()
        {
            using (var game = new Game())
            {
                game.Start();
                game.Register("an", "secret1");

                // Server.State is shared with the server's own threads, so the test changes it
                // only while holding Server.Lock.
                lock (game.Server.Lock)
                    game.Server.State.Accounts.Clear();
                game.Server.Operator("drop an");
                Assert.True(game.WaitFor("Mất kết nối đến máy chủ. Vui lòng đăng nhập lại."));
                Assert.Equal(SceneIds.Login, ScreenManager.Active.CurrentSceneId);
            }
        }

        /// <summary>
        /// The coins and Elo are set while logged in, and the log-out and log-in that follow make
        /// the client read them fresh. The empty-username check comes before the empty-password
        /// check, and each stops the request.
        /// </summary>
        [Fact]
        public void LogInEndsOnTheMainHallWithTheAccount()
        {
            using (var game = new Game())
            {
                game.Start();
                game.Register("an", "secret1");
                game.Account("an").Coins = 12345;
                game.Account("an").EloCoUp = 1234;
                game.LogOut();

                game.Type("login/txtUsername", "");
                game.Click("btnLoginRegister");
                Assert.True(game.WaitFor("Tên đăng nhập không được phép để trống."));
                game.Type("login/txtUsername", "an");
                game.Type("login/txtPassword", "");
                game.Click("btnLoginRegister");
                Assert.True(game.WaitFor("Mật khẩu không được phép để trống."));

                game.LogIn("an", "secret1");
                // Numbers are shown with a dot between thousands, so 12345 reads 12.345 and 1234
                // reads 1.234.
                Assert.True(game.WaitFor("footer/lblCoins 12.345"));
                Assert.True(game.WaitFor("lblEloCoUp 1.234"));
                Assert.True(game.Shows("lblUserName an"));
                Assert.Equal("secret1", Globals.Settings.SavedPassword);
            }
        }

        /// <summary>
        /// The registered account keeps the client id built from "ADR_" and the device's unique
        /// identifier, and the client saves the username for the next start.
        /// </summary>
        [Fact]
        public void RegisterMakesTheAccount()
        {
            using (var game = new Game())
            {
                game.Start();
                game.Register("an", "secret1");

                var account = game.Account("an");
                Assert.Equal("secret1", account.Password);
                Assert.Equal("ADR_" + SystemInfo.deviceUniqueIdentifier, account.ClientId);
                Assert.Equal("an", Globals.Settings.SavedUsername);
            }
        }

        /// <summary>
        /// Start returns the device folder. The facebook.json written there supplies the identity
        /// for the Facebook login, and the resulting account is named "fb_" followed by that id.
        /// </summary>
        [Fact]
        public void FacebookLoginMakesTheAccountOfThatIdentity()
        {
            using (var game = new Game())
            {
                var device = game.Start();
                File.WriteAllText(Path.Combine(device, "facebook.json"), "{\"id\":\"4242\",\"name\":\"An Nguyễn\",\"friends\":[]}");
                game.Click("btnLoginFacebook");

                Assert.True(game.WaitFor("lblUserName fb_4242"));
                Assert.Equal("4242", game.Account("fb_4242").FacebookId);
                Assert.True(game.Account("fb_4242").CanUpdateProfile);
            }
        }

        /// <summary>
        /// The forgotten password is shown only for an account registered from this same device.
        /// The last case of ErrorPathsOfTheAccountRequests checks the refusal for an account from
        /// another device.
        /// </summary>
        [Fact]
        public void ForgottenPasswordOfThisDeviceIsShown()
        {
            using (var game = new Game())
            {
                game.Start();
                game.Register("an", "secret1");
                game.LogOut();

                game.Click("btnForgotPassword");
                game.Type("dialog-forget-password(Clone)/txtUsername", "an");
                game.Click("dialog-forget-password(Clone)/btnOK");
                Assert.True(game.WaitFor("Mật khẩu hiện tại của bạn là secret1."));
            }
        }

        /// <summary>
        /// Only the OpenURL lines are compared, so the player log, which also goes to the console,
        /// does not break the equality.
        /// </summary>
        [Fact]
        public void HotlineOpensThePhonesDialer()
        {
            using (var game = new Game())
            {
                game.Start();
                var output = Capture(() =>
                {
                    game.Click("btnCall");
                    Assert.True(game.WaitFor("Bạn có muốn gọi điện cho bên hỗ trợ khách hàng bây giờ không?"));
                    game.Click("btnYes");
                });
                Assert.Equal("OpenURL tel:0900000000", output);
            }
        }

        /// <summary>
        /// A successful change updates both the server's account and the password saved on the
        /// client.
        /// </summary>
        [Fact]
        public void ChangePasswordFromTheSettingsMenu()
        {
            using (var game = new Game())
            {
                game.Start();
                game.Register("an", "secret1");

                ChangePassword(game, "secret1", "secret2");
                Assert.True(game.WaitFor("Đổi mật khẩu thành công."));
                Assert.Equal("secret2", game.Account("an").Password);
                Assert.Equal("secret2", Globals.Settings.SavedPassword);
            }
        }

        /// <summary>
        /// No facebook.json is written here, so the id comes from whatever identity the client uses
        /// by default. Substring(3) strips the "fb_" prefix to recover it. The linked login carries
        /// that Facebook id but cannot update its profile.
        /// </summary>
        [Fact]
        public void FacebookAccountMakesItsLinkedLogin()
        {
            using (var game = new Game())
            {
                game.Start();
                game.Click("btnLoginFacebook");
                Assert.True(game.WaitFor("lblUserName fb_"));
                var facebookId = Globals.App.User.Username.Substring(3);

                game.LinkAccount("binh", "linked1");
                Assert.True(game.Shows("lblUserName binh"));

                game.LogOut();
                game.LogIn("binh", "linked1");
                Assert.True(game.WaitFor("lblUserName binh"));
                Assert.Equal(facebookId, game.Account("binh").FacebookId);
                Assert.False(game.Account("binh").CanUpdateProfile);
            }
        }

        /// <summary>
        /// LOGOUT gets no reply, so the test waits on the server log and then checks that the
        /// account is no longer online. Back on the Login scene, the back button asks the engine to
        /// quit.
        /// </summary>
        [Fact]
        public void LogOutFromTheMainHallAndQuitFromLogin()
        {
            using (var game = new Game())
            {
                game.Start();
                game.Register("an", "secret1");

                game.LogOut();
                Assert.True(Game.Run(() => game.Log.ToString().Contains("an LOGOUT -> (no reply)")));
                lock (game.Server.Lock)
                    Assert.Null(game.Server.Online("an"));

                game.Click("LoginScene/btnBack");
                Assert.True(Engine.QuitRequested);
            }
        }

        /// <summary>
        /// Twenty-one clicks on the version label bring up the debug settings. The server is then
        /// entered as host:port, and its port must be stored in the settings before the
        /// test-account login.
        /// </summary>
        [Fact]
        public void DebugModeLogsInATestAccountOnTheChosenServer()
        {
            using (var game = new Game())
            {
                game.Start();
                for (int i = 0; i < 21; i++)
                {
                    game.Click("lblVersion");
                }
                Assert.True(game.WaitFor("settings/btnLogin2"));

                game.Type("txtServerIP2", "127.0.0.1:" + game.Server.Port);
                game.Click("btnUseServer2");
                Assert.Equal(game.Server.Port, Globals.Settings.ServerPort);
                game.Click("btnLogin2");
                Assert.True(game.WaitFor("lblUserName tester2"));
            }
        }

        /// <summary>
        /// The register attempt uses "AN", which must clash with the existing "an", so the server
        /// compares usernames without regard to case.
        /// </summary>
        [Fact]
        public void ErrorPathsOfTheAccountRequests()
        {
            using (var game = new Game())
            {
                game.Start();
                game.Register("an", "secret1");
                ChangePassword(game, "wrong1", "secret2");
                Assert.True(game.WaitFor("Mật khẩu cũ không đúng. Vui lòng thử lại."));
                Assert.Equal("secret1", game.Account("an").Password);
                game.LogOut();

                game.LogIn("an", "secret9");
                Assert.True(game.WaitFor("Tên đăng nhập hoặc mật khẩu không hợp lệ. Vui lòng kiểm tra lại."));

                game.Click("tabRegister");
                game.Type("register/txtUsername", "AN");
                game.Type("register/txtPassword", "secret3");
                game.Type("register/txtPasswordRetype", "secret3");
                game.Click("btnLoginRegister");
                Assert.True(game.WaitFor("Tên đăng nhập đã tồn tại. Vui lòng lựa chọn tên đăng nhập khác."));

                // the forgotten password of an account made on another device
                game.Start();
                // Start with no device argument begins on a new device folder, so "an" is no
                // longer an account of this device.
                game.Click("tabLogin");
                game.Click("btnForgotPassword");
                game.Type("dialog-forget-password(Clone)/txtUsername", "an");
                game.Click("dialog-forget-password(Clone)/btnOK");
                Assert.True(game.WaitFor("Bạn cần nhập chính xác tên đăng nhập đã đăng kí ở trên thiết bị này."));
            }
        }

        /// <summary>
        /// Opens the profile from the options menu and fills the old password, the new one and its
        /// retype, with both new fields the same. The caller decides which result message to
        /// expect.
        /// </summary>
        static void ChangePassword(Game game, string oldPassword, string newPassword)
        {
            game.Click("footer/btnOptions");
            game.Click("btnProfile");
            game.Type("txtOldPassword", oldPassword);
            game.Type("txtNewPassword", newPassword);
            game.Type("txtRePassword", newPassword);
            game.Click("btnChangePassword");
        }

        /// <summary>
        /// Replaces every occurrence in the file's text. If the key is absent, the file is
        /// rewritten unchanged.
        /// </summary>
        static void Edit(string file, string find, string replace)
        {
            File.WriteAllText(file, File.ReadAllText(file).Replace(find, replace));
        }

        /// <summary>
        /// Swaps Console.Out for a buffer and restores it in finally, so a failed assertion inside
        /// the action does not leave the console redirected. Lines are split on '\n' and trimmed,
        /// which also drops a trailing '\r'.
        /// </summary>
        static string Capture(Action action)
        {
            var output = new StringWriter();
            var console = Console.Out;
            Console.SetOut(output);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(console);
            }
            // what the phone's apps were asked to open (the player log also goes to the console)
            return string.Join("\n", output.ToString().Split('\n').Where(m => m.StartsWith("OpenURL")).Select(m => m.Trim()));
        }
    }
}
