/*
 * Presents a store service as a speaker source, first through a sign-in flow and then through a
 * menu of sub-services. Activating the source starts a sign-in through the sign-in view model.
 * That view model's events then set the busy flag, set IsSignIn or show a sign-in view in
 * AmazonControl. Setting IsSignIn to true while the source is active clears the service list and
 * queues a sub-menu request on the speaker's request queue. The reply comes back through the
 * "SubMenu" callback, which builds the service view once. Dispose undoes every subscription and
 * registration and disposes both child view models.
 */
namespace WirelessAudio.Services._ChiefViewModels
{
    using MVVM.Base;
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using System.Xml.Linq;
    using WirelessAudio.Controllers.Communicators;
    using WirelessAudio.PrimitivesMVVM;
    using WirelessAudio.Services._ChiefViews;
    using WirelessAudio.Services._ServiceBase;
    using WirelessAudio.Services.Amazon;
    using WirelessAudio.Services.Amazon.ViewModels;
    using WirelessAudio.Services.Amazon.Views;
    using WirelessAudio.Services.Amazon.Types;

    # region Amazon

    /// <summary>
    /// The Amazon service model.
    /// </summary>
    public class AmazonSourceViewModel : ServiceBaseViewModel, IDisposable
    {
        # region Data-members

        /// <summary>
        /// The Amazon SignIn view model.
        /// </summary>
        private AmazonSignInViewModel _amazonSignInViewModel;

        /// <summary>
        /// The Amazon service view model.
        /// </summary>
        private AmazonServiceViewModel _amazonServiceViewModel;

        /// <summary>
        /// The Amazon control.
        /// </summary>
        private FrameworkElement _amazonControl;

        #endregion


        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="AmazonSourceViewModel"/> class.
        /// </summary>
        public AmazonSourceViewModel(ISpeakerCommunicator communicator, bool isDefault)
            :
            base(communicator, 0, isDefault)
        {
            // These base-class fields give the source its name, its visible title and its icon
            // path; OnServiceChanged compares the service name against the name of the selected
            // service.
            this._serviceName = "Amazon";
            this._serviceTitle = WirelessAudio.Resources.Common.Title_Amazon;
            this._serviceIcon = "/Resources/Images/icon_s_service_amazon.png";

            // Callbacks named "SubMenu" are routed to OnSubMenuEvent; Dispose removes the
            // registration by the same name, so the two strings must stay identical.
            this.RegisterCallBack("SubMenu", new STARelayCommand(this.OnSubMenuEvent));

            // Keeps IsActive in step with the selected service; Dispose removes this handler.
            this.communicator.ServiceChanged += this.OnServiceChanged;

            // The sign-in view model shares the same communicator; its three events are the only path by
            // which sign-in results reach this class.
            this._amazonSignInViewModel = new AmazonSignInViewModel(this.communicator);
            this._amazonSignInViewModel.OnPopupClosedEvent += this.OnPopupClosedEvent;
            this._amazonSignInViewModel.OnSignedInEvent += this.OnSignedInEvent;
            this._amazonSignInViewModel.OnSignedInErrorEvent += this.OnSignedInErrorEvent;

            // Holds the sub-service list that OnSubMenuEvent fills and that the IsSignIn setter
            // clears.
            this._amazonServiceViewModel = new AmazonServiceViewModel(this.communicator);
        }


        #endregion

        #region Public Properties

        /// <summary>
        /// Gets a value indicating whether [has queue list].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [has queue list]; otherwise, <c>false</c>.
        /// </value>
        public bool HasQueueList
        {
            get
            {
                // Always true for this source.
                return true;
            }
        }

        #endregion

        # region Public Methods

        /// <summary>
        /// The dispose.
        /// </summary>
        public void Dispose()
        {
            // Handlers are detached before the child view models are disposed, so no event can run
            // against a child that has already been disposed.
            if (this.communicator != null)
            {
                this.communicator.ServiceChanged -= this.OnServiceChanged;                

                this.UnRegisterCallBack("SubMenu");
            }

            if (this._amazonSignInViewModel != null)
            {
                this._amazonSignInViewModel.OnPopupClosedEvent -= this.OnPopupClosedEvent;
                this._amazonSignInViewModel.OnSignedInEvent -= this.OnSignedInEvent;
                this._amazonSignInViewModel.OnSignedInErrorEvent -= this.OnSignedInErrorEvent;

                // Nulling the fields after disposal makes a later Dispose skip these blocks.
                this._amazonSignInViewModel.Dispose();
                this._amazonSignInViewModel = null;
            }

            if (this._amazonServiceViewModel != null)
            {
                this._amazonServiceViewModel.Dispose();
                this._amazonServiceViewModel = null;
            }
        }

        # endregion

        # region Commands Logic

        /// <summary>
        /// The activate command execute.
        /// </summary>
        /// <param name="parameter">
        /// the parameter.
        /// </param>
        private void ActivateCommandExecute(object parameter)
        {
            // The parameter must be a SignInType: the cast throws otherwise. Both commands below
            // always pass one.
            SignInType type = (SignInType)parameter;

            // A control sign-in shows the busy state and clears the current view, so that a stale
            // view is not shown while signing in. A popup sign-in leaves both unchanged.
            if (type == SignInType.Control)
            {
                IsBusy = true;
                this.AmazonControl = null;
            }

            this._amazonSignInViewModel.TrySignIn(type);
        }

        # endregion

        # region Event Handlers

        /// <summary>
        /// Occurs when [service changed].
        /// </summary>
        /// <param name="p">the param.</param>
        private void OnServiceChanged(string p)
        {
            // An exact, case-sensitive match; selecting any other service name sets IsActive to
            // false.
            this.IsActive = this.ServiceName == p;
        }

        /// <summary>
        /// The raise event.
        /// </summary>
        /// <param name="parameter">
        /// the parameter.
        /// </param>
        private void OnSubMenuEvent(object parameter)
        {
            // A null parameter or one that is not an XElement is ignored.
            XElement x = parameter as XElement;

            if (x != null)
            {
                if (this.IsSignIn)
                {
                    // The view is built only when the list is empty, so a repeated reply neither
                    // rebuilds the view nor duplicates entries. The IsSignIn setter empties the
                    // list before each request, which lets a new sign-in rebuild it.
                    if (this._amazonServiceViewModel.Services.Count == 0)
                    {
                        AmazonControl = new AmazonServiceView();
                        AmazonControl.DataContext = this._amazonServiceViewModel;

                        // Descendants collects submenuitem elements at any depth, in document
                        // order.
                        var submenu = from obj in x.Descendants("submenuitem")
                                      select obj;

                        this._amazonServiceViewModel.SetServices(submenu);
                    }
                }
            }
        }

        /// <summary>
        /// Occurs when [signed in event].
        /// </summary>
        private void OnSignedInEvent()
        {
            IsBusy = false;
            // Going through the setter, rather than the field, is what triggers the sub-menu
            // request when the source is active.
            this.IsSignIn = true;
        }

        /// <summary>
        /// Occurs when [signed in error event].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="error">The error.</param>
        private void OnSignedInErrorEvent(object sender, string error)
        {
            IsBusy = false;
            this.IsSignIn = false;

            // On failure, a sign-in view is shown inline and bound to the object that raised the
            // event, so the user can try again.
            this.AmazonControl = new AmazonSignInView();
            this.AmazonControl.DataContext = sender;
        }

        /// <summary>
        /// Occurs when [popup closed event].
        /// </summary>
        /// <param name="sender">The sender.</param>
        private void OnPopupClosedEvent(object sender)
        {
            // A popup closed without signing in falls back to the inline sign-in view; after a
            // successful sign-in the current view is kept.
            if (!this.IsSignIn)
            {
                this.AmazonControl = new AmazonSignInView();
                this.AmazonControl.DataContext = sender;
            }
        }

        # endregion

        #region Properties

        /// <summary>
        /// Gets the activate command.
        /// </summary>
        public override ICommand ActivateCommand
        {
            get
            {
                // Created once and cached. It can execute only while the source is inactive, so
                // activating an already active source does nothing.
                return _activateCommand ?? (_activateCommand = new RelayCommand(
                    p => ActivateCommandExecute(SignInType.Control), e => !IsActive));
            }
        }

        /// <summary>
        /// Gets the service sign-in command.
        /// </summary>
        public override ICommand ServiceSignInCommand
        {
            get
            {
                // Always executable. It uses the popup sign-in, which neither sets busy nor clears
                // the current view.
                return _serviceSignInCommand ?? (_serviceSignInCommand = new RelayCommand(
                    p => ActivateCommandExecute(SignInType.Popup), e => true));
            }
        }

        /// <summary>
        /// Gets or sets the amazon control.
        /// </summary>
        public FrameworkElement AmazonControl
        {
            get
            {
                return this._amazonControl;
            }

            set
            {
                this._amazonControl = value;
                // Notifies the view so that it swaps in the new control.
                OnPropertyChanged("AmazonControl");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [is sign in].
        /// </summary>
        public override bool IsSignIn
        {
            get
            {
                return _isSignIn;
            }
            set
            {
                this._isSignIn = value;
                // Setting true while active, even if the value was already true, clears the list
                // and queues a new request. While inactive, nothing is requested.
                if (this.IsActive && this.IsSignIn)
                {
                    this._amazonServiceViewModel.Services.Clear();
                    this.communicator.RequestsQueueManager.EnqueueRequest(
                        RequestsFactoryAmazon.GetCpSubmenu(),
                        ActionPriority.Normal,
                        false);
                }

                OnPropertyChanged("IsSignIn");
            }
        }
        #endregion
    }

    # endregion
}
