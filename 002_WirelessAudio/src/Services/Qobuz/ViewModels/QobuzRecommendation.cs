/*
 * The "Recommendation" menu of Qobuz: its lists are built as those of the "Purchases" menu.
 */
using WirelessAudio.Services._ServiceBase;

namespace WirelessAudio.Services.Qobuz.ViewModels
{
    public class QobuzRecommendation : QobuzPurchases
    {
        public QobuzRecommendation(IServiceBase service, int id, string name)
            : base(service, id, name)
        {
        }
    }
}
