/*
 * A source with no communicator, id 0 and not default, whose only setting is its name from Common.
 */
using WirelessAudio.Resources;
using WirelessAudio.Services._ServiceBase;

namespace WirelessAudio.Services._ChiefViewModels
{
	public class DummySourceViewModel : ServiceBaseViewModel
	{
		public DummySourceViewModel()
			: base(null, 0, false)
		{
			_serviceName = Common.COM_LFD_TXT_PRIMARY_SOURCE_ALL;
		}
	}
}
