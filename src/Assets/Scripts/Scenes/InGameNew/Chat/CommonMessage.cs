/*
 * Wraps one preset chat message button, setting its label and then resizing the container to fit
 * the new text.
 */
using Assets.Scripts.Forms;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Scenes.InGameNew.Chat
{
    public class CommonMessage : MonoBehaviour
    {
        public TextMeshProUGUI lblContent;
        public Button button;
        public uiFitTextContainer fitText;

        public void SetText(string text)
        {
            lblContent.text = text;
            fitText.Fit();
        }
    }
}
