/*
 * Extension methods run a delegate on the WPF application's dispatcher at Send priority when an
 * Application exists, queuing it with BeginInvoke without waiting for it. Without an Application,
 * the delegate runs at once on the calling thread.
 */
using System.Windows;
using System.Windows.Threading;

namespace WirelessAudio.Helpers.DispatcherWrapper
{
   using System;

   public static class DispatcherWrapper
    {
        public static void STASyncInvoke(this Delegate actionDelegate)
        {
            if(Application.Current != null)
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Send, actionDelegate);
            else
                actionDelegate.DynamicInvoke();
        }


        public static void STASyncInvoke(this Delegate actionDelegate, object param)
        {
            if (Application.Current != null)
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Send, actionDelegate, param);
            else
                actionDelegate.DynamicInvoke(param);
        }
    }
}
