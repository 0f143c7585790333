/*
 * Backs the delete-folder confirmation dialog. It holds the folder to remove and the window it
 * controls, deletes the folder through MainModel's folders model on OK, and closes the window on
 * OK or cancel. A bound drag command lets the user move the window by pressing the left button on
 * it.
 */
using System.Windows;
using System.Windows.Input;
using MVVM.Base;
using MVVM.Behaviors.Helpers;
using WirelessAudio.DMS.Models;
using WirelessAudio.DMS.View.Windows;

namespace WirelessAudio.DMS.ViewModels.Windows
{
    public class DeleteFolderViewModel : BaseViewModel
    {
        #region Member fields

        private readonly FolderModel folderForDelete;
        private readonly DeleteFolderWindow window;

        #endregion

        #region Constructors

        
        /// <summary>
        /// Both arguments are stored as given. The window is closed and dragged through this
        /// reference, so it must be the dialog that shows this view model.
        /// </summary>
        public DeleteFolderViewModel(FolderModel _folderModel, DeleteFolderWindow _window)
        {
            folderForDelete = _folderModel;
            window = _window;
        }

        #endregion Constructors

        #region Commands

        private ICommand onDeleteOkClickCommand;
        public ICommand OnDeleteOkClickCommand
        {
            get
            {
                if (onDeleteOkClickCommand == null)
                {
                    onDeleteOkClickCommand = new Command(OnDeleteOkClickHandler);
                }
                return onDeleteOkClickCommand;
            }
        }

        private ICommand onDeleteCancelClickCommand;
        public ICommand OnDeleteCancelClickCommand
        {
            get
            {
                if (onDeleteCancelClickCommand == null)
                {
                    onDeleteCancelClickCommand = new Command(OnDeleteCancelClickHandler);
                }
                return onDeleteCancelClickCommand;
            }
        }

        private ICommand onDragMoveCommand;
        public ICommand OnDragMoveCommand
        {
            get
            {
                if (onDragMoveCommand == null)
                {
                    onDragMoveCommand = new Command(OnDragMoveHandler);
                }
                return onDragMoveCommand;
            }
        }

        #endregion Commands

        #region Methods

        /// <summary>
        /// Deletes before closing, so the page's flags, re-raised after ShowDialog returns, already
        /// see the shorter folder list.
        /// </summary>
        private void OnDeleteOkClickHandler(object arg)
        {
            MainModel.Instance.FoldersModel.DeleteFolder(folderForDelete);
            CloseWindow();
        }

        private void OnDeleteCancelClickHandler(object arg)
        {
            CloseWindow();
        }

        private void CloseWindow()
        {
            window.Close(); 
        }

        /// <summary>
        /// Reacts only to mouse button events wrapped in a ParameterWrapper while the left button
        /// is down, because DragMove throws when that button is not pressed.
        /// </summary>
        private void OnDragMoveHandler(object arg)
        {
            ParameterWrapper eventParams = arg as ParameterWrapper;
            if (eventParams != null && eventParams.E is MouseButtonEventArgs)
            {
                MouseButtonEventArgs mouseButtonEventArgs = (eventParams.E as MouseButtonEventArgs);
                if (mouseButtonEventArgs.LeftButton == MouseButtonState.Pressed)
                {
                    window.DragMove();
                }
            }
        }
        #endregion Methods
    }
}
