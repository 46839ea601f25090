/*
 * Serializable group of UI references for an event's title, time label and content.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

namespace Assets.Scripts.Scenes.Events
{
    [Serializable]
    public class EventDetail
    {
        public Text lblTitle;
        public Text lblDateTime;
        public RectTransform content;
    }
}
