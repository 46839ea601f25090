/*
 * Data types for a table's players and the component that chooses which setup panel of buttons the
 * local user sees. GameTableSetup reads an externally assigned GameState (its phase, the local
 * player's role, readiness and whether the table is full) and maps it to one state index of the
 * uiToggle, or to no state. UpdateStates covers setting up and playing, and Continue covers the
 * moment after a game ends. GameState must be set before either method is called.
 */
using System;
using Assets.Scripts.API.Enums;
using Assets.Scripts.Forms;
using Assets.Scripts.GameLogic.Xiangqi;
using UnityEngine;

namespace Assets.Scripts.Scenes.InGameNew
{
    /// <summary>
    /// Per-seat game data: the TablePlayer sitting there plus the remaining game and move clocks
    /// and the piece color.
    /// </summary>
    public class GamePlayer
    {
        public TablePlayer Player;
        public byte Position;
        public TimeSpan GameRemainTime;
        public TimeSpan MoveRemainTime;
        public PieceColors Color;

        public GamePlayer() { }
    }

    public class TablePlayerStatus
    {
        /// <summary>
        /// Derived from MoveFirst and never stored: the player who moves first gets
        /// Board.BOTTOM_COLOR, the other gets Board.TOP_COLOR.
        /// </summary>
        public PieceColors Color
        {
            get
            {
                return this.MoveFirst ? Board.BOTTOM_COLOR : Board.TOP_COLOR;
            }
        }
        public bool MoveFirst;
        public System.TimeSpan GameRemainTime;
        public System.TimeSpan MoveRemainTime;
        public bool HasTurn;

        public TablePlayerStatus() { }
    }

    /// <summary>
    /// Drives the uiToggle from GameState; the four serializable groups hold the buttons of each
    /// panel that the toggle switches between.
    /// </summary>
    public class GameTableSetup : MonoBehaviour
    {
        #region Fields from Inspector

        /// <summary>
        /// Switched by index with SetState or cleared with NoState; the indices come from the
        /// STATE_ constants below.
        /// </summary>
        public uiToggle states;

        [System.Serializable]
        public class Observer
        {
            public UnityEngine.UI.Button btnSitDown;
        }

        [System.Serializable]
        public class Owner
        {
            public UnityEngine.UI.Button btnSelectBet;
            public UnityEngine.UI.Button btnAllIn;
            public UnityEngine.UI.Button btnStart;
        }

        [System.Serializable]
        public class Challenger
        {
            public UnityEngine.UI.Button btnStandUp;
            public UnityEngine.UI.Button btnLeaveTable;
            public UnityEngine.UI.Button btnReady;
        }

        [System.Serializable]
        public class PlayAgain
        {
            public UnityEngine.UI.Button btnStandUp;
            public UnityEngine.UI.Button btnLeaveTable;
            public UnityEngine.UI.Button btnContinue;
        }

        public Observer observer;
        public Owner owner;
        public Challenger challenger;
        public PlayAgain playAgain;

        #endregion

        /// <summary>
        /// Index order must match the uiToggle's states: 0 observer, 1 owner, 2 challenger, 3 play
        /// again.
        /// </summary>
        private const int STATE_OBSERVER = 0;
        private const int STATE_OWNER = 1;
        private const int STATE_CHALLENGER = 2;
        private const int STATE_PLAY_AGAIN = 3;

        public GameState GameState
        {
            get;
            set;
        }

        /// <summary>
        /// Phases other than SettingUp and Playing match no case, so the toggle keeps its current
        /// state.
        /// </summary>
        public void UpdateStates()
        {
            switch (this.GameState.CurrentState)
            {
                case GamePhases.SettingUp:
                    switch (this.GameState.GetLocalPlayerRole())
                    {
                        case PlayerRole.Owner:
                            this.states.SetState(GameTableSetup.STATE_OWNER);
                            break;
                        case PlayerRole.Challenger:
                            // A challenger who has already readied gets no panel, so the Ready
                            // button is not offered twice.
                            if (this.GameState.IsLocalReady())
                            {
                                this.states.NoState();
                            }
                            else
                            {
                                this.states.SetState(GameTableSetup.STATE_CHALLENGER);
                            }
                            break;
                        case PlayerRole.Observer:
                            // An observer sees the sit-down panel only while a seat is free; on a
                            // full table nothing is shown.
                            if (this.GameState.IsFull())
                            {
                                this.states.NoState();
                            }
                            else
                            {
                                this.states.SetState(GameTableSetup.STATE_OBSERVER);
                            }
                            break;
                    }
                    break;
                // During play every setup panel is cleared regardless of role.
                case GamePhases.Playing:
                    this.states.NoState();
                    break;
            }
        }

        /// <summary>
        /// Used after a game ends: both seated roles get the play-again panel, and observers follow
        /// the same full-table rule as in UpdateStates.
        /// </summary>
        public void Continue()
        {
            switch (this.GameState.GetLocalPlayerRole())
            {
                case PlayerRole.Owner:
                case PlayerRole.Challenger:
                    this.states.SetState(GameTableSetup.STATE_PLAY_AGAIN);
                    break;
                case PlayerRole.Observer:
                    if (this.GameState.IsFull())
                    {
                        this.states.NoState();
                    }
                    else
                    {
                        this.states.SetState(GameTableSetup.STATE_OBSERVER);
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Plain data for one person at the table; DeltaMoney and DeltaElo hold per-game changes
    /// alongside the Coins and Elo totals.
    /// </summary>
    public class TablePlayer
    {
        public string PlayerName;
        public byte Position;
        public PlayerGameStatus Status;
        public int Coins;
        public byte AvatarId;
        public int Level;
        public bool Friend;
        public bool IsObserver;

        //ELO
        public int Elo;
        public int DeltaMoney;
        public int DeltaElo;
        public TablePlayer() { }
    }
}
