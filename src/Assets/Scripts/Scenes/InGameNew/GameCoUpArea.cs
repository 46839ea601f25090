/*
 * Lays out the panel for games where GameState.IsCoUp() holds. It shows either the rule label or a
 * row of pieces in revealArea. UpdateStates picks between them per game phase, while Add and Clear
 * maintain the pieces and a Count kept alongside them. GetBoardRevealPos turns the reveal area's
 * next slot into coordinates measured from the board area's edges.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.GameLogic;
using Assets.Scripts.GameLogic.Xiangqi;
using Assets.Scripts.Localization;
using Assets.Scripts.Scenes.Shared;
using Assets.Scripts.Unity;
using Assets.Scripts.Scenes.Shared.Layouts;

namespace Assets.Scripts.Scenes.InGameNew
{
    public class GameCoUpArea : MonoBehaviour
    {
        public GameObject placeholder;
        public Text lblCoUpRule;
        public Button btnChangeRule;
        public StackLayout layout;
        public DeadPieceContainers deadPieceContainers;

        ComponentCache cc = new ComponentCache();

        public GameState GameState { get; set; }

        /// <summary>
        /// Hides the label, button and placeholder first. When the game is not CoUp they stay
        /// hidden, and revealArea is left as it was.
        /// </summary>
        public void UpdateStates()
        {
            lblCoUpRule.Hide();
            btnChangeRule.Hide();
            placeholder.Hide();
            if (this.GameState.IsCoUp())
            {
                switch (this.GameState.CurrentState)
                {
                    case GamePhases.SettingUp:
                        deadPieceContainers.revealArea.Hide();
                        lblCoUpRule.Show();
                        // During setup only the owner sees the change-rule button and placeholder.
                        if (this.GameState.IsLocalOwner())
                        {
                            btnChangeRule.Show();
                            placeholder.Show();
                        }
                        break;
                    default:
                        // In any other phase, existing children mean pieces are shown; with none,
                        // the rule label shows instead.
                        if (deadPieceContainers.revealArea.transform.childCount > 0)
                        {
                            deadPieceContainers.revealArea.Show();
                        }
                        else
                        {
                            lblCoUpRule.Show();
                            deadPieceContainers.revealArea.Hide();
                        }
                        break;
                }
                lblCoUpRule.text = Res.Text(this.GameState.CoUpRule);
                layout.Arrange();
            }
        }

        /// <summary>
        /// Count is kept by Add and Clear rather than read from the children, so both must reset or
        /// raise it together.
        /// </summary>
        public void Clear()
        {
            deadPieceContainers.revealArea.Hide();
            deadPieceContainers.revealArea.gameObject.Clear();
            deadPieceContainers.Count = 0;
        }

        public void Add(GameObject target)
        {
            // The rule label is hidden as soon as a piece is present.
            lblCoUpRule.Hide();
            deadPieceContainers.revealArea.Show();
            deadPieceContainers.revealArea.gameObject.AddChild(target);
            deadPieceContainers.Count++;
            Arrange();
        }

        public void Arrange()
        {
            deadPieceContainers.revealArea.Show();
            // Arrange lays out with offset 0 and shows the area. PreArrange uses offset 1 and
            // leaves visibility as it is.
            deadPieceContainers.revealArea.offset = 0;
            deadPieceContainers.revealArea.Arrange();
        }

        public void PreArrange()
        {
            deadPieceContainers.revealArea.offset = 1;
            deadPieceContainers.revealArea.Arrange();
        }

        public Vector2 GetBoardRevealPos()
        {
            var revealAreaBound = cc.GetComponent<RectTransform>(deadPieceContainers.revealArea).Bound();
            var boardAreaBound = deadPieceContainers.boardArea.Bound();

            // Example: reveal width 400, height 60, NextPos 50, reveal xMin 100, board xMin 0,
            // board yMin 0, reveal yMin -80 gives x = 200 + 50 + 100 = 350 and y = -30 + 80 = 50.
            var boardPos = new Vector2(revealAreaBound.width / 2 + deadPieceContainers.revealArea.NextPos(), -revealAreaBound.height / 2);
            boardPos.x += revealAreaBound.xMin - boardAreaBound.xMin;
            boardPos.y += boardAreaBound.yMin - revealAreaBound.yMin;
            return boardPos;
        }
    }

    [Serializable]
    public class DeadPieceContainers
    {
        public RectTransform leftPlayer;
        public RectTransform rightPlayer;
        public GameRevealArea revealArea;
        public RectTransform boardArea;

        public float Size
        {
            // Example: pieceWidth 80 at pieceScale 0.5 gives 40.
            get { return revealArea.pieceWidth * revealArea.pieceScale; }
        }

        public int Count { get; set; }
    }
}
