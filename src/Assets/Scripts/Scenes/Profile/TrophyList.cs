/*
 * Lists trophies as tappable rows: TrophyList wires each bound row's button to its selection
 * event, and each row fills its image and texts from a TrophyData. The Image, Title and
 * Description of a TrophyData are looked up again from its Type and Level on every read.
 */
using static Assets.Scripts.API.Logics.AchievementLogics;
using Assets.Scripts.Scenes.Shared.Lists;
using Assets.Scripts.Unity;
using static Assets.Scripts.Globals;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Scenes.Profile
{
    public class TrophyList : ListBase<TrophyListItem, TrophyData>
    {
        protected override void OnItemBinded(TrophyListItem item)
        {
            this.OnClick(item.btnTrophy, () => OnItemSelected(item), null, true);
        }
    }

    public class TrophyData
    {
        public TrophyLevels Level;
        public TrophyTypes Type;
        public bool isActive;

        public Sprite Image
        {
            // Level is cast to byte for the lookup, so the image index follows the enum's numeric
            // value.
            get { return Resource.GetTrophyImage(Type, (byte) Level); }
        }

        public string Title
        {
            get { return GetLevelTitle(Type, Level); }
        }

        public string Description
        {
            get { return GetLevelDescription(Type, Level); }
        }
    }

    public class TrophyListItem : ListItemBase<TrophyData>
    {
        public Image imgTrophy;
        public Text lblTitle;
        public Text lblDescription;
        public Button btnTrophy;

        public override void Bind(TrophyData data, int index)
        {
            imgTrophy.sprite = data.Image;
            imgTrophy.SetNativeSize();

            lblTitle.text = data.Title;
            lblDescription.text = data.Description;
        }
    }
}
