/*
 * Lets the user pick a folder and add it to MainModel's folder list. The tree's roots are the
 * drives whose FolderModel is valid. Selecting a node in the tree, or confirming a path typed in
 * TypeFolderPathWindow, writes the path into PathTextBox. Any change to that text enables or
 * disables the Add button. Add passes the path to FoldersModel.AddFolder and closes the window
 * unless the result is -1 or -2.
 */
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WirelessAudio.DMS.Models;
using WirelessAudio.DMS.Resources;
using WirelessAudio.DMS.ViewModels;

namespace WirelessAudio.DMS.View.Windows
{
	/// <summary>
	/// Interaction logic for FolderBrowserWindow.xaml
	/// </summary>
	public partial class FolderBrowserWindow : Window
	{

        public FolderBrowserWindow()
        {
            InitializeComponent();
            Owner = MainViewModel.Instance.MainWindow;
            // This runs after InitializeComponent because FoldersTreeView only exists once the
            // markup is loaded. Drives whose FolderModel reports IsValid false are dropped from
            // the list.
            FoldersTreeView.ItemsSource = DriveInfo.GetDrives().Select(d => new FolderModel(d)).Where(f => f.IsValid).ToList();
        }
        private void FoldersTreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // NewValue is null when the selection is cleared, and the cast gives null for items
            // that are not FolderModel. In both cases PathTextBox keeps its current text.
            var folder = e.NewValue as FolderModel;
            if (folder != null)
                PathTextBox.Text = folder.DirectoryInformation.FullName;
        }
        private void TypePath_Click(object sender, RoutedEventArgs e)
        {
            var typeFolderPath = new TypeFolderPathWindow();
            // ShowDialog returns a nullable bool. Only an explicit true, which
            // TypeFolderPathWindow sets from its confirm button, copies the typed path across.
            if (typeFolderPath.ShowDialog() == true)
                PathTextBox.Text = typeFolderPath.PathTextBox.Text;
        }
        // Shares the chosen folder as the shared-folder page does; a folder already shared, or under one, gets its notice.
        private void Add_Click(object sender, RoutedEventArgs e)
        {
            // Any result other than -1 or -2 counts as success and closes the window.
            var addingFolderResult = MainModel.Instance.FoldersModel.AddFolder(new FolderModel(PathTextBox.Text));
            if (addingFolderResult == -1)
                new MessageBoxWindow(DMSResource.AddExistengFolder, DMSResource.notice).ShowDialog();
            else if (addingFolderResult == -2)
                new MessageBoxWindow(DMSResource.UpperFolderExist, DMSResource.notice).ShowDialog();
            else
                Close();
        }
        private void Close_Window(object sender, RoutedEventArgs e)
        {
            Close();
        }
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
      
        

        }
        private void PathTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Both the tree selection and the typed path reach this handler, so a path that does
            // not exist right now, such as a mistyped one, leaves Add disabled.
            AddButton.IsEnabled = Directory.Exists(PathTextBox.Text);
        }
    }
}
