/*
 * Holds sprite arrays assigned in the Unity inspector.
 */
using UnityEngine;

namespace Assets.Scripts.Scenes.Root
{
    public class SpriteIndexer : MonoBehaviour
    {
        public Sprite[] avatars;
        public Sprite[] wands;
        public Sprite[] fastWinTrophies;
        public Sprite[] bigWinTrophies;
        public Sprite[] toughWinTrophies;
    }
}
