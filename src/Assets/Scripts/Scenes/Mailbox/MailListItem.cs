/*
 * A row in a mail list showing the subject, a relative time and a one-line description. The
 * description names the sender for received mail or the recipient for sent mail. The imgNew marker
 * appears only for unread received mail; sent mail is always treated as read.
 */
using Assets.Scripts.API.ServerData;
using Assets.Scripts.Forms;
using Assets.Scripts.Scenes.Shared.Lists;
using Assets.Scripts.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Scenes.Mailbox
{
    public class MailListItem : ListItemBase<MailData>
    {
        public Image imgNew;
        public TextMeshProUGUI lblSubject;
        public Text lblDescription;
        public Text lblDateTime;
        public uiToggle states;
        public MailList List { get; set; }

        public override void Bind(MailData data, int index)
        {
            // The GameObject takes the mail id as its name, so each row is named after its mail.
            name = data.MailId;

            lblSubject.text = data.Subject;
            lblDateTime.text = Globals.Formats.ToNow(data.Date);

            if (data is InboxData)
            {
                var inboxData = (InboxData)data;
                // A rich-text color tag highlights the sender name before the mail body.
                lblDescription.text = $"Gửi từ <color=#FCBC60FF>{inboxData.From}</color>: {inboxData.Content}";

                UpdateReadStatus(inboxData.IsRead);
            }
            else
            {
                lblDescription.text = $"Gửi đến <color=#FCBC60FF>{data.To}</color>: {data.Content}";

                UpdateReadStatus(true);
            }
        }

        /// <summary>
        /// Called from Bind and also by MailList.UpdateStatus when the read state changes after
        /// selection.
        /// </summary>
        public void UpdateReadStatus(bool isRead)
        {
            if (!isRead)
            {
                imgNew.Show();
            }
            else
            {
                imgNew.Hide();
            }
        }
    }
}
