using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Helpers.DispatcherWrapper;
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.Controllers.Communicators.UicCpm;
using WirelessAudio.Helpers;
using MVVM.Base;

namespace WirelessAudio.Services.Devices
{
    /// <summary>
    /// the context given to the List Items, tell the list items how to handle certain behavior
    /// this is the control context so the list items will modularly behave differently at each context
    /// so a CategoryView can react differently to an AudioView ( a playable MusicView )
    /// </summary>
    public abstract class ItemsContext : ViewModelBase
    {
        // holds the commands and command types
        private readonly Dictionary<EDevicesCommands, ICommand> _listItemsCommands =
            new Dictionary<EDevicesCommands, ICommand>();

        /// <summary>
        /// support of command registration at list items
        /// </summary>
        /// <param name="commandType"></param>
        /// <param name="command"></param>
        protected void registerListItemCommand(EDevicesCommands commandType, ICommand command)
        {
            if (_listItemsCommands.ContainsKey(commandType))
            {
                return;
            }
            _listItemsCommands.Add(commandType, command);
        }

        /// <summary>
        /// returns a registered command, or an empty one if not registered is requested
        /// </summary>
        /// <param name="commandType"></param>
        /// <returns></returns>        
        public ICommand getCommand(EDevicesCommands commandType)
        {
            if (_listItemsCommands.ContainsKey(commandType))
                return _listItemsCommands[commandType];

            return UnknownCommand;
        }

        private ICommand _unknownCommand;

        /// <summary>
        /// a command that its naming was not registered!!!
        /// for designing purposes, so not to break the bind
        /// </summary>
        private ICommand UnknownCommand
        {
            get { return _unknownCommand ?? (_unknownCommand = new Command(OnExecuteUnknownCommand)); }
        }

        /// <summary>
        /// do nothing command
        /// </summary>
        /// <param name="obj"></param>
        private void OnExecuteUnknownCommand(object obj)
        {
            //do nothing;
        }

        /// <summary>
        /// called when item checked checkbox is toggled
        /// </summary>
        public Action ItemCheckedCallback { get; protected set; }

        /// <summary>
        /// if a checkbox ( multiple select ) is checked, retreive the Next/Previous playindex
        /// else just return -1
        /// </summary>
        /// <param name="listItem"></param>
        /// <returns></returns>
        public virtual int playIndex(BaseListItem listItem)
        {
            return -1;
        }

    }


    /// <summary>
    /// an item wrapper, holder for commands and context, template view at specific items
    /// </summary>
    public abstract class BaseListItem : ViewModelBase
    {
        public BaseListItem(BaseDeviceModel model,
            ICommand itemSelectCommand)
        {
            _model = model;
            _itemSelectCommand = itemSelectCommand;
        }

        /// <summary>
        /// holds the command of the item, which the view binding will trigger
        /// </summary>
        private readonly ICommand _itemSelectCommand;
        public ICommand ItemSelectCommand
        {
            get { return _itemSelectCommand; }
        }

        /// <summary>
        /// holds the media model for some informations
        /// </summary>
        private readonly BaseDeviceModel _model;
        public BaseDeviceModel Model
        {
            get { return _model; }
        }
    }

    /// <summary>
    /// adds basic support for search
    /// </summary>
    public abstract class SearchableListItem : BaseListItem
    {
        public abstract String ComparableField { get; }
        private readonly ISearchService _searchService;

        public SearchableListItem(BaseDeviceModel model, ICommand itemSelectCommand, ISearchService searchService) :
            base(model, itemSelectCommand)
        {
            _searchService = searchService;
        }

        public ISearchService SearchService
        {
            get { return _searchService; }
        }
    }

    public class AudioListViewItem : SearchableListItem
    {
        private MusicModel _model;
        private ItemsContext _context;

        #region Constructor

        public AudioListViewItem(MusicModel model, ItemsContext context, ISearchService searchService)
            : base(model, context.getCommand(EDevicesCommands.Play), searchService)
        {
            _model = model;
            _context = context;
        }

        #endregion

        #region Properties

        private bool _isChecked;
        public bool IsChecked
        {
            get
            {
                return _isChecked;
            }
            set
            {
                _isChecked = value;
                OnPropertyChanged("IsChecked");

                if (_context.ItemCheckedCallback != null)
                    _context.ItemCheckedCallback();
            }
        }

        /// <summary>
        /// used for style and for designer
        /// </summary>
        private bool _isPlaying;
        public bool IsPlaying
        {
            get
            {
                return _isPlaying;
            }
            set
            {
                _isPlaying = value;
                OnPropertyChanged("IsPlaying");
            }
        }

        // a hack for triggers ( boolean val triggers )
        public bool IsAudio { get { return true; } }

        #endregion

        public void SetChecked(bool newValue)
        {
            _isChecked = newValue;
            OnPropertyChanged("IsChecked");
        }

        #region Commands
        /// <summary>
        /// binding from the view to command from the context
        /// </summary>
        public ICommand PlayItemOnDifferentDeviceCommand
        {
            get { return _context.getCommand(EDevicesCommands.PlayItemOnDifferentDevice); }
        }

        #endregion

        #region Info

        public String TimeLength
        {
            get { return _model.Timelength; }
        }

        public String ObjectID
        {
            get { return _model.ObjectID; }
        }

        public String Artist
        {
            get { return _model.Artist; }
        }

        public String Title
        {
            get { return _model.Title; }
        }

        public String Album
        {
            get { return _model.Album; }
        }

        public String Thumbnail
        {
            get { return _model.Thumbnail; }
        }

        public int PlayIndex
        {
            get { return _context.playIndex(this); }
        }

        public override string ComparableField
        {
            get
            {
                return _model.Name;
            }
        }

        #endregion


    }


    /// <summary>
    /// displayed for categories
    /// </summary>
    public class CategoryListViewItem : SearchableListItem
    {
        private MusicModel _model;

        public CategoryListViewItem(MusicModel model, ICommand itemSelectCommand, ISearchService searchService)
            : base(model, itemSelectCommand, searchService)
        {
            _model = model;
        }

        public override string ComparableField
        {
            get
            {
                return _model.Name;
            }
        }
    }

    /// <summary>
    /// item displayed at top root-level view. 
    /// Note it is not allowed to play, toggle checkbox or use files commands of this device
    /// </summary>
    public class DeviceListViewItem : BaseListItem
    {
        private DeviceModel _model;

        public DeviceListViewItem(DeviceModel model, ICommand itemSelectCommand)
            : base(model, itemSelectCommand)
        {
            _model = model;

        }


    }

    /// <summary>
    /// displayed for folders
    /// </summary>
    public class FolderListViewItem : SearchableListItem
    {
        private MusicModel _model;
        private ItemsContext _context;

        public FolderListViewItem(MusicModel model, ItemsContext context, ICommand navigateCommand, ISearchService searchService)
            : base(model, navigateCommand, searchService)
        {
            _model = model;
            _context = context;
        }

        #region Commands

        /// <summary>
        /// binding to PlayFolder at list item
        /// </summary>
        public ICommand PlayFolderCommand
        {
            get { return _context.getCommand(EDevicesCommands.PlayFolder); }
        }

        /// <summary>
        /// binding to PlayOnDifferentDevice Command at list item
        /// </summary>
        public ICommand PlayItemOnDifferentDeviceCommand
        {
            get { return _context.getCommand(EDevicesCommands.PlayItemOnDifferentDevice); }
        }

        #endregion

        #region Info

        public String ObjectID
        {
            get { return _model.ObjectID; }
        }


        public override string ComparableField
        {
            get
            {
                return _model.Title;
            }
        }

        #endregion
    }

    /// <summary>
    /// Interaction logic for FolderView.xaml
    /// </summary> 
    public partial class FolderView : System.Windows.Controls.UserControl
    {
        public FolderView()
        {
            InitializeComponent();
        }
    }



    /// <summary>
    /// Interaction logic for CategoryView.xaml
    /// </summary>
    public partial class CategoryView : System.Windows.Controls.UserControl
    {
        public CategoryView()
        {
            InitializeComponent();
        }
    }
}
