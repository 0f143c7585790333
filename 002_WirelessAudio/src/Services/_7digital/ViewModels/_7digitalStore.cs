/*
 * Shows 7digital store listings as typed list items and provides a command that opens the 7digital
 * website. The base class parses each XML list response and calls addItem for every entry.
 * ProcessListResponce then derives UseGroups, IsPlayList and HasTracks from the resulting
 * _listItems. JoinCommand is built on first access and reused after that. When opening the site
 * fails, the command shows a notice popup instead of throwing.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows.Input;
using System.Xml.Linq;
using WirelessAudio.Helpers;
using WirelessAudio.Models;
using WirelessAudio.Models.Enums;
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.Resources;
using WirelessAudio.Services._ServiceBase;
using WirelessAudio.Services._ServiceBase.ListItemsModels;
using WirelessAudio.Services._ServiceBase.MenuItems;

namespace WirelessAudio.Services._7digital.ViewModels
{
    public class _7digitalStore : BaseMenuItem
    {
        /// <summary>
        /// True when the list contains tracks but its first item is not one.
        /// </summary>
        private bool _hasTracks;

        /// <summary>
        /// True when the first item is a track.
        /// </summary>
        private bool _isPlayList;

        /// <summary>
        /// Holds the command once JoinCommand has created it, so every access returns the same
        /// instance.
        /// </summary>
        protected ICommand _joinCommand;

        public _7digitalStore(IServiceBase service, int id, string name)
            : base(service, id, name)
        {
        }

        public bool HasTracks
        {
            get { return _hasTracks; }
            set
            {
                _hasTracks = value;
                OnPropertyChanged("HasTracks");
            }
        }

        public bool IsPlayList
        {
            get { return _isPlayList; }
            set
            {
                _isPlayList = value;
                OnPropertyChanged("IsPlayList");
            }
        }

        /// <summary>
        /// The flags are not reset before parsing. With zero or one item, UseGroups keeps whatever
        /// value it had before.
        /// </summary>
        public override void ProcessListResponce(XElement root)
        {
            base.ProcessListResponce(root);

            if (_listItems.Count > 1)
            {
                // The second item's Category decides grouping; a non-empty Category turns grouping
                // on.
                UseGroups = ((DefaultListItem)_listItems[1]).Category != string.Empty;
            }
            // For example, [Album, Track] gives IsPlayList false and HasTracks true, while an
            // empty list gives both false.
            IsPlayList = _listItems.FirstOrDefault() is TrackListItem;
            HasTracks = !IsPlayList && _listItems.Any(i => i is TrackListItem);
        }

		/// <summary>
		/// Type codes 0 to 4 map to default, track, radio, artist and album items. Any other code,
		/// including 7, becomes a DefaultListItem. Only tracks and radios also get
		/// RightClickPlayCommand, and no explicit flag is read here.
		/// </summary>
		protected override void addItem(XElement item, int itemType)
		{
		    switch (itemType)
		    {
		        case 0:
		            _listItems.Add(new DefaultListItem(item, GetSelectRadioListCommand));
		            break;
		        case 1:
		            _listItems.Add(new TrackListItem(item, SetPlaySelectCommand, null, RightClickPlayCommand));
		            break;
		        case 2:
		            _listItems.Add(new RadioListItem(item, SetPlaySelectCommand, RightClickPlayCommand));
		            break;
		        case 3:
		            _listItems.Add(new ArtistListItem(item, GetSelectRadioListCommand));
		            break;
		        case 4:
		            // Album numbers appear only when the current Category is listed in
		            // _albumNumeration.
		            _listItems.Add(new AlbumListItem(item, GetSelectRadioListCommand) { ShowNumber = _albumNumeration.Contains(Category) });
		            break;
                default:
		            _listItems.Add(new DefaultListItem(item, GetSelectRadioListCommand));
		            break;
		    }
		}

        /// <summary>
        /// Virtual so a derived menu can supply its own command. The command ignores its parameter.
        /// </summary>
        public virtual ICommand JoinCommand
        {
            get
            {
                return _joinCommand ?? (_joinCommand = new RelayCommand(p =>
                {
                    try
                    {
                        // Hands the web address to the operating system to open; any failure is
                        // caught below.
                        Process.Start("https://xw.7digital.com/");
                    }
                    catch (Exception ex)
                    {
                        // Shows the exception message in a notice popup with a single Ok action.
                        PopUpFactory.CreateMessagePopUp(new PopUpModel(Common.Base_NOTICE, ex.Message),
                                                        EPopUpActions.Ok);
                    }
                }));
            }
        }
    }
}
