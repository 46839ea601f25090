/*
 * List of purchase packs on top of ListBase.
 */
using Assets.Scripts.Scenes.Shared.Lists;
using Assets.Scripts.Unity;
using UnityEngine;

namespace Assets.Scripts.Scenes.Payment
{
    public class IAPList : ListBase<IAPListItem, IAPData>
    {
        /// <summary>
        /// Wires each bound item's select button to report that item through ListBase's
        /// OnItemSelected.
        /// </summary>
        protected override void OnItemBinded(IAPListItem item)
        {
            this.OnClick(item.btnSelect, item, base.OnItemSelected);
        }
    }
}
