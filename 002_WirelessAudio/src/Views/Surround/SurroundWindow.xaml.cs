/*
 * Positions a surround-setup child window over the application's main window and lets the clicked
 * speaker position play a single test tone on its channel. Each mouse handler starts a new thread,
 * picks the surround view model from the shared SpeakerListViewModel instance, and executes that
 * channel's SetSingleTestToneCommand. Setting Complette to true installs a CloseCommand that runs
 * the pending ActionDone callback once and then closes the window.
 */
#region

using System;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using WirelessAudio.Devices;
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.ViewModels;

#endregion

namespace WirelessAudio.Views.Surround
{
    public partial class SurroundWindow
    {
        // Using a DependencyProperty as the backing store for CloseCommand.  This enables animation, styling, binding,
        // etc...
        public static readonly DependencyProperty CloseCommandProperty =
            DependencyProperty.Register("CloseCommand", typeof(ICommand), typeof(SurroundWindow));

        /// <summary>
        /// Registered without metadata, so CancelCommand reads null until something binds or sets
        /// it.
        /// </summary>
        public static readonly DependencyProperty CancelCommandProperty =
            DependencyProperty.Register("CancelCommand", typeof(ICommand), typeof(SurroundWindow));

        // Using a DependencyProperty as the backing store for Complette.  This enables animation, styling, binding,
        // etc...
        public static readonly DependencyProperty CompletteProperty =
            DependencyProperty.Register("Complette", typeof(bool), typeof(SurroundWindow), new PropertyMetadata(false, ComplettePropertyChanged));

        /// <summary>
        /// The window's top sits this far above the owner's bottom edge; for example, an owner at
        /// Top 100 with Height 800 gives Top = 100 + 800 - 615 = 285.
        /// </summary>
        private readonly int HeightOffset = 615;
        /// <summary>
        /// Horizontal shift from the owner's left edge; an owner at Left 40 gives Left = 292.
        /// </summary>
        private readonly int WidthOffset = 252;

        public SurroundWindow()
        {
            InitializeComponent();

            // Owner has to be assigned before the lines below read its bounds, so a main window
            // must exist when this window is constructed.
            Owner = Application.Current.MainWindow;
            Left = Owner.Left + WidthOffset;
            // If the owner is 615 pixels tall or shorter, the offset would push the window above
            // the owner, so the window aligns with the owner's top instead.
            if (HeightOffset < Owner.Height)
                Top = Owner.Top + Owner.Height - HeightOffset;
            else
                Top = Owner.Top;
        }

        /// <summary>
        /// Callback run by the installed close command; it is cleared after running, so it runs at
        /// most once.
        /// </summary>
        public Action ActionDone { get; set; }

        public ICommand CloseCommand
        {
            get { return (ICommand) GetValue(CloseCommandProperty); }
            set { SetValue(CloseCommandProperty, value); }
        }

        public ICommand CancelCommand
        {
            get { return (ICommand) GetValue(CancelCommandProperty); }
            set { SetValue(CancelCommandProperty, value); }
        }

        public bool Complette
        {
            get { return (bool) GetValue(CompletteProperty); }
            set { SetValue(CompletteProperty, value); }
        }

        /// <summary>
        /// The callback fires only when the value actually changes, and only a change to true
        /// installs a command; setting false again leaves the existing CloseCommand in place.
        /// </summary>
        private static void ComplettePropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            if (obj is SurroundWindow self)
                if (e.NewValue is bool bValue && bValue)
                    self.SetValue(CloseCommandProperty, new RelayCommand(p =>
                    {
                        if (self.ActionDone != null)
                        {
                            self.ActionDone();
                            // Cleared so that executing the command again does not repeat the
                            // callback.
                            self.ActionDone = null;
                        }


                        self.Close();
                    }));
        }

        /// <summary>
        /// Prefers the object currently being edited and falls back to getSurroundObject when no
        /// edit is in progress.
        /// </summary>
        private SurroundViewModel getSObject()
        {
            if (SpeakerListViewModel.getInstance().EditSurroundObject == null)
                return SpeakerListViewModel.getInstance().getSurroundObject;
            return SpeakerListViewModel.getInstance().EditSurroundObject;
        }

        private void FrontLSurroundCommand(object sender, MouseButtonEventArgs e)
        {
            // The lookup and tone command run on a fresh thread per click, off the UI thread;
            // clicks with any other button start a thread that does nothing.
            new Thread(() =>
            {
                if (e.ChangedButton == MouseButton.Left)
                {
                    var surroundViewModel = getSObject();
                    // The null-conditional chain makes the click a no-op when there is no surround
                    // object or no FrontL channel.
                    surroundViewModel?.FrontL?.SetSingleTestToneCommand.Execute(null);
                }
            }).Start();
        }

        private void CenterSurroundCommand(object sender, MouseButtonEventArgs e)
        {
            new Thread(() =>
            {
                if (e.ChangedButton == MouseButton.Left)
                {
                    // The same pattern applies to Center: a missing object or channel skips the
                    // tone.
                    var surroundChanelViewModel = getSObject()?.Center;
                    surroundChanelViewModel?.SetSingleTestToneCommand.Execute(null);
                }
            }).Start();
        }

        private void SLSurroundCommand(object sender, MouseButtonEventArgs e)
        {
            new Thread(() =>
            {
                if (e.ChangedButton == MouseButton.Left)
                {
                    // Targets the left surround channel.
                    var surroundChanelViewModel = getSObject()?.SurroundL;
                    surroundChanelViewModel?.SetSingleTestToneCommand.Execute(null);
                }
            }).Start();
        }

        private void SRSurroundCommand(object sender, MouseButtonEventArgs e)
        {
            new Thread(() =>
            {
                if (e.ChangedButton == MouseButton.Left)
                {
                    // Targets the right surround channel.
                    var surroundChanelViewModel = getSObject()?.SurroundR;
                    surroundChanelViewModel?.SetSingleTestToneCommand.Execute(null);
                }
            }).Start();
        }

        private void FrontRSurroundCommand(object sender, MouseButtonEventArgs e)
        {
            new Thread(() =>
            {
                if (e.ChangedButton == MouseButton.Left)
                {
                    // Targets the front-right channel.
                    var surroundChanelViewModel = getSObject()?.FrontR;
                    surroundChanelViewModel?.SetSingleTestToneCommand.Execute(null);
                }
            }).Start();
        }
    }
}
