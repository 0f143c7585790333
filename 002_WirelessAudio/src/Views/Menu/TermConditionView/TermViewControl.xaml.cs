/*
 * Shows a speaker's terms prompt and remembers, per device, whether the user asked not to see it
 * again. Selecting a device looks up a stored element named after its MAC and sets the "do not
 * show" checkbox from it. That checkbox in turn enables or disables the Disagree button. Agree and
 * Disagree each send a KPI request through the selected device's request queue, update and save
 * the stored elements, then close the host window.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Devices;
using WirelessAudio.Helpers;
using WirelessAudio.Services;
using System.Runtime.InteropServices;
using System.Windows.Input;
using WirelessAudio.Views.UserControls;
using System.Windows.Shell;
using WirelessAudio.Services._ServiceBase;
using System.Xml.Linq;


namespace WirelessAudio.Views.Menu.TermConditionView
{
    /// <summary>
    /// Interaction logic for TermViewControl.xaml
    /// </summary>
    public partial class TermViewControl : UserControl
    {
        private bool _sleepTimerUpFlag = false;
        /// <summary>
        /// Set by each button before deleteElementTerm runs, so that method knows whether to send
        /// the disagree request.
        /// </summary>
        private bool _bIsDisagree = false;
        private bool _isAgree = true;
        private string sDisagree = @"UIC?cmd=<name>SetKPI</name><p type=""dec"" name=""kpi"" val=""1""/>";//KPI (Disagree 1
        private string sAgree = @"UIC?cmd=<name>SetKPI</name><p type=""dec"" name=""kpi"" val=""2""/>";//KPI (Agree 2
        public TermViewControl()
        {
            InitializeComponent();
            this.MouseWheel += OnMouseWheel;
            list.SelectionChanged += selectionChanged;
        }

        protected void HandlePopup(object sender, MouseButtonEventArgs e)
        {            
        }
        


        private void selectionChanged(object sender, SelectionChangedEventArgs e)
        {
            object item = list.SelectedItem;
            // Reset to true and cleared only when a stored element matches, so after the loop it
            // means no element was found for this device.
            IsAgree = true;
            IDevice device = item as IDevice;
            if (device != null)
            {
                // The leading underscore keeps the name a valid XML element name when the MAC text
                // starts with a digit.
                string element = "_" + device.MAC.ToString();
                IEnumerable<XElement> elementlist = UserSettingsSerializer.Instance.getTermElement().Elements();

                foreach (var element2 in elementlist)
                {
                    if (element.Equals(element2.Name.LocalName))
                    {
                        IsAgree = false;
                        // SetCurrentValue changes the value without replacing any binding on
                        // IsChecked. Ticking the box also raises its Checked handler, which
                        // disables Disagree.
                        DoNotShowChB.SetCurrentValue(ToggleButton.IsCheckedProperty, true);
                    }
                }
                if (IsAgree)
                {
                    DoNotShowChB.SetCurrentValue(ToggleButton.IsCheckedProperty, false);
                }
            }
        }
        private void ToggleButton_Checked(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Used by selectionChanged as a not-found flag for the selected device's stored element.
        /// </summary>
        public bool IsAgree
        {
            get { return _isAgree; }
            set { _isAgree = value; }
        }

        private void OnMouseWheel(object sender, MouseWheelEventArgs e)
        {
        }

        /// <summary>
        /// btnagree_Click reads the disabled Disagree button as "checkbox ticked", so this handler
        /// and the next keep the two in step.
        /// </summary>
        private void DoNotShowChB_Checked(object sender, RoutedEventArgs e)
        {
            btnDisagree.IsEnabled = false;
        }

        private void DoNotShowChB_Unchecked(object sender, RoutedEventArgs e)
        {
            btnDisagree.IsEnabled = true;
        }
        /// <summary>
        /// With no device selected, nothing happens. Otherwise it sends the disagree request only
        /// when _bIsDisagree is true, then removes every stored element matching the device's MAC
        /// and saves after each removal.
        /// </summary>
        private void deleteElementTerm()
        {
            object item = list.SelectedItem;
            IDevice device = item as IDevice;

            if (device != null)
            {
                if (_bIsDisagree)
                {
                    device.Communicator.RequestsQueueManager.EnqueueRequest(sDisagree, ActionPriority.Normal, false);
                }

                string element = "_" + device.MAC.ToString();
                IEnumerable<XElement> elementlist = UserSettingsSerializer.Instance.getTermElement().Elements();

                foreach (var element2 in elementlist)
                {
                    if (element.Equals(element2.Name.LocalName))
                    {
                        element2.Remove();
                        UserSettingsSerializer.Instance.SaveTermElement();
                    }
                }
            }

        }

        private void btnDisagree_Click(object sender, RoutedEventArgs e)
        {
            _bIsDisagree = true;
            Window win = Window.GetWindow(this);
            deleteElementTerm();
            win.Close();
        }

        private void btnagree_Click(object sender, RoutedEventArgs e)
        {
            _bIsDisagree = false;
            object item = list.SelectedItem;
            IDevice device = item as IDevice;
            // A disabled Disagree button means the box is ticked. The device's element is then
            // written with value 1, so the next selection ticks the box again. Otherwise any
            // stored element is removed, and because _bIsDisagree is false no disagree request is
            // sent.
            if (btnDisagree.IsEnabled == false)
            {
                if (device != null)
                {
                    UserSettingsSerializer.Instance.getTermElement().SetElementValue("_" + device.MAC.ToString(), 1);
                    UserSettingsSerializer.Instance.SaveTermElement();
                }
            }
            else
            {
                deleteElementTerm();
            }
            // The agree request goes out whichever branch ran, after the settings have been saved.
            if (device != null)
            {
                device.Communicator.RequestsQueueManager.EnqueueRequest(sAgree, ActionPriority.Normal, false);
            }
            Window win = Window.GetWindow(this);
            win.Close();
        }
    }
}
