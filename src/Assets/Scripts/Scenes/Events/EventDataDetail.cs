/*
 * Holds one event's display data; DateTime and UnRead are overwritten from server data, and Icon
 * caches the loaded sprite.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Scenes.Events
{
    public class EventDataDetail
    {
        public int Id;
        public DateTime DateTime;
        public bool UnRead;
        public string Url;
        public string Title;
        public string Description;
        public string IconUrl;

        // cached icon
        public Sprite Icon;
    }
}
