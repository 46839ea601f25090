/*
 * Login screen with two tabs, login and register, plus Facebook login, forgot-password, a hotline
 * button and a hidden debug switch. Each server path runs the same sequence: check inputs, refresh
 * server settings when the app version is newer than the stored one, show loading, reset the
 * network, send the request, and start an eight-second slow-connection timer. Every response
 * handler stops that timer. A successful login saves or clears the remembered credentials, hands
 * the data to Globals.App, and replays pending in-app purchase receipts one by one. Only then does
 * it load the in-game scene for a resumable game, or the main hall otherwise.
 */
using Assets.Scripts.Common;
using Assets.Scripts.Common.Extensions;
using Assets.Scripts.API.ClientForms;
using Assets.Scripts.API.ServerData;
using Assets.Scripts.Effects;
using Assets.Scripts.GameLogic;
using Assets.Scripts.Scenes.InGameNew;
using Assets.Scripts.Scenes.Root;
using Assets.Scripts.Scenes.Shared;
using Assets.Scripts.Scenes.Shared.Callouts;
using Assets.Scripts.Scenes.Shared.Tabs;
using Assets.Scripts.Unity;
using Facebook.Unity;
using System;
using System.Collections;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Scenes.Login
{
    /// <summary>
    /// Inspector references for the login tab's fields; LoginScene reads and fills them but holds
    /// no logic here.
    /// </summary>
    [System.Serializable]
    public class LoginPanel
    {
        public InputField txtUsername;
        public InputField txtPassword;
        public Toggle chkRememberMe;
        public Button btnForgotPassword;
    }

    [System.Serializable]
    public class RegisterPanel
    {
        public InputField txtUsername;
        public InputField txtPassword;
        public InputField txtPasswordRetype;

        /// <summary>
        /// Checks run in order and only the first failure is reported, through errorCallBack with a
        /// target field, a message and a callout duration; the method returns true only if every
        /// check passes.
        /// </summary>
        public bool Validate(Action<Component, string, float> errorCallBack)
        {
            string username = this.txtUsername.text;
            string password = this.txtPassword.text;
            string passwordRetype = this.txtPasswordRetype.text;

            if (username.IsNullOrWhitespace())
            {
                errorCallBack(this.txtUsername, "Tên đăng nhập không được phép để trống.", 4);
            }
            else if (!Regex.IsMatch(username, "^[a-zA-Z0-9_]{2,20}$", RegexOptions.IgnoreCase))
            {
                errorCallBack(this.txtUsername, "Tên đăng nhập chỉ được chứa các kí tự a-z, A-Z, 0-9 hoặc _ và có độ dài từ 2 đến 20 kí tự.", 5);
            }
            else if (!string.IsNullOrEmpty(this.ExtractForbiddenWord(username)))
            {
                errorCallBack.Raise(
                    this.txtUsername,
                    string.Format("Tên đăng nhập không được phép có chữ '{0}'.",
                                  this.ExtractForbiddenWord(username)), 4);
            }
            else if (password.IsNullOrWhitespace())
            {
                errorCallBack(this.txtPassword, "Mật khẩu không được phép để trống.", 4);
            }
            else if (!Regex.IsMatch(password, "^[a-zA-Z0-9_]{6,20}$", RegexOptions.IgnoreCase))
            {
                errorCallBack(this.txtPassword, "Mật khẩu chỉ được chứa các kí tự a-z, A-Z, 0-9 hoặc _ và có độ dài từ 6 đến 20 kí tự.", 5);
            }
            else if (passwordRetype != password)
            {
                errorCallBack(this.txtPasswordRetype, "Mật khẩu xác nhận không khớp.", 4);
            }
            else
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the first entry of the server's ForbiddenUsernames list that occurs in the name,
        /// case-insensitively, or null when none does or the name is empty. If the list held "abc",
        /// "xAbCy" would return "abc".
        /// </summary>
        private string ExtractForbiddenWord(string username)
        {
            if (string.IsNullOrEmpty(username))
            {
                return null;
            }

            foreach (string word in Globals.Settings.Server.ForbiddenUsernames)
            {
                if (username.IndexOf(word, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    return word;
                }
            }

            return null;
        }
    }

    public class LoginScene : SceneBase
    {
        #region Scene Intializing

        public LoginScene() : base(SceneIds.Login, false) { }

        #region Fields from Inspector

        public TabBase tabs;

        public LoginPanel login;
        public RegisterPanel register;

        public Button btnLoginRegister;
        public Button btnLoginFacebook;

        public Button btnCall;

        public Text lblVersion;

        #endregion

        /// <summary>
        /// Counts clicks on the version label; it is reset only when debug mode gets switched on.
        /// </summary>
        private int debugClickCount;

        protected override void RegisterUIEvents()
        {
            // Tab 0 is login and tab 1 is register; one shared button changes its label with the
            // tab and btnLoginRegister_Click uses the same indices.
            this.tabs.SelectedIndexChanged += delegate (int index)
            {
                UI.ClearCallouts();

                switch (index)
                {
                    case 0:
                        this.btnLoginRegister.GetFirstChild<Text>().text = "Đăng nhập";
                        break;
                    case 1:
                        this.btnLoginRegister.GetFirstChild<Text>().text = "Đăng ký";
                        break;
                }
            };

            this.OnClick(this.btnLoginRegister, this.btnLoginRegister_Click);
            this.OnClick(this.btnLoginFacebook, this.btnLoginFacebook_Click);
            this.OnClick(this.login.btnForgotPassword, this.btnForgotPassword_Click);

            this.OnClick(this.btnCall, this.btnCall_Click);

            this.OnClick(this.lblVersion, delegate
            {
                debugClickCount++;

                // The 21st click turns debug on, but only if it is off; after that, further clicks
                // change nothing.
                if (debugClickCount > 20 &&
                    !Globals.Settings.DebugEnabled)
                {
                    debugClickCount = 0;

                    Globals.Settings.DebugEnabled = true;
                    Globals.Audio.Bonus();
                    RootScene.Active.EnableDebug();
                    EnableDebug();
                }
            });

            // Server settings can arrive after the scene wakes, so the hotline is shown again once
            // they are ready.
            Globals.Events.ServerSettingsReady += delegate ()
            {
                this.ShowHotLine();
            };
        }

        protected override void OnAwake()
        {
            // Starts from a clean network and app state so nothing from an earlier session remains
            // when the screen appears.
            this.ResetNetwork();

            this.debugClickCount = 0;

            this.LoadSavedLogin();
            this.lblVersion.text = string.Format("v{0}", Versions.Normalize(Globals.APP_VERSION));

            // Reset register data.
            this.register.txtUsername.text = string.Empty;
            this.register.txtPassword.text = string.Empty;
            this.register.txtPasswordRetype.text = string.Empty;

            // Go to register tab if this is the first time playing the game.
            if (Globals.Settings.NeverLogin)
            {
                this.tabs.InitTab(1, true);
            }
            else
            {
                this.tabs.InitTab(0, true);
            }

            this.ShowHotLine();
            // Passing null asks for a settings refresh with nothing to run afterwards; ShowHotLine
            // reacts when ServerSettingsReady fires.
            RootScene.Active.UpdateServerSettings(null);

            this.OnReady();
        }

        #endregion

        /// <summary>
        /// Clears app state and restarts the outgoing event stream; called before every login,
        /// register and password request.
        /// </summary>
        public void ResetNetwork()
        {
            Globals.App.Reset();
            Globals.Net.OutEvents.Restart();
        }

        /// <summary>
        /// The label is rewritten on every call. The button is shown and faded in only when it is
        /// hidden, so repeated calls don't replay the fade, and it is hidden when the server marks
        /// this as a review version.
        /// </summary>
        public void ShowHotLine()
        {
            this.btnCall.GetFirstChild<Text>().text = string.Format("Hotline: {0}", Globals.Settings.Hotline);
            if (!Globals.Settings.Server.IsReviewVersion)
            {
                if (!this.btnCall.Visibled())
                {
                    this.btnCall.Show();
                    this.btnCall.gameObject.FadeIn();
                }
            }
            else
            {
                this.btnCall.Hide();
            }
        }

        private void btnForgotPassword_Click()
        {
            this.CheckServerSettings(delegate ()
            {
                // Prefills the recovery dialog with the typed username; a recovered password is
                // written back into both login fields but no login is started.
                CommonDialogs.ForgetPassword(this.login.txtUsername.text,
                    delegate (string username, string password)
                    {
                        this.login.txtUsername.text = username;
                        this.login.txtPassword.text = password;
                    });
            });
        }

        #region Login Facebook

        private void btnLoginFacebook_Click()
        {
            this.LoginFacebook();
        }

        #endregion

        #region Login / Register

        private void btnLoginRegister_Click()
        {
            switch (this.tabs.selectedIndex)
            {
                case 0:
                    this.Login();
                    break;
                case 1:
                    this.Register();
                    break;
            }
        }

        /// <summary>
        /// Runs callback right away, unless comparing Application.version with the stored
        /// AppVersion gives a positive result. In that case the server settings are refreshed first
        /// and callback is passed along to UpdateServerSettings to run afterwards.
        /// </summary>
        private void CheckServerSettings(Action callback)
        {
            if (Versions.CompareVersion(Application.version, Globals.Settings.AppVersion) > 0)
            {
                RootScene.Active.UpdateServerSettings(callback);
            }
            else
            {
                callback.Raise();
            }
        }

        private void btnCall_Click()
        {
            CommonDialogs.Confirm("Bạn có muốn gọi điện cho bên hỗ trợ khách hàng bây giờ không?",
                "Xác nhận",
                delegate ()
                {
                    Utilities.Call(Globals.Settings.Hotline);
                });

        }

        /// <summary>
        /// Public entry that fills the login fields and then runs the normal login, so the
        /// remember-me checkbox still decides what gets saved.
        /// </summary>
        public void Login(string username, string password)
        {
            this.login.txtUsername.text = username;
            this.login.txtPassword.text = password;

            this.Login();
        }

        private void Login()
        {
            UI.ClearCallouts();

            // Values are copied into the form before the checks, and the closure below sends these
            // copies, not the fields as they are later.
            var form = new LoginForm
            {
                Username = this.login.txtUsername.text,
                Password = this.login.txtPassword.text,
                RememberMe = this.login.chkRememberMe.isOn
            };

            if (form.Username.IsNullOrWhitespace())
            {
                this.InputError(this.login.txtUsername, "Tên đăng nhập không được phép để trống.");
                return;
            }

            if (form.Password.IsNullOrWhitespace())
            {
                this.InputError(this.login.txtPassword, "Mật khẩu không được phép để trống.");
                return;
            }

            this.CheckServerSettings(delegate ()
            {
                UI.StartLoading();
                this.ResetNetwork();

                // The success handler stops the timer itself because Login_Success does not; the
                // failure and locked handlers stop it on their own.
                Globals.Net.Out.Login(form.Username, form.Password, Globals.Device.ClientID,
                    delegate (LoginData data)
                    {
                        this.StopTimeoutCheck();
                        this.Login_Success(data,
                            false);
                    },
                    this.Login_Failure, this.Login_Client_Locked);

                // Started after the request is sent; if no handler runs within eight seconds, the
                // slow-connection alert appears.
                this.StartTimeoutCheck();
            });
        }

        private void LoadSavedLogin()
        {
            this.login.txtUsername.text = Globals.Settings.SavedUsername;
            this.login.txtPassword.text = Globals.Settings.SavedPassword;
            this.login.chkRememberMe.isOn = Globals.Settings.SaveLoginLocal;
        }

        /// <summary>
        /// Logging out of Facebook here means the next Facebook attempt goes through
        /// LogInWithReadPermissions again rather than reusing the session.
        /// </summary>
        private void Login_Failure()
        {
            this.StopTimeoutCheck();
            UI.FinishLoading();

            if (FB.IsLoggedIn)
            {
                FB.LogOut();
            }

            UI.Toast("Tên đăng nhập hoặc mật khẩu không hợp lệ. Vui lòng kiểm tra lại.");
        }

        private void Login_Client_Locked()
        {
            this.StopTimeoutCheck();
            UI.FinishLoading();
            if (FB.IsLoggedIn)
            {
                FB.LogOut();
            }

            UI.Toast("Tài khoản đang bị khóa. Vui lòng liên hệ với ban quản trị game để biết thông tin chi tiết.");
        }

        private void Login_Success(LoginData data, bool isNewAccount)
        {
            // Remember-me saves the username and password returned by the server in data.UserData,
            // not the typed ones; unchecked clears both to null.
            if (login.chkRememberMe.isOn)
            {
                Globals.Settings.SavedUsername = data.UserData.Username;
                Globals.Settings.SavedPassword = data.UserData.Password;
                Globals.Settings.SaveLoginLocal = true;
            }
            else
            {
                Globals.Settings.SavedUsername = null;
                Globals.Settings.SavedPassword = null;
                Globals.Settings.SaveLoginLocal = false;
            }

            // Must run before the receipt step because ProcessIAPPendingReceipts reads
            // Globals.App.User.Username.
            Globals.App.Login(data);

            this.ProcessIAPPendingReceipts(delegate ()
            {
                // Resume data means the user left a game in progress, so the in-game scene opens
                // with its game, mode, room and table, and the account is not treated as new.
                if (data.ResumeData != null)
                {
                    Globals.App.User.IsNewAccount = false;
                    this.LoadScene(
                        SceneIds.InGame,
                        new GameParams
                        {
                            GameId = data.ResumeData.GameId,
                            GameMode = data.ResumeData.GameMode,
                            RoomId = data.ResumeData.RoomID,
                            TableId = data.ResumeData.TableID
                        });
                }
                else
                {
                    Globals.App.User.IsNewAccount = isNewAccount;
                    this.LoadScene(SceneIds.MainHall, null);
                }
            });
        }

        /// <summary>
        /// Loop head: takes the next stored receipt for the user and, when PopAPReceipt returns
        /// null, runs callback to continue to scene loading.
        /// </summary>
        private void ProcessIAPPendingReceipts(Action callback)
        {
            var receipt = Globals.Settings.PopAPReceipt(Globals.App.User.Username);

            if (receipt == null)
            {
                callback.Raise();
            }
            else
            {
                this.ProcessIAPReceipt(receipt, callback);
            }
        }

        private void ProcessIAPReceipt(IAPReceiptForm item, Action callback)
        {
            // A receipt with Count above 3 is skipped with no verify call. One with Count 3 is
            // still sent, with 4 as the attempt value.
            if (item.Count > 3)
            {
                this.ProcessIAPPendingReceipts(callback);
                return;
            }

            // Every verify outcome comes back to ProcessIAPPendingReceipts, so receipts are
            // handled one at a time; a verified amount is added to the user's coins first.
            Action<int> iapCallback = delegate (int money)
            {
                Globals.App.User.Coins += money;

                this.ProcessIAPPendingReceipts(callback);
            };

            Globals.Net.Out.VerifyTransactionGoogleIAP(item.OsType,
                item.PurchaseInfo,
                item.PackageName,
                iapCallback,
                delegate ()
                {
                    this.ProcessIAPPendingReceipts(callback);
                },
                item.Count + 1);
        }

        #region Facebook

        private void LoginFacebook()
        {
            UI.ClearCallouts();

            try
            {
                // The three branches form a chain. Init's callback re-enters this method, which
                // then requests login, and an existing session goes straight to completion with a
                // null result.
                if (!FB.IsInitialized)
                {
                    FB.Init(this.InitFacebookComplete);
                }
                else if (!FB.IsLoggedIn)
                {
                    FB.LogInWithReadPermissions(new string[] { "user_friends" },
                        this.LoginFacebookComplete);
                }
                else
                {
                    this.LoginFacebookComplete(null);
                }
            }
            catch (Exception ex)
            {
                Globals.Debug.Log("Exception: " + ex.Message);
                Globals.Debug.Log(ex.StackTrace);

                CommonDialogs.Alert("Không thể kết nối đến ứng dụng của Facebook.",
                    "Thông báo");
            }
        }

        private void InitFacebookComplete()
        {
            // Init can finish without success; in that case the flow stops with an alert instead
            // of looping back into LoginFacebook.
            if (!FB.IsInitialized)
            {
                CommonDialogs.Alert("Không thể kết nối đến ứng dụng của Facebook.",
                    "Thông báo");
            }
            else
            {
                this.LoginFacebook();
            }
        }

        private void LoginFacebookComplete(IResult result)
        {
            if (FB.IsLoggedIn)
            {
                this.CheckServerSettings(delegate ()
                {
                    // The token is read inside the callback, after any settings refresh, so the
                    // current access token is the one sent.
                    string facebookId = AccessToken.CurrentAccessToken.UserId;
                    string facebookToken = AccessToken.CurrentAccessToken.TokenString;

                    UI.StartLoading();
                    this.ResetNetwork();

                    Globals.Net.Out.LoginFacebook(facebookId, facebookToken,
                        Globals.Device.ClientID,
                        Globals.Device.ContentProviderId,
                        Globals.Device.MacAddress,
                        Globals.Device.ExtendedInfo,
                        delegate (LoginData data)
                        {
                            this.StopTimeoutCheck();
                            this.Login_Success(data, false);
                        },
                        this.Login_Failure, this.Login_Client_Locked);

                    this.StartTimeoutCheck();
                });
            }
            else if (result == null || !result.Cancelled)
            {
                CommonDialogs.Alert("Không thể kết nối đến tài khoản Facebook của bạn.",
                    "Thông báo");
            }
        }

        #endregion

        #region Register

        private void Register()
        {
            UI.ClearCallouts();

            // InputError matches the Action<Component, string, float> that Validate expects, so
            // validation failures appear as callouts by the field.
            if (!this.register.Validate(this.InputError))
            {
                return;
            }

            var form = new RegisterForm
            {
                Username = this.register.txtUsername.text,
                Password = this.register.txtPassword.text,
                PasswordRetype = this.register.txtPasswordRetype.text
            };

            this.CheckServerSettings(delegate ()
            {
                UI.StartLoading();
                this.ResetNetwork();

                Globals.Net.Out.Register(form.Username, form.Password, Globals.Device.ClientID, Globals.Device.ContentProviderId,
                    Globals.Device.MacAddress, Globals.Device.ExtendedInfo, delegate (LoginData data)
                    {
                        this.StopTimeoutCheck();

                        // Register's own remember-me write happens first; Login_Success then
                        // writes the saved fields again from data.UserData, and those values are
                        // the ones kept.
                        if (this.login.chkRememberMe.isOn)
                        {
                            Globals.Settings.SavedUsername = form.Username;
                            Globals.Settings.SavedPassword = form.Password;
                            Globals.Settings.SaveLoginLocal = true;
                        }
                        else
                        {
                            Globals.Settings.SavedUsername = string.Empty;
                            Globals.Settings.SavedPassword = string.Empty;
                            Globals.Settings.SaveLoginLocal = false;
                        }

                        // true marks the account as new unless the server returns resume data,
                        // which Login_Success checks first.
                        this.Login_Success(data, true);

                    }, this.Register_Failure);

                this.StartTimeoutCheck();
            });
        }

        #endregion

        #region Timeout Checker

        /// <summary>
        /// The running timeout coroutine, or null when none is active; at most one exists at a
        /// time.
        /// </summary>
        private IEnumerator timeoutCheck;

        public void StopTimeoutCheck()
        {
            if (this.timeoutCheck != null)
            {
                this.StopCoroutine(this.timeoutCheck);
                this.timeoutCheck = null;
            }
        }

        private void StartTimeoutCheck()
        {
            // Stopping first keeps a second request from leaving an older timer running.
            this.StopTimeoutCheck();
            this.timeoutCheck = this.CheckTimeout();
            this.StartCoroutine(this.timeoutCheck);
        }

        /// <summary>
        /// Only warns: after eight seconds the pending request and the loading indicator are left
        /// as they are, and no alert appears when the device reports no network.
        /// </summary>
        private IEnumerator CheckTimeout()
        {
            yield return new WaitForSeconds(8f);

            if (Application.internetReachability != NetworkReachability.NotReachable)
            {
                CommonDialogs.Alert("Kết nối đến máy chủ chậm hơn bình thường. Vui lòng chờ thêm ít phút hoặc thử thực hiện lại thao tác.",
                    "Thông báo");
            }
        }

        #endregion

        #region Register Failure

        private void Register_Failure(RegisterFailureCodes code)
        {
            this.StopTimeoutCheck();
            UI.FinishLoading();

            // Codes other than these two only stop the timer and loading and show nothing.
            switch (code)
            {
                case RegisterFailureCodes.REGISTER_FAILURE_CODE_ALREADY_EXIST:
                    this.InputError(this.register.txtUsername, "Tên đăng nhập đã tồn tại. Vui lòng lựa chọn tên đăng nhập khác.");
                    break;
                case RegisterFailureCodes.REGISTER_FAILURE_CODE_COMMON:
                    UI.Toast("Đăng ký không thành công. Vui lòng thử lại.");
                    break;
            }
        }

        #endregion
        
        #region General

        /// <summary>
        /// Shared callout for field errors, with a default of 4 for duration, a 300-wide limit and
        /// a bottom-right anchor on the target.
        /// </summary>
        private void InputError(Component target, string message, float duration = 4)
        {
            UI.Callout(new CalloutOptions
            {
                Target = target,
                Message = message,
                Alignment = CalloutAlignments.BottomRight,
                FontSize = 24,
                MaxWidth = 300f,
                Duration = duration
            });
        }

        #endregion

        #endregion

        /// <summary>
        /// Back on the login screen quits the application.
        /// </summary>
        public override void GoBack()
        {
            Application.Quit();
        }
    }

    #region Tab Highlighters

    /// <summary>
    /// Tab styling for the login screen: the selected tab gets a white background and light gray
    /// text, while the others get darker gray text on a gray background.
    /// </summary>
    public class LoginTabs : SlideTab
    {
        public Color uncheckedTextColor = new Color(
            119 / 255.0f, 119 / 255.0f, 119 / 255.0f);
        public Color uncheckedButtonColor = new Color(
            189 / 255.0f, 189 / 255.0f, 189 / 255.0f);
        public Color checkedTextColor = new Color(
            195 / 255.0f, 195 / 255.0f, 195 / 255.0f);

        protected override void Highlight(Button tab)
        {
            tab.GetFirstChild<Text>().color = this.checkedTextColor;

            tab.GetComponent<Image>().color = Color.white;
        }

        protected override void Unhighlight(Button tab)
        {
            tab.GetFirstChild<Text>().color = this.uncheckedTextColor;

            tab.GetComponent<Image>().color = this.uncheckedButtonColor;
        }
    }

    #endregion
}
