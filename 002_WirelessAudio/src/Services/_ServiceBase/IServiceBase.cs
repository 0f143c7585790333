/*
 * Service contract. It sends string requests, maps string keys to ICommand callbacks, and exposes
 * identity, sign-in, index and queue properties plus sign-in and activate commands. IsBusy comes
 * from ILoadableBase.
 */
using System.Windows.Input;
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Services._ServiceBase.MenuItems;

namespace WirelessAudio.Services._ServiceBase
{
	public interface IServiceBase : ILoadableBase
	{
		#region Methods

		/// <summary>
		/// The defaults, Normal priority and no filtering of repeated requests, are compiled into
		/// each call site.
		/// </summary>
		void SendRequest(string request, ActionPriority priority = ActionPriority.Normal, bool filterSameRequests = false);
		/// <summary>
		/// RegisterCallBack and UnRegisterCallBack are paired by the same key string.
		/// </summary>
		void RegisterCallBack(string key, ICommand command);
		void UnRegisterCallBack(string key);

		#endregion

		#region Properties

		bool IsDefault { get; }
		bool IsSignIn { get; set; }
		bool IsTemporaryActive { get; }
		string ServiceName { get; }
		string ServiceTitle { get; }
		string ServiceIcon { get; }
		int Index { get; set; }
		bool MypcNearByDev { get; set; }
		bool HasQueueList { get; }

		BaseMenuItem CurrentServiceItem { get; set; }

		#endregion

		#region Commands
		ICommand ServiceSignInCommand { get; }
		ICommand ActivateCommand { get; }
		#endregion	
	}
}
