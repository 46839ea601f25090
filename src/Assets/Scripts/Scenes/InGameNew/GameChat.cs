/*
 * Runs the in-game chat. Tapping any of the three speech bubbles opens the full conversation
 * panel, and the back button or a mouse press outside the visible conversation and input closes
 * it. AddChat sends each incoming message to one of two places. If the whole trimmed text equals
 * one emoticon code and the sender is seated, it goes to that seat's emoticon animation. Otherwise
 * it goes to the conversation log plus a speech bubble, with emoticon codes turned into inline
 * sprite tags. GameState must be assigned before Open or AddChat runs, since both read it without
 * a null check.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Unity;
using Assets.Scripts.Scenes.InGameNew.Chat;
using Assets.Scripts.Scenes.Shared.Callouts;

namespace Assets.Scripts.Scenes.InGameNew
{
    public class GameChat : MonoBehaviour
    {
        public GameState GameState { get; set; }
        public GameObject quickChat;
        public GameChatMessage leftPlayerMessage;
        public GameChatMessage rightPlayerMessage;
        public GameChatMessage observerMessage;
        public GameChatEmoticon leftPlayerEmoticon;
        public GameChatEmoticon rightPlayerEmoticon;
        public GameChatEmoticon observerEmoticon;
        public Button btnForbidObserverChat;
        public ChatConversation conversation;
        public ChatInput input;
        public ChatEmoticonSet emoticonSet;
        public Button btnBack;

        void Awake()
        {
            // The input gets the same emoticon set that ParseEmoticons and AddChat match against.
            input.InitEmoticons(emoticonSet);
            
            this.OnClick(leftPlayerMessage.GetComponent<Button>(), () =>
            {
                Open();
            });

            this.OnClick(rightPlayerMessage.GetComponent<Button>(), () =>
            {
                Open();
            });

            this.OnClick(observerMessage.GetComponent<Button>(), () =>
            {
                Open();
            });

            btnBack.OnClick(() =>
            {
                Close();
            });
        }

        void OnGUI()
        {
            // OnGUI can run several times per frame for different events, so only mouse-down
            // presses are examined here.
            var e = Event.current;
            if (e.type != EventType.MouseDown) return;

            // Starts as outside. A press counts as inside only if it lands in a panel that is
            // currently visible, so a hidden panel's rectangle is ignored. Close is still called
            // when the chat is already hidden.
            var isOutsideConversation = true;
            if (input.Visibled() && IsMousePosInside(e.mousePosition, input.GetComponent<RectTransform>()))
            {
                isOutsideConversation = false;
            }
            if (conversation.Visibled() && IsMousePosInside(e.mousePosition, conversation.GetComponent<RectTransform>()))
            {
                isOutsideConversation = false;
            }
            if (isOutsideConversation)
            {
                Close();
            }
        }

        /// <summary>
        /// Scales a screen-pixel point into canvas units on each axis before testing it against the
        /// rectangle's bounds. For example, on a 1920-pixel-wide screen with a 960-unit canvas, x =
        /// 600 becomes 300.
        /// </summary>
        bool IsMousePosInside(Vector2 p, RectTransform rt)
        {
            // convert from AbsolutePosition to AnchoredPosition
            var modifiedPosition =
                new Vector2(
                    p.x / Screen.width * rt.CanvasWidth(),
                    p.y / Screen.height * rt.CanvasHeight());
            return rt.Bound().Contains(modifiedPosition);
        }

        string ParseEmoticons(string message)
        {
            // Codes are replaced longest first, so a code that contains a shorter one (say ":))"
            // containing ":)") is replaced whole before the shorter one can split it.
            foreach (var item in emoticonSet.emoticons.OrderByDescending(m => m.text.Length))
            {
                // Escaping makes every character of the code match literally rather than as regex
                // syntax. The lambda's result is inserted as is, with no substitution tokens
                // expanded.
                var pattern = Regex.Escape(item.text);
                message = Regex.Replace(message, pattern, m => string.Format("<sprite={0}>", item.id), RegexOptions.IgnoreCase | RegexOptions.Multiline);
            }
            message = message.Trim();
            return message;
        }

        public void Open()
        {
            // Any toast and all seat bubbles are cleared before the panel shows. The input opens
            // only when GameState allows the local user to chat.
            UI.HideToast();
            HideGameMessages();
            this.Show();
            conversation.Open();
            if (this.GameState.CanChat())
            {
                input.Open(GameState);
            }
            else
            {
                input.Hide();
            }
        }

        public void Close()
        {
            this.Hide();
        }

        private void HideGameMessages()
        {
            leftPlayerMessage.ForceHide();
            leftPlayerEmoticon.ForceHide();
            rightPlayerMessage.ForceHide();
            rightPlayerEmoticon.ForceHide();
            observerMessage.ForceHide();
            observerEmoticon.ForceHide();
        }

        public void Reset()
        {
            // Returns the chat to its starting layout: panel hidden, quick chat shown, log and
            // typed input emptied, all bubbles hidden.
            this.Hide();
            quickChat.Show();
            conversation.ClearConversation();
            conversation.Hide();
            input.ClearInputs();
            input.Hide();
            HideGameMessages();
        }

        public void AddChat(TablePlayer player, string message)
        {
            if (player == null) return;
            
            // Note Trim before compare message
            message = message.Trim();
            // Whole-string match using invariant culture and ignoring case; yields null when no
            // code matches.
            var emoticon = emoticonSet.emoticons.FirstOrDefault(m => string.Compare(m.text, message, StringComparison.InvariantCultureIgnoreCase) == 0);
            // Only seated players get the emoticon animation, so an observer's bare code takes the
            // text path and appears as a sprite tag. A non-observer who is neither the left nor
            // the right player gets nothing here, not even a log entry.
            if (emoticon != null && !player.IsObserver)
            {
                if (player == this.GameState.GetLeftPlayer())
                {
                    ShowLeftPlayerChat(emoticon);
                }
                else if (player == this.GameState.GetRightPlayer())
                {
                    ShowRightPlayerChat(emoticon);
                }
            }
            else
            {
                message = ParseEmoticons(message);
                // Every text message is logged, even from a sender who matches no seat and so gets
                // no bubble.
                conversation.AddChat(player.PlayerName, message);
                if (player.IsObserver)
                {
                    // The one observer bubble is shared by all observers, so it carries the
                    // sender's name. The forbid button appears only while the local user is
                    // playing.
                    ShowObserverChat(string.Format("{0}: {1}", player.PlayerName, message));
                    if (this.GameState.IsLocalPlaying())
                    {
                        btnForbidObserverChat.Show();
                    }
                    else
                    {
                        btnForbidObserverChat.Hide();
                    }
                }
                else if (player == this.GameState.GetLeftPlayer())
                {
                    ShowLeftPlayerChat(message);
                }
                else if (player == this.GameState.GetRightPlayer())
                {
                    ShowRightPlayerChat(message);
                }
            }
        }

        private void ShowObserverChat(string message)
        {
            observerMessage.Show(message);
            observerEmoticon.ForceHide();
        }

        private void ShowObserverChat(ChatEmoticon emoticon)
        {
            observerMessage.ForceHide();
            observerEmoticon.Show(emoticon);
        }

        private void ShowLeftPlayerChat(string message)
        {
            // Each show call hides the same seat's other view, so a seat displays its text or its
            // emoticon. The left bubble aligns bottom-left while the right bubble is visible and
            // left-top otherwise. Moving it to the last sibling draws it above the other children
            // of its parent.
            leftPlayerEmoticon.ForceHide();
            CalloutAlignments alignment = rightPlayerMessage.Visibled() ? CalloutAlignments.BottomLeft : CalloutAlignments.LeftTop;
            leftPlayerMessage.Show(message, alignment);
            leftPlayerMessage.GetComponent<RectTransform>().SetAsLastSibling();
        }

        private void ShowLeftPlayerChat(ChatEmoticon emoticon)
        {
            leftPlayerMessage.ForceHide();
            leftPlayerEmoticon.Show(emoticon);
        }

        private void ShowRightPlayerChat(string message)
        {
            rightPlayerEmoticon.ForceHide();
            // Mirrors the left side: bottom-right while the left bubble is visible, right-top
            // otherwise.
            CalloutAlignments alignment = leftPlayerMessage.Visibled() ? CalloutAlignments.BottomRight : CalloutAlignments.RightTop;
            rightPlayerMessage.Show(message, alignment);
            rightPlayerMessage.GetComponent<RectTransform>().SetAsLastSibling();
        }

        private void ShowRightPlayerChat(ChatEmoticon emoticon)
        {
            rightPlayerMessage.ForceHide();
            rightPlayerEmoticon.Show(emoticon);
        }
    }
}
