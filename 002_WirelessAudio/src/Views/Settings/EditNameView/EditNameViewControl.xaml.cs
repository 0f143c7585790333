/*
 * Code-behind for the speaker rename view. It exposes rename, icon-change, clear and cancel
 * commands for the XAML. It warns when a name goes over 20 trimmed characters and keeps the
 * EditList selection from becoming empty. HandlePopup stores the speaker view model taken from a
 * PopupContentControl and makes it the TimerGrid's data context. Cancel closes the hosting window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

using WirelessAudio.Devices;
using WirelessAudio.Helpers;
using WirelessAudio.Helpers.DispatcherWrapper;
using WirelessAudio.Models;
using WirelessAudio.Models.Enums;
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.Resources;
using WirelessAudio.ViewModels;
using Binding = System.Windows.Data.Binding;


namespace WirelessAudio.Views.Settings.EditNameView
{
    /// <summary>
    /// Interaction logic for EditNameViewControl.xaml
    /// </summary>
    public partial class EditNameViewControl : UserControl
    {
        /// <summary>
        /// Only read and cleared in OnMouseUp; when true, the next mouse-up over EditList reopens
        /// _editNamePopup once.
        /// </summary>
        private bool _sleepTimerUpFlag;
        private string _spkname;
        /// <summary>
        /// Set by HandlePopup from the clicked PopupContentControl; it stays null until that
        /// handler runs.
        /// </summary>
        public BaseSpeakerViewModel baseSpeakerVM;
        private EditNamePopup _editNamePopup;

        public EditNameViewControl()
        {
            InitializeComponent();
            this.EditList.MouseUp += this.OnMouseUp;
            this.TimerGrid.MouseWheel += this.OnMouseWheel;
        }


        /// <summary>
        /// TextChanged fires after the edit is applied, so this only shows the notice. For example,
        /// 21 non-space characters trigger it, but 20 characters plus trailing spaces do not,
        /// because of Trim.
        /// </summary>
        private void Box_TextChanged(object sender, TextChangedEventArgs e)
        {
            var box = sender as TextBox;
            if (box == null)
            {
                return;
            }
            var count = box.Text.ToString().Trim().Length;
            if (count > 20)
            {
                PopUpFactory.CreateMessagePopUp(new PopUpModel(Common.Base_NOTICE, "Maximum number of characters exceeded."), EPopUpActions.Ok); 
                e.Handled = true;
            }
        }


        /// <summary>
        /// Assumes sender is a PopupContentControl; any other sender makes element null and the
        /// next line throws.
        /// </summary>
        protected void HandlePopup(object sender, MouseButtonEventArgs e)
        {
            PopupContentControl element = sender as PopupContentControl;
            baseSpeakerVM = element.PopupDataContext as BaseSpeakerViewModel;
            TimerGrid.DataContext = baseSpeakerVM;
        }

        /// <summary>
        /// Needs both the flag and an existing popup; clearing the flag first makes the reopen
        /// happen only once per flag set.
        /// </summary>
        private void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (_sleepTimerUpFlag && _editNamePopup != null)
            {
                _sleepTimerUpFlag = false;
                _editNamePopup.IsOpen = true;
            }
        }


        #region SpeakerName

        /// <summary>
        /// Defaults to null; Clear rebinds it to the data context's SpeakerName path.
        /// </summary>
        public static readonly DependencyProperty SpeakerNameProperty = DependencyProperty.Register(
            "SpeakerName",
            typeof(string),
            typeof(EditNameViewControl), new PropertyMetadata(null));

        private void ToggleButton_Checked(object sender, RoutedEventArgs e)
        {
        }




        private void OnMouseWheel(object sender, MouseWheelEventArgs e)
        {
        }



        /// <summary>
        /// Fires when the box is shown and also when it is hidden, and it focuses and selects the
        /// whole name both times.
        /// </summary>
        private void EditSpeakerNameTextBoxOnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var _textBoxName = sender as TextBox;
            if (_textBoxName == null)
            {
                return;
            }

            _textBoxName.Focus();
            _textBoxName.SelectAll();

        }

        public string SpeakerName
        {
            get { return (string)GetValue(SpeakerNameProperty); }
            set { SetValue(SpeakerNameProperty, value); }
        }

        private string SpkName
        {
            get { return _spkname; }
            set { _spkname = value; }
        }
        #endregion


        #region RenameSpeakerCommand

        /// <summary>
        /// Supplied from outside, typically by XAML binding; this class never executes it.
        /// </summary>
        public static readonly DependencyProperty RenameSpeakerCommandProperty = DependencyProperty.Register(
            "RenameSpeakerCommand",
            typeof(ICommand),
            typeof(EditNameViewControl), new PropertyMetadata(null));

        public ICommand RenameSpeakerCommand
        {
            get { return (ICommand) GetValue(RenameSpeakerCommandProperty); }
            set { SetValue(RenameSpeakerCommandProperty, value); }
        }

        #endregion


        #region ChangeSpeakerIconCommand

        public static readonly DependencyProperty ChangeSpeakerIconCommandProperty = DependencyProperty.Register(
            "ChangeSpeakerIconCommand",
            typeof(ICommand),
            typeof(EditNameViewControl), new PropertyMetadata(null));

        public ICommand ChangeSpeakerIconCommand
        {
            get { return (ICommand) GetValue(ChangeSpeakerIconCommandProperty); }
            set { SetValue(ChangeSpeakerIconCommandProperty, value); }
        }

        #endregion

        #region ClearTextBoxCommand

        private ICommand _clearTextBoxCommand;

        public ICommand ClearTextBoxCommand
        {
            // Created lazily on first read and then reused, so bindings always see the same
            // command instance.
            get { return _clearTextBoxCommand ?? (_clearTextBoxCommand = new RelayCommand(ExecuteClearTextBoxCommand)); }
        }

        /// <summary>
        /// Expects the target TextBox as the command parameter; any other parameter, or null, does
        /// nothing.
        /// </summary>
        private void ExecuteClearTextBoxCommand(object parameter)
        {
            TextBox t = parameter as TextBox;
            if (t == null)
            {
                return;
            }

            t.Clear();
        }

        #endregion


        #region CanselRenameSpeakerCommand

        private ICommand _canselRenameSpeakerCommand;

        public ICommand CanselRenameSpeakerCommand
        {
            get { return _canselRenameSpeakerCommand ?? (_canselRenameSpeakerCommand = new RelayCommand(o => { Clear(); })); }
        }

        /// <summary>
        /// Deselects the default speaker list. SetBinding replaces any local value of SpeakerName,
        /// so the property shows the bound view-model name again.
        /// </summary>
        private void Clear()
        {
            DefaultSpaekerInfolist.SelectedIndex = -1;
            SetBinding(SpeakerNameProperty, new Binding("SpeakerName"));
        }

        #endregion


        /// <summary>
        /// Keeps EditList from ending up with no selection. When a change only removes items, the
        /// removed item is reselected if it is still in the list. Otherwise the first item is
        /// selected, unless something is already selected.
        /// </summary>
        private void EditList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            if (e.AddedItems.Count == 0 && e.RemovedItems.Count > 0)
            {
                if (EditList.Items.Contains(e.RemovedItems[0]))
                {
                    // Setting SelectedValue raises this handler again, but that pass adds an item,
                    // so the outer condition stops any recursion.
                    EditList.SelectedValue = e.RemovedItems[0];
                    // ContainerFromItem returns null for items whose container has not been
                    // generated, such as virtualized rows, so the IsSelected step is skipped then.
                    ListBoxItem listBoxSource = EditList.ItemContainerGenerator.ContainerFromItem(e.RemovedItems[0]) as ListBoxItem;
                    if (listBoxSource != null)
                    {
                        listBoxSource.IsSelected = true;
                    }
                }
                else if (EditList.Items.Count > 0)
                {
                    // Another selection is already in place, so it is left alone.
                    if (EditList.SelectedValue != null && EditList.SelectedIndex != -1)
                    {
                        return;
                    }
                    EditList.SelectedValue = EditList.Items[0];
                    ListBoxItem listBoxSource = EditList.ItemContainerGenerator.ContainerFromItem(EditList.Items[0]) as ListBoxItem;
                    if (listBoxSource != null)
                    {
                        if (listBoxSource != null)
                        {
                            listBoxSource.IsSelected = true;
                        }
                    }
                }
            }

        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Closes whichever window hosts this control; GetWindow returns null if there is none.
            Window w = Window.GetWindow(this);
            w.Close();
        }

        /// <summary>
        /// KeyDown runs before the pressed key changes the text, so the check sees the text as it
        /// was. The notice therefore comes on the key press after the trimmed length has passed 20.
        /// </summary>
        private void Box_KeyDown(object sender, KeyEventArgs e)
        {
            var box = sender as TextBox;
            if (box == null)
            {
                return;
            }
            var count = box.Text.ToString().Trim().Length;
            if (count > 20)
            {
                PopUpFactory.CreateMessagePopUp(new PopUpModel(Common.Base_NOTICE, "Maximum number of characters exceeded."), EPopUpActions.Ok);
                e.Handled = true;
            }
        }
    }
}
