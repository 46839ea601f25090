/*
 * Shows one card rate row: the card's face value and the amount it exchanges for, both formatted
 * with ToFullCoinString. The text comes only from the data, not the row index.
 */
using Assets.Scripts.Common.Extensions;
using Assets.Scripts.Scenes.Shared.Lists;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Scenes.Payment
{
    public class CardExchangeRateListItem : ListItemBase<ExchangeRateData>
    {
        public Text lblValue;
        public Text lblRate;

        public override void Bind(ExchangeRateData data, int index)
        {
            lblValue.text = string.Format("Thẻ {0}", data.Value.ToFullCoinString());
            lblRate.text = string.Format("{0} lượng", data.Exchanged.ToFullCoinString());
        }
    }
}
