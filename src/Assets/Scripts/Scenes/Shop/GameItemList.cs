/*
 * In read-only mode, hides each row's ownership toggle and skips the base OnItemBinded step
 * entirely.
 */
using Assets.Scripts.API.ServerData;
using Assets.Scripts.Scenes.Shared.Lists;

namespace Assets.Scripts.Scenes.Shop
{
    public class GameItemList: ListBase<GameItemListItem, ShoppingItemInfoData>
    {
        public bool IsReadOnly;
        protected override void OnItemBinded(GameItemListItem item)
        {
            if (IsReadOnly)
                item.tglStatus.gameObject.SetActive(false);
            else
                base.OnItemBinded(item);
        }
    }
}
