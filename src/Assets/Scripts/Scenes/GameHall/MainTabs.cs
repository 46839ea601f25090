/*
 * Declares the hall's tab type, adding nothing to SimpleTab.
 */
using Assets.Scripts.Scenes.Shared.Tabs;

namespace Assets.Scripts.Scenes.GameHall
{
    public class MainTabs : SimpleTab
    {
    }
}
