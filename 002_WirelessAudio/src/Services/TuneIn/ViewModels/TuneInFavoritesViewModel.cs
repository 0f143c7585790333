/*
 * Manages one list holding both the user's own and the speaker-stored TuneIn presets. Activate
 * requests up to 100 presets, and ProcessListResponce replaces the list with My or Speaker station
 * models and then asks for radio info. From that list, commands play a preset, delete the stations
 * flagged IsSelected after a yes/no dialog, and turn a drag-and-drop between rows into a move
 * request whose mode depends on the two stations' kinds. All requests go through the shared
 * IServiceBase, and several steps set its IsBusy flag before sending.
 */
namespace WirelessAudio.Services.TuneIn.ViewModels
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using WirelessAudio.Services._ServiceBase;
    using WirelessAudio.Services.TuneIn.Models;
    using System;
    using System.Collections.Generic;
    using System.Windows.Input;
    using Helpers;
    using WirelessAudio.Models;
    using WirelessAudio.Models.Enums;
    using WirelessAudio.PrimitivesMVVM;
    using MVVM.Behaviors.Helpers;
    using System.Linq;
    using System.Xml.Linq;
    using WirelessAudio.Services._Helpers;
    using WirelessAudio.Controllers.Communicators.UicCpm;
    using WirelessAudio.Controllers.Communicators;
    using WirelessAudio.Resources;

    /// <summary>
    /// View model for My favorites pie chart item with 
    /// My presets, Speaker presets and Favorites list items. 
    /// </summary>
    public class TuneInFavoritesViewModel :
        TuneInBaseMenuItem
    {
        /// <summary>
        /// Matches a preset's kind text. The other accepted value, my, appears as a literal in
        /// ProcessListResponce.
        /// </summary>
        private const string SpeakerKind = "speaker";

        private readonly IServiceBase _service;

        private STARelayCommand _playCommand;
        private STARelayCommand _deleteCommand;
        private STARelayCommand _listViewDropCommand;

#region ctor

        public TuneInFavoritesViewModel(IServiceBase service, string displayName) 
            : base(displayName)
        {
            _service = service;
        }

#endregion

#region Properties

        /// <summary>
        /// Gets play radio station command
        /// </summary>
        public ICommand PlayCommand
        {
            get
            {
                return _playCommand ??
                       (_playCommand = new STARelayCommand(ExecutePlayCommand, CanExecutePlayCommand));
            }
        }

        private bool CanExecutePlayCommand(object parameter)
        {
            // Play is disabled for anything that isn't a station and for the station already
            // playing, so clicking the current station does nothing.
            if (parameter == null)
                return false;

            var station = parameter as IRadioStation;

            if (station == null)
                return false;

            return !station.IsPlaying;
        }

        private void ExecutePlayCommand(object parameter)
        {
            if (parameter == null)
                return;

            var station = parameter as IRadioStation;

            if (station == null)
                return;

            // The preset kind is sent as its enum number, together with the station Id.
            _service.SendRequest(RequestsFactoryTuneIn.SetPlayPreset(station.Id, (int)station.Kind),
                ActionPriority.Normal);
        }

        /// <summary>
        /// Gets command for deleteing radio stations
        /// </summary>
        public ICommand DeleteCommand
        {
            get
            {
                return _deleteCommand ??
                       (_deleteCommand = new STARelayCommand(DeleteExecute, CanExecuteDeleteCommand));
            }
        }

        private bool CanExecuteDeleteCommand(object parameter)
        {
            // Delete stays available while at least one station has IsSelected set.
            return _radioStations.Any(o => o.IsSelected);
        }

        private void DeleteExecute(object parameter)
        {
            // With exactly one station selected, the question names it. Otherwise a generic plural
            // question is shown; both paths confirm through DeleteYesAction.
            if (GetCountOfSelectedStations() == 1)
            {
                string messag = Common.TuneIn_Favorites_Delete_OneStation + _radioStations.FirstOrDefault(o => o.IsSelected).StationName + "?";
                PopUpFactory.CreateQuestionDialogPopUp(
                    new PopUpModel(
                        Common.Base_DELETE,
                        messag),
                    EPopUpActions.Yes | EPopUpActions.No,
                    DeleteYesAction);
            }
            else
            {
                PopUpFactory.CreateQuestionDialogPopUp(
                    new PopUpModel(
                        Common.Base_DELETE,
                        Common.TuneIn_Favorites_Delete_FewStationst),
                    EPopUpActions.Yes | EPopUpActions.No,
                    DeleteYesAction);
            }
        }

        private int GetCountOfSelectedStations()
        {

            // A missing list counts as zero selected stations.
            if (_radioStations != null)
            {
                int index = 0;
                foreach (var station in _radioStations)
                    if (station.IsSelected)
                        index++;

                return index;
            }
            return 0;
        }

        private void DeleteYesAction()
        {
            _service.IsBusy = true;
            // The Ids are captured before the loop below, because the selected stations are gone
            // from the list afterwards.
            int[] radioIds = _radioStations.Where(o => o.IsSelected)
                .Select(o => o.Id) // extract ids 
                .ToArray();  // copy to separate array

            // Removing items
            foreach (IRadioStation station in _radioStations.Where(radioStation => radioStation.IsSelected).ToList())
            {
                // ToList copies the selection first, because removing items from an
                // ObservableCollection while enumerating it throws.
                _radioStations.Remove(station);
            }

            // The rows leave the list before the removal request is sent.
            _service.SendRequest(RequestsFactoryTuneIn.SetRemovePresetList(radioIds), ActionPriority.Normal);
        }

        /// <summary>
        /// Gets ListView drop command
        /// </summary>
        public ICommand ListViewDropCommand
        {
            get
            {
                return _listViewDropCommand ??
                       (_listViewDropCommand = new STARelayCommand(ListViewDropExecute, CanExecuteListViewDropCommand));
            }
        }

        private bool CanExecuteListViewDropCommand(object parameter)
        {
            return parameter != null;
        }

        /// <summary>
        /// The wrapper carries the ListView and its DragEventArgs. The dragged station is the
        /// list's current item, and the target is the row found by walking up from the element
        /// under the drop.
        /// </summary>
        private void ListViewDropExecute(object parameter)
        {
            IRadioStation radioStationToPlace;
            IRadioStation movedRadioStation;

            var wrapper = parameter as ParameterWrapper;

            if (wrapper == null)
                return;

            var listView = wrapper.Sender as ListView;
            var e = wrapper.E as DragEventArgs;

            if (e == null)
                return;

            if (listView == null)
                return;

            // Only FavoriteRadioStation items can be moved; anything else ends the drop without a
            // request.
            movedRadioStation = listView.Items.CurrentItem as FavoriteRadioStation;
            
            if (movedRadioStation == null)
                return;

            var row =
                FindAnchestor<ListViewItem>((DependencyObject)e.OriginalSource);

            if (row == null)
                return;

            radioStationToPlace = (FavoriteRadioStation)row.Content;

            if (radioStationToPlace == null ||
                movedRadioStation.Equals(radioStationToPlace))
                return;

            // moving
            if (movedRadioStation.Id != radioStationToPlace.Id &&
                radioStationToPlace.Id >= 0)
            {
                // Equal Ids or a negative target Id skip the move request; IsBusy is set below
                // either way.
                MoveStations(movedRadioStation, radioStationToPlace, movedRadioStation.Kind.Equals(radioStationToPlace.Kind));
            }

            _service.IsBusy = true;
        }

        /// <summary>
        /// Chooses the mode argument for SetMovePreset: My onto My sends 0, Speaker onto Speaker
        /// sends 2, My onto the other kind sends 1, and Speaker onto the other kind sends 3. A
        /// moved station of any other kind sends nothing.
        /// </summary>
        private void MoveStations(IRadioStation movedRadioStation, IRadioStation radioStationToReplace, bool isSameKind)
        {
            if (isSameKind)
            {
                switch (movedRadioStation.Kind)
                {
                    case TuneInKind.My:
                        _service.SendRequest(RequestsFactoryTuneIn.SetMovePreset(
                        movedRadioStation.Id,
                        radioStationToReplace.Id,
                        0),
                        ActionPriority.Normal);
                        break;
                    case TuneInKind.Speaker:
                        _service.SendRequest(RequestsFactoryTuneIn.SetMovePreset(
                        movedRadioStation.Id,
                        radioStationToReplace.Id,
                        2),
                        ActionPriority.Normal);
                        break;
                    default:
                        break;
                }

                return;
            }

            switch (movedRadioStation.Kind)
            {
                case TuneInKind.My:
                    _service.SendRequest(RequestsFactoryTuneIn.SetMovePreset(
                        movedRadioStation.Id,
                        radioStationToReplace.Id,
                        1),
                        ActionPriority.Normal);
                    break;
                case TuneInKind.Speaker:
                    _service.SendRequest(RequestsFactoryTuneIn.SetMovePreset(
                        movedRadioStation.Id,
                        radioStationToReplace.Id,
                        3),
                        ActionPriority.Normal);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Returns current itself if it is already a T. Otherwise it returns the nearest T ancestor
        /// in the visual tree, or null once the root has been passed.
        /// </summary>
        private static T FindAnchestor<T>(DependencyObject current)
            where T : DependencyObject
        {
            do
            {
                if (current is T)
                {
                    return (T)current;
                }
                current = VisualTreeHelper.GetParent(current);
            }
            while (current != null);
            return null;
        }

#endregion

        public override void Activate(bool isActive)
        {
            // Neither calls the base nor reads isActive, so every call, activating or not,
            // requests presets 0 to 99.
            _service.IsBusy = true;
            _service.SendRequest(RequestsFactoryTuneIn.GetPresetList(0, 100), ActionPriority.Normal);
        }

        public override void ProcessListResponce(XElement root)
        {
            if (root == null)
                return;

            var radioItems = root.Descendants("preset");

            // Each reply replaces the whole list, so a reply with no preset elements leaves it
            // empty.
            if (_radioStations.Any())
            {
                _radioStations.Clear();
            }

            foreach (var radio in radioItems)
            {
                string kind = XmlServiceHelper.GetElementValue(radio, "kind");

                // Presets whose kind is neither my nor speaker are left out of the list.
                switch (kind)
                {
                    case "my":
                        _radioStations.Add(new MyFavoriteRadioStation(radio, PlayCommand));
                        break;
                    case SpeakerKind:
                        _radioStations.Add(new SpeakerFavoriteRadioStation(radio, PlayCommand));
                        break;
                }
            }

            // Radio info is requested after every preset list that is not null.
            _service.SendRequest(RequestsFactoryTuneIn.GetRadioInfo(), ActionPriority.Normal);
        }

        private TuneInKind GetTuneInKind(string kind)
        {
            // Any text other than speaker maps to My, including unknown values.
            if (kind.Equals(SpeakerKind))
            {
                return TuneInKind.Speaker;
            }

            return TuneInKind.My;
        }
    }
}
