/*
 * Context menu for a player. Each button records the chosen action and closes the dialog. Opening
 * the dialog resets the choice to None.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Scenes.TopPlayers
{
    public class PlayerContextMenu : Forms.uiDialog
    {
        public string UserName;
        public PlayerPopupAction Action;

        protected override void OnOpened()
        {
            base.OnOpened();
            // Reset on every open, so closing the menu without pressing a button leaves None
            // rather than an earlier choice.
            Action = PlayerPopupAction.None;
        }

        public void ShowProfile()
        {
            Action = PlayerPopupAction.Profile;
            Close(false);
        }

        public void AddFriend()
        {
            Action = PlayerPopupAction.AddFriend;
            Close(false);
        }

        public void SendMail()
        {
            Action = PlayerPopupAction.SendMail;
            Close(false);
        }
    }
}
