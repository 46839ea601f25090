using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Forms
{
    /// <summary>
    /// The frame of a dialog (its <see cref="uiDialog.dialog"/>): the title bar with its close button, the content box,
    /// and the shade around them. A touch on the shade closes the dialog unless closeOutside is off.
    /// </summary>
    public class uiDialogFrame : MonoBehaviour
    {
        public RectTransform content;
        public Text lblTitle;
        public Button btnClose;
        public Button overlay;
        public bool closeOutside = true;

        public string title
        {
            get { return lblTitle.text; }
            set { lblTitle.text = value; }
        }
    }
}
