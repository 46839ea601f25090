/*
 * A dialog that shows one mail and offers reply or delete. For received mail the reply button
 * answers the sender with an RE: subject and an empty body. For sent mail it forwards to the same
 * recipient with an FW: subject and the original body. Both paths raise MailReply and leave
 * composing to the subscriber; delete asks for confirmation and then raises MailDeleted.
 */
using System;
using Assets.Scripts.API.ServerData;
using Assets.Scripts.Common.Extensions;
using Assets.Scripts.Forms;
using Assets.Scripts.Scenes.Shared;
using Assets.Scripts.Scenes.Shared.Layouts;
using Assets.Scripts.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Scenes.Mailbox
{
    public class MailReaderController : uiDialog
    {
        public Text lblFromTitle;
        public Text lblFrom;
        public Text lblSubject;
        public Text lblContent;
        public Button btnReply;
        public Text lblReply;
        public Button btnDelete;
        public LayoutBase layout;

        public event Action<string, string, string> MailReply;
        public event Action<MailData> MailDeleted;

        public void Open(MailData data)
        {
            SetTitle("Nội dung thư");

            if (data is InboxData)
            {
                lblFromTitle.text = "Người gửi";
                lblReply.text = "Trả lời";
                lblFrom.text = data.From;
                this.OnClick(btnReply, () =>
                {
                    // Here lblFrom holds the sender, so the reply goes back to whoever sent the
                    // mail; a subject of Hello becomes RE:Hello.
                    MailReply.Raise(lblFrom.text, $"RE:{data.Subject}", string.Empty);
                    Close(showCloseEffect: false);
                });
            }
            else
            {
                lblFromTitle.text = "Gửi đến";
                lblReply.text = "Chuyển";
                lblFrom.text = data.To;
                this.OnClick(btnReply, () =>
                {
                    MailReply.Raise(lblFrom.text, $"FW:{data.Subject}", data.Content);
                    Close(showCloseEffect: false);
                });
            }

            lblSubject.text = data.Subject;
            lblContent.text = data.Content;
            // Forcing a canvas update first gives the text components their new sizes, so Arrange
            // lays out long content correctly.
            Canvas.ForceUpdateCanvases();
            layout.Arrange();

            this.OnClick(btnDelete, () =>
            {
                // The reader closes before the confirmation appears, so cancelling the
                // confirmation leaves it closed. On confirm, the delete request, the MailDeleted
                // event and the toast happen in one step, with no server reply awaited.
                Close(showCloseEffect: false);
                CommonDialogs.Confirm("Bạn có chắc chắn muốn xóa không?", "Xác nhận", () =>
                {
                    Globals.Net.Out.DeleteMail(data.MailId);
                    MailDeleted.Raise(data);
                    UI.Toast("Thư đã được xóa.");
                });
            });

            Open();
        }
    }
}
