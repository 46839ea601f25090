/*
 * A mail list that counts unread inbox mails as items are bound and shows the newAlert marker
 * while that count is above zero. Each bound item gets a back-reference to this list and a visual
 * state taken from type, so that selecting an item can report read-status changes here through
 * UpdateStatus.
 */
using Assets.Scripts.API.ServerData;
using Assets.Scripts.Scenes.Shared.Lists;
using Assets.Scripts.Unity;
using UnityEngine;

namespace Assets.Scripts.Scenes.Mailbox
{
    public class MailList : ListBase<MailListItem, MailData>
    {
        public GameObject newAlert;
        public int type;
        private int unreadCount;

        public bool HasNewMails { get { return unreadCount > 0; } }

        /// <summary>
        /// Clears the items and the unread count together, so the next bind counts from zero.
        /// </summary>
        public void Reset()
        {
            unreadCount = 0;
            newAlert.Hide();
            ClearItems();
        }

        public void UpdateStatus(MailListItem item, bool isRead)
        {
            var inboxData = item.Data as InboxData;
            if(inboxData != null)
            {
                if (inboxData.IsRead)
                {
                    unreadCount += 1;
                    newAlert.Show();
                }
                else
                {
                    unreadCount -= 1;
                    if (unreadCount == 0)
                    {
                        newAlert.Hide();
                    }
                } 
            }
            item.UpdateReadStatus(isRead);
        }

        protected override void OnItemBinded(MailListItem item)
        {
            base.OnItemBinded(item);
            item.List = this;
            item.states.SetState(type);
            var inboxData = item.Data as InboxData;
            if(inboxData != null && !inboxData.IsRead)
            {
                unreadCount += 1;
                newAlert.Show();
            }
        }
    }
}
