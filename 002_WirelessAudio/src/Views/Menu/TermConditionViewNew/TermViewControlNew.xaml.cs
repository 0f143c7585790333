/*
 * Terms-of-use panel that records the user's choice per speaker and sends it to each device.
 * Agreeing while the do-not-show box is checked stores an element named "_" plus the MAC with
 * value 1 and queues the agree request to every speaker. Agreeing with the box unchecked, or
 * disagreeing, removes those stored elements, and disagreeing also queues the disagree request.
 * Either button then closes the host window and makes the main window visible.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using WirelessAudio.Helpers;
using WirelessAudio.Devices;
using WirelessAudio.ViewModels;
using WirelessAudio.DMS.ViewModels;
using WirelessAudio.Controllers.Communicators;
using System.Xml.Linq;
using System.Windows.Controls.Primitives;

namespace WirelessAudio.Views.Menu.TermConditionViewNew
{
    /// <summary>
    /// Interaction logic for TermViewControl.xaml
    /// </summary>
    public partial class TermViewControlNew : UserControl
    {
        #region Constructor
        public TermViewControlNew()
        {
            InitializeComponent();
            this.MouseWheel += OnMouseWheel;
        }

        #endregion
        #region Private properties

        /// <summary>
        /// These request strings differ only in the kpi value: 1 is sent on disagree and 2 on
        /// agree.
        /// </summary>
        private string sDisagree = "UIC?cmd=<name>SetKPI</name><p type=\"dec\" name=\"kpi\" val=\"1\"/>";
        private string sAgree = "UIC?cmd=<name>SetKPI</name><p type=\"dec\" name=\"kpi\" val=\"2\"/>";
        private bool _sleepTimerUpFlag = false;
        private bool _isAgree = true;
        #endregion

        #region Protected Methods
        protected void HandlePopup(object sender, MouseButtonEventArgs e)
        {
        }
        #endregion

        #region Event Handlers
        private void ToggleButton_Checked(object sender, RoutedEventArgs e)
        {
        }

        public bool IsAgree
        {
            get { return _isAgree; }
            set { this._isAgree = value; }
        }

        void OnMouseWheel(object sender, MouseWheelEventArgs e)
        {
        }

        /// <summary>
        /// The disagree button's disabled state doubles as the record of this checkbox; the agree
        /// handler reads it to decide whether to store acceptance.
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
        /// Removes every term-settings child named "_" plus a listed speaker's MAC text. For
        /// example, a MAC printing as 001122334455 matches "_001122334455", and the settings are
        /// saved after each removal.
        /// </summary>
        private void deleteElementTerm()
        {

            var allSpeakerCollection = MainViewModel.Instance.SpeakersList;
            // The fallback list is used exactly when the main list has no items; both button
            // handlers repeat this same choice.
            if (allSpeakerCollection.Count <= 0)
            {
                allSpeakerCollection = SpeakerListViewModel.getInstance().AllSpeakers;
            }

            foreach (var item in allSpeakerCollection)
            {
                IDevice speaker = item as IDevice;

                if (speaker != null)
                {
                    // XML element names cannot start with a digit, so the underscore prefix lets a
                    // MAC that begins with one serve as a name.
                    string macName = "_" + speaker.MAC.ToString();
                    var fileXElementTerm = UserSettingsSerializer.Instance.getTermElement();
                    var succelements = fileXElementTerm.Elements();
                    foreach (var el in succelements)
                    {
                        if (macName.Equals(el.Name.LocalName))
                        {
                            el.Remove();
                            UserSettingsSerializer.Instance.SaveTermElement();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Clears stored acceptance first and then queues the disagree request, so every listed
        /// speaker ends up unrecorded and told the user disagreed. The control must be hosted in a
        /// window, because that window is closed at the end.
        /// </summary>
        private void btnDisagree_Click(object sender, RoutedEventArgs e)
        {
            var wnd = Window.GetWindow(this);

            deleteElementTerm();

            var allSpeakerCollection = MainViewModel.Instance.SpeakersList;
            if (allSpeakerCollection.Count <= 0)
            {
                allSpeakerCollection = SpeakerListViewModel.getInstance().AllSpeakers;
            }

            foreach (var item in allSpeakerCollection)
            {
                IDevice speaker = item as IDevice;

                if (speaker != null)
                {
                    speaker.Communicator.RequestsQueueManager.EnqueueRequest(sDisagree, ActionPriority.Normal, false);
                }
            }
            wnd.Close();
            // Restores the main window when the dialog was opened while the main window was
            // hidden.
            if (Application.Current.MainWindow.Visibility != Visibility.Visible)
            {
                Application.Current.MainWindow.Visibility = Visibility.Visible;
            }
        }

        private void btnagree_Click(object sender, RoutedEventArgs e)
        {
            // A disabled disagree button means the do-not-show box is checked, so acceptance is
            // stored; otherwise any stored acceptance is removed instead.
            if (btnDisagree.IsEnabled==false)
            {
                var allSpeakerCollection = MainViewModel.Instance.SpeakersList;
                if (allSpeakerCollection.Count <= 0)
                {
                    allSpeakerCollection = SpeakerListViewModel.getInstance().AllSpeakers;
                }

                foreach (var item in allSpeakerCollection)
                {
                    IDevice speaker = item as IDevice;

                    if (speaker != null)
                    {
                        // SetElementValue adds or replaces the child element, so agreeing twice
                        // leaves one element with value 1, not a duplicate.
                        UserSettingsSerializer.Instance.getTermElement().SetElementValue("_" + speaker.MAC.ToString(), 1);
                        UserSettingsSerializer.Instance.SaveTermElement();
                        speaker.Communicator.RequestsQueueManager.EnqueueRequest(sAgree, ActionPriority.Normal, false);
                    }
                }
            }
            else
            {
                deleteElementTerm();
            }

            {
                // Runs after either branch, closing the host window and restoring main window
                // visibility just as the disagree handler does.
                var wnd = Window.GetWindow(this);
                wnd.Close();
                if (Application.Current.MainWindow.Visibility != Visibility.Visible)
                {
                    Application.Current.MainWindow.Visibility = Visibility.Visible;
                }
            }
        }
        #endregion
    }
}
