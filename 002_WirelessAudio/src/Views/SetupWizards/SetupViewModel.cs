/*
 * Drives the setup window's header from wizard navigation. Each time the navigation service
 * reports a slide, that slide's title info is copied into bindable title, visibility and
 * progress-circle properties. The handler is attached in the constructor and must be removed
 * through Dispose; otherwise the navigation service keeps this instance referenced and keeps
 * updating it. The connection type is read straight from ConnectionModel.
 */
namespace WirelessAudio.Views.SetupWizards {
    using WirelessAudio.PrimitivesMVVM;
    using System.Windows.Input;
    using System.Windows;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System;
    using WirelessAudio.Views.SetupWizards.Interfaces;

    public class SetupViewModel: ViewModelBase, IDisposable {

        private readonly INavigationService _navigationService;
        private readonly ConnectionModel _model;
        private readonly IWizardLauncher _launcher;
        /// <summary>
        /// This is an empty string, not null, until the first slide sets it.
        /// </summary>
        private string _titleFirstPart = "";
        private int _slideProgressIndex;
        private Visibility _slideProgressVisibility;
        private Visibility _titleSecondPartVisibility;
        private ObservableCollection<int> _slideProgressItems;

        public SetupViewModel(INavigationService navigationService, ConnectionModel model, IWizardLauncher launcher) {
            _model = model;
            _navigationService = navigationService;
            _navigationService.OnNavigated += OnNavigated;
            _launcher = launcher;
        }

        /// <summary>
        /// For example, a slide with IndexOfSelectedCircle 2 and 4 circles gives items {1,2,3,4},
        /// index 2 and a visible circle row. An index of -1 collapses the row whatever the circle
        /// count.
        /// </summary>
        void OnNavigated(object sender, WizardNavigationEventArgs e) {
            ISlideTitleInfo si = e.WizardNavigateRequest;
            TitleFirstPart = si.SectionTitle;
            TitleSecondPartVisibility = (si.ShowSecondaryTitle) ? Visibility.Visible : Visibility.Collapsed;
            SlideProgressIndex = si.IndexOfSelectedCircle;
            SlideProgressVisibility = (si.IndexOfSelectedCircle > -1) ? Visibility.Visible : Visibility.Collapsed;
            SlideProgressItems = new ObservableCollection<int>(Enumerable.Range(1, si.NumberOfCirclesInProgressbar).ToArray());
            // CurrentConnectionType has no setter of its own, so its change is announced here
            // after every slide.
            OnPropertyChanged("CurrentConnectionType");
        }

       
        public ICommand CloseCommand => _launcher.CloseCommand;

        public string TitleFirstPart {
            get { return _titleFirstPart; }
            set {
                _titleFirstPart = value;
                OnPropertyChanged("TitleFirstPart");
            }
        }

        public Visibility TitleSecondPartVisibility {
            get { return _titleSecondPartVisibility; }
            set {
                _titleSecondPartVisibility = value;
                OnPropertyChanged("TitleSecondPartVisibility");
            }
        }

        public Models.Enums.EConnectionType CurrentConnectionType {
            get { return _model.ConnectionType; }
        }

        public int SlideProgressIndex {
            get { return _slideProgressIndex; }
            set {
                _slideProgressIndex = value;
                OnPropertyChanged("SlideProgressIndex");
                OnPropertyChanged("IndexInsideCircle");
            }
        }

        /// <summary>
        /// One-based number for display: index 0 shows 1, and -1 shows 0.
        /// </summary>
        public int IndexInsideCircle => _slideProgressIndex + 1;


        public Visibility SlideProgressVisibility {
            get { return _slideProgressVisibility; }
            set {
                _slideProgressVisibility = value;
                OnPropertyChanged("SlideProgressVisibility");
            }
        }

        public ObservableCollection<int> SlideProgressItems {
            // Returns an empty collection instead of null before the first navigation. OnNavigated
            // replaces the whole collection rather than editing it.
            get { return _slideProgressItems ?? (_slideProgressItems = new ObservableCollection<int>()); }
            set {
                _slideProgressItems = value;
                OnPropertyChanged("SlideProgressItems");
            }
        }

        public void Dispose() {
            _navigationService.OnNavigated -= OnNavigated;
        }
    }
}
