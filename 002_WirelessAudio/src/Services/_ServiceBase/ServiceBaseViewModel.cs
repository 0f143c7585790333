/*
 * Base view model for a music service. It holds the service's identity, its active,
 * temporary-active, busy and sign-in state, and the currently selected menu item. Requests go to
 * the speaker communicator's queue. Callbacks are registered under keys prefixed with the service
 * name, except for three shared keys, so each service's responses reach only its own handlers.
 * Derived classes supply the service name and fields, plus the sign-in and activate commands.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Controllers.Communicators.UicCpm;
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.Services._ServiceBase.MenuItems;

namespace WirelessAudio.Services._ServiceBase
{
	public abstract class ServiceBaseViewModel : ViewModelBase, IServiceBase, ILoadableBase
	{
		protected readonly ISpeakerCommunicator communicator;

		private String _activateRequest = String.Empty;

		protected String _serviceName = String.Empty;
		protected String _serviceTitle = String.Empty;
		protected String _defaultServiceIcon = String.Empty;
		protected String _serviceIcon = String.Empty;
		private bool _mypcNearbyDev = false;

		private bool _isActive;
		private bool _isDefault;
		private bool _isTemporaryActive = false;
		private int _serviceID;
		private int _index;

		protected bool _isBusy;
		protected bool _isSignIn;

		private BaseMenuItem _currentServiceItem;

		#region ctor
		
		protected ServiceBaseViewModel(ISpeakerCommunicator communicator, int serviceId = 0, bool isDefault = false)
		{
			this.communicator = communicator;
			_serviceID = serviceId;
			_isDefault = isDefault;

		}
		#endregion

		#region IServiceBase

		/// <summary>
		/// The request is only queued here; any reply arrives later through a callback registered
		/// with RegisterCallBack.
		/// </summary>
		public void SendRequest(String request, ActionPriority priority = ActionPriority.Normal, bool filterSameRequests = false)
		{
			communicator.RequestsQueueManager.EnqueueRequest(request, priority, filterSameRequests);
		}

		public void RegisterCallBack(String key, ICommand command)
		{
			// "GlobalSearch", "Browse" and "UniversalSearchMusicList" are registered unprefixed,
			// so they are shared across services. Any other key becomes _serviceName + key; for
			// example, "FavoriteRemoved" becomes the service name followed by "FavoriteRemoved".
			switch (key)
			{
				case ("GlobalSearch"):
				case ("Browse"):
				case ("UniversalSearchMusicList"):
					communicator.Register(key, command);
					break;
				default:
					communicator.Register(_serviceName + key, command);
					break;
			}
		}

		public void UnRegisterCallBack(String key)
		{
			// This must follow the same prefix rule as RegisterCallBack, or the key would not
			// match the one that was registered.
			switch (key)
			{
				case ("GlobalSearch"):
				case ("Browse"):
				case ("UniversalSearchMusicList"):
					communicator.UnRegister(key);
					break;
				default:
					communicator.UnRegister(_serviceName + key);
					break;
			}
		}
		#endregion
		
		#region Public Properties

		public bool MypcNearByDev
		{
			get
			{
				return _mypcNearbyDev;
			}
			set
			{
				_mypcNearbyDev = value;
			}
		}
		public bool HasQueueList
		{
			get
			{
				bool hasQeueList = false;
				// A nearby MyPC device always has a queue list. Otherwise the answer depends on a
				// fixed set of service names, compared in lower case so that capitalisation does
				// not matter.
				if (MypcNearByDev)
				{
					hasQeueList = true;
				}
				else 
				{
					switch (_serviceName.ToLower())
					{
						case ("amazon"):
						case ("bugsmusic"):
						case ("deezer"):
						case ("murfie"):
						case ("qobuz"):
						case ("rhapsody"):
						case ("tidal hifi"):
						case ("7digital"):
						case ("melon"):
							hasQeueList = true;
							break;
						default:
							hasQeueList = false;
							break;
					}
				}
				return hasQeueList;
			}
		}
		public bool IsActive
		{
			get { return _isActive; }
			set
			{
				_isActive = value;
				OnPropertyChanged("IsActive");
                // IsSignIn is notified too, because bindings may depend on both values together.
                OnPropertyChanged("IsSignIn");
				// Deactivating also clears temporary activation, so a service never stays
				// temporary-active while inactive.
				if (!_isActive) IsTemporaryActive = false;
				// Requery is invoked on the dispatcher so that commands whose availability depends
				// on IsActive are re-evaluated. The null check covers running without a WPF
				// application.
				if (Application.Current != null) 
					Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Send, (Action)CommandManager.InvalidateRequerySuggested);	//invalidate services menu command
			}
		}
		public bool IsDefault
		{
			get { return _isDefault; }
		}
		public bool IsTemporaryActive
		{
			get { return _isTemporaryActive; }
			set { _isTemporaryActive = value; OnPropertyChanged("IsTemporaryActive"); }
		}
		public int ServiceID
		{
			get { return _serviceID; }
		}
		public int Index
		{
			get { return _index; }
			set { _index = value; OnPropertyChanged("Index"); }
		}
		public String ServiceName
		{
			get { return _serviceName; }
		}
		public String ServiceTitle
		{
			get { return _serviceTitle; }
		}
		public String DefaultServiceIcon
		{
			get { return _defaultServiceIcon; }
		}
		public String ServiceIcon
		{
			get { return _serviceIcon; }
		}

		public bool IsBusy
		{
			get { return _isBusy; }
			set { _isBusy = value; OnPropertyChanged("IsBusy"); }
		}
		public virtual bool IsSignIn
		{
			get { return _isSignIn; }
			set { _isSignIn = value; OnPropertyChanged("IsSignIn"); }
		}
		public BaseMenuItem CurrentServiceItem
		{
			get { return _currentServiceItem; }
			set
			{
				// Null and reassigning the same item are ignored, so Activate runs only when the
				// selection really changes.
				if (value != null && _currentServiceItem != value)
				{
					_currentServiceItem = value;
					_currentServiceItem.Activate();
					OnPropertyChanged("CurrentServiceItem");
				}
			}
		}
		public ISpeakerResponseEventProvider ResponseEventProvider
		{
			get { return communicator.SpeakerResponseEventProvider; }
		}
		#endregion

		#region Commands

		protected ICommand _serviceSignInCommand;
		protected ICommand _serviceTempActivateCommand;
		/// <summary>
		/// The base class leaves this null; derived classes assign _serviceSignInCommand.
		/// </summary>
		public virtual ICommand ServiceSignInCommand
		{
			get { return _serviceSignInCommand; }
		}
		public virtual ICommand ServiceTempActivateCommand
		{
			get
			{
				return _serviceTempActivateCommand ??
					   (_serviceTempActivateCommand = new RelayCommand(p =>
						   {
							   // The flag is set before activation so the activate logic can see
							   // that the activation is temporary. ActivateCommand must be set by
							   // a derived class, otherwise this call throws.
							   IsTemporaryActive = true;
							   ActivateCommand.Execute(null);
						   }));
			}
		}

		protected ICommand _activateCommand;
		public virtual ICommand ActivateCommand 
		{
			get { return _activateCommand; }
		}
		#endregion
	}
}
