/*
 * Shows the confirmation window for deleting a folder. The window's DeleteFolderViewModel gets
 * both the folder and this window, and the main window owns it.
 */
using System.Windows;
using System.Windows.Controls;
using WirelessAudio.DMS.Models;
using WirelessAudio.DMS.ViewModels;
using WirelessAudio.DMS.ViewModels.Windows;

namespace WirelessAudio.DMS.View.Windows
{
	/// <summary>
	/// Interaction logic for DeleteFolderWindow.xaml
	/// </summary>
	public partial class DeleteFolderWindow : Window
	{
		public DeleteFolderWindow(FolderModel folderModel)
		{
			// DataContext is assigned before InitializeComponent, so the bindings in the markup
			// find the view model as soon as they are created.
			DataContext = new DeleteFolderViewModel(folderModel, this);
			Owner = MainViewModel.Instance.MainWindow;
			InitializeComponent();
		}
	}
}
