/*
 * Hosts a DIY tab control inside a layout window and restores its saved tabs. The static
 * constructor runs once per process: it merges two shared resource dictionaries into the
 * application and subscribes to window-close events, so the static registry of tab controls by
 * window ID drops closed windows. Each page builds one tab per saved layout and reselects the
 * stored tab. A tab's layout JSON is loaded lazily, the first time that tab is selected.
 * RegisterFunction wires function objects to custom events and gives them the tab control.
 */
using Privotec.CompositeControl;
using Privotec.Interface;
using Privotec.Sdk;
using Privotec.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Jalsavan.Sdk;

namespace Product.Base
{
    public class FuturesDiyPage : UserControl, IDisposable
    {
        public static readonly Dictionary<string, DiyHeadTabControl> DicDiyTabControls;

        static FuturesDiyPage()
        {
            DicDiyTabControls = new Dictionary<string, DiyHeadTabControl>();

            Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary()
            {
                Source = new Uri("pack://Application:,,,/Product.Base;component/FuturesDiyPage/Resource/FuturesDiyResourceDictionary.xaml")
            });

            Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary()
            {
                Source = new Uri("pack://Application:,,,/Privotec.CompositeControl;component/FuturesDiy/Resource/FuturesDiyResourceDictionary.xaml")
            });


            Jalsavan.Sdk.AppService.ConsoleEvent.LayoutWindowClosed += OnLayoutWindowClosed;
        }

        /// <summary>
        /// Maps each event type to a multicast delegate that combines every registered function
        /// needing that event.
        /// </summary>
        public readonly Dictionary<DiyEventType, DiyNotifyEventHandler> EventNotifyEventHandlerDic = new Dictionary<DiyEventType, DiyNotifyEventHandler>();

        public FuturesDiyPage(LayoutWindow ownerWindow, List<MenuItem> menuItems = null)
        {
            Style scrollViewerstyle = Application.Current.Resources["DiyPageMoreHotSpaceScrollViewer"] as Style;

            // Keying the style by typeof(ScrollViewer) makes it the implicit style for every
            // ScrollViewer inside this page.
            this.Resources.Add(typeof(ScrollViewer), scrollViewerstyle);

            this._ownerWindow = ownerWindow;

            _mainTab = new DiyHeadTabControl(_ownerWindow, this);
            _mainTab.SelectionChanged += OnTabSelectionChanged;

            if (menuItems != null)
            {
                _mainTab.ExtraMenuItems.AddRange(menuItems);
            }

            InitLayout();
            this.Content = _mainTab;

            // A later page for the same window ID replaces the earlier entry.
            DicDiyTabControls[_ownerWindow.ID] = _mainTab;
        }

        public void RegisterFunction(List<IDiyFunction> functions)
        {
            foreach (var function in functions)
            {
                foreach (var eventT in function.NeededEvents)
                {
                    if (EventNotifyEventHandlerDic.ContainsKey(eventT))
                    {
                        // Because handlers are combined with +=, registering the same function
                        // twice makes it receive each event twice.
                        EventNotifyEventHandlerDic[eventT] += function.OnNotifyCustomEvent;
                    }
                    else
                    {
                        EventNotifyEventHandlerDic[eventT] = function.OnNotifyCustomEvent;
                    }

                }
                function.TabControlContainer = _mainTab;
            }
        }

        private void InitLayout()
        {
            List<DiyLayoutModel> diylayoutInfos = _ownerWindow.LayoutConfigInstance.GetDiyLayoutInfo();
            if (diylayoutInfos == null)
            {
                // A null list gives one default tab. An empty list gives no tabs and skips
                // restoring the selection.
                _mainTab.AddBattleTabItem();
                return;
            }

            if (!diylayoutInfos.Any())
            {
                return;
            }
            foreach (var layoutInfo in diylayoutInfos)
            {
                if (_mainTab.AddBattleTabItem() is DiyHeadTabItem diyTabItem)
                {
                    diyTabItem.Header = layoutInfo.Name;
                    // Tag holds the IsTemplate flag and also marks the tab as not yet loaded;
                    // OnTabSelectionChanged clears it after loading.
                    diyTabItem.Tag = layoutInfo.IsTemplate;
                    diyTabItem.IsTempalteSelectItem = layoutInfo.IsTemplate;
                }


            }
            var hasSelectedIndex = byte.TryParse(_ownerWindow.WindowConfig.GetSelectedTitle( Jalsavan.Sdk.PageNames.GetPageIndex(Jalsavan.Sdk.PageNames.FuturesDiyPage) ), out byte selectedIndex);
            // A stored value that fails to parse becomes 0, and an index past the last tab falls
            // back to the first. For example, with 3 tabs a stored 5 selects tab 0.
            _mainTab.SelectedIndex = selectedIndex < 0 || selectedIndex >= _mainTab.Items.Count ? 0 : selectedIndex;
        }

        private void OnTabSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged bubbles up from nested selectors, so only events raised by a
            // TabControl are handled.
            if (!(e.Source is TabControl))
                return;

            if (_mainTab.SelectedItem == _lastSelectItem) return;

            // The index is saved before the item type is checked, so every new selection is
            // remembered.
            _ownerWindow.WindowConfig.SetSelectedTitle(Jalsavan.Sdk.PageNames.GetPageIndex(Jalsavan.Sdk.PageNames.FuturesDiyPage), _mainTab.SelectedIndex);

            if (!(_mainTab.SelectedItem is DiyHeadTabItem selectedItem))
                return;
            _lastSelectItem = selectedItem;
            var btag = selectedItem.Tag;
            if (btag == null)
                return;

            // Only tabs whose Tag parses as false are loaded, meaning non-template tabs not yet
            // loaded. A bool Tag's ToString gives "True" or "False", which bool.TryParse reads
            // back.
            if (!bool.TryParse(btag.ToString(), out bool isTempalte) || isTempalte)
                return;
            var header = selectedItem.Header.ToString();
            // The tab header is the key used to look up the saved layout JSON.
            string json = _ownerWindow.LayoutConfigInstance.GetLayoutJson(header);
            if (string.IsNullOrEmpty(json))
                return;

            var layoutJson = JsonParser.Instanse.DeserializeToStr<FuturesDiyLayoutJson>(json);
            selectedItem.InitLayout(layoutJson);
            // Clearing Tag makes later selections of this tab skip reloading.
            selectedItem.Tag = null;

        }
        private bool disposedValue;
        private LayoutWindow _ownerWindow;
        private TabItem _lastSelectItem;

        private static void OnLayoutWindowClosed(string windowID)
        {
            if (string.IsNullOrEmpty(windowID))
                return;
            // Dictionary.Remove ignores a missing key, so closing a window that never hosted a
            // page changes nothing.
            DicDiyTabControls.Remove(windowID);
        }
        private DiyHeadTabControl _mainTab;
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    _mainTab?.Dispose();
                }
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }


    }
}
