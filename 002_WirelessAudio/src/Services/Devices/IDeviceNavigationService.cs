/*
 * Navigation contract with forward and back commands, the current page, and an OnNavigated event
 * using plain EventHandler.
 */
using System;
using System.Windows.Input;

namespace WirelessAudio.Services.Devices
{
    public interface IDeviceNavigationService
    {
        ICommand NavigateCommand { get; }
        ICommand NavigateBackCommand { get; }
        BasePageViewModel CurrentPage { get; }
        event EventHandler OnNavigated;
    }
}
