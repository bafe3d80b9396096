/*
 * Shows a clickable connection icon with a menu for picking the data server address. The
 * constructor subscribes to online and offline events on the distributed event bus, and Dispose
 * removes those subscriptions. Each event marshals to the UI thread and picks an icon from the
 * SDK's main and vice online flags. The first click builds a context menu of server groups, each a
 * header item tagged with its service tags, followed by checkable IP items tagged with a
 * ServerMenuItemInfo. Each opening re-checks the current session's IP and pings the visible IP
 * items, and clicking an IP item asks the SDK to switch to it.
 */
using Flight.Base;
using Privotec.Core;
using Privotec.UI;
using Privotec.UI.Controls;
using Privotec.Util;
using Jalsavan.Sdk;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Privotec.BusinessModule
{
    /// <summary>
    /// 主板上显示的表明连接状态的icon
    /// </summary>
    public class NetworkStatusIcon : UserControl, IDisposable
    {
        /// <summary>
        /// Both icons are built once and swapped into the button's Content by ShowOnline and
        /// ShowOffline rather than being recreated on each state change.
        /// </summary>
        private PrivotecIcon _connectedIcon;
        private PrivotecIconConst _disconnectedIcon;

        TransparentButton _iconButton;
        /// <summary>
        /// Suffixes appended to an IP item's header: the first while its ping is pending, the
        /// second when the ping reply is not Success.
        /// </summary>
        private string _testSpeed;
        private string _noNetwork;

        public NetworkStatusIcon()
        {
            _connectedIcon = new PrivotecIcon("GeometryGroup.Connected");
            _disconnectedIcon = new PrivotecIconConst("DrawingGroup.Disconnected");
            _iconButton = new TransparentButton()
            {
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center,
                Height = 22,
                Width = 22,
                Padding = new Thickness(3, 2, 3, 0),
                Margin = new Thickness(2, 0, 2, 0)
            };
            _testSpeed = "测速中";
            _noNetwork = "无响应";
            // The connected icon is shown until the first online or offline event arrives, since
            // nothing reads the SDK flags at construction.
            _iconButton.Content = _connectedIcon;
            _iconButton.Click += IconButton_Click;
            Content = _iconButton;

            // Both event types route to ChangeIconState, which reads the SDK flags itself, so the
            // event payload is not used.
            DistributedEventBus.Instance.Subscribe<OnlinedArg>(ChangeIconNetState);
            DistributedEventBus.Instance.Subscribe<OfflinedArg>(ChangeIconNetState);

            Cursor = Cursors.Hand;
        }

        private void IconButton_Click(object sender, RoutedEventArgs e)
        {
            // The menu is built on the first click only and reused afterwards; opening it raises
            // Opened, which refreshes which IP item is checked.
            CreateContextMenu();
            ContextMenu.IsOpen = true;
        }

        private void CreateContextMenu()
        {
            if (ContextMenu == null)
            {
                ContextMenu = new ContextMenu();
                // The menu opens in its own popup, so it is given the application resources to
                // resolve styles and the brush keys set on its items.
                ContextMenu.Resources = Application.Current.Resources;
                ContextMenu.Opened += ContextMenu_Opened;

                // Each list holds a header item per server group followed by that group's IP
                // items; UpdateConnectionCheckStatus depends on that order.
                List<MenuItem> contextMenuV2List = MakeDataServerGroupMenu(DataCenter.Current.V2DefaultHeader, Jalsavan.Sdk.NewProtocol.DataCenter.ServerGroupsV2);
                List<MenuItem> contextMenuV3List = MakeDataServerGroupMenu(DataCenter.Current.V3DefaultHeader, Jalsavan.Sdk.NewProtocol.DataCenter.ServerGroupsV3);

                IEnumerable<MenuItem> contextMenuList = contextMenuV2List;
                // Only inner users see the V3 groups, appended after the V2 ones.
                if (InnerUser.IsInner())
                {
                    contextMenuList = contextMenuV2List.Concat(contextMenuV3List);
                }

                foreach (var menuItem in contextMenuList)
                {
                    ContextMenu.Items.Add(menuItem);
                }
            }
        }

        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            UpdateConnectionCheckStatus();
        }

        private void ChangeIconNetState(OnlinedArg arg)
        {
            ChangeIconState();
        }

        private void ChangeIconNetState(OfflinedArg arg)
        {
            ChangeIconState();
        }

        private void ChangeIconState()
        {
            // Invoke runs the check synchronously on the control's dispatcher thread, where
            // Content and ToolTip may be set, whatever thread published the event.
            Dispatcher.Invoke(() =>
            {
                // Online requires both the main and the vice connection; if either is down, the
                // disconnected icon is shown.
                if (Jalsavan.Sdk.NewProtocol.DataCenter.IsM_hqMainOnlined && Jalsavan.Sdk.NewProtocol.DataCenter.IsM_hqViceOnlined)
                {
                    ShowOnline();
                }
                else
                {
                    ShowOffline();
                }
            });
        }

        private void UpdateConnectionCheckStatus()
        {
            // Holds the session found from a header item; the IP items that follow it are compared
            // against its connected endpoint.
            Privotec.Core.Protocols.IDataSession connecedSession = null;
            foreach (var item in ContextMenu.Items)
            {
                if (item is MenuItem menuItem)
                {
                    if (menuItem.Tag is string)
                    {
                        string tags = menuItem.Tag as string;
                        if (tags != null)
                        {
                            // Header items carry the group's joined tags string, which is the key
                            // for looking up that group's session.
                            var findSession = Jalsavan.Sdk.NewProtocol.DataCenter.FindSessionByTags(tags);
                            if (findSession != null)
                            {
                                connecedSession = findSession;
                            }
                        }
                    }
                    else if (menuItem.Tag is ServerMenuItemInfo)
                    {
                        var servermenuItem = menuItem.Tag as ServerMenuItemInfo;
                        if (servermenuItem != null)
                        {
                            // An IP item is checked only if the session has a connected endpoint
                            // whose address equals the item's IP; the port is not compared. With
                            // no session found so far, the item is unchecked.
                            if (connecedSession?.ConnectedEndPoint != null && servermenuItem.IpAddress.Equals(connecedSession.ConnectedEndPoint.Address))
                            {
                                menuItem.IsChecked = true;
                            }
                            else
                            {
                                menuItem.IsChecked = false;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the items for one server group list; a null list gives an empty list, and any
        /// exception is logged and the items built so far are returned.
        /// </summary>
        private List<MenuItem> MakeDataServerGroupMenu(string defaultName, IList<DataServerGroup> serverGroupList)
        {
            var menuItems = new List<MenuItem>();
            try
            {
                if (serverGroupList == null)
                {
                    return menuItems;
                }
                int count = 0;
                foreach (DataServerGroup serverGroup in serverGroupList)
                {
                    // Tags {"a","b"} join to "a,b"; an empty tag list joins to an empty string,
                    // and the header then uses defaultName.
                    string strTags = String.Join(",", serverGroup.ServiceTags);
                    if (string.IsNullOrEmpty(strTags))
                    {
                        strTags = defaultName;
                    }

                    string strHeader = strTags;
                    if (InnerUser.IsInner())
                    {
                        // Inner users also see the port, e.g. tags "a,b" with port 9000 give
                        // header "a,b:9000"; the Tag keeps the tags alone so the session lookup
                        // still matches.
                        strHeader = $"{strTags}:{serverGroup.Port}";
                    }

                    MenuItem topMenuItem = new MenuItem
                    {
                        Header = strHeader,
                        Tag = strTags,
                        IsCheckable = false,
                    };
                    topMenuItem.SetForegroundKey(BrushKeys.DataUnchanged);
                    menuItems.Add(topMenuItem);

                    // One checkable item per address, tagged with its group and IP so the
                    // visibility and click handlers can ping it or switch to it.
                    foreach (IPAddress ip in serverGroup.AddressList)
                    {
                        ServerMenuItemInfo tagItem = new ServerMenuItemInfo
                        {
                            ServerGroup = serverGroup,
                            IpAddress = ip,
                        };

                        MenuItem item = new MenuItem
                        {
                            Header = ip.ToString(),
                            Tag = tagItem,
                            IsCheckable = true
                        };
                        // IsVisibleChanged fires each time the menu is shown, so the latency text
                        // is refreshed on every opening.
                        item.IsVisibleChanged += IpItem_IsVisibleChanged;
                        item.Click += IpItem_Click;

                        menuItems.Add(item);
                    }

                    count++;
                    // Non-inner users get at most the first two groups of each list; e.g. five
                    // groups yield two headers with their IP items.
                    if (!InnerUser.IsInner() && count == 2)
                    {
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError("MakeDataServerGroupMenu Error:" + ex.ToString());
            }

            return menuItems;
        }

        private async void IpItem_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Hiding the menu also raises this event; only the change to visible starts a ping.
            if (!(bool)e.NewValue)
            {
                return;
            }

            try
            {
                var ipItem = sender as MenuItem;
                var serverMenuItem = ipItem.Tag as ServerMenuItemInfo;
                string strTags = String.Join(",", serverMenuItem.ServerGroup.ServiceTags);
                var ip = serverMenuItem.IpAddress;

                string strIp = ip.ToString();
                // The pending suffix stays until the ping completes; the handler resumes on the UI
                // thread after await, so Header can be set there.
                ipItem.Header = strIp + " " + _testSpeed;
                using (Ping pingSender = new Ping())
                {
                    PingReply reply = await pingSender.SendPingAsync(ip);

                    if (reply.Status == IPStatus.Success)
                    {
                        long rtt = reply.RoundtripTime;
                        string state = string.Empty;

                        // Round-trip bands: below 100 ms is fast, 100 to 499 ms is medium, 500 ms
                        // and above is slow; e.g. 230 ms gives the IP followed by the medium label
                        // and "230 ms".
                        if (rtt < 100L)
                        {
                            state = "快";
                        }
                        else if (rtt < 500L)
                        {
                            state = "中";
                        }
                        else if (rtt >= 500L)
                        {
                            state = "慢";
                        }

                        ipItem.Header = $"{strIp} {state} {reply.RoundtripTime} ms";
                    }
                    else
                    {
                        // Any non-Success status, such as a timeout, shows the no-response suffix;
                        // exceptions thrown by Ping are logged instead.
                        ipItem.Header = strIp + " " + _noNetwork;
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError("IpItem_IsVisibleChanged Error:" + ex.ToString());
            }
        }

        private async void IpItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                LogHelper.Quote.LogInfo("手动切换站点");

                var menuItem = sender as MenuItem;
                ServerMenuItemInfo serverMenuItem = menuItem.Tag as ServerMenuItemInfo;
                var strTags = String.Join(",", serverMenuItem.ServerGroup.ServiceTags);
                var ip = serverMenuItem.IpAddress;

                // The endpoint combines the item's IP with its group's port, and the session is
                // chosen by the same joined tags that header items carry.
                var loginResult = await Jalsavan.Sdk.NewProtocol.DataCenter.ManuSwitchSession(strTags, new IPEndPoint(ip, (int)serverMenuItem.ServerGroup.Port));
                // Only a successful result marks this item checked; the other items are recomputed
                // from the connected session at the next opening by UpdateConnectionCheckStatus.
                if (loginResult != null && loginResult.IsSuccess)
                {
                    if (menuItem != null)
                    {
                        menuItem.IsChecked = true;
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError("IpItem_Click Error:" + ex.ToString());
            }
        }


        private void ShowOnline()
        {
            _iconButton.Content = _connectedIcon;
            ToolTip = "网络已连接";
        }

        private void ShowOffline()
        {
            _iconButton.Content = _disconnectedIcon;
            ToolTip = "网络未连接";
        }

        /// <summary>
        /// Removes the two handlers added in the constructor so that bus events no longer reach
        /// this control.
        /// </summary>
        public void Dispose()
        {
            DistributedEventBus.Instance.Unsubscribe<OnlinedArg>(ChangeIconNetState);
            DistributedEventBus.Instance.Unsubscribe<OfflinedArg>(ChangeIconNetState);
        }
    }

    /// <summary>
    /// 用于ContextMenu中的MenuItem
    /// </summary>
    public class ServerMenuItemInfo
    {
        /// <summary>
        /// Set when an IP item is created; handlers read ServerGroup for tags and port, and
        /// IpAddress for the ping and the endpoint.
        /// </summary>
        public DataServerGroup ServerGroup { get; set; }
        public IPAddress IpAddress { get; set; }
    }
}
