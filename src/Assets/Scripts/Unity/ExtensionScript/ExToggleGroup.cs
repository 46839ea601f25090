using System.Linq;
using UnityEngine.UI;

namespace Assets.Scripts.Unity
{
    public static class ExToggleGroup
    {
        /// <summary>
        /// Gets the active toggle
        /// </summary>
        /// <returns>
        /// The active Toggle.
        /// </returns>
        /// <param name='toggleGroup'>
        /// Toggle group.
        /// </param>
        public static Toggle GetActive(this ToggleGroup toggleGroup)
        {
            // Returns null when no toggle is on; if several are on, the first listed.
            return toggleGroup.ActiveToggles().FirstOrDefault();
        }
    }
}
