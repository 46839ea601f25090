/*
 * Top bar with the bet amount, two player panels, the reward chest and result indicators, all read
 * from GameState. StartTimers begins a half-second repeating UpdateTimers that ticks the chest and
 * both players' timers while the game is playing; StopTimers cancels it. StartGame resets the
 * player timers, while ResumeGame first loads totals and remaining times from GameState.
 * UpdateResult draws results without the animated flag. ShowResult draws them with it and switches
 * the device to high performance until HideResult switches it back.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Forms;
using Assets.Scripts.Scenes.Shared;
using Assets.Scripts.Unity;

namespace Assets.Scripts.Scenes.InGameNew
{
    public class GameHeader : MonoBehaviour
    {
        public Text lblBetMoney;
        public Button btnCoins;
        public GameHeaderPlayer leftPlayer;
        public GameHeaderPlayer rightPlayer;
        public uiToggle middle;
        public RectTransform pnlBetMoney;
        public GameChest chest;
        public Text lblObserverCount;

        public GameState GameState { get; set; }

        public enum ChestStates
        {
            CoutingDown,
            CanReceive,
        }

        public enum MiddleStates
        {
            Normal,
            Draw,
        }

        public void SetPlayerTimers()
        {
            // Both panels get the same game and move totals.
            leftPlayer.SetTimers(this.GameState.GameTime, this.GameState.MoveTime);
            rightPlayer.SetTimers(this.GameState.GameTime, this.GameState.MoveTime);
        }

        public void SetPlayerRemainTimers()
        {
            // Both move timers get the active player's remaining move time; turn state decides
            // which one counts.
            leftPlayer.GameTimer.SetRemain(this.GameState.GetLeftPlayerGameRemainTime());
            leftPlayer.MoveTimer.SetRemain(this.GameState.ActivePlayerRemainMoveTime);
            rightPlayer.GameTimer.SetRemain(this.GameState.GetRightPlayerGameRemainTime());
            rightPlayer.MoveTimer.SetRemain(this.GameState.ActivePlayerRemainMoveTime);
        }
        
        void UpdateTimers()
        {
            // These guards skip a tick but keep the repeat running.
            if (this.GameState == null) return;
            if (!this.GameState.IsPlaying()) return;
            
            chest.ChestTimer.Update();
            leftPlayer.UpdateTimers();
            rightPlayer.UpdateTimers();
        }

        void StartTimers()
        {
            // The chest counts only for a non-observer and only when it is not locked.
            if (this.GameState.GetLocalPlayerRole() != PlayerRole.Observer && !chest.IsLocked)
            {
                chest.ChestTimer.Resume();
            }
            UpdateTurn();
            // Runs at once and then every 0.5 s. Each call adds another repeating invoke;
            // CancelInvoke in StopTimers removes all of them.
            InvokeRepeating("UpdateTimers", 0F, 0.5F);
        }

        public void StopTimers()
        {
            chest.ChestTimer.Pause();
            // Both panels lose the turn, so neither shows as active.
            leftPlayer.LoseTurn();
            rightPlayer.LoseTurn();
            CancelInvoke("UpdateTimers");
        }

        void ResetTimers()
        {
            leftPlayer.ResetTimers();
            rightPlayer.ResetTimers();
        }
        
        public void UpdateBetMoney()
        {
            lblBetMoney.text = Globals.Formats.Coins(this.GameState.BetMoney);
        }

        public void UpdatePlayers()
        {
            // While Finishing, panels and results are left untouched and only observers are
            // refreshed.
            if (this.GameState.CurrentState != GamePhases.Finishing)
            {
                leftPlayer.UpdatePlayer(this.GameState.GetLeftPlayer(), this.GameState.IsLocalOwner());
                rightPlayer.UpdatePlayer(this.GameState.GetRightPlayer(), this.GameState.IsLocalOwner());
                if (this.GameState.CurrentState == GamePhases.SettingUp)
                {
                    leftPlayer.UpdateReadiness();
                    rightPlayer.UpdateReadiness();
                }
                UpdateResult();
            }
            UpdateObservers();
        }

        public void UpdatePlayerColors()
        {
            leftPlayer.UpdatePlayerColor(this.GameState.GetPlayerColor(this.GameState.GetLeftPlayer()));
            rightPlayer.UpdatePlayerColor(this.GameState.GetPlayerColor(this.GameState.GetRightPlayer()));
        }

        public void ResumeGame()
        {
            UpdatePlayers();
            UpdatePlayerColors();
            // Totals are set before remaining times so the remaining values are applied last, then
            // counting starts.
            SetPlayerTimers();
            SetPlayerRemainTimers();
            StartTimers();
        }

        public void StartGame()
        {
            UpdatePlayerColors();
            // A new game resets timers instead of reading remaining times from GameState.
            ResetTimers();
            StartTimers();
        }

        public void FinishGame()
        {
            // Timers stop before money and Elo are refreshed.
            StopTimers();
            UpdatePlayerMoney();
            UpdatePlayerElo();
        }

        public void UpdateTurn()
        {
            // Requires the left panel to have player data. The left player gets the turn when its
            // position is active; in every other case the right player does.
            if (leftPlayer.Data.Position == this.GameState.ActivePlayerPosition)
            {
                leftPlayer.HasTurn();
                rightPlayer.LoseTurn();
            }
            else
            {
                leftPlayer.LoseTurn();
                rightPlayer.HasTurn();
            }
        }

        public void UpdateResult()
        {
            switch (this.GameState.CurrentState)
            {
                case GamePhases.SettingUp:
                case GamePhases.Playing:
                    HideResult();
                    break;
                case GamePhases.Finished:
                    // An empty seat, or a player who is neither winner nor loser, gets no result
                    // shown.
                    var leftPlayer = this.GameState.GetLeftPlayer();
                    if (leftPlayer == null)
                    {
                        this.leftPlayer.HideResult();
                    }
                    else if (this.GameState.IsWinner(leftPlayer))
                    {
                        this.leftPlayer.ShowResultWinning(false);
                    }
                    else if (this.GameState.IsLoser(leftPlayer))
                    {
                        this.leftPlayer.ShowResultLosing(false);
                    }
                    else
                    {
                        this.leftPlayer.HideResult();
                    }
                    var rightPlayer = this.GameState.GetRightPlayer();
                    if (rightPlayer == null)
                    {
                        this.rightPlayer.HideResult();
                    }
                    else if (this.GameState.IsWinner(rightPlayer))
                    {
                        this.rightPlayer.ShowResultWinning(false);
                    }
                    else if (this.GameState.IsLoser(rightPlayer))
                    {
                        this.rightPlayer.ShowResultLosing(false);
                    }
                    else
                    {
                        this.rightPlayer.HideResult();
                    }
                    break;
                // Finishing leaves whatever results are already on screen.
                case GamePhases.Finishing:
                    break;
            }
        }

        public void ShowResult()
        {
            leftPlayer.imgMoveTime.Hide();
            rightPlayer.imgMoveTime.Hide();
            // Both move-time images are hidden first. In a draw the middle toggle goes on and both
            // panels show a draw.
            if (this.GameState.IsDraw())
            {
                middle.On();
                chest.ResumeState();
                leftPlayer.ShowResultDraw();
                rightPlayer.ShowResultDraw();
            }
            else
            {
                Globals.Device.HighPerformance(this);
                middle.Off();
                chest.ResumeState();
                // Outside a draw, only the panel whose position equals WinnerPosition shows
                // winning. Every other panel, including one with no player data, shows losing. The
                // chest's trigger is replayed in each branch.
                if (leftPlayer.Data != null && leftPlayer.Data.Position == this.GameState.WinnerPosition)
                {
                    leftPlayer.ShowResultWinning(true);
                }
                else
                {
                    leftPlayer.ShowResultLosing(true);
                }

                if (rightPlayer.Data != null && rightPlayer.Data.Position == this.GameState.WinnerPosition)
                {
                    rightPlayer.ShowResultWinning(true);
                }
                else
                {
                    rightPlayer.ShowResultLosing(true);
                }
            }
        }

        public void HideResult()
        {
            // Clears the middle toggle and both results, replays the chest state, and drops back
            // to low performance.
            middle.SetState(0);
            chest.ResumeState();
            leftPlayer.HideResult();
            rightPlayer.HideResult();

            Globals.Device.LowPerformance(this);
        }

        public void UpdatePlayerMoney()
        {
            leftPlayer.UpdatePlayerMoney();
            rightPlayer.UpdatePlayerMoney();
        }

        public void UpdatePlayerElo()
        {
            leftPlayer.UpdatePlayerElo();
            rightPlayer.UpdatePlayerElo();
        }

        public void UpdatePlayerAvatar(string playerName, byte avatarId)
        {
            // Matches a panel by player name; if neither panel matches, nothing changes.
            if (leftPlayer.Is(playerName))
            {
                leftPlayer.imgAvatar.sprite = Globals.Resource.GetAvatarImage(avatarId);
            }
            else if (rightPlayer.Is(playerName))
            {
                rightPlayer.imgAvatar.sprite = Globals.Resource.GetAvatarImage(avatarId);
            }
        }

        public void UpdateRemainTime(Assets.Scripts.GameLogic.Xiangqi.PieceColors color, TimeSpan remainTime)
        {
            // The left panel takes the time when its color matches; any other color goes to the
            // right panel.
            if (this.GameState.GetPlayerColor(leftPlayer.Data) == color)
            {
                leftPlayer.GameTimer.SetRemain(remainTime);
            }
            else
            {
                rightPlayer.GameTimer.SetRemain(remainTime);
            }
        }

        public void Reset()
        {
            // Reset only refreshes the player panels, which during Finishing means just the
            // observers.
            UpdatePlayers();
        }

        public void UpdateObservers()
        {
        }
    }
}
