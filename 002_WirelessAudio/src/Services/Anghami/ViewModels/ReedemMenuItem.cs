/*
 * The "Redeem" menu of Anghami: the user types a promotion code and sends it to the service
 * ("Promotions"); AnghamiSourceViewModel handles the reply.
 */
using System.Windows.Input;
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.Services._ServiceBase;
using WirelessAudio.Services._ServiceBase.MenuItems;

namespace WirelessAudio.Services.Anghami.ViewModels
{
    public class ReedemMenuItem : BaseMenuItem
    {
        private string _code = string.Empty;
        private ICommand _redeemCommand;

        public ReedemMenuItem(IServiceBase service, int id, string name)
            : base(service, id, name)
        {
        }

        public string Code
        {
            get { return _code; }
            set
            {
                _code = value;
                OnPropertyChanged("Code");
            }
        }

        public ICommand RedeemCommand
        {
            get
            {
                return _redeemCommand ?? (_redeemCommand = new RelayCommand(
                    p => _service.SendRequest(CPMRequestFactory.Get("Promotions", Code)),
                    p => !string.IsNullOrEmpty(Code)));
            }
        }
    }
}
