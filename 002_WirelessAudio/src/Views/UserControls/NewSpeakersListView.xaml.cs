/*
 * Shows hover popups over the speaker list and works out how many speakers fit in the horizontal
 * row. Hovering a list item opens one of two popups, bound to that item's view model: one shared
 * by grouped and surround sets, one for single speakers. Leaving the item closes its popup unless
 * the pointer has moved onto it, and the popup's own MouseLeave closes it afterwards. The layout
 * handler measures the row and passes a count to the SpeakerListViewModel in the DataContext.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WirelessAudio.ViewModels;
using System.Xml.Serialization;
using WirelessAudio.Devices;
using System.Windows.Threading;
using System.Windows.Controls.Primitives;


namespace WirelessAudio.Views.UserControls
{
    /// <summary>
    /// NewSpeakersListView.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class NewSpeakersListView : UserControl
    {

        public NewSpeakersListView()
        {
            InitializeComponent();
            // Each popup closes itself when the pointer leaves it, which pairs with
            // Remove_PopupTip keeping a popup open while the pointer is over it.
            listViewPopup.MouseLeave += new MouseEventHandler(this.Update);
            listViewPopupGroupSurround.MouseLeave += new MouseEventHandler(this.Update1);


        }

        /// <summary>
        /// Runs on MouseEnter of each ListViewItem; the item's DataContext picks the popup, and
        /// PlacementTarget anchors that popup to the hovered item.
        /// </summary>
        private void Get_PopupTip(object sender, MouseEventArgs e)
        {
            ListViewItem source = e.Source as ListViewItem;
            source.GetType();


            object obj = source.DataContext;
            GroupedSpeakerViewModel groupVm = obj as GroupedSpeakerViewModel;
            if (groupVm != null)
            {

                listViewPopupGroupSurround.DataContext = source.DataContext;
                listViewPopupGroupSurround.PlacementTarget = source;
                listViewPopupGroupSurround.IsOpen = true;

            }
            else
            {
                object obj1 = source.DataContext;
                SurroundViewModel surroundVm = obj1 as SurroundViewModel;
                if (surroundVm != null)
                {


                    listViewPopupGroupSurround.DataContext = source.DataContext;
                    listViewPopupGroupSurround.PlacementTarget = source;
                    listViewPopupGroupSurround.IsOpen = true;

                }
                else
                {
                    listViewPopup.DataContext = source.DataContext;
                    listViewPopup.PlacementTarget = source;
                    listViewPopup.IsOpen = true;

                }

            }

        }

        /// <summary>
        /// Runs on MouseLeave of an item; checking IsMouseOver lets the pointer travel from the
        /// item onto its popup without the popup closing.
        /// </summary>
        private void Remove_PopupTip(object sender, MouseEventArgs e)
        {
            //Source
            object source = e.Source;
            if (listViewPopup.IsMouseOver)
            {
                listViewPopup.IsOpen = true;
            }
            else
            {
                listViewPopup.IsOpen = false;
            }


            if (listViewPopupGroupSurround.IsMouseOver)
            {
                listViewPopupGroupSurround.IsOpen = true;
            }
            else
            {
                listViewPopupGroupSurround.IsOpen = false;
            }

        }
        private void Update(object sender, MouseEventArgs e)
        {
            listViewPopup.IsOpen = false;
        }

        private void Update1(object sender, MouseEventArgs e)
        {
            listViewPopupGroupSurround.IsOpen = false;
        }
        private void LayoytUpdate(object sender, EventArgs e)
        {

            if (speakersList.ItemsSource != null)
            {
                // Each item is counted as 203 wide and 145 is taken off the row width; for
                // example, ActualWidth 1000 gives 855 / 203 = 4.21, which rounds up to 5.
                double itemWidth = 203;
                double listActualWidth = speakersList.ActualWidth - 145;
                int numberOfItem = ((int)Math.Ceiling(listActualWidth / itemWidth));

                // Each grouped or surround entry lowers the count by one, so with one such entry
                // the 5 above becomes 4; this needs the DataContext to be a SpeakerListViewModel.
                foreach (var item in (this.DataContext as SpeakerListViewModel).Speakers)
                {
                    if (item is SurroundViewModel || item is GroupedSpeakerViewModel)
                    {
                        numberOfItem--;

                    }

                }
                (this.DataContext as SpeakerListViewModel).UpdateSpeakerList(numberOfItem);
            }
        }
    }
}
