/*
 * Shows one board piece and drives its selected and in-danger looks through two animator booleans,
 * while Data carries the board piece whose Position GameBoard updates. Each call changes only its
 * own flag, so a piece can be selected and in danger at once.
 */
namespace Assets.Scripts.Scenes.InGameNew
{
    using Assets.Scripts.GameLogic.Xiangqi;
    using System;
    using UnityEngine;
    using UnityEngine.UI;

    public class GameBoardPiece : MonoBehaviour
    {
        /// <summary>
        /// Names of the animator bool parameters these methods set.
        /// </summary>
        private const String KEY_SELECTED = "is-selected";

        private const String KEY_IN_DANGER = "is-in-danger";

        public Image imgPiece;

        public Image imgInDanger;

        public Image imgSelected;

        public Image imgSurround;

        public Animator animator;

        /// <summary>
        /// GameBoard sets Position to (-1, -1) once the piece is captured.
        /// </summary>
        public BoardPiece Data
        {
            get;
            set;
        }

        public void Deselect()
        {
            if (this.gameObject != null)
            {
                this.animator.SetBool(KEY_SELECTED, false);
            }
        }

        public void Select()
        {
            if (this.gameObject != null)
            {
                this.animator.SetBool(KEY_SELECTED, true);
            }
        }

        public void ClearDanger()
        {
            if (this.gameObject != null)
            {
                this.animator.SetBool(KEY_IN_DANGER, false);
            }
        }

        public void MarkDanger()
        {
            if (this.gameObject != null)
            {
                this.animator.SetBool(KEY_IN_DANGER, true);
            }
        }

    }
}
