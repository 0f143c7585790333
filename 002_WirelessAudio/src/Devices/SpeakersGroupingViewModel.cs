/*
 * Backs a dialog in which the user picks which speakers join the current speaker's group. Each
 * candidate's IsGrouped flag is used as its checkbox state. The candidates are the other speakers,
 * minus grouped and surround view models, plus the group's own members when the current speaker is
 * itself a group. Any candidate property change marks the dialog as edited. The done commands turn
 * the checked and unchecked candidates into ungroup and group requests on the matching
 * communicators. Closing unhooks the handlers and sets each candidate's IsGrouped back to whether
 * it has a MasterSpeakerIp.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using WirelessAudio.Controllers.Communicators.UicCpm;

namespace WirelessAudio.Devices
{
    public class SpeakersGroupingViewModel : WirelessAudio.PrimitivesMVVM.ViewModelBase
    {
        #region Private Fields

        private readonly IDevice _currentSpeaker;
        /// <summary>
        /// Candidates shown in the dialog. The list is built once in the constructor, and each
        /// entry's IsGrouped is read as its checkbox state.
        /// </summary>
        private readonly List<IDevice> _groupItems = new List<IDevice>();

        /// <summary>
        /// Set to true by any candidate property change; set to false only in the constructor.
        /// </summary>
        private bool _doneEditing;
        private bool _isAllGrouped;

        private ICommand _doneSpeakersGroupCommand;
        private ICommand _editDoneSpeakersGroupCommand;
        private ICommand _closeCommand;

        #endregion Private Fields

        public SpeakersGroupingViewModel(IDevice currentSpeaker, IEnumerable<IDevice> speakers)
        {
            _currentSpeaker = currentSpeaker;
            // Drops the current speaker by MAC, and drops items whose exact runtime type is
            // GroupedSpeakerViewModel or SurroundViewModel; subclasses of those types still pass.
            var devices = speakers.Where(device => device.MAC != currentSpeaker.MAC).Where(o => o.GetType() != typeof(GroupedSpeakerViewModel)
                                                                      && o.GetType() != typeof(SurroundViewModel)).ToList();
            _groupItems = devices.ToList();


            // For a group, its members become candidates too, except the one whose SpeakerMAC
            // matches the group's own, so existing members can be unchecked to ungroup them.
            var groupedSpeakerViewModel = currentSpeaker as GroupedSpeakerViewModel;
            if (groupedSpeakerViewModel != null)
            {
                var items = groupedSpeakerViewModel.Speakers.Where(device => device.SpeakerMAC != currentSpeaker.SpeakerMAC);

                _groupItems.AddRange(items);
            }
            // Set before subscribing, so only changes after construction mark the dialog as
            // edited.
            DoneEditing = false;
            foreach (var groupItem in _groupItems)
            {
                groupItem.PropertyChanged += GroupItemPropertyChanged;
            }
        }

        /// <summary>
        /// Any property change, not just IsGrouped, marks editing as done; IsGrouped changes also
        /// refresh the select-all state.
        /// </summary>
        void GroupItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            DoneEditing = true;
            if (e.PropertyName == "IsGrouped")
            {
                OnPropertyChanged("IsAllGrouped");
            }
        }

        #region Public Properties

        public bool DoneEditing
        {
            get { return _doneEditing; }
            set
            {
                _doneEditing = value;
                OnPropertyChanged("DoneEditing");
            }

        }

        public bool IsAllGrouped
        {
            // Computed on each read: true only when every candidate is grouped. An empty list also
            // gives true, because All on an empty sequence returns true.
            get { return _groupItems.All(o => o.IsGrouped); }
            set
            {
                _isAllGrouped = value;

                // Pushes the value to every candidate; candidates that raise IsGrouped changes
                // also set DoneEditing through GroupItemPropertyChanged.
                if (_isAllGrouped)
                {
                    _groupItems.ForEach(o => o.IsGrouped = true);
                }
                else
                {
                    _groupItems.ForEach(o => o.IsGrouped = false);
                }
                OnPropertyChanged("IsAllGrouped");
            }
        }

        public IDevice CurrentSpeaker
        {
            get { return _currentSpeaker; }
        }

        public IEnumerable<IDevice> Speakers
        {
            get { return _groupItems; }
        }

        #endregion Public Properties

        #region Commands

        public ICommand DoneSpeakersGroupCommand
        {
            get
            {
                // Enabled only while at least one candidate is checked.
                return _doneSpeakersGroupCommand ?? (_doneSpeakersGroupCommand = new WirelessAudio.PrimitivesMVVM.RelayCommand(ExecuteDoneSpeakersGroupCommand,
                                                                   p => _groupItems.Any(a => a.IsGrouped)));
            }
        }

        private void ExecuteDoneSpeakersGroupCommand(object parameter)
        {
            // Filled with one (SpeakerIp, SpeakerMAC, SpeakerName) entry per speaker to group, and
            // passed to SetMultispkGroup.
            var listOfSpeakersToGroup = new List<Tuple<string, string, string>>();
            var groupedSpeakerViewModel = _currentSpeaker as GroupedSpeakerViewModel;
            if (groupedSpeakerViewModel != null)
            {

                // Becomes the group's IsBusy flag; it turns true once any ungroup or group request
                // has been queued.
                bool isTaskExecuting = false;

                var speakersToUngroup = _groupItems.Where(o => !o.IsGrouped).ToList();
                var speakersToGroup = _groupItems.Where(o => o.IsGrouped).ToList();

                //Here the Ungrouping part is handled
                foreach (var speaker in speakersToUngroup)
                {
                    // Only unchecked candidates that are current members are ungrouped; unchecked
                    // speakers outside the group are left alone. HTS devices are removed by MAC
                    // through the group's communicator, and other speakers are told to leave
                    // through their own.
                    if (groupedSpeakerViewModel.Speakers.Contains(speaker))
                    {
                        if (speaker is WirelessAudio.Devices.HTSDevice.HtsDevice)
                        {
                            groupedSpeakerViewModel.Communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryUic.SetHtsUngroup(speaker.SpeakerMAC));
                        }
                        else
                        {
                            speaker.Communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryUic.SetUngroup());
                        }
                        isTaskExecuting = true;
                    }
                }

                if (speakersToGroup.Any())//Here the grouping part is handled
                {
                    // If every checked speaker already has a MasterSpeakerIp, this block is
                    // skipped and IsBusy reflects only the ungrouping above.
                    if (speakersToGroup.Any(o => string.IsNullOrEmpty(o.MasterSpeakerIp)))
                    {
                        // Covers the window until the MultispkGroup reply; with no new member nothing is sent.
                        WirelessAudio.Helpers.PopUpFactory.TransparentWindowOverlay();
                        var masterSourceType = groupedSpeakerViewModel.Master as BaseSpeakerViewModel;
                        // Without a BaseSpeakerViewModel master there is no name or selected
                        // source to send, so the overlay is removed and the dialog closes early.
                        if (masterSourceType == null)
                        {
                            WirelessAudio.Helpers.PopUpFactory.TransparentWindowClose();
                            groupedSpeakerViewModel.IsBusy = isTaskExecuting;
                            ExecuteCloseCommand(parameter);
                            return;
                        }

                        // All checked speakers go into the list, including existing members that
                        // are still checked.
                        foreach (var speaker in speakersToGroup)
                        {
                            listOfSpeakersToGroup.Add(new Tuple<string, string, string>(speaker.SpeakerIp, speaker.SpeakerMAC, speaker.SpeakerName));
                        }

                        // The node count is the number of checked speakers plus one; for example,
                        // 2 checked gives totalNodes = 3.
                        int totalNodes = speakersToGroup.Count() + 1;

                        // Queued on the group's communicator ahead of SetMultispkGroup; the join
                        // requests for each speaker follow.
                        groupedSpeakerViewModel.Communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryUic.SpkInGroup());

                        //Now merge with existing group
                        groupedSpeakerViewModel.Communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryUic.SetMultispkGroup(totalNodes, groupedSpeakerViewModel.SpeakerMAC, masterSourceType.SpeakerName, listOfSpeakersToGroup, masterSourceType.ConnectionSource.SelectedSource));
                        foreach (var speaker in speakersToGroup)
                        {
                            // HTS devices are joined by a request sent through the group's
                            // communicator. Other speakers receive SetMultispkGroupSub on their
                            // own communicator, carrying the group's IP, MAC and name.
                            if (speaker is WirelessAudio.Devices.HTSDevice.HtsDevice)
                            {
                                groupedSpeakerViewModel.Communicator.RequestsQueueManager.EnqueueRequest(
                                    RequestsFactoryUic.SetHtsMultispkGroup(totalNodes, groupedSpeakerViewModel.SpeakerIp, groupedSpeakerViewModel.SpeakerMAC, groupedSpeakerViewModel.SpeakerName,
                                                                          speaker.SpeakerMAC, speaker.SpeakerName));
                            }
                            else
                            {
                                speaker.Communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryUic.SetMultispkGroupSub(totalNodes, groupedSpeakerViewModel.SpeakerIp, groupedSpeakerViewModel.SpeakerMAC,
                                    groupedSpeakerViewModel.SpeakerName, speaker.SpeakerName, masterSourceType.ConnectionSource.SelectedSource));
                            }
                        }
                        isTaskExecuting = true;
                    }
                }
                else // Here only ungrouping is handled
                {
                    // Reached when nothing is checked, which DoneSpeakersGroupCommand's CanExecute
                    // prevents but EditDoneSpeakersGroupCommand allows. The whole current group is
                    // then ungrouped.
                    _currentSpeaker.Communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryUic.SetUngroup());
                    isTaskExecuting = true;
                }

                groupedSpeakerViewModel.IsBusy = isTaskExecuting;
            }
            else// Here the current speaker is not a group, so a new group is created
            {
                var speakerToGroup = _groupItems.Where(o => o.IsGrouped).ToList();
                // With nothing checked no group is created and the dialog just closes.
                if (speakerToGroup.Any())
                {
                    WirelessAudio.Helpers.PopUpFactory.TransparentWindowOverlay();
                    CreateNewGroup(speakerToGroup, listOfSpeakersToGroup);
                }
            }

            // Runs at the end of every path except the early return, so the dialog closes and the
            // candidate flags are reset.
            ExecuteCloseCommand(parameter);
        }

        public ICommand EditDoneSpeakersGroupCommand
        {
            get
            {
                // Same action as DoneSpeakersGroupCommand but with no CanExecute check, so it
                // stays enabled when nothing is checked.
                return _editDoneSpeakersGroupCommand ?? (_editDoneSpeakersGroupCommand = new WirelessAudio.PrimitivesMVVM.RelayCommand(ExecuteDoneSpeakersGroupCommand));
            }
        }

        public ICommand CloseCommand
        {
            get
            {
                return _closeCommand ?? (_closeCommand = new MVVM.Base.Command(ExecuteCloseCommand));
            }
        }

        private void ExecuteCloseCommand(object parameter)
        {
            // parameter must be the dialog Window; any other value returns without unhooking the
            // handlers or resetting the flags.
            var window = parameter as System.Windows.Window;
            if (window == null)
                return;

            // The handlers are removed first, so the IsGrouped resets below do not mark the dialog
            // as edited.
            foreach (var groupItem in _groupItems)
            {
                groupItem.PropertyChanged -= GroupItemPropertyChanged;
            }

            // Checkbox states go back to each speaker's known membership, with a non-empty
            // MasterSpeakerIp meaning grouped, so unsaved choices are discarded.
            var groupedItems = _groupItems.Where(o => !string.IsNullOrEmpty(o.MasterSpeakerIp)).ToList();
            groupedItems.ForEach(o => o.IsGrouped = true);

            var unGroupedItems = _groupItems.Where(o => string.IsNullOrEmpty(o.MasterSpeakerIp)).ToList();
            unGroupedItems.ForEach(o => o.IsGrouped = false);

            window.Close();
        }

        #endregion Commands

        /// <summary>
        /// Makes the current speaker the master of a new group; if it is not a
        /// BaseSpeakerViewModel, nothing is sent. SpkInGroup and SetMultispkGroup go through the
        /// master's communicator, followed by one join request per speaker. The caller's
        /// subSpeakers list is filled here.
        /// </summary>
        private void CreateNewGroup(List<IDevice> speakersToGroup, List<Tuple<string, string, string>> subSpeakers)
        {


            var masterSourceType = _currentSpeaker as BaseSpeakerViewModel;
            if (masterSourceType == null)
                return;

            foreach (var speaker in speakersToGroup)
            {
                subSpeakers.Add(new Tuple<string, string, string>(speaker.SpeakerIp, speaker.SpeakerMAC, speaker.SpeakerName));
            }

            // For example, 3 checked speakers give totalNodes = 4.
            int totalNodes = speakersToGroup.Count() + 1;

            masterSourceType.Communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryUic.SpkInGroup());

            //Now create the new group
            masterSourceType.Communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryUic.SetMultispkGroup(totalNodes, masterSourceType.SpeakerMAC, masterSourceType.SpeakerName, subSpeakers, masterSourceType.ConnectionSource.SelectedSource));
            foreach (var speaker in speakersToGroup)
            {
                if (speaker is WirelessAudio.Devices.HTSDevice.HtsDevice)
                {
                    masterSourceType.Communicator.RequestsQueueManager.EnqueueRequest(
                        RequestsFactoryUic.SetHtsMultispkGroup(totalNodes, masterSourceType.SpeakerIp, masterSourceType.SpeakerMAC, masterSourceType.SpeakerName,
                                              speaker.SpeakerMAC, speaker.SpeakerName));
                }
                else
                {
                    speaker.Communicator.RequestsQueueManager.EnqueueRequest(RequestsFactoryUic.SetMultispkGroupSub(totalNodes, masterSourceType.SpeakerIp, masterSourceType.SpeakerMAC,
                        masterSourceType.SpeakerName, speaker.SpeakerName, masterSourceType.ConnectionSource.SelectedSource));
                }
            }
        }
    }
}
