/*
 * The mailbox scene, holding three lists: personal inbox, system mail and sent mail. On awake it
 * clears them, loads sent mail, then loads system mail and personal mail in a nested callback
 * chain. It picks the starting tab and signals readiness only after both inbox requests return.
 * Selecting a row in any list marks it read, fetches its full body if needed and opens a reader
 * dialog, and events from the reader and composer feed back into these lists.
 */
using System.Linq;
using Assets.Scripts.API.Enums;
using Assets.Scripts.API.ServerData;
using Assets.Scripts.Forms;
using Assets.Scripts.Scenes.Shared;
using Assets.Scripts.Scenes.Shared.Tabs;
using UnityEngine;

namespace Assets.Scripts.Scenes.Mailbox
{
    public class MailboxController : SceneBase
    {
        public MailList lstInbox;
        public MailList lstAdmin;
        public MailList lstSent;
        public GameObject prefabComposer;
        public GameObject prefabReader;

        public MailboxController() : base(SceneIds.Mailbox, true)
        {
        }

        /// <summary>
        /// All three lists share one selection handler, which finds the owning list through
        /// item.List.
        /// </summary>
        protected override void RegisterUIEvents()
        {
            lstInbox.ItemSelected += lst_ItemSelected;
            lstAdmin.ItemSelected += lst_ItemSelected;
            lstSent.ItemSelected += lst_ItemSelected;
        }

        protected override void OnAwake()
        {
            lstInbox.Reset();
            lstAdmin.Reset();
            lstSent.Reset();

            // The sent list loads without the loading indicator, and its request runs apart from
            // the inbox chain.
            UpdateSent(false);
            UpdateInbox();
        }

        private void UpdateInbox()
        {
            Globals.Net.Out.GetInboxMails(MailBoxTypes.SystemMail, adminMail =>
            {
                // Sorting by IsRead puts unread mail (false) before read mail (true), then orders
                // each group newest first.
                lstAdmin.Bind(adminMail.OrderBy(d => d.IsRead).ThenByDescending(d => d.Date).ToArray(), false);
                // lấy Inbox, load sau cùng vì sẽ focus vô đây
                Globals.Net.Out.GetInboxMails(MailBoxTypes.Personal, mail =>
                {
                    lstInbox.Bind(mail.OrderBy(d => d.IsRead).ThenByDescending(d => d.Date).ToArray(), false);

                    // The system mail tab (index 1) opens first when it holds unread mail;
                    // otherwise the personal inbox tab (index 0) opens.
                    if (lstAdmin.HasNewMails)
                    {
                        GetComponent<TabBase>().InitTab(1,true);
                    }
                    else
                    {
                        GetComponent<TabBase>().InitTab(0, true);
                    }

                    OnReady();
                });
            });
        }

        /// <summary>
        /// With showLoading true, the loading indicator brackets the outbox request. The sent list
        /// is bound in the order the server returns, without sorting.
        /// </summary>
        private void UpdateSent(bool showLoading = false)
        {
            if (showLoading)
            {
                UI.StartLoading();
            }

            Globals.Net.Out.GetOutboxMails(data =>
            {
                lstSent.Bind(data, false);
                if (showLoading)
                {
                    UI.FinishLoading();
                }
            });
        }

        /// <summary>
        /// Each mail gets a new reader dialog, and its delete and reply events are wired to this
        /// scene before it opens.
        /// </summary>
        public void ReadMail(MailData data)
        {
            var dialog = UI.CreateDialog<MailReaderController>(prefabReader);
            dialog.MailDeleted += deleteData =>
            {
                // Received mail may sit in either the personal or the system list, so removal is
                // tried on both.
                if (deleteData is InboxData)
                {
                    lstInbox.RemoveItem(data);
                    lstAdmin.RemoveItem(data);
                }
                else if (deleteData is OutboxData)
                {
                    lstSent.RemoveItem(data);
                }
            };

            dialog.MailReply += (to, subject, content) =>
            {
                ComposeMail(to, subject, content);
            };

            dialog.Open(data);
        }

        public void ComposeMail()
        {
            ComposeMail(string.Empty, string.Empty, string.Empty);
        }

        /// <summary>
        /// When CreateDialogNotExist returns null, nothing opens and no handler is attached. A
        /// successful send reloads the sent list with the loading indicator.
        /// </summary>
        public void ComposeMail(string to, string subject, string content)
        {
            var dialog = UI.CreateDialogNotExist<MailComposeController>(prefabComposer);
            if (dialog != null)
            {
                dialog.MailSent += () => UpdateSent(showLoading: true);
                dialog.Open(to, subject, content);
            }
        }

        void lst_ItemSelected(MailListItem item)
        {
            var inboxData = item.Data as InboxData;

            // cập nhật trạng thái đã đọc nếu là thư đến
            if (inboxData != null)
            {
                if (!inboxData.IsRead)
                {
                    item.List.UpdateStatus(item, isRead: true);
                }
            }

            // Rows may hold only summary fields. The first open fetches the full mail, copies its
            // fields into the row's data and sets FullyLoaded, so later opens skip the request.
            if (!item.Data.FullyLoaded)
            {
                UI.StartLoading();
                Globals.Net.Out.GetMail(item.Data.MailId, mail =>
                {
                    item.Data.Date = mail.Date;
                    item.Data.From = mail.From;
                    item.Data.To = mail.To;
                    item.Data.Subject = mail.Subject;
                    item.Data.Content = mail.Content;
                    item.Data.FullyLoaded = true;

                    ReadMail(item.Data);

                    UI.FinishLoading();
                });
            }
            else
            {
                ReadMail(item.Data);
            }
        }
    }
}
