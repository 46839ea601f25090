/*
 * Lays out the child RectTransforms of a container as a centered horizontal row of scaled pieces,
 * and Apply from IAppliable simply reruns Arrange. Arrange spaces the pieces evenly across the
 * container width, with the spacing capped at pieceWidth times pieceScale, and NextPos gives the x
 * where a further piece would sit.
 */
using Assets.Scripts.Forms;
using Assets.Scripts.Scenes.Shared;
using Assets.Scripts.Unity;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.Scenes.InGameNew {
    public class GameRevealArea : MonoBehaviour, IAppliable {
        public RectTransform rt;
        public int offset = 0;
        public float pieceWidth = 72f;
        public float pieceScale = 0.8f;
        public float width { get { return pieceWidth * pieceScale; } }

        public void Apply() {
            Arrange();
        }

        private RectTransform[] GetPieces() {
            return this.GetChildren<RectTransform>().ToArray();
        }

        /// <summary>
        /// With 3 pieces in a 300-wide area, l is 4, the spacing caps at 57.6 and the result is
        /// 86.4, the rightmost slot of a four-piece row with no offset.
        /// </summary>
        public float NextPos() {
            var ps = GetPieces();
            var l = ps.Length + 1;
            var s = rt.Width() / l;
            if (s > width) s = width;
            return 0.5f * (l - 1) * s;
        }

        public void Arrange() {
            var ps = GetPieces();
            var l = ps.Length + offset;
            var s = rt.Width() / l;
            if (s > width) s = width;
            for (var i = 0; i < ps.Length; i++) {
                ps[i].localScale = new Vector3(pieceScale, pieceScale, 1);
                ps[i].Anchors(HAnchors.Center, VAnchors.Middle);
                // With 3 pieces, offset 0 and spacing 57.6, i from 0 to 2 gives x of -57.6, 0 and
                // 57.6, centered on the anchor.
                var x = (-0.5f * (l - 1) + i) * s;
                var y = 0;
                ps[i].AnchorPos(x, y);
            }
        }
    }
}
