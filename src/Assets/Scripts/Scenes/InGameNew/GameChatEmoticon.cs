/*
 * Shows one emoticon sprite at its native size, optionally moved onto a target, picks an animator
 * variant, and fades out after duration seconds.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Effects;
using Assets.Scripts.Unity;
using Assets.Scripts.Scenes.InGameNew.Chat;

namespace Assets.Scripts.Scenes.InGameNew
{
    public class GameChatEmoticon : MonoBehaviour
    {
        public Image imgEmoticon;
        public Animator animator;
        public RectTransform target;
        public float duration = 4F;

        public void Show(ChatEmoticon emoticon)
        {
            imgEmoticon.sprite = emoticon.sprite;
            imgEmoticon.SetNativeSize();
            // Clearing transitions and stopping coroutines first restarts the countdown when a new
            // emoticon arrives mid-display.
            Transitions.Clear(gameObject, true);
            StopAllCoroutines();
            this.Show();
            if (target != null)
            {
                GetComponent<RectTransform>().Pos(Anchors.Pivot, Anchors.Pivot, target);
            }
            animator.SetInteger("type", Globals.RND.Next(3) + 1);
            // Coroutines need an active object, so when it is inactive in the hierarchy no
            // fade-out is scheduled.
            if (gameObject.activeInHierarchy)
            {
                StartCoroutine(WaitAndHide());
            }
        }

        IEnumerator WaitAndHide()
        {
            yield return new WaitForSeconds(duration);
            Transitions.FadeOut(gameObject, 0.25F, null);
        }

        public void ForceHide()
        {
            this.Hide();
        }
    }
}
