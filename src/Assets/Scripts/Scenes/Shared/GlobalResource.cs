using UnityEngine;

namespace Assets.Scripts.Scenes.Shared
{
    /// <summary>
    /// Holds the game's resources set in the inspector (the root scene hands them to Globals.Resource).
    /// </summary>
    public class GlobalResource : MonoBehaviour
    {
        public Globals.GameResource resource;
    }
}
