/*
 * A news title row that fits its text to the container after binding. Selecting or deselecting
 * swaps the toggle state and switches the text between the resource's highlight and normal colors.
 */
using Assets.Scripts.Forms;
using Assets.Scripts.Scenes.Shared.SimpleList;
using UnityEngine.UI;

namespace Assets.Scripts.Scenes.MainHall
{
    public class DailyNewsItem : ListItemBaseGeneric<DailyNews>
    {
        public uiToggle states;
        public Text lblContent;
        public uiFitTextContainer textFit;

        protected override void BindDataGeneric(DailyNews data, int index)
        {
            lblContent.text = data.Title;
            textFit.Fit();
        }

        public override void Select()
        {
            states.On();
            lblContent.color = Globals.Resource.colors.highlightText;
        }

        public override void Deselect()
        {
            states.Off();
            lblContent.color = Globals.Resource.colors.normalText;
        }
    }
}
