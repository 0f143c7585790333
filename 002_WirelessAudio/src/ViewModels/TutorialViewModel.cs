using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using MVVM.Base;
using WirelessAudio.Models;
using WirelessAudio.Resources;

namespace WirelessAudio.ViewModels
{
    /// <summary>
    /// TutorialViewModel class.
    /// This class provides functionality for the tutorial view.
    /// </summary>
    public class TutorialViewModel : BaseViewModel
    {
        #region Fields

        /// <summary>
        /// Instance of TutorialView.
        /// </summary>
        private readonly Views.TutorialView.TutorialView _tutorialView;

        /// <summary>
        /// List of tutorial models.
        /// </summary>
        private List<TutorialModel> _tutorialModelItems;

        /// <summary>
        /// Instance of tutorial model.
        /// </summary>
        private TutorialModel _currentItem;

        /// <summary>
        /// Close tutorial command.
        /// </summary>
        private ICommand _closeCommand;

        /// <summary>
        /// Next tutorial slide command.
        /// </summary>
        private ICommand _nextTutorialViewCommand;

        /// <summary>
        /// Prev tutorial slide command.
        /// </summary>
        private ICommand _previousTutorialViewCommand;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="TutorialViewModel" /> class.
        /// </summary>
        /// <param name="tutorialView">Instance of TutorialView.</param>
        public TutorialViewModel(Views.TutorialView.TutorialView tutorialView)
        {
            _tutorialView = tutorialView;
            _tutorialModelItems = new List<TutorialModel>();
            CreateTutorialList();
            _currentItem = TutorialModelItems.ElementAt(0);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets list of tutorial models.
        /// </summary>
        public List<TutorialModel> TutorialModelItems
        {
            get { return _tutorialModelItems; }
            set { _tutorialModelItems = value; }
        }

        /// <summary>
        /// Gets or sets instance of tutorial models.
        /// </summary>
        public TutorialModel CurrentItem
        {
            get { return _currentItem; }
            set
            {
                _currentItem = value;
                NotifyPropertyChanged("CurrentItem");
            }
        }
        #endregion

        #region Commands
        /// <summary>
        /// Gets close command.
        /// </summary>
        public ICommand CloseCommand
        {
            get { return _closeCommand ?? (_closeCommand = new PrimitivesMVVM.RelayCommand(CloseHandler)); }
        }

        /// <summary>
        /// Gets next tutorial slide command.
        /// </summary>
        public ICommand NextTutorialViewCommand
        {
            get
            {
                return _nextTutorialViewCommand ?? (_nextTutorialViewCommand = new Command(NextTutorialViewExecute, CanNextTutorialViewExecuteCommand));
            }
        }

        /// <summary>
        /// Gets prev tutorial slide command.
        /// </summary>
        public ICommand PreviousTutorialViewCommand
        {
            get
            {
                return _previousTutorialViewCommand ??
                       (_previousTutorialViewCommand = new Command(PreviousTutorialViewExecute, CanPreviousTutorialViewCommand));
            }
        }
        #endregion

        #region Handle commands

        /// <summary>
        /// Close tutorial command handler.
        /// </summary>
        /// <param name="arg">Object parameter.</param>
        private void CloseHandler(object arg = null)
        {
            _tutorialView.Close();
        }

        /// <summary>
        /// Method that evaluates whether NextTutorialView command is executable.
        /// </summary>
        /// <param name="parameter">Command parameter.</param>
        /// <returns>Returns true if next tutorial slide exists, otherwise false.</returns>
        private bool CanNextTutorialViewExecuteCommand(object parameter)
        {
            if (CurrentItem == null)
            {
                return false;
            }

            return CurrentItem.Index < TutorialModelItems.Count();
        }

        /// <summary>
        /// NextTutorialView command handler.
        /// Method that changes current tutorial slide to next.
        /// </summary>
        /// <param name="parameter">Command parameter.</param>
        private void NextTutorialViewExecute(object parameter)
        {
            if (CurrentItem == null)
            {
                return;
            }

            CurrentItem = TutorialModelItems.ElementAt(CurrentItem.Index);
        }

        /// <summary>
        /// Method that evaluate PreviousTutorialView command is executable.
        /// </summary>
        /// <param name="parameter">Command parameter.</param>
        /// <returns>True if command is executable, otherwise false.</returns>
        private bool CanPreviousTutorialViewCommand(object parameter)
        {
            if (CurrentItem == null)
            {
                return false;
            }

            return CurrentItem.Index > 1;
        }

        /// <summary>
        /// PreviousTutorialView command handler.
        /// </summary>
        /// <param name="parameter">Command parameter.</param>
        private void PreviousTutorialViewExecute(object parameter)
        {
            if (CurrentItem == null)
            {
                return;
            }

            CurrentItem = TutorialModelItems.ElementAt(CurrentItem.Index - 2);
        }

        /// <summary>
        /// Method that creates tutorial list.
        /// </summary>
        private void CreateTutorialList()
        {
            _tutorialModelItems.Add(new TutorialModel { Index = 1, TopImageSource = Common.img_tutorial_01, Text = Common.Tutorial_FirstSlide, RightImageSource = Common.img_tutorial_06});
            TutorialModelItems.Add(new TutorialModel { Index = 2, TopImageSource = Common.img_tutorial_02, Text = Common.Tutorial_SecondSlide, RightImageSource = Common.img_tutorial_07});
            TutorialModelItems.Add(new TutorialModel { Index = 3, TopImageSource = Common.img_tutorial_03, Text = Common.Tutorial_ThirdSlide, RightImageSource = Common.img_tutorial_08});
            TutorialModelItems.Add(new TutorialModel { Index = 4, TopImageSource = Common.img_tutorial_04, Text = Common.Tutorial_FourthSlide, RightImageSource = Common.img_tutorial_09 });
            TutorialModelItems.Add(new TutorialModel { Index = 5, TopImageSource = Common.img_tutorial_05, Text = Common.Tutorial_FifthSlide, RightImageSource = "1", });
        }
        #endregion
    }
}
