/*
 * Drives wizard navigation: for a requested SlideTypes value it gets a view model and a page from
 * two resolvers, binds them together and pushes the page into a WPF NavigationService. It also
 * listens to that service's Navigated event and re-raises it as OnNavigated with the slide's title
 * information. The view model of the page being left is disposed before each new navigation and
 * again on Dispose. Dispose also detaches the Navigated handler, so the service must be disposed
 * when the wizard closes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using WirelessAudio.Helpers.DispatcherWrapper;
using MVVM.Base;
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.Views.SetupWizards.Interfaces;
using WirelessAudio.Views.SetupWizards.SingleSpeakerSetup;
using WirelessAudio.Helpers;
using WirelessAudio.Models.Enums;
using WirelessAudio.Models;
using WirelessAudio.Resources;

namespace WirelessAudio.Views.SetupWizards.Patterns
{
    public class WizardNavigationService : INavigationService, IDisposable
    {
        private NavigationService _navigationService;
        private ICommand _commandNavigate;
        public event EventHandler<WizardNavigationEventArgs> OnNavigated;
        private readonly IViewModelsResolver _viewModelResolver;
        private readonly IViewResolver _viewResolver;
        private SlideTypes _firstSlide;
        public WizardNavigationService(ISocketService socketService,
            IWizardLauncher launcher,
            NavigationService navigationService,ViewModelBase model,SlideTypes firstSlide)
        {
            _firstSlide = firstSlide;
            _navigationService = navigationService;
            // Subscribed here and removed in Dispose; until then the NavigationService keeps this
            // object reachable through the handler.
            _navigationService.Navigated += Navigated;
            _viewResolver = new PagesResolver();
            _viewModelResolver = new PageViewModelsResolver(socketService,
                launcher, this,model);
        }

        private void Navigated(object sender, NavigationEventArgs e)
        {
            var reaction = OnNavigated;
            if (reaction != null)
            {
                // Pages that implement ISlideTitleInfo, such as WPSInstructionsSlide, are passed
                // through as their own title info. Content that is neither that nor a Page reaches
                // handlers with a null navigation model.
                var navigationModel = e.Content as ISlideTitleInfo;

                // There are some cases that we directly implement our pages and we dont have access to the navigationMode
                // So in this case if the current page title is a string we convert it to a navigationMode
                if (navigationModel == null)
                {
                    var page = e.Content as Page;
                    if (page != null)
                    {
                        navigationModel = new SlideTitleInfo
                        {
                            SectionTitle = page.Title
                        };
                    }
                }
                reaction(e.Content, new WizardNavigationEventArgs(navigationModel));
            }
        }

        public void Navigate(SlideTypes uri, object args)
        {
            DispatcherWrapper.STASyncInvoke(new Action(() =>
            {
                DisposePreviousView();

                var viewModel = _viewModelResolver.GetViewModelInstance(uri, args);
                var view = _viewResolver.GetViewInstance(uri);
                if (view == null)
                {
                    return;
                }
                if (view is WifiAudioSelectSetupPage1 || view is WifiAudioSelectSetupPage3)
                {
                    // Shows a notice toast with an Ok action and a 10000 argument; the call does
                    // not stop the page from being attached and shown afterwards.
                    PopUpFactory.CreateToastMessagePopUp(new PopUpModel(Common.Base_NOTICE, Common.RSeries_AddSpeaker_Notice),
                                                         EPopUpActions.Ok, null, 10000);
                }
                // DataContext is set before Navigate so the page's bindings resolve against its
                // view model when it is shown.
                view.DataContext = viewModel;
                // The SlideTypes key is passed as WPF navigation state, which WPF exposes to
                // Navigated handlers as NavigationEventArgs.ExtraData.
                _navigationService.Navigate(view, uri);
            }));
        }

        private void DisposePreviousView()
        {
            var previousView = _navigationService.Content as FrameworkElement;
            if (previousView == null)
            {
                return;
            }

            // Only the view model is disposed, not the page; view models that do not implement
            // IDisposable are left as they are.
            var disposableViewModel = previousView.DataContext as IDisposable;
            if(disposableViewModel != null)
            {
                disposableViewModel.Dispose();
                disposableViewModel = null;
            }
        }

        public ICommand CommandNavigate
        {
            get
            {
                return _commandNavigate ?? (_commandNavigate = new Command(e => Navigate((SlideTypes)e, null), OnNavigateCanExecute));
            }
        }

        private bool OnNavigateCanExecute(object obj)
        {
            // Requires the boxed argument's exact type to be SlideTypes, so an int or string
            // command parameter disables the command instead of failing in the cast inside
            // Navigate.
            return obj != null && obj.GetType() == typeof(SlideTypes);
        }

        public void Dispose()
        {
            _navigationService.Navigated -= Navigated;
            DisposePreviousView();
        }
    }
}
