/*
 * Runs a timed network search for a newly added speaker and reports success or failure. Starting
 * the scan shows a transparent overlay, starts UPnP discovery in a lazily created core object and
 * runs a background worker that counts a progress value up. If the worker finishes without being
 * cancelled, a separate STA thread waits longer, reads the discovered devices and looks for one
 * whose MAC is unknown or equals the static added-speaker key. The result goes to SuccessAction or
 * FailedAction, which subclasses may override and which run on that background thread.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using MVVM.Base;
using WirelessAudio.Helpers;
using WirelessAudio.Models.Enums;
using WirelessAudio.PrimitivesMVVM;
using System.Windows.Controls;
using WirelessAudio.Views.SetupWizards.Setup;
using AppCoreSpace;
using WirelessAudio.ViewModels;
using System.Windows.Threading;
using WirelessAudio.Resources;
using WirelessAudio.Models;
using WirelessAudio.Devices;

namespace WirelessAudio.Views.SetupWizards
{
    public class BaseSearchViewModel : BaseSlideViewModel, IDisposable
    {
        /// <summary>
        /// Guards the calls that read the device list and copy the speaker list from the search
        /// thread.
        /// </summary>
        private object _lock = new object();
      
        #region Constructor(s)
        public BaseSearchViewModel(ViewModelBase connectionModel, INavigationService navigationService,
            SlideTypes success, SlideTypes fail)
            : base(connectionModel, navigationService)
        {
            _success = success;
            _fail = fail;
        }

        public BaseSearchViewModel(ViewModelBase connectionModel, INavigationService navigationService,
           SlideTypes success)
            : base(connectionModel, navigationService)
        {
            _success = success;
        }

        /// <summary>
        /// Leaves the success and failure slides at the enum's default value, which the base
        /// SuccessAction and FailedAction would navigate to; the add-speaker search overrides both.
        /// </summary>
        protected BaseSearchViewModel(ViewModelBase connectionModel, INavigationService navigationService)
           : base(connectionModel, navigationService)
        {
        }

        #endregion

        private AppCore _appCore;
        private AppCore AppCore
        {
            get
            {
                // Created on first use with a fresh random client ID, so each view model instance
                // has its own core object; the first use is the scan command on the UI thread.
                return _appCore ?? (_appCore = new AppCore(new AppCoreInfo
                {
                    ClientUUID = System.Guid.NewGuid().ToString(),
                    ClientArea = "AREA_US",
                    ClientName = "Wireless Audio",
                    ClientVersion = "1.0"
                }));
            }
        }

        private SlideTypes _success;
        private SlideTypes _fail;

        #region COMMAND PROPERTIES

        /// <summary>
        /// Holds 0 to 100, set from the worker's progress events.
        /// </summary>
        private int _currentProgress;
        public int CurrentProgress
        {
            get { return _currentProgress; }
            set
            {
                _currentProgress = value;
                OnPropertyChanged("CurrentProgress");
            }
        }
        private bool _isConnectVisible;
        public bool IsConnectVisibile
        {
            get
            {
                return _isConnectVisible;
            }
            set
            {
                _isConnectVisible = value;
                OnPropertyChanged("IsConnectVisibile");
            }
        }

        private ICommand _commandStartScan;
        /// <summary>
        /// Command property for starting the speaker scan
        /// </summary>
        public ICommand CommandStartScan
        {
            // CanExecute always returns true; each execution builds a new worker and stores it in
            // _worker.
            get { return _commandStartScan ?? (_commandStartScan = new Command(OnExecuteCommandNextSlide, CanExecuteCommandNextSlide)); }
        }

        private bool CanExecuteCommandNextSlide(object obj)
        {          
            return true;
        }

        private BackgroundWorker _worker;

        private void OnExecuteCommandNextSlide(object obj)
        {          
            IsConnectVisibile = true;
            // The overlay stays up until SuccessAction or FailedAction closes it.
            PopUpFactory.TransparentWindowOverlay(EPopUpActions.None);

            // Discovery starts before the timed wait so that devices can be found while the
            // progress runs.
            AppCore.StartUPnPDeviceDiscovery();

            _worker = new BackgroundWorker();
            _worker.WorkerSupportsCancellation = true;
            _worker.WorkerReportsProgress = true;

            _worker.DoWork += worker_DoWork;
            _worker.ProgressChanged += worker_ProgressChanged;
            _worker.RunWorkerCompleted += worker_RunWorkerCompleted;

            // DoWork runs on a thread-pool thread, while ProgressChanged and RunWorkerCompleted
            // are raised on the UI thread that started the worker.
            _worker.RunWorkerAsync();
        }


        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // A separate thread keeps the UI thread free during the wait below; it is set to STA
            // before it starts.
            var thread = new Thread(
               () =>
               {
                   // The worker takes 101 steps of 50 ms, about 5 seconds, and this adds 10
                   // seconds, so devices are read about 15 seconds after the scan starts.
                   Thread.Sleep(10000);
                   IsConnectVisibile = true;
                   List<AppCoreSpace.DeviceInfo> devices;
                   lock (_lock)
                   {
                       devices = AppCore.GetDeviceList();
                   }
                   bool didAddSpkr = false;

                   foreach (DeviceInfo device in devices)
                   {
                       // Devices without a MAC are skipped.
                       if (device.MAC != null)
                       {
                           // A speaker found besides those listed when the wizard opened (or the one a Wi-Fi setup added) is the new one.
                           if (device.MAC.Equals(AddedSpeakerKey) || !ConnectionModel.KnownMacs.Contains(device.MAC))
                           {
                               ObservableCollection<IDevice> speakers;
                               lock (_lock)
                               {
                                   // The speaker collection is copied on the UI thread through the
                                   // dispatcher, so the loop below walks a snapshot.
                                   speakers = Application.Current.Dispatcher.Invoke(() => new ObservableCollection<IDevice>(SpeakerListViewModel.getInstance().Speakers));
                               }
                               foreach (var speakerIter in speakers)
                               {
                                   if (speakerIter != null)
                                   {
                                       // If several entries share the MAC, the last one is kept as
                                       // AddedSpeaker.
                                       if (device.MAC.Equals(speakerIter.MAC))
                                       {
                                           WirelessAudio.DMS.ViewModels.MainViewModel.Instance.AddedSpeaker = speakerIter;
                                       }
                                   }
                               }
                               // Counts as success even when no listed speaker has this MAC, and
                               // AddedSpeaker is then left as it was; the break means only the
                               // first qualifying device is used.
                               didAddSpkr = true;
                               break;
                           }
                       }
                   }

                   if (didAddSpkr)
                   {
                       // Both outcomes are called on this background thread, not the UI thread.
                       SuccessAction();
                       
                   }
                   else
                   {
                       FailedAction();
                   }
               });
            thread.SetApartmentState(ApartmentState.STA);

            // A worker cancelled by Dispose ends the search here, and the thread is never started.
            if (e.Cancelled)
                return;

            thread.Start();

        }

        public virtual void SuccessAction()
        {
            IsConnectVisibile = false;

            // The overlay belongs to the UI thread, and this method is called from the search
            // thread, so it is closed through the dispatcher.
            Application.Current.Dispatcher.Invoke(new Action(
                   delegate()
                   {
                       PopUpFactory.TransparentWindowClose();
                   }
               ));

            
            Navigate(_success);
        }

        public virtual void FailedAction()
        {
            IsConnectVisibile = false;

            Application.Current.Dispatcher.Invoke(new Action(
                 delegate()
                 {
                     PopUpFactory.TransparentWindowClose();
                 }
             ));

            Navigate(_fail);
        }

        private void worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Raised on the UI thread; setting CurrentProgress notifies the bound progress
            // display.
            CurrentProgress = e.ProgressPercentage;
        }

        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            // i runs from 0 to 100, giving 101 reports 50 ms apart.
            for (var i = 0; i < 101; i++)
            {
                // Checked before each step, so a cancellation takes effect within about 50 ms.
                if (_worker.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }
                (sender as BackgroundWorker).ReportProgress(i);
                Thread.Sleep(50);
            }
        }
        #endregion

        public void Dispose()
        {
            // _worker is null until a scan has been started; a search thread that is already
            // running is not stopped here.
            if (_worker != null)
            {
                _worker.CancelAsync();
                _worker.Dispose();
            }
        }
    }
}
