/*
 * Static entry points that open the game's shared dialogs from the prefabs held in
 * Resource.dialogs. Each method that builds a dialog goes through CreateDialog, which starts the
 * UI loading indicator and then asks UI for an instance, through UI.CreateDialogNotExist by
 * default or UI.CreateDialog when duplicates are allowed. Most wrappers call the dialog's own Open
 * overload only when an instance came back. They then return the dialog, or null, to the caller.
 * Callbacks given here are handed on to the dialog's Open method or subscribed to its events.
 */
using System;
using Assets.Scripts.API.Enums;
using Assets.Scripts.Common.Extensions;
using Assets.Scripts.Forms;
using Assets.Scripts.Scenes.Events;
using Assets.Scripts.Scenes.Login;
using Assets.Scripts.Scenes.Mailbox;
using Assets.Scripts.Scenes.Payment;
using Assets.Scripts.Scenes.Profile;
using Assets.Scripts.Scenes.Root;
using Assets.Scripts.Scenes.Shared.Dialogs;
using static Assets.Scripts.Globals;

namespace Assets.Scripts.Scenes.Shared
{
    public class CommonDialogs
    {
        /// <summary>
        /// Plain-text alert; ok is handed to AlertDialog.Open, which runs it from the dialog's
        /// close callback.
        /// </summary>
        public static uiDialog Alert(string content, string title = "Thông báo", Action ok = null)
        {
            var dialog = CreateDialog<AlertDialog>(Resource.dialogs.prefabAlert);
            // CreateDialog can return null; in that case nothing is opened and null goes back to
            // the caller.
            if (dialog != null)
                dialog.Open(content, title, ok);
            return dialog;
        }

        /// <summary>
        /// The options overload also lets the caller set the OK button label and the text
        /// alignment.
        /// </summary>
        public static uiDialog Alert(AlertOptions options, Action ok = null)
        {
            var dialog = CreateDialog<AlertDialog>(Resource.dialogs.prefabAlert);
            if (dialog != null)
                dialog.Open(options, ok);
            return dialog;
        }

        /// <summary>
        /// Alert for system messages. When the current scene is an EventController, that scene gets
        /// the message first, and if SurpressAlert returns true this method returns null without
        /// creating a dialog.
        /// </summary>
        public static uiDialog SysAlert(string content, string title = "Thông báo", Action ok = null)
        {
            if (ScreenManager.Active.CurrentScene is EventController)
            {
                var scene = ScreenManager.Active.GetCurrentScene<EventController>();
                if (scene.SurpressAlert(content, title, ok))
                    return null;
            }
            // Unlike Alert, this passes notDuplicated false, so creation goes through
            // UI.CreateDialog rather than UI.CreateDialogNotExist.
            var dialog = CreateDialog<AlertDialog>(Resource.dialogs.prefabAlert,
                notDuplicated: false);
            if (dialog != null)
                dialog.Open(content, title, ok);
            return dialog;
        }
        
        /// <summary>
        /// yes runs when the yes button is pressed; no runs only when the dialog closes with its
        /// cancelled flag set.
        /// </summary>
        public static uiDialog Confirm(string content, string title = "Xác nhận", Action yes = null, Action no = null)
        {
            var dialog = CreateDialog<ConfirmDialog>(Resource.dialogs.prefabConfirm);
            if (dialog != null)
                dialog.Open(content, title, yes, no);
            return dialog;
        }

        public static uiDialog Confirm(ConfirmOptions options, Action yes = null, Action no = null)
        {
            var dialog = CreateDialog<ConfirmDialog>(Resource.dialogs.prefabConfirm);
            if (dialog != null)
                dialog.Open(options, yes, no);
            return dialog;
        }

        /// <summary>
        /// no receives the state of the remember checkbox; ConfirmRememberDialog decides when yes
        /// and no are raised.
        /// </summary>
        public static uiDialog ConfirmRemember(ConfirmRememberOptions options, Action yes = null, Action<bool> no = null)
        {
            var dialog = CreateDialog<ConfirmRememberDialog>(Resource.dialogs.prefabConfirmRemember);
            if (dialog != null)
                dialog.Open(options, yes, no);
            return dialog;
        }

        /// <summary>
        /// This method does not close the dialog; the caller keeps the returned instance to close
        /// it when its work is done.
        /// </summary>
        public static uiDialog Progress(string content, string title = "Xin chờ trong giây lát")
        {
            var dialog = CreateDialog<ProgressDialog>(Resource.dialogs.prefabProgress);
            if (dialog != null)
                dialog.Open(content, title);
            return dialog;
        }

        /// <summary>
        /// Prefab-only dialog: the base uiDialog Open is called with no content, so all text comes
        /// from the prefab itself.
        /// </summary>
        public static uiDialog NoNetwork()
        {
            var dialog = CreateDialog<uiDialog>(Resource.dialogs.prefabNoNetwork);
            if (dialog != null)
                dialog.Open();
            return dialog;
        }

        public static uiDialog UpdateServerSettings()
        {
            var dialog = CreateDialog<uiDialog>(Resource.dialogs.prefabUpdateServerSettings);
            if (dialog != null)
                dialog.Open();
            return dialog;
        }

        public static uiDialog Debug()
        {
            var dialog = CreateDialog<DebugDialog>(Resource.dialogs.prefabDebug);
            if (dialog != null)
                dialog.Open();
            return dialog;
        }

        public static LackMoneyDialog LackMoney(string message)
        {
            var dialog = CreateDialog<LackMoneyDialog>(Resource.dialogs.prefabLackMoney);
            if (dialog != null)
                dialog.Open(message);
            return dialog;
        }

        public static LackWandDialog LackWand(byte itemId)
        {
            var dialog = CreateDialog<LackWandDialog>(Resource.dialogs.prefabLackWand);
            if (dialog != null)
                dialog.Open(itemId);
            return dialog;
        }

        public static uiDialog AddMoney()
        {
            // A server settings flag picks the preview payment prefab or the full
            // PaymentController. Both are created with notDuplicated, autoActivate and
            // commonDialog all false, and Open is called on the result directly.
            if (Settings.Server.IsReviewVersion)
            {
                var dialog1 = CreateDialog<PaymentPreviewController>(Resource.dialogs.prefabAddMoneyPreview, notDuplicated: false, autoActivate: false, commonDialog: false);
                dialog1.Open();
                return dialog1;
            }
            var dialog = CreateDialog<PaymentController>(Resource.dialogs.prefabAddMoney, notDuplicated: false, autoActivate: false, commonDialog: false);
            dialog.Open();
            return dialog;
        }

        /// <summary>
        /// Reuses Alert with its default title and no ok callback.
        /// </summary>
        public static uiDialog UnderConstruction()
        {
            return Alert("Chức năng đang được phát triển. Vui lòng quay lại sau!");
        }
        
        /// <summary>
        /// With gameId set the dialog opens on that game's achievements through OpenAchievement;
        /// otherwise it opens the player's profile.
        /// </summary>
        public static ProfileDialogNew Profile(string playerName, GameIds? gameId = null)
        {
            var dialog = CreateDialog<ProfileDialogNew>(Resource.dialogs.prefabProfile,
                notDuplicated: true, autoActivate: false, commonDialog: false);
            if (dialog != null)
            {
                if (gameId.HasValue)
                    dialog.OpenAchievement(playerName, gameId.Value);
                else dialog.OpenProfile(playerName);
            }
            return dialog;
        }

        public static MailComposeController SendFeedback()
        {
            // Same compose prefab as SendMail, opened through OpenFeedback instead of Open.
            var dialog = CreateDialog<MailComposeController>(Resource.dialogs.prefabSendMail,
                notDuplicated: true, commonDialog: false);
            if (dialog != null)
                dialog.OpenFeedback();
            return dialog;
        }

        /// <summary>
        /// Uses the compose prefab with playerName passed to Open in place of the feedback mode.
        /// </summary>
        public static MailComposeController SendMail(string playerName)
        {
            var dialog = CreateDialog<MailComposeController>(Resource.dialogs.prefabSendMail,
                notDuplicated: true, commonDialog: false);
            if (dialog != null)
                dialog.Open(playerName, string.Empty, string.Empty, false);
            return dialog;
        }

        public static ItemDetailDialog AvatarDetail(byte avatarId, TimeSpan duration, bool canChange, Action<byte> onAvatarChanged)
        {
            var dialog = CreateDialog<ItemDetailDialog>(Resource.dialogs.prefabItemDetail,
                notDuplicated: true, commonDialog: false);
            if (dialog != null)
            {
                // Each changed item id is forwarded to onAvatarChanged through the Raise
                // extension. The handler is attached before OpenAvatar, so it is in place before
                // the dialog is shown.
                dialog.AvatarChanged += (itemId) =>
                {
                    onAvatarChanged.Raise(itemId);
                };
                dialog.OpenAvatar(avatarId, duration, canChange);
            }
            return dialog;
        }

        public static ItemDetailDialog WandDetail(byte wandId, TimeSpan duration)
        {
            var dialog = CreateDialog<ItemDetailDialog>(Resource.dialogs.prefabItemDetail,
                notDuplicated: true, commonDialog: false);
            if (dialog != null)
            {
                // Unlike AvatarDetail, no change handler is attached, so the wand view only
                // displays the item and its duration.
                dialog.OpenWand(wandId, duration);
            }
            return dialog;
        }
        
        public static ForgetPasswordDialog ForgetPassword(string username, Action<string, string> success)
        {
            var dialog = CreateDialog<ForgetPasswordDialog>(Resource.dialogs.prefabForgetPassword,
                notDuplicated: true, commonDialog: false);
            if (dialog != null)
            {
                // success is subscribed before Open, so it is attached before the dialog shows. It
                // receives the two strings that PasswordRecovered is raised with.
                dialog.PasswordRecovered += success;
                dialog.Open(username);
            }
            return dialog;
        }

        public static PersonalProfileDialog PersonalProfile()
        {
            var dialog = CreateDialog<PersonalProfileDialog>(Resource.dialogs.prefabPersonalProfile,
                notDuplicated: true, commonDialog: false);
            if (dialog != null)
                dialog.Open();
            return dialog;
        }

        /// <summary>
        /// Shared factory for all the methods above. StartLoading runs before every creation,
        /// whichever path is taken. notDuplicated chooses UI.CreateDialogNotExist (the default) or
        /// UI.CreateDialog, and autoActivate and commonDialog are passed through unchanged. The
        /// result may be null, and most wrappers here check for that before opening.
        /// </summary>
        public static T CreateDialog<T>(UnityEngine.GameObject prefab, bool notDuplicated = true, bool autoActivate = true, bool commonDialog = true) where T : uiDialog
        {
            UI.StartLoading();

            if (notDuplicated)
                return UI.CreateDialogNotExist<T>(prefab, autoActivate, commonDialog);
            return UI.CreateDialog<T>(prefab, autoActivate, commonDialog);
        }
    }

}
