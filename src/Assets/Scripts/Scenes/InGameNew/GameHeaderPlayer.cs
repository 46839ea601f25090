/*
 * Drives one player's seat in the game header: it fills the seat from a TablePlayer, runs two
 * countdown timers and shows end-of-game results. Awake builds GameTimer, which writes the
 * remaining game time as text, and MoveTimer, which drains a fill image and raises RemindMove once
 * per turn near the end of the move time. HasTurn and LoseTurn pause, resume and reset both timers
 * as turns pass, and neither timer advances unless UpdateTimers is called from outside. Data, set
 * by UpdatePlayer, is shared by the readiness, result, money and Elo methods, most of which skip
 * their work while the seat is empty.
 */
using Assets.Scripts.Effects;
using Assets.Scripts.Forms;
using Assets.Scripts.Scenes.Shared;
using Assets.Scripts.Unity;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Scenes.InGameNew {
    public class GameHeaderPlayer : MonoBehaviour {
        /// <summary>
        /// Seconds of move time left at which RemindMove fires; a turn whose total move time is not
        /// above this never gets a reminder.
        /// </summary>
        const int REMIND_MOVE_TIME = 10;
        /// <summary>
        /// Keeps RemindMove to one raise per turn; HasTurn clears it again.
        /// </summary>
        bool moveReminded = false;
        public CountDownTimer<Text> GameTimer { get; set; }
        public CountDownTimer<Image> MoveTimer { get; set; }
        public event Action RemindMove;
        public enum ColorStates {
            Red = 0,
            Black = 1
        }
        public enum LegacyStates {
            Win = 0,
            Lose = 1
        }
        public Button btnAvatar;
        public Image imgAvatar;
        public Image imgInvite;
        public RectTransform imgSitDown;
        public TMPro.TextMeshProUGUI lblName;
        public Image imgCoins;
        public TMPro.TextMeshProUGUI lblCoins;
        public uiRatings ratElos;
        public Image imgMoveTime;
        public Text lblGameRemainTime;
        public Image imgFlag;
        public uiToggle imgPieceColor;
        public RectTransform imgHighlight;
        public uiToggle legacyStates;
        public GameObject highlight;
        public Animator winAnimator;
        public Animator loseAnimator;
        public Animator moneyEloAnimator;
        public Text lblDeltaMoney;
        public Text lblDeltaElo;
        void Awake() {
            GameTimer = new CountDownTimer<Text>(lblGameRemainTime, (target, remain, total) => {
                target.text = Globals.Formats.TimeDetail(remain);
            }, null);
            MoveTimer = new CountDownTimer<Image>(imgMoveTime, (target, remain, total) => {

                // check if the move time is runing but target is not displayed
                if (MoveTimer.IsRunning && !target.Visibled())
                    imgMoveTime.Show();

                // play a reminder callback
                if (remain.TotalSeconds > 0 && remain.TotalSeconds <= REMIND_MOVE_TIME && !moveReminded && total.TotalSeconds > REMIND_MOVE_TIME) {
                    moveReminded = true;
                    this.Raise(RemindMove);
                }

                // animates the fill
                var from = target.fillAmount;
                // Fraction of move time left, e.g. 8 s of 30 s gives a fill of about 0.27.
                var to = (float)(remain.TotalSeconds / total.TotalSeconds);
                // A shrinking fill is animated from its current value over 0.5 s; a growing or
                // equal one, as after a reset for a new turn, is set at once after Clear is called
                // on the image's game object.
                if (from > to)
                    Transitions.Transit(target.gameObject, from, to, 0.5f, (m, v) => {
                        target.fillAmount = from + (to - from) * v;
                    });
                else {
                    target.gameObject.Clear();
                    target.fillAmount = to;
                }

            }, null);
        }
        public TablePlayer Data { get; set; }
        /// <summary>
        /// A null player marks an empty seat: all player widgets are hidden, the local table owner
        /// sees the invite button and others the sit-down button, and any result display is
        /// cleared.
        /// </summary>
        public void UpdatePlayer(TablePlayer p, bool isLocalOwner) {
            Data = p;
            if (p != null) {
                this.Hide(imgPieceColor, imgHighlight, imgInvite, imgMoveTime, imgSitDown);
                this.Show(imgAvatar, lblName, lblCoins, imgCoins, imgFlag, ratElos);
                imgAvatar.sprite = Globals.Resource.GetAvatarImage(p.AvatarId);
                lblName.text = p.PlayerName;
                lblCoins.text = Globals.Formats.Coins(p.Coins);
                ratElos.SetValue(API.Logics.EloLogics.GetRankStar(p.Elo));
                // The flag is shown only when this player owns the table.
                this.ShowHide(p.Status == API.Enums.PlayerGameStatus.TableOwner, imgFlag);
                // A full fill, so a newly seated player's move bar starts complete.
                imgMoveTime.fillAmount = 1.0f;
            }
            else {
                this.Hide(imgAvatar, imgSitDown, imgInvite, lblName, lblCoins, imgCoins, imgPieceColor, imgFlag, imgMoveTime, imgHighlight, ratElos);
                if (isLocalOwner)
                    this.Show(imgInvite);
                else
                    this.Show(imgSitDown);
                HideResult();
            }
        }
        /// <summary>
        /// Highlights the seat only while its player is not ready; an empty seat is never
        /// highlighted.
        /// </summary>
        public void UpdateReadiness() {
            this.ShowHide(Data != null && Data.Status == API.Enums.PlayerGameStatus.NotReady, imgHighlight);
        }
        public void SetTimers(TimeSpan gameTime, TimeSpan moveTime) {
            GameTimer.SetTime(gameTime);
            // Redraws the game time text right away instead of waiting for the next UpdateTimers
            // call.
            GameTimer.InvokeCallback();
            MoveTimer.SetTime(moveTime);
        }
        /// <summary>
        /// Starts the turn: both timers run, the move bar appears and the reminder is armed again.
        /// </summary>
        public void HasTurn() {
            GameTimer.Resume();
            MoveTimer.Resume();
            imgMoveTime.Show();
            moveReminded = false;
        }
        public void LoseTurn() {
            GameTimer.Pause();
            MoveTimer.Pause();
            imgMoveTime.Hide();
            // Resets the move timer to the game time still left and runs its callback at once so
            // the fill is refreshed without waiting for an update.
            MoveTimer.Reset(GameTimer.GetRemain());
            MoveTimer.InvokeCallback();
            imgMoveTime.gameObject.Clear();
        }
        /// <summary>
        /// Advances both timers; nothing in this class calls it, so the owner has to call it
        /// regularly for the countdowns to progress.
        /// </summary>
        public void UpdateTimers() {
            GameTimer.Update();
            MoveTimer.Update();
        }
        /// <summary>
        /// Sets both timers to zero time.
        /// </summary>
        public void ResetTimers() {
            GameTimer.Reset(new TimeSpan());
            MoveTimer.Reset(new TimeSpan());
        }
        public void UpdatePlayerColor(GameLogic.Xiangqi.PieceColors color) {
            this.Show(imgPieceColor);
            // ColorStates values are used as the toggle's state indices, so any color other than
            // Black shows the red state.
            imgPieceColor.SetState(color == GameLogic.Xiangqi.PieceColors.Black ? (int)ColorStates.Black : (int)ColorStates.Red);
        }
        public void HideResult() {
            highlight.Hide();
            legacyStates.NoState();
            HideMoneyElo();
        }
        public void ShowResultDraw() {
            if (Data != null) {
                ShowMoneyElo();
            }
        }
        /// <summary>
        /// With playAnimation false the win state is still set, but the win animator is disabled
        /// and the money and Elo deltas are hidden.
        /// </summary>
        public void ShowResultWinning(bool playAnimation = true) {
            if (Data != null) {
                highlight.Show();
                if (playAnimation) {
                    winAnimator.enabled = true;
                    legacyStates.SetState((int)LegacyStates.Win);
                    ShowMoneyElo();
                }
                else {
                    winAnimator.enabled = false;
                    legacyStates.SetState((int)LegacyStates.Win);
                    HideMoneyElo();
                }
            }
        }
        /// <summary>
        /// A loss hides the seat highlight; playAnimation decides only whether the deltas are
        /// shown.
        /// </summary>
        public void ShowResultLosing(bool playAnimation = true) {
            if (Data != null) {
                highlight.Hide();
                legacyStates.SetState((int)LegacyStates.Lose);
                if (playAnimation) {
                    ShowMoneyElo();
                }
                else {
                    HideMoneyElo();
                }
            }
        }
        /// <summary>
        /// Reads Data without a null check; the result methods call it only when Data is set.
        /// </summary>
        public void ShowMoneyElo() {
            lblDeltaMoney.text = string.Format("{0} lượng", Globals.Formats.SignNumber(Data.DeltaMoney));
            lblDeltaElo.text = string.Format("{0} elo", Globals.Formats.SignNumber(Data.DeltaElo));
            moneyEloAnimator.Show();
            moneyEloAnimator.enabled = true;
            // Picks the trigger: win when both deltas are zero or more, draw when only Elo is,
            // lose when Elo dropped; e.g. money -50 with Elo 0 gives draw, money 100 with Elo -5
            // gives lose.
            if (Data.DeltaMoney >= 0 && Data.DeltaElo >= 0)
                moneyEloAnimator.SetTrigger("win");
            else if (Data.DeltaElo >= 0)
                moneyEloAnimator.SetTrigger("draw");
            else
                moneyEloAnimator.SetTrigger("lose");
        }
        /// <summary>
        /// Disables the animator before hiding it, so the delta display stops running.
        /// </summary>
        void HideMoneyElo() {
            moneyEloAnimator.enabled = false;
            moneyEloAnimator.Hide();
        }
        public void UpdatePlayerMoney() {
            if (Data != null) {
                lblCoins.text = Globals.Formats.Coins(Data.Coins);
            }
        }
        public void UpdatePlayerElo() {
            if (Data != null) {
                ratElos.SetValue(API.Logics.EloLogics.GetRankStar(Data.Elo));
            }
        }
        /// <summary>
        /// Case-insensitive ordinal match on the player name; always false for an empty seat.
        /// </summary>
        public bool Is(string playerName) {
            return Data != null && string.Compare(Data.PlayerName, playerName, StringComparison.OrdinalIgnoreCase) == 0;
        }
    }
}
