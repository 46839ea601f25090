/*
 * Avatar shop list that keeps at most one item checkmarked: setting SelectedItem clears the
 * previous item's checkmark and sets the new one's, and null clears the selection. In read-only
 * mode each bound item's buy button is hidden before the base binding step runs.
 */
using Assets.Scripts.API.ServerData;
using Assets.Scripts.Scenes.Shared.Lists;

namespace Assets.Scripts.Scenes.Shop
{
    public class AvatarList : ListBase<AvatarListItem, ShoppingItemInfoData>
    {
        private AvatarListItem selectedItem;
        public AvatarListItem SelectedItem { get
        {
            return selectedItem;
        }
            set
            {
                if (selectedItem != null)
                    selectedItem.objCheckmarked.SetActive(false);
                selectedItem = value;
                if (selectedItem != null)
                    selectedItem.objCheckmarked.SetActive(true);
            } }

        public bool IsReadOnly;
        protected override void OnItemBinded(AvatarListItem item)
        {
            if (IsReadOnly)
                item.btnBuy.SetActive(false);
            base.OnItemBinded(item);
        }
    }
}
