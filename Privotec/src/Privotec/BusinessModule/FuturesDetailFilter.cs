/*
 * Shows the futures detail filter widget in a fixed-size window through a single shared instance.
 * The window and its widget are created on the first ShowWindow, reused while the window stays
 * open and dropped when it closes. A later ShowWindow then builds new ones. ShowWindow can pass a
 * security and a date range to the widget before showing it.
 */
using Jalsavan.Sdk;
using Privotec.Cbas;
using Privotec.Core;
using Privotec.Sdk;
using Privotec.UI.Controls;
using System;
using System.Windows;

namespace Privotec.BusinessModule
{
    public class FuturesDetailFilter
    {
        private static FuturesDetailFilter _futuresDetailFilterWindow;
        private static readonly string FilterWindowTitle = "明细筛选";
        private static readonly object SyncLock = new Object();
        /// <summary>
        /// Null whenever no window is open; _window_Closed clears it together with _widget.
        /// </summary>
        private PrivotecWindow _window;
        private Privotec.Sdk.ModuleModel.Widget _widget;

        /// <summary>
        /// Double-checked locking: the outer null test avoids taking the lock once the instance
        /// exists, and the inner test stops two threads from both creating one.
        /// </summary>
        public static FuturesDetailFilter Singletonwindow
        {
            get
            {
                if (_futuresDetailFilterWindow == null)
                {
                    lock (SyncLock)
                    {
                        if (_futuresDetailFilterWindow == null)
                        {
                            _futuresDetailFilterWindow = new FuturesDetailFilter();
                        }
                    }
                }

                return _futuresDetailFilterWindow;
            }
        }
        private FuturesDetailFilter()
        {

        }

        /// <summary>
        /// Uses the given owner, or the application's main window when none is given, so the window
        /// opens centred over that owner.
        /// </summary>
        private void CreateWindow(Window ownerWindow = null)
        {
            _window = new PrivotecWindow(false, false)
            {
                Height = 560,
                Width = 870,
                Title = FilterWindowTitle,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.NoResize,
                Owner = ownerWindow == null ? Application.Current.MainWindow : ownerWindow,
            };
            _window.HideMaxAndMinBtn();
            _window.EnableEscapeQuit();

            _window.Loaded += FilterWindow_Loaded;

            _widget = Privotec.Sdk.ModuleModel.ModuleHost.CreateWidget(Privotec.Sdk.ModuleModel.WidgetKeys.FuturesFilter, null);
            _window.Content = _widget;
            _window.Closed += _window_Closed;
        }

        private void _window_Closed(object sender, EventArgs e)
        {
            // Hands ownership back to the main window when another window owned it, then lets go
            // of the content and fields so the next ShowWindow builds a new window.
            if (_window.Owner != null && _window.Owner != Application.Current.MainWindow)
            {
                _window.Owner = Application.Current.MainWindow;
            }
            _window.Content = null;
            _window = null;
            _widget = null;
        }

        private void FilterWindow_Loaded(object sender, RoutedEventArgs e)
        {
            _window.SetTitleContent(FilterWindowTitle);
        }

        /// <summary>
        /// An owner passed in only takes effect when a new window is created; an already open
        /// window keeps its owner.
        /// </summary>
        public void ShowWindow(Security security = null, DateTime startDate = default(DateTime), DateTime endDate = default(DateTime), Window ownerWindow = null)
        {
            CbasControl.SendActionInPage(25122, CbasBurying.Pv, new string[] { "期货通大单筛选明细" });
            if (_window == null)
            {
                CreateWindow(ownerWindow);
            }

            if (null != security)
            {
                (_widget as Privotec.Interface.ISecuritySettable).security = security;
            }

            // default(DateTime) equals DateTime.MinValue, so the range is sent only when both
            // dates were given; a single date is ignored.
            if (startDate != DateTime.MinValue && endDate != DateTime.MinValue)
            {
                (_widget as IFutureDetailFilter).SetTimeSliderValue(startDate, endDate);
            }
            _window.Show();
        }

        public void CloseWindow()
        {
            // Closing raises Closed, which resets the fields, so the next ShowWindow builds a new
            // window.
            if (_window != null)
            {
                _window.Close();
            }
        }
    }
}
