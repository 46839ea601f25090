/*
 * Footer bar that shows draw and surrender only to a participant in a game that is playing.
 * Everyone else gets the waiting-room button. UpdateStates must be called after role or phase
 * changes and then relays out the grid. The base class's options click is re-exposed as the
 * OptionsClick event.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Scenes.Shared.Layouts;
using Assets.Scripts.Scenes.Shared;
using Assets.Scripts.Unity;

namespace Assets.Scripts.Scenes.InGameNew
{
    public class GameFooter : FooterPanelController
    {
        public GameState GameState { get; set; }
        
        public Button btnChats;
        public Button btnRequestDraw;
        public Button btnSurrender;
        public Button btnViewWaitingRoom;
        public GridLayout layout;

        public void UpdateStates()
        {
            // The observer check comes first, so an observer sees the waiting-room button even
            // while a game is playing.
            if (this.GameState.IsLocalObserver())
            {
                btnRequestDraw.Hide();
                btnSurrender.Hide();
                btnViewWaitingRoom.Show();
            }
            else if (this.GameState.IsPlaying())
            {
                btnRequestDraw.Show();
                btnSurrender.Show();
                btnViewWaitingRoom.Hide();
            }
            else
            {
                btnRequestDraw.Hide();
                btnSurrender.Hide();
                btnViewWaitingRoom.Show();
            }
            layout.Arrange();
        }

        public event Action OptionsClick;
        protected override void OnOptionsClick()
        {
            this.Raise(OptionsClick);
        }
    }
}
