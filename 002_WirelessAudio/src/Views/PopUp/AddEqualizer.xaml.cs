/*
 * Names a new custom equalizer preset and sends it to the speaker and any synced speakers. The
 * window opens showing a message built from the add count. A left press on the window switches it
 * to an edit view with a name box and clears the message. Yes then sends the add-preset request,
 * using either the message or the typed name, and closes the window.
 */
using System.Windows;
using System.Windows.Input;
using WirelessAudio.Controllers.Communicators;
using System.Collections.Generic;
using System;
using WirelessAudio.Models;
using WirelessAudio.Models.Enums;
using System.Linq;
using WirelessAudio.Services;
using WirelessAudio.Helpers;
using WirelessAudio.Controllers.Communicators.UicCpm;
using WirelessAudio.Resources;

namespace WirelessAudio.Views.PopUp
{
    public partial class AddEqualizer : Window
    {
        readonly ISpeakerCommunicator _communicator;
        int _presetCount = 0;
        int _addEqCount = 0;
        private List<ISpeakerCommunicator> _sync = null;

  
        public AddEqualizer(int Presetlistcount, int addEqCount, string title, ISpeakerCommunicator Communicator)
        {
            InitializeComponent();
            _communicator = Communicator;
            _presetCount = Presetlistcount;
            _addEqCount = addEqCount;
            Message.Text = string.Format(Common.HTS_SID_MIX_CUSTOM, _addEqCount);           
        }

        private void Button_Yes(object sender, RoutedEventArgs e)
        {
            // A name containing any of these, for example "Rock/Pop", shows a notice and returns
            // with the window still open and nothing sent.
            string[] invalidStrings = new string[] { ".", "/", @":", @"""", @"<", @">", @"?", @"\" };
            Boolean names = invalidStrings.Any(s => txtName.Text.Contains(s));
            if (names == true)
            {
                PopUpFactory.CreateMessagePopUp(new PopUpModel(Common.Base_NOTICE, Common.COM_TV_SID_SPECIAL_CHAR_LINUX), EPopUpActions.Ok);
                return;
            }

            // Window_MouseDown empties Message, so an empty Message means the edit view is shown
            // and the typed name is sent. Otherwise the message text itself becomes the preset
            // name.
            if (Message.Text != string.Empty)
            {
                SendRequestUic(RequestsFactoryUic.AddCustomEQMode(_presetCount, Message.Text.Trim()));
            }
            else
            {
                SendRequestUic(RequestsFactoryUic.AddCustomEQMode(_presetCount, txtName.Text.Trim()));
            }

            this.Close();            
        }

        /// <summary>
        /// Created on first read; every communicator added to it receives each request as well.
        /// </summary>
        public List<ISpeakerCommunicator> Sync
        {
            get { return _sync ?? (_sync = new List<ISpeakerCommunicator>()); }
        }

        private void SendRequestUic(string request)
        {
            _communicator.RequestsQueueManager.EnqueueRequest(request, ActionPriority.Normal, true);

            // If Sync was never read, the list is still null and only the main speaker gets the
            // request.
            if (_sync != null)
                _sync.ForEach(c => c.RequestsQueueManager.EnqueueRequest(request, ActionPriority.Normal, true));
        }

        private void Button_No(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // Emptying Message here is what makes Button_Yes switch to the typed name.
                Message.Text = string.Empty;
                Title = Common.EqualizerEdit;
                TopStack.Visibility = Visibility.Collapsed; ;
                EditStack.Visibility = Visibility.Visible;
                btnYes.Content = Common.Base_DONE;
                btnNo.Content = Common.Base_CANCEL;
                DragMove();
            }
        }
    }
}
