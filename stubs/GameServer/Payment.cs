// Stand-in for the Kỳ Vương game server: payments. The carriers' card gateway, their SMS service and the app
// stores are not here: the content-provider answer names the SMS packs, and every payment answers unpaid (a
// scratch card is refused, an in-app receipt is not verified).
using Assets.Scripts.API;
using Assets.Scripts.API.Enums;

namespace KyVuong.GameServer
{
    public partial class Server
    {
        void PaymentHandlers()
        {
            // the SMS packs (short codes, the message to send, the price and coins of each) and no carrier down
            On(ApiEventTypes.GET_CONTENT_PROVIDER_REQUEST, (s, p) => s.Send(ApiEventTypes.GET_CONTENT_PROVIDER_RESULT,
                "8785", "8685", "KV NAP " + s.Account.Name, (byte)0, (byte)0, 0, 15000, 15000, 10000, 10000));

            On(ApiEventTypes.EXECUTE_SCRATCHCARD_REQ, (s, p) => s.Send(ApiEventTypes.EXECUTE_SCRATCHCARD_FAILURE));

            // a receipt no store has verified: no coins (a negative amount)
            On(ApiEventTypes.VERIFY_GOOGLE_IAP, (s, p) => s.Send(ApiEventTypes.VERIFY_GOOGLE_IAP, -1));
        }
    }
}
