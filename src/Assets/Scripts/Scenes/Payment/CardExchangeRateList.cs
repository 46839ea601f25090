/*
 * Binds ExchangeRateData rows to CardExchangeRateListItem through ListBase and adds nothing of its
 * own.
 */
using Assets.Scripts.API.ServerData;
using Assets.Scripts.Scenes.Shared.Lists;

namespace Assets.Scripts.Scenes.Payment
{
    public class CardExchangeRateList : ListBase<CardExchangeRateListItem, ExchangeRateData>
    {
    }

}
