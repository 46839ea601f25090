/*
 * Binds EventDataDetail entries to EventListItem rows through ListBase, adding nothing.
 */
using UnityEngine;
using Assets.Scripts.Scenes.Shared.Lists;

namespace Assets.Scripts.Scenes.Events
{
    public class EventList : ListBase<EventListItem, EventDataDetail>
    {
    }
}
