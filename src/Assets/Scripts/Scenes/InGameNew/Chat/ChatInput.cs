/*
 * Builds the chat input panel: a text field with a send button, an emoticon grid and two columns
 * of preset messages, all reporting through SendChat. Init clears every part, InitEmoticons and
 * InitCommonMessages fill them, and Open shows the panel and rebuilds the presets for the given
 * game state. Typed text is sent only when non-empty and is cleared after sending.
 */
using Assets.Scripts.Common.Extensions;
using Assets.Scripts.GameLogic;
using Assets.Scripts.Scenes.Shared.Layouts;
using Assets.Scripts.Unity;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Scenes.InGameNew.Chat
{
    /// <summary>
    /// Serializable so Unity can store the set, where each emoticon holds the text it inserts or
    /// sends and the sprite shown on its button.
    /// </summary>
    [Serializable] 
    public class ChatEmoticonSet
    {
        public ChatEmoticon[] emoticons;
    }

    [Serializable]
    public class ChatEmoticon
    {
        public int id = 0;
        public string text;
        public Sprite sprite;
    }

    public class ChatInput : MonoBehaviour
    {
        public InputField txtNewMessage;
        public Button btnSend;
        public LayoutBase emoticons;
        public LayoutBase commonMessageColumn1;
        public LayoutBase commonMessageColumn2;
        public GameObject prefabEmoticon;
        public GameObject prefabCommonMessage;

        public event Action<string> SendChat;

        public void Init()
        {
            txtNewMessage.text = string.Empty;
            emoticons.ClearItems();
            commonMessageColumn1.ClearItems();
            commonMessageColumn2.ClearItems();
        }

        private void Awake()
        {
            this.OnClick(btnSend, () => {
                if (!string.IsNullOrEmpty(txtNewMessage.text))
                {
                    SendChat(txtNewMessage.text);
                    ClearInputs();
                }
            });
        }

        public void InitEmoticons(ChatEmoticonSet set)
        {
            emoticons.ClearItems();
            foreach(var emoticon in set.emoticons)
            {
                var item = emoticons.AddItem<Image>(prefabEmoticon);
                item.sprite = emoticon.sprite;
                // An emoticon tapped while text is typed is appended to that text; with an empty
                // field it is sent at once as a message of its own.
                this.OnClick(item.GetComponent<Button>(), emoticon, (emo) =>
                {
                    if (!string.IsNullOrEmpty(txtNewMessage.text))
                    {
                        InsertEmoticon(emoticon.text);
                    }
                    else
                    {
                        SendChat.Raise(emo.text);
                    }
                });

            }
            emoticons.Arrange();
        }

        public void InitCommonMessages(string[] commonMessages)
        {
            commonMessageColumn1.ClearItems();
            commonMessageColumn2.ClearItems();
            for (int i = 0; i < commonMessages.Length; i++)
            {
                // The first half, rounded, fills column one. For example, 7 messages give
                // Mathf.RoundToInt(3.5) = 4 and 3, and 5 messages give RoundToInt(2.5) = 2 and 3,
                // because Unity rounds halves to even.
                var item = (i < Mathf.RoundToInt(1f * commonMessages.Length / 2)) ? commonMessageColumn1.AddItem<CommonMessage>(prefabCommonMessage) : commonMessageColumn2.AddItem<CommonMessage>(prefabCommonMessage);
                item.SetText(commonMessages[i]);

                // Passes the message through OnClick so each button sends its own text, rather
                // than reading the shared loop counter later.
                this.OnClick(item.button, commonMessages[i], (message) =>
                {
                    SendChat(message);
                });
            }
            commonMessageColumn1.Arrange();
            commonMessageColumn2.Arrange();
        }

        private void InsertEmoticon(string text)
        {
            // Ensures one space separates the typed text from the emoticon: "hi" becomes "hi "
            // before the emoticon text is added.
            if (!txtNewMessage.text.EndsWith(" "))
            {
                txtNewMessage.text += " ";
            }
            txtNewMessage.text += text;
        }

        public void ClearInputs()
        {
            txtNewMessage.text = string.Empty;
        }

        public void Open(GameState state)
        {
            this.Show();
            this.InitCommonMessages(new CommonMessages(state).GetMessages());
        }
    }
}
