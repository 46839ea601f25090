/*
 * Keeps the in-game chat log. Each message becomes a rich-text line added to a grid layout, the
 * layout is rearranged, and the scroll view jumps to the newest line. Opening the panel repeats
 * the arrange and scroll after forcing a canvas update.
 */
using Assets.Scripts.Scenes.Shared.Layouts;
using Assets.Scripts.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Scenes.InGameNew.Chat
{
    public class ChatConversation : MonoBehaviour
    {
        public ScrollRect scrollArea;
        public Assets.Scripts.Scenes.Shared.Layouts.GridLayout messageLayout;
        public GameObject prefabChatMessage;

        public void ClearConversation()
        {
            messageLayout.ClearItems();
        }

        public void AddChat(string playerName, string message)
        {
            var messageComponent = messageLayout.AddItem<TMPro.TextMeshProUGUI>(prefabChatMessage, false);
            // Messages from the local player get a fixed label in place of their name; both kinds
            // use the same colour tag.
            if(Globals.App.IsMe(playerName))
            {
                messageComponent.text = $"<#13D6D3>Bạn:</color> {message}";
            }
            else
            {
                messageComponent.text = $"<#13D6D3>{playerName}:</color> {message}";
            }
            messageLayout.Arrange();
            scrollArea.ScrollToBottom();
        }

        public void Open()
        {
            this.Show();
            // Forces pending canvas layout first, so Arrange and ScrollToBottom work from current
            // sizes once the panel is shown.
            Canvas.ForceUpdateCanvases();
            messageLayout.Arrange();
            scrollArea.ScrollToBottom();
        }
    }
}
