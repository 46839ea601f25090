/*
 * Thin wrapper that forwards show and hide to a Callout, with an optional alignment, so chat code
 * can drive text bubbles like the emoticon views.
 */
using UnityEngine;
using Assets.Scripts.Effects;
using Assets.Scripts.Scenes.Shared.Callouts;
using Assets.Scripts.Unity;

namespace Assets.Scripts.Scenes.InGameNew
{
    public class GameChatMessage : MonoBehaviour
    {
        public Callout callout;

        public void Show(string message)
        {
            callout.Show(message);
        }

        public void Show(string message, CalloutAlignments alignment)
        {
            callout.Show(message, alignment);
        }

        public void ForceHide()
        {
            callout.Hide();
        }
    }
}
