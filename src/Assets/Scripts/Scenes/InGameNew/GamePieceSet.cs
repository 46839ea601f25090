/*
 * Maps the Xiangqi pieces of one color to their sprites, marked serializable so the sprites can be
 * assigned in Unity's inspector. Get by rank returns the matching sprite, or null for a rank not
 * listed, and Get by piece returns the unrevealed sprite for a hidden piece before its rank is
 * looked at.
 */
using Assets.Scripts.GameLogic.Xiangqi;
using System;
using UnityEngine;

namespace Assets.Scripts.Scenes.InGameNew {
    [Serializable]
    public class GamePieceSet {
        public PieceColors color;
        public Sprite general;
        public Sprite advisor;
        public Sprite elephant;
        public Sprite horse;
        public Sprite chariot;
        public Sprite canon;
        public Sprite soldier;
        public Sprite unrevealed;
        public Sprite Get(PieceRanks rank) {
            switch (rank) {
                case PieceRanks.General: return general;
                case PieceRanks.Advisor: return advisor;
                case PieceRanks.Elephant: return elephant;
                case PieceRanks.Horse: return horse;
                case PieceRanks.Chariot: return chariot;
                case PieceRanks.Canon: return canon;
                case PieceRanks.Soldier: return soldier;
                default: return null;
            }
        }
        public Sprite Get(Piece p) {
            if (!p.Revealed) return unrevealed;
            return Get(p.Rank);
        }
    }
}
