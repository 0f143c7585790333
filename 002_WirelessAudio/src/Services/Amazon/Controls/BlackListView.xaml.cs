/*
 * Keeps the last grid column header stretched to fill the list's width. It recomputes the width on
 * load, on each resize and while a column header thumb is dragged, after the helper has applied
 * its minimum-width rule.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using WirelessAudio.Services._ServiceBase.Controls;
using WirelessAudio.Services.Amazon.Helper;

namespace WirelessAudio.Services.Amazon.Controls {
	class BlackListView : LoadableListBox, IDisposable {
		public BlackListView() {
			Loaded += OnLoaded;
			SizeChanged += OnSizeChanged;
			// The last argument is true, so this list still receives thumb drags that the header
			// has already marked handled.
			AddHandler(Thumb.DragDeltaEvent, new DragDeltaEventHandler(OnThumbDragDeltaEvent), true);
		}

		public void Dispose() {
			Loaded -= OnLoaded;
			SizeChanged -= OnSizeChanged;
		}
		private void HandleLastColumnHeaderWidth() {
			// Reserves 16 units when the vertical scroll bar is shown and 2 otherwise, so the last
			// column does not run under the bar.
			int adjustContent = VerticalScrollBarVisibility == Visibility.Visible ? 16 : 2;
			AmazonControlHelper.HandleLastColumnHeaderWidth(ActualWidth, adjustContent, this.View as GridView);
		}

		private void OnLoaded(object sender, RoutedEventArgs e) {
			HandleLastColumnHeaderWidth();
		}
		private void OnSizeChanged(object sender, SizeChangedEventArgs e) {
			HandleLastColumnHeaderWidth();
		}

		private void OnThumbDragDeltaEvent(object sender, DragDeltaEventArgs e) {
			AmazonControlHelper.HandleColumnHeaderMinWidth(e);
			HandleLastColumnHeaderWidth();
		}
	}
}
