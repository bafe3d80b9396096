/*
 * Builds a WPF test page that shows every key of PrivotecHttpReplaceUrl.ReplaceUrls as a
 * UrlControl and edits the shared HttpManager.HttpReplaceConfig list of URL overrides.
 * RefreshControl rebuilds the controls and puts each one in the modified or unmodified panel,
 * depending on whether the list holds an entry for its key. The save button copies into the list
 * every control config that has a new URL. The bulk buttons walk the controls, look up each key's
 * original URL, and for URLs matching their keywords swap the host for a test host and store the
 * control's config. Every button ends by writing the list with HttpManager.SaveDefalutConfigFile
 * and calling RefreshControl, so the panels follow the saved list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Privotec.UI;
using Privotec.UI.Controls;
using Privotec.Util;
using Jalsavan.Sdk;

namespace Privotec.BusinessModule
{
    /// <summary>
    /// Test page that lists every key in PrivotecHttpReplaceUrl.ReplaceUrls, shows keys with an
    /// entry in HttpManager.HttpReplaceConfig under "已经修改" and the rest under "未修改", and lets
    /// testers save, clear, filter or bulk-redirect them.
    /// </summary>
    public class HttpUrlReplacePage : DockPanel
    {

        /// <summary>
        /// Holds the controls whose key already has an entry in HttpManager.HttpReplaceConfig. The
        /// panel object lives as long as the page; only its children are rebuilt.
        /// </summary>
        WrapPanel _warpPanelUpdated = new WrapPanel();
        /// <summary>
        /// Holds the controls whose key has no entry in the list; it is rebuilt the same way as the
        /// modified panel.
        /// </summary>
        WrapPanel _warpPanelNoUpdate = new WrapPanel();
        /// <summary>
        /// Every control built by the last RefreshControl, in ReplaceUrls key order. The handlers
        /// read each control's RepeatConfig from here, so this list must be rebuilt together with
        /// the two panels.
        /// </summary>
        List<UrlControl> _urlControls = new List<UrlControl>();
        public HttpUrlReplacePage()
        {
            this.SetBackgroundKey(BrushKeys.F1);
            // The controls are built before the layout, so both wrap panels are already filled
            // when they are placed in the scroll area.
            CreatStackPanel();
        }

        /// <summary>
        /// Rebuilds one UrlControl per ReplaceUrls key and sorts it into a panel. It runs at
        /// construction and after every button handler that changes the list.
        /// </summary>
        private void RefreshControl()
        {
            // Clearing first makes each refresh replace the controls rather than append to them.
            // State held by the old controls is dropped.
            _urlControls?.Clear();
            _warpPanelNoUpdate?.Children.Clear();
            _warpPanelUpdated?.Children.Clear();
            foreach (var key in PrivotecHttpReplaceUrl.ReplaceUrls.Keys)
            {
                var repeatConfig = new ReplaceConfig
                {
                    MatchKeyString = key
                };

                var urlControl = new UrlControl(key)
                {
                    Margin = new Thickness(6, 10, 0, 0),
                };


                // A key counts as modified when the list holds any entry with the same
                // MatchKeyString, whatever its new URL. If the list is null, every key goes to the
                // unmodified panel.
                if (HttpManager.HttpReplaceConfig?.Find(o => o.MatchKeyString == key) == null)
                {
                    _warpPanelNoUpdate.Children.Add(urlControl);
                }
                else
                {
                    _warpPanelUpdated.Children.Add(urlControl);
                }

                _urlControls.Add(urlControl);
            }
            return;
        }

        private void CreatStackPanel()
        {
            // Because LastChildFill is true, the ScrollViewer, which is the last child added,
            // takes all the space left below the top button bar.
            LastChildFill = true;
            RefreshControl();

            var btnSave = new OkButton
            {
                Content = "保存",
                Width = 80,
                HorizontalAlignment = HorizontalAlignment.Left
            };

            var btnClear = new Button
            {
                Content = "清空",
                Width = 80,
                HorizontalAlignment = HorizontalAlignment.Left,
                Margin = new Thickness(10, 0, 0, 0)
            };

            var btnPrivotecFuture = new Button
            {
                Content = "期货通后台一键替换测试",
                Width = 180,
                HorizontalAlignment = HorizontalAlignment.Left,
                Margin = new Thickness(10, 0, 0, 0)
            };

            var btnDrawLine = new Button
            {
                Content = "画线一键替换测试",
                Width = 180,
                HorizontalAlignment = HorizontalAlignment.Left,
                Margin = new Thickness(10, 0, 0, 0)
            };


            var btnCloudIndicator = new Button
            {
                Content = "指标同步一键替换测试",
                Width = 180,
                HorizontalAlignment = HorizontalAlignment.Left,
                Margin = new Thickness(10, 0, 0, 0)
            };

            var btnAccountAnalyze = new Button
            {
                Content = "账户分析一键替换测试",
                Width = 180,
                HorizontalAlignment = HorizontalAlignment.Left,
                Margin = new Thickness(10, 0, 0, 0)
            };

            var btnReposition = new Button
            {
                Content = "移仓助手一键替换测试",
                Width = 180,
                HorizontalAlignment = HorizontalAlignment.Left,
                Margin = new Thickness(10, 0, 0, 0)
            };

            var btnSerialOption = new Button
            {
                Content = "系列期权一键替换测试",
                Width = 180,
                HorizontalAlignment = HorizontalAlignment.Left,
                Margin = new Thickness(10, 0, 0, 0)
            };
            var btnIndicatorSquare = new Button
            {
                Content = "指标广场一键替换测试",
                Width = 180,
                HorizontalAlignment = HorizontalAlignment.Left,
                Margin = new Thickness(10, 0, 0, 0)
            };

            var tbSerach = new TextBox
            {
                Width = 200,
                Margin = new Thickness(10, 0, 0, 0),
            };
            // Filtering only changes control visibility. It never rebuilds controls or touches the
            // config list.
            tbSerach.TextChanged += TbSerach_TextChanged;
            var topPanel = new WrapPanel
            {
                Margin = new Thickness(10, 10, 0, 10),
                Children =
                {
                    btnSave
                    ,btnClear
                    ,btnPrivotecFuture
                    ,btnDrawLine
                    ,btnCloudIndicator
                    ,btnAccountAnalyze
                    ,btnReposition
                    ,btnSerialOption
                    ,btnIndicatorSquare
                    ,tbSerach
                }
            };
            Children.Add(topPanel);
            SetDock(topPanel, Dock.Top);


            var sv = new ScrollViewer();
            var stackPanel = new StackPanel
            {
                Margin = new Thickness(0, 10, 0, 10),
                VerticalAlignment = VerticalAlignment.Top,
            };
             var tb = new TextBlock
            {
                Text = "已经修改",
                FontSize=16
            };
            tb.SetForegroundKey(BrushKeys.Blue8);
            stackPanel.Children.Add(tb);

            stackPanel.Children.Add(_warpPanelUpdated);


             var tb1 = new TextBlock
            {
                Text = "未修改",
                Margin = new Thickness(0, 10, 0, 10),
                FontSize = 16
            };
            tb1.SetForegroundKey(BrushKeys.Blue8);
            stackPanel.Children.Add(tb1);
            stackPanel.Children.Add(_warpPanelNoUpdate);


            sv.Content = stackPanel;

            Children.Add(sv);
            SetDock(sv, Dock.Bottom);
            // The handlers are wired after the layout is built. Each handler except the search box
            // ends with a save and a refresh.
            btnSave.Click += BtnSave_Click;
            btnClear.Click += BtnClear_Click;
            btnPrivotecFuture.Click += BtnPrivotecFuture_Click;
            btnDrawLine.Click += BtnDrawLine_Click;
            btnCloudIndicator.Click += BtnCloudIndicator_Click;
            btnAccountAnalyze.Click += BtnAccountAnalyze_Click;
            btnReposition.Click += BtnReposition_Click;
            btnSerialOption.Click += BtnSerialOption_Click;
            btnIndicatorSquare.Click += BtnIndicatorSquare_Click;
        }



        private void BtnIndicatorSquare_Click(object sender, RoutedEventArgs e)
        {
            // For every key with a non-empty original URL, any existing entry is removed first. A
            // key that matches none of the rules below therefore loses its earlier override once
            // the list is saved.
            foreach (var item in _urlControls)
            {

                // The control keys were taken from ReplaceUrls.Keys during the last refresh, so
                // this lookup uses keys the table held at that time.
                var matchOldUrl = PrivotecHttpReplaceUrl.ReplaceUrls[item.RepeatConfig.MatchKeyString];
                if (string.IsNullOrEmpty(matchOldUrl))
                {
                    continue;
                }

                var replaceConfig = item.RepeatConfig;
                // The lookup is by MatchKeyString, and List.Find returns only the first match, so
                // at most one entry per key is removed here.
                var oldEntry = HttpManager.HttpReplaceConfig.Find(ro => ro.MatchKeyString == item.RepeatConfig.MatchKeyString);
                if (oldEntry != null)
                {
                    HttpManager.HttpReplaceConfig.Remove(oldEntry);
                }
                if (matchOldUrl.Contains("indicator"))
                {
                    if (matchOldUrl.Contains(("ftapi")))
                    {
                        replaceConfig.NewUrlString = matchOldUrl.Replace("ftapi.provider.example", "futures-test.provider.example");
                    }
                    else if (matchOldUrl.Contains("square"))
                    {
                        replaceConfig.NewUrlString = matchOldUrl.Replace("indicator.provider.example", "futures-test.provider.example");
                    }
                    else
                    {
                        replaceConfig.NewUrlString = matchOldUrl.Replace("apigate.provider.example", "futures-test.provider.example");
                    }
                    HttpManager.HttpReplaceConfig.Add(replaceConfig);
                }

                if (matchOldUrl.Contains("ugc.provider.example"))
                {
                    replaceConfig.NewUrlString = matchOldUrl.Replace("ugc.provider.example", "testm.provider.example");
                    HttpManager.HttpReplaceConfig.Add(replaceConfig);
                }
                if (matchOldUrl.Contains("docookie2") && matchOldUrl.Contains("upass.provider.example"))
                {
                    replaceConfig.NewUrlString = matchOldUrl.Replace("https:", "http:");
                    replaceConfig.NewUrlString = replaceConfig.NewUrlString.Replace("upass.provider.example", "paytest.provider.example");
                    HttpManager.HttpReplaceConfig.Add(replaceConfig);
                }
            }

            // Persists the list and rebuilds the panels, so each newly stored key now shows under
            // 已经修改.
            HttpManager.SaveDefalutConfigFile();
            this.RefreshControl();
        }

        private void BtnReposition_Click(object sender, RoutedEventArgs e)
        {
            // Like the indicator square handler, this removes the existing entry for every key
            // with a non-empty URL before its rules run, so unmatched keys lose their override.
            foreach (var item in _urlControls)
            {

                var matchOldUrl = PrivotecHttpReplaceUrl.ReplaceUrls[item.RepeatConfig.MatchKeyString];
                if (string.IsNullOrEmpty(matchOldUrl))
                {
                    continue;
                }

                var replaceConfig = item.RepeatConfig;
                var oldEntry = HttpManager.HttpReplaceConfig.Find(ro => ro.MatchKeyString == item.RepeatConfig.MatchKeyString);
                if (oldEntry != null)
                {
                    HttpManager.HttpReplaceConfig.Remove(oldEntry);
                }
                // Four path keywords select the URLs. Ftapi-hosted ones get that host swapped; all
                // others have the apigate host swapped.
                if (matchOldUrl.Contains("user_authorities") || matchOldUrl.Contains("enter_state") || matchOldUrl.Contains("login_and_trade") || matchOldUrl.Contains("task_state"))
                {
                    if (matchOldUrl.Contains(("ftapi")))
                    {
                        replaceConfig.NewUrlString = matchOldUrl.Replace("ftapi.provider.example", "futures-test.provider.example");
                    }
                    else
                    {
                        replaceConfig.NewUrlString = matchOldUrl.Replace("apigate.provider.example", "futures-test.provider.example");
                    }
                    HttpManager.HttpReplaceConfig.Add(replaceConfig);
                }

                if (matchOldUrl.Contains("pc-warehouse-transfer"))
                {
                    replaceConfig.NewUrlString = matchOldUrl.Replace("fupage.provider.example", "futures-test.provider.example");
                    HttpManager.HttpReplaceConfig.Add(replaceConfig);
                }

                // string.Replace rewrites every occurrence of t.provider.example, including inside
                // any longer host name that ends with that text.
                if (matchOldUrl.Contains("pid_408004560.shtml"))
                {
                    replaceConfig.NewUrlString = matchOldUrl.Replace("t.provider.example", "futures-test.provider.example");
                    HttpManager.HttpReplaceConfig.Add(replaceConfig);
                }

                if (matchOldUrl.Contains("pc-value-added"))
                {
                    replaceConfig.NewUrlString = matchOldUrl.Replace("fupage.provider.example", "futures-test.provider.example");
                    HttpManager.HttpReplaceConfig.Add(replaceConfig);
                }
            }

            // Saving and refreshing after the loop writes all the rewritten entries at once.
            HttpManager.SaveDefalutConfigFile();
            this.RefreshControl();
        }

        private void BtnCloudIndicator_Click(object sender, RoutedEventArgs e)
        {

            // This also clears each key's existing entry before its rules run, so keys matching
            // nothing lose their override.
            foreach (var item in _urlControls)
            {

                var matchOldUrl = PrivotecHttpReplaceUrl.ReplaceUrls[item.RepeatConfig.MatchKeyString];
                if (string.IsNullOrEmpty(matchOldUrl))
                {
                    continue;
                }

                var replaceConfig = item.RepeatConfig;
                var oldEntry = HttpManager.HttpReplaceConfig.Find(ro => ro.MatchKeyString == item.RepeatConfig.MatchKeyString);
                if (oldEntry != null)
                {
                    HttpManager.HttpReplaceConfig.Remove(oldEntry);
                }
                // Uses the same three-way host choice as the indicator square handler, except that
                // the middle case tests for the full indicator host instead of the word square.
                if (matchOldUrl.Contains("indicator"))
                {
                    if (matchOldUrl.Contains(("ftapi")))
                    {
                        replaceConfig.NewUrlString = matchOldUrl.Replace("ftapi.provider.example", "futures-test.provider.example");
                    }
                    else if (matchOldUrl.Contains("indicator.provider.example"))
                    {
                        replaceConfig.NewUrlString = matchOldUrl.Replace("indicator.provider.example", "futures-test.provider.example");
                    }
                    else
                    {
                        replaceConfig.NewUrlString = matchOldUrl.Replace("apigate.provider.example", "futures-test.provider.example");
                    }
                    HttpManager.HttpReplaceConfig.Add(replaceConfig);
                }

                if (matchOldUrl.Contains("ugc.provider.example"))
                {
                    replaceConfig.NewUrlString = matchOldUrl.Replace("ugc.provider.example", "testm.provider.example");
                    HttpManager.HttpReplaceConfig.Add(replaceConfig);
                }
                if (matchOldUrl.Contains("docookie2") && matchOldUrl.Contains("upass.provider.example"))
                {
                    replaceConfig.NewUrlString = matchOldUrl.Replace("https:", "http:");
                    HttpManager.HttpReplaceConfig.Add(replaceConfig);
                }
            }

            HttpManager.SaveDefalutConfigFile();
            this.RefreshControl();
        }

        private void BtnClear_Click(object sender, RoutedEventArgs e)
        {
            // Resets each control, then replaces the whole list with an empty one and saves it.
            // Every override is removed, including any for keys not shown on this page, and the
            // refresh then places every key under 未修改.
            _urlControls?.ForEach(o => o.Clear());
             HttpManager.HttpReplaceConfig = new List<ReplaceConfig>();
             HttpManager.SaveDefalutConfigFile();
            this.RefreshControl();
        }

        private void BtnDrawLine_Click(object sender, RoutedEventArgs e)
        {

            // Existing entries are removed for every key with a non-empty URL, as in the indicator
            // handlers.
            foreach (var item in _urlControls)
            {

                var matchOldUrl = PrivotecHttpReplaceUrl.ReplaceUrls[item.RepeatConfig.MatchKeyString];
                if (string.IsNullOrEmpty(matchOldUrl))
                {
                    continue;
                }

                var replaceConfig = item.RepeatConfig;
                var oldEntry = HttpManager.HttpReplaceConfig.Find(ro => ro.MatchKeyString == item.RepeatConfig.MatchKeyString);
                if (oldEntry != null)
                {
                    HttpManager.HttpReplaceConfig.Remove(oldEntry);
                }
                if (matchOldUrl.Contains("drawline"))
                {
                    if (matchOldUrl.Contains("community"))
                    {
                        replaceConfig.NewUrlString = matchOldUrl.Replace("drawline.provider.example", "futures-test.provider.example");
                    }
                    else
                    {
                        replaceConfig.NewUrlString = matchOldUrl.Replace("drawline.provider.example", "futures-test.provider.example/mobileweb/drawline");
                    }
                    HttpManager.HttpReplaceConfig.Add(replaceConfig);
                }


                // Community URLs are tested on their own: a fupage or ftapi host is swapped for
                // the test host, and the control's config is stored.
                if (matchOldUrl.Contains("community"))
                {
                    if (matchOldUrl.Contains("fupage.provider.example"))
                    {
                        replaceConfig.NewUrlString = matchOldUrl.Replace("fupage.provider.example", "futures-test.provider.example");
                    }

                    if (matchOldUrl.Contains("ftapi.provider.example"))
                    {
                        replaceConfig.NewUrlString = matchOldUrl.Replace("ftapi.provider.example", "futures-test.provider.example");
                    }
                    HttpManager.HttpReplaceConfig.Add(replaceConfig);
                }




            }

            HttpManager.SaveDefalutConfigFile();
            this.RefreshControl();
        }

        private void BtnPrivotecFuture_Click(object sender, RoutedEventArgs e)
        {

            // Unlike the handlers above, an existing entry is removed only for URLs this handler
            // rewrites, so other keys keep their overrides.
            foreach (var item in _urlControls)
            {

                var matchOldUrl = PrivotecHttpReplaceUrl.ReplaceUrls[item.RepeatConfig.MatchKeyString];
                if (string.IsNullOrEmpty(matchOldUrl))
                {
                    continue;
                }

                if (matchOldUrl.Contains("hevofuture"))
                {
                    var oldEntry = HttpManager.HttpReplaceConfig.Find(ro => ro.MatchKeyString == item.RepeatConfig.MatchKeyString);
                    if (oldEntry != null)
                    {
                        HttpManager.HttpReplaceConfig.Remove(oldEntry);
                    }

                    var replaceConfig = item.RepeatConfig;
                    replaceConfig.NewUrlString = matchOldUrl.Replace("hevofuture.provider.example", "futures-test.provider.example/hevofutures");
                    HttpManager.HttpReplaceConfig.Add(replaceConfig);
                }

                // Only the trade pc_config endpoint and URLs under the data path of the ftapi
                // gateway match here, and only their host is swapped.
                if (matchOldUrl.Contains("ftapi.provider.example/futgwapi/api/trade/pc_config") || matchOldUrl.Contains("ftapi.provider.example/futgwapi/api/data/"))
                {
                    var oldEntry = HttpManager.HttpReplaceConfig.Find(ro => ro.MatchKeyString == item.RepeatConfig.MatchKeyString);
                    if (oldEntry != null)
                    {
                        HttpManager.HttpReplaceConfig.Remove(oldEntry);
                    }

                    var replaceConfig = item.RepeatConfig;
                    replaceConfig.NewUrlString = matchOldUrl.Replace("ftapi.provider.example", "futures-test.provider.example");
                    HttpManager.HttpReplaceConfig.Add(replaceConfig);
                }
            }

            HttpManager.SaveDefalutConfigFile();
            this.RefreshControl();
        }

        private void BtnAccountAnalyze_Click(object sender, RoutedEventArgs e)
        {

            // An entry is removed only inside a matching branch, so keys this handler does not
            // rewrite keep any existing override.
            foreach (var item in _urlControls)
            {

                var matchOldUrl = PrivotecHttpReplaceUrl.ReplaceUrls[item.RepeatConfig.MatchKeyString];
                if (string.IsNullOrEmpty(matchOldUrl))
                {
                    continue;
                }

                // Four path keywords select the URLs. The ftapi and fupage host swaps are chained,
                // so a URL holding either host is redirected to the test host.
                if (matchOldUrl.Contains("account_analysis") || matchOldUrl.Contains("pc-account-analysis") || matchOldUrl.Contains("config/v1/lua_version") || matchOldUrl.Contains("account/script/download"))
                {
                    var oldEntry = HttpManager.HttpReplaceConfig.Find(ro => ro.MatchKeyString == item.RepeatConfig.MatchKeyString);
                    if (oldEntry != null)
                    {
                        HttpManager.HttpReplaceConfig.Remove(oldEntry);
                    }

                    var replaceConfig = item.RepeatConfig;
                    replaceConfig.NewUrlString = matchOldUrl.Replace("ftapi.provider.example", "futures-test.provider.example").Replace("fupage.provider.example", "futures-test.provider.example"); ;
                    HttpManager.HttpReplaceConfig.Add(replaceConfig);
                }

                // URLs containing futures/snaupload are sent to the testcapital host rather than
                // the shared test host.
                if (matchOldUrl.Contains("futures/snaupload"))
                {
                    var oldEntry = HttpManager.HttpReplaceConfig.Find(ro => ro.MatchKeyString == item.RepeatConfig.MatchKeyString);
                    if (oldEntry != null)
                    {
                        HttpManager.HttpReplaceConfig.Remove(oldEntry);
                    }

                    var replaceConfig = item.RepeatConfig;
                    replaceConfig.NewUrlString = matchOldUrl.Replace("capital.partner.example", "testcapital.partner.example");
                    HttpManager.HttpReplaceConfig.Add(replaceConfig);
                }
            }

            HttpManager.SaveDefalutConfigFile();
            this.RefreshControl();
        }

        private void BtnSerialOption_Click(object sender, RoutedEventArgs e)
        {

            // Works like the account analysis handler with its own three keywords, and likewise
            // removes an entry only for URLs it rewrites.
            foreach (var item in _urlControls)
            {

                var matchOldUrl = PrivotecHttpReplaceUrl.ReplaceUrls[item.RepeatConfig.MatchKeyString];
                if (string.IsNullOrEmpty(matchOldUrl))
                {
                    continue;
                }

                if (matchOldUrl.Contains("contract-brief") || matchOldUrl.Contains("datapro-option") || matchOldUrl.Contains("time_news"))
                {
                    var oldEntry = HttpManager.HttpReplaceConfig.Find(ro => ro.MatchKeyString == item.RepeatConfig.MatchKeyString);
                    if (oldEntry != null)
                    {
                        HttpManager.HttpReplaceConfig.Remove(oldEntry);
                    }

                    var replaceConfig = item.RepeatConfig;
                    replaceConfig.NewUrlString = matchOldUrl.Replace("ftapi.provider.example", "futures-test.provider.example").Replace("fupage.provider.example", "futures-test.provider.example"); ;
                    HttpManager.HttpReplaceConfig.Add(replaceConfig);
                }

                // Same futures/snaupload rule as in the account analysis handler.
                if (matchOldUrl.Contains("futures/snaupload"))
                {
                    var oldEntry = HttpManager.HttpReplaceConfig.Find(ro => ro.MatchKeyString == item.RepeatConfig.MatchKeyString);
                    if (oldEntry != null)
                    {
                        HttpManager.HttpReplaceConfig.Remove(oldEntry);
                    }

                    var replaceConfig = item.RepeatConfig;
                    replaceConfig.NewUrlString = matchOldUrl.Replace("capital.partner.example", "testcapital.partner.example");
                    HttpManager.HttpReplaceConfig.Add(replaceConfig);
                }
            }

            HttpManager.SaveDefalutConfigFile();
            this.RefreshControl();
        }

        private void TbSerach_TextChanged(object sender, TextChangedEventArgs e)
        {
            // If the text is empty or only whitespace, every control becomes visible again.
            var text = (sender as TextBox).Text;
            if (string.IsNullOrEmpty(text.Trim()))
            {
                _urlControls?.ForEach(o => o.Visibility = Visibility.Visible);
                return;
            }

            // A control stays visible when the search text appears in the text GetDescription
            // returns for its key, or in the key's original URL. The check uses string.Contains,
            // so it is case-sensitive and uses the untrimmed text: " ftapi" with a leading space
            // does not match a URL that lacks that space.
            _urlControls?.ForEach(o =>
            {
                if (o.RepeatConfig.MatchKeyString.GetDescription().Contains(text) || (PrivotecHttpReplaceUrl.ReplaceUrls.ContainsKey(o.RepeatConfig.MatchKeyString) && PrivotecHttpReplaceUrl.ReplaceUrls[o.RepeatConfig.MatchKeyString].Contains(text)))
                {
                    o.Visibility = Visibility.Visible;
                }
                else
                {
                    o.Visibility = Visibility.Collapsed;
                }
            });

        }

        /// <summary>
        /// Rebuilds the override list from the controls instead of merging into the current one.
        /// </summary>
        private void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            var repeatConfigs = new List<ReplaceConfig>();
            // Only controls whose NewUrlString is non-empty are kept, and the result replaces the
            // whole list. When the file is saved, entries for keys not on the page are dropped,
            // and so are keys whose new URL was emptied.
            _urlControls?.ForEach(o => { if (!string.IsNullOrEmpty(o.RepeatConfig.NewUrlString)) { repeatConfigs.Add(o.RepeatConfig); } });
            HttpManager.HttpReplaceConfig = repeatConfigs;
            HttpManager.SaveDefalutConfigFile();
            // The refresh regroups the controls, so a key whose new URL was cleared moves to 未修改.
            this.RefreshControl();
        }
    }
}
