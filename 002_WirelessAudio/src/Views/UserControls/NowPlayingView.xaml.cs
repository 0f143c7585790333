/*
 * Switches the main window between layout presets and lets the now-playing view drag the window.
 * NowPlayingView holds a WindowStateInfo in its ViewState dependency property. It applies that
 * value to Application.Current.MainWindow when the value changes after loading, or on load if the
 * value was set earlier. WindowStateInfo is a snapshot of size limits, window state, resize mode
 * and WindowChrome resize border; it can be captured from the current window or taken from fixed
 * presets. Applying a snapshot first shifts the window so its right edge stays in place, then
 * writes the limits and size.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shell;

namespace WirelessAudio.Views.UserControls
{
    /// <summary>
    /// NowPlayingView.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class NowPlayingView : UserControl
    {
        public static DependencyProperty ViewStateProperty =
            DependencyProperty.Register("ViewState", typeof(WindowStateInfo), typeof(NowPlayingView), new PropertyMetadata(OnViewStateChanged));

        public NowPlayingView()
        {
            InitializeComponent();
        }

        public WindowStateInfo ViewState
        {
            get { return (WindowStateInfo)GetValue(ViewStateProperty); }
            set { SetValue(ViewStateProperty, value); }
        }

        /// <summary>
        /// Ignores null values and views that are not yet loaded; onLoaded applies the value in
        /// that case, so a ViewState set in markup or by binding still takes effect.
        /// </summary>
        static void OnViewStateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) 
        {
            WindowStateInfo state = e.NewValue as WindowStateInfo;
            if (state == null) return;

            FrameworkElement frameworkElement = d as FrameworkElement;

            if (frameworkElement == null || frameworkElement.IsLoaded == false)
                return;

            state.ApplyToMainWindow();
        }

        void onLoaded(object sender, RoutedEventArgs e)
        {
            if (ViewState == null) return;

            ViewState.ApplyToMainWindow();
        }

        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove needs the left button held, so other buttons are ignored.
            if (e.LeftButton == MouseButtonState.Pressed)
                Window.GetWindow(this).DragMove();
        }
    }

    public class WindowStateInfo
    {
        /// <summary>
        /// Captures the main window's current settings; with no main window, or no WindowChrome,
        /// the remaining fields keep their default values.
        /// </summary>
        public static WindowStateInfo Current
        {
            get
            {
                WindowStateInfo state = new WindowStateInfo();

                Window mainWindow = Application.Current.MainWindow;
                if (mainWindow == null) return state;

                state._width = mainWindow.Width;
                state._height = mainWindow.Height;
                state._minWidth = mainWindow.MinWidth;
                state._minHeight = mainWindow.MinHeight;
                state._maxWidth = mainWindow.MaxWidth;
                state._maxHeight = mainWindow.MaxHeight;
                state._state = mainWindow.WindowState;
                state._resizeMode = mainWindow.ResizeMode;
                WindowChrome chrome = WindowChrome.GetWindowChrome(mainWindow);
                if (chrome == null) return state;

                state._resizeBorderThickness = chrome.ResizeBorderThickness;

                return state;
            }
        }

        /// <summary>
        /// Fixed at 310 wide, starting 661 tall, with a 340 minimum height and no upper height
        /// limit.
        /// </summary>
        public static WindowStateInfo NowPlayingWithPlayList
        {
            get
            {
                WindowStateInfo state = new WindowStateInfo();

                state._width = 310;
                state._height = 661;
                state._minWidth = 0;
                state._minHeight = 340;
                state._maxWidth = 310;
                state._maxHeight = double.PositiveInfinity;
                state._state = WindowState.Normal;
                state._resizeMode = ResizeMode.NoResize;
                state._resizeBorderThickness = new Thickness();

                return state;
            }
        }

        /// <summary>
        /// Fixed at 310 by 340, with minimum and maximum equal to the size.
        /// </summary>
        public static WindowStateInfo NowPlaying
        {
            get
            {
                WindowStateInfo state = new WindowStateInfo();

                state._width = 310;
                state._height = 340;
                state._minWidth = 0;
                state._minHeight = 340;
                state._maxWidth = 310;
                state._maxHeight = 340;
                state._state = WindowState.Normal;
                state._resizeMode = ResizeMode.NoResize;
                state._resizeBorderThickness = new Thickness();

                return state;
            }
        }

        /// <summary>
        /// Does nothing without a main window; a missing WindowChrome only skips the resize border.
        /// </summary>
        public void ApplyToMainWindow()
        {

            Window mainWindow = Application.Current.MainWindow;
            if (mainWindow == null) return;

       

            //screen 바깥에 윈도우가 나가는걸 방지
            FreezRightSide();
            // Both position adjustments run before Width changes, because FreezRightSide reads the
            // old ActualWidth.
            FitScreen();

            mainWindow.MinWidth = _minWidth;
            mainWindow.MinHeight = _minHeight;
            mainWindow.MaxWidth = _maxWidth;
            mainWindow.MaxHeight = _maxHeight;
            mainWindow.Width = _width;
            mainWindow.Height = _height;
            mainWindow.WindowState = _state;
            mainWindow.ResizeMode = _resizeMode;
            WindowChrome chrome = WindowChrome.GetWindowChrome(mainWindow);

            if (chrome == null) return;
            chrome.ResizeBorderThickness = _resizeBorderThickness;
        }


        void FitScreen()
        {
            Window mainWindow = Application.Current.MainWindow;


            if (mainWindow == null) return;



            // Pulls the window back if the shift in FreezRightSide moved it past the left edge of
            // the virtual screen.
            if (mainWindow.Left < SystemParameters.VirtualScreenLeft)
            {
                mainWindow.Left = SystemParameters.VirtualScreenLeft;
            }
        }


        /// <summary>
        /// Keeps the right edge in place when only the size changes: for example, Left 1000 and
        /// ActualWidth 800 with a target width of 310 move Left to 1490, so the right edge stays at
        /// 1800. This is skipped when the window state is about to change.
        /// </summary>
        void FreezRightSide()
        {
            Window mainWindow = Application.Current.MainWindow;
            if (mainWindow == null) return;


            if (mainWindow.WindowState == _state)
            {
                mainWindow.Left += mainWindow.ActualWidth - _width;
            }
        }



        #region props.
        /// <summary>
        /// Snapshot values that ApplyToMainWindow writes to the main window.
        /// </summary>
        WindowState _state;
        ResizeMode _resizeMode;
        double _width;
        double _height;
        double _minWidth;
        double _minHeight;
        double _maxWidth;
        double _maxHeight;
        Thickness _resizeBorderThickness;
        #endregion
    }
}
