/*
 * Runs a three-page WPF install wizard (welcome, progress, finish) inside a user control, and the
 * install button drives the whole install. The welcome page collects the target folder, the
 * agreement consent and the autostart choice. Clicking install checks free space and whether the
 * path is under the system folder. StartInstallAsync then stops programs running under the target,
 * backs up user data, extracts the archives on a worker thread, restores the backup, and writes
 * the shortcut, uninstall entry, autostart value and channel file. The chosen path lives only in
 * showSelectBlock.Text, and the timer and the later animation loop share the percentage field.
 */
using System;
using System.Collections.Generic;
using PrivotecControl;
using PrivotecControl.Extension;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Image = System.Windows.Controls.Image;
using System.Windows.Media.Imaging;
using System.Windows.Interop;
using System.Timers;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using SharpCompress.Readers;

namespace PrivotecInstall
{
    public class InstallWidget : UserControl
    {
        private Button CloseBtn;
        private OkButton InstallBtn;
        private DialogButton SelectBtn;
        private TextBlock AgreementBlock;
        private TabControl MainTab;
        /// <summary>
        /// Shows the install path and is the only place it is stored; StartInstallAsync,
        /// WritUninstallInfo and StartBtn_Click all read the target directory from its Text.
        /// </summary>
        private TextBlock showSelectBlock;
        private ProgressBar InstallBar;
        private Label InstallProgressLab;
        private Label TotalSizeLab;
        private CheckBox AutoStartCheck;
        private Grid MainGrid;
        /// <summary>
        /// Progress counter shared by the timer thread and the post-extraction loop. It is never
        /// reset, so each later phase continues from wherever the previous one stopped.
        /// </summary>
        private int percentage = 0;
        /// <summary>
        /// Stays empty unless a qsid_file_path argument is passed; StartInstallAsync copies that
        /// file to bin\channel_info.xml when it exists.
        /// </summary>
        private string QsidFilePath = string.Empty;
        /// <summary>
        /// Names of subfolders under the install root. CreateDirectory deletes bin, cache and
        /// transaction before extraction, and GetRunProcesses matches running programs against the
        /// same three folders.
        /// </summary>
        const string BIN_NAME = "bin";
        const string CACHE_NAME = "cache";
        const string TRANSACTION_NAME = "transaction";
        const string CHANNEL_INFO_NAME = "channel_info.xml";
        const string USERS_NAME = "users";
        const string PRODUCT_NAME = "Product.xml";
        const string WORKSPACE_NAME = "workspace";
        const string USER_HISTORY_NAME = "UserHistory.xml";
        /// <summary>
        /// A running process whose path contains this name blocks the install instead of being
        /// killed.
        /// </summary>
        const string HAPP_NAME = "happ.exe";
        const string LAUNCHER_NAME = "hexinlauncher.exe";

        /// <summary>
        /// Lets Dispatcher.BeginInvoke carry the progress value to SetProgressBar on the UI thread.
        /// </summary>
        public delegate void ProgressBarsetter(double value);
        /// <summary>
        /// Ticks every 400 ms on a thread-pool thread, so its handler only posts to the dispatcher.
        /// At +2 per tick, percentage goes from 0 to 98 in 49 ticks, about 19.6 seconds.
        /// </summary>
        private System.Timers.Timer InstallTimer = new System.Timers.Timer() { Interval = 400, AutoReset = true };

        /// <summary>
        /// The icon of the entry assembly's own file, extracted once when the type is first used.
        /// </summary>
        private static System.Drawing.Icon AppIcon { get; } =
            System.Drawing.Icon.ExtractAssociatedIcon(System.Reflection.Assembly.GetEntryAssembly().Location);

        /// <summary>
        /// Cache filled by the first call to CreateIconImageSource.
        /// </summary>
        private static ImageSource IconImageSource { get; set; } = null;


        /// <summary>
        /// Converts the icon handle to a BitmapSource only on the first call, then hands each
        /// caller a Clone of the cached image. The cached source is not frozen, so it belongs to
        /// the thread that created it.
        /// </summary>
        public static ImageSource CreateIconImageSource()
        {
            // do not use on non STA threads.
            if (IconImageSource == null)
            {
                IconImageSource =
     Imaging.CreateBitmapSourceFromHIcon(AppIcon.Handle,
         Int32Rect.Empty,
         BitmapSizeOptions.FromEmptyOptions());
            }
            return IconImageSource.Clone();
        }

        /// <summary>
        /// Installs the merged theme dictionaries into Application.Current.Resources before any
        /// control is styled, because every SetBackgroundKey, SetForegroundKey and resource
        /// reference below resolves through them. This replaces any resources the application
        /// already had. The tabs are then added in a fixed order that StartInstallAsync relies on.
        /// </summary>
        public InstallWidget(string[] args)
        {
            // Builds the joined arguments only for the log. Each item adds a trailing space, so
            // the string is non-empty whenever args has at least one element.
            string arg = string.Empty;
            foreach (string argitem in args)
            {
                arg += argitem +" ";
            }
            if (!string.IsNullOrEmpty(arg))
            {
                Helps.OutPut($"args={arg}  count={args.Length}");

            }
            // Only the qsid_file_path key is read from the parsed arguments; without it
            // QsidFilePath stays empty.
            var cmd = new Helps.CommandLineArgs(args);
            if (cmd.ContainsKey("qsid_file_path"))
            {
                QsidFilePath = cmd["qsid_file_path"];
            }
            if (!string.IsNullOrEmpty(QsidFilePath))
            {
                Helps.OutPut($"QsidFilePath=" + QsidFilePath);
            }
            var installStyles = new ResourceDictionary { Source = new Uri("pack://Application:,,,/PrivotecInstall;component/Themes/InstallStyles.xaml") };
            var color = new ResourceDictionary { Source = new Uri("pack://Application:,,,/PrivotecInstall;component/Themes/ColorGray.xaml") };
            var installDrawings = new ResourceDictionary { Source = new Uri("pack://Application:,,,/PrivotecInstall;component/Themes/InstallDrawings.xaml") };
            var installModuleStyles = new ResourceDictionary { Source = new Uri("pack://Application:,,,/PrivotecInstall;component/Themes/InstallModuleStyles.xaml") };

            // In WPF, a merged dictionary later in this list wins over earlier ones when keys
            // collide.
            var resourceDictionary = new ResourceDictionary { MergedDictionaries = { installStyles, color, installDrawings, installModuleStyles, new ResourceDictionary() } };
            Application.Current.Resources = resourceDictionary;

            Height = 340;
            Width = 560;

            InstallBtn = new OkButton()
            {
                Width = 205,
                Height = 36,
                Content = "立 即 安 装",
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Top,
                Margin = new Thickness(0, 0, 0, 0),
                FontSize = 18,
                FontWeight = FontWeights.Bold,
            };
            SelectBtn = new DialogButton() { Content = "安装位置", Margin = new Thickness(0, 0, 0, 0) };

            AgreementBlock = new TextBlock()
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                Text = "软件许可协议",
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(20, 0, 0, 0)
            };
            MainTab = new TabControl { BorderThickness = new Thickness(0) };
            CloseBtn = new Button { Content = "关闭", HorizontalAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Top };

            showSelectBlock = new TextBlock() { FontSize = 12 };
            showSelectBlock.Margin = new Thickness(8, 0, 0, 0);
            showSelectBlock.VerticalAlignment = VerticalAlignment.Center;

            InstallBar = new ProgressBar()
            {
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Bottom,
                Width = 460,
                Maximum = 100,
                Value = 0,
                Height = 25,
                Margin = new Thickness(0, 0, 0, 50)
            };

            InstallProgressLab = new Label()
            {
                Height = 25,
                Margin = new Thickness(0, 0, 0, 50),
                VerticalAlignment = VerticalAlignment.Bottom,
                HorizontalAlignment = HorizontalAlignment.Center
            };

            TotalSizeLab = new Label()
            {
                Margin = new Thickness(0, 0, 0, 8),
                Visibility = Visibility.Collapsed
            };

            AutoStartCheck = new CheckBox()
            {
                IsChecked = true,
                Padding = new Thickness(8, 0, 0, 8),
                Content = "开机自启动",
                Margin = new Thickness(0, 0, 0, 0),
                VerticalAlignment = VerticalAlignment.Center,
                IsTabStop = false
            };
            // The tab indexes are welcome 0, progress 1 and finish 2. StartInstallAsync moves
            // forward by incrementing SelectedIndex, so this order must not change.
            MainGrid = new Grid();//主步骤
            // Replaces the plain close button built above with the styled one. This must happen
            // before MakeTitle, which docks this instance and attaches its Click handler.
            CloseBtn = MakeCloseButton("GeometryGroup.CloseBtn");
            MainTab.Items.Add(MakeWelcomeLayout());//欢迎Tab
            MainTab.Items.Add(MakeInstallLayout());//安装Tab
            MainTab.Items.Add(MakeFinishLayout());//完成Tab
            MainTab.HideHeader();
            MainGrid.Children.Add(this.MainTab);//设置当前窗体
            var mainWindow = new DockPanel();
            // The title combines fixed text with the version that Helps.GetExeVersion reports;
            // that version is also written to the uninstall entry.
            mainWindow.AddChild(MakeTitle("安装 示例期货通 " + Helps.GetExeVersion()), Dock.Top);
            mainWindow.AddChild(MakeImage(), Dock.Top);
            mainWindow.AddChild(MainGrid, Dock.Top);
            this.SetBackgroundKey(BrushKeys.Window);
            FontSize = 12;
            Content = mainWindow;
        }
        /// <summary>
        /// 制作图片
        /// </summary>
        /// <returns></returns>
        UIElement MakeImage()
        {
            // This 200×200 image is only returned when Install.png is absent; otherwise it is
            // discarded.
            var iamge = new Image
            {
                Height = 200,
                Width = 200,
                HorizontalAlignment = HorizontalAlignment.Center,
                Margin = new Thickness(0)
            };
            // BaseDirectory ends with a separator, so plain concatenation gives a path such as
            // C:\Setup\InstallResources\Install.png.
            var filePath = AppDomain.CurrentDomain.BaseDirectory + "InstallResources\\Install.png";
            if (File.Exists(filePath))
            {
                return MakeInstallResourceImage(filePath);
            }
            // Fallback: shows the DrawingGroup.Install resource from the merged theme
            // dictionaries.
            iamge.SetResourceReference(Image.SourceProperty, "DrawingGroup.Install");
            return iamge;
        }

        /// <summary>
        /// Stacks a fixed tagline at the bottom and the picture above it in a DockPanel. The bitmap
        /// is loaded from the absolute file path that MakeImage has already checked.
        /// </summary>
        UIElement MakeInstallResourceImage(string filepath)
        {
            var iamge = new Image
            {
                Height = 165,
                HorizontalAlignment = HorizontalAlignment.Center,
                Margin = new Thickness(0)
            };
            var parentPanel = new DockPanel();
            var tipBlock = new TextBlock()
            {
                Text = "让 投 资 变 得 更 简 单",
                HorizontalAlignment = HorizontalAlignment.Center,
                Padding = new Thickness(0),
                FontSize = 20,
                Margin = new Thickness(0, 0, 0, 8)
            };
            tipBlock.SetForegroundKey(BrushKeys.Text);
            parentPanel.AddChild(tipBlock, Dock.Bottom);
            parentPanel.AddChild(iamge, Dock.Top);
            var bitmap = new BitmapImage(new Uri(filepath));
            iamge.Source = bitmap;
            return parentPanel;
        }
        /// <summary>
        /// 关闭按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            // Ends the whole application, including an install in progress.
            Application.Current.Shutdown();
        }

        #region 欢迎页
        /// <summary>
        /// 欢迎页
        /// </summary>
        /// <returns></returns>
        public TabItem MakeWelcomeLayout()
        {
            var tabitem = new TabItem();
            var grid = new Grid();
            grid.SetBackgroundKey(BrushKeys.Window);
            var installSPanel = new DockPanel()
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                Margin = new Thickness(0, 0, 16, 0),
                LastChildFill = false,
            };
            var agreementCheck = new CheckBox()
            {
                IsChecked = true,
                Padding = new Thickness(8, 1, 0, 0),
                Content = "阅读并同意",
                Margin = new Thickness(0, 0, 0, 0),
                VerticalAlignment = VerticalAlignment.Center,
                IsTabStop = false
            };
            // The default install path is what every later step uses unless the user picks another
            // folder.
            showSelectBlock.Text = ProductInfo.Current.DefaultInstallPath;
            // With no agreement URL, the checkbox and link are hidden and the path block fills the
            // rest of the row. With a URL, consent sits on the left and a 100-wide path block plus
            // the picker sit on the right.
            if (!EnableAgreement)
            {
                agreementCheck.Visibility = Visibility.Collapsed;
                AgreementBlock.Visibility = Visibility.Collapsed;
                installSPanel.AddChild(SelectBtn, Dock.Left);
                installSPanel.AddChild(showSelectBlock, Dock.Left);
                installSPanel.LastChildFill = true;

            }
            else
            {
                showSelectBlock.Width = 100;
                installSPanel.AddChild(agreementCheck, Dock.Left);
                installSPanel.AddChild(AgreementBlock, Dock.Left);
                installSPanel.AddChild(showSelectBlock, Dock.Right);
                installSPanel.AddChild(SelectBtn, Dock.Right);
            }

            // Each child docked Top stacks downward (autostart box, the collapsed disk label, then
            // the path row), and the whole panel sits at the bottom of the grid.
            var DPanel = new DockPanel { LastChildFill = true, VerticalAlignment = VerticalAlignment.Bottom, Margin = new Thickness(16, 0, 0, 16) };
            DPanel.AddChild(AutoStartCheck, Dock.Top);
            DPanel.AddChild(TotalSizeLab, Dock.Top);
            DPanel.AddChild(installSPanel, Dock.Top);
            grid.Children.Add(DPanel);
            // The install button goes straight into the grid at top center, so it overlays the
            // same cell as the bottom panel rather than sitting in a row of its own.
            grid.Children.Add(InstallBtn);
            InstallBtn.SetForegroundKey(BrushKeys.TextHighlight);
            InstallBtn.Click += InstallBtn_ClickAsync;
            //软件许可协议
            AgreementBlock.Text = "软件许可协议";
            AgreementBlock.MouseEnter += TextMore_MouseEnter;
            AgreementBlock.MouseLeave += TextMore_MouseLeave;
            AgreementBlock.PreviewMouseLeftButtonDown += AgreementBlock_PreviewMouseLeftButtonDown;
            SelectBtn.Click += SelectBtn_Click;
            // Consent gates installing. The checkbox starts checked, so the button starts enabled,
            // and unchecking disables it.
            agreementCheck.Unchecked += Checkitem_Unchecked;
            agreementCheck.Checked += Checkitem_Checked;
            //获取磁盘大小
            var driver = Directory.GetDirectoryRoot(ProductInfo.Current.DefaultInstallPath);
            double totalsize = Helps.GetHardDiskSpace(driver, out double freesize);
            TotalSizeLab.Content = $"{driver} 共 {totalsize.ToString("F2")} GB，可用 {freesize.ToString("F2")} GB";
            tabitem.Content = grid;
            return tabitem;
        }
        private bool EnableAgreement
        {
            get
            {
                // Agreement features are on exactly when the product supplies a non-empty protocol
                // URL.
                return !string.IsNullOrEmpty(AgreementUrl);
            }
        }
        private string AgreementUrl
        {
            get
            {
                return ProductInfo.Current.InstallProtocolsUrl;
            }
        }
        /// <summary>
        /// Opens the agreement URL in response to the press; the link is collapsed anyway when
        /// there is no URL.
        /// </summary>
        private void AgreementBlock_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (EnableAgreement)
            {
                Helps.OpenHttp(AgreementUrl);
            }
        }
        private void Checkitem_Checked(object sender, RoutedEventArgs e)
        {
            InstallBtn.IsEnabled = true;
        }

        private void Checkitem_Unchecked(object sender, RoutedEventArgs e)
        {
            InstallBtn.IsEnabled = false;
        }
        /// <summary>
        /// Runs on the UI thread when the user clicks install. It first checks free space and the
        /// system-folder rule, then awaits the install and reports the outcome. Both early exits
        /// return before StartInstallAsync, so nothing is started or changed on disk.
        /// </summary>
        private async void InstallBtn_ClickAsync(object sender, RoutedEventArgs e)
        {
            Helps.GetHardDiskSpace(Directory.GetDirectoryRoot(this.showSelectBlock.Text), out double freesize);
            // The free-space threshold is 0.5 in the unit GetHardDiskSpace returns, which the disk
            // label calls GB.
            if (freesize < 0.5)
            {
                Helps.OutPut($"Not Enough Space {freesize}G ");
                var box = new PrivotecMessageBox("安装向导", "磁盘剩余空间不足，请清理空间或选择其他磁盘后再尝试安装。");
                box.ShowDialog();
                return;
            }
            // Expands to something like C:\Program Files. The check is a case-sensitive substring
            // test, so C:\Program Files (x86)\App also matches, while a path typed in different
            // letter case does not.
            string systemPath = Environment.ExpandEnvironmentVariables("%systemdrive%") + "\\Program Files";
            if (showSelectBlock.Text.Contains(systemPath))
            {
                var questionBox = new PrivotecMessageBox();
                questionBox.InitQuestionLayout("安装向导", "系统目录下无法正常使用程序，为您推系统盘下的默认安装路径 " + ProductInfo.Current.DefaultInstallPath + "\r\n\n选择 ”是“ 按钮将继续下一步安装；\r\n\n选择 ”否“ 请重新选择路径！");
                // Answering no resets the path to the default and raises a synthetic Click on
                // SelectBtn, which reopens the folder browser through SelectBtn_Click; the install
                // then waits for another click.
                if (!((bool)questionBox.ShowDialog()))
                {
                    showSelectBlock.Text = ProductInfo.Current.DefaultInstallPath;
                    System.Windows.Input.MouseButtonEventArgs clickArgs = new System.Windows.Input.MouseButtonEventArgs(System.Windows.Input.Mouse.PrimaryDevice, 0, System.Windows.Input.MouseButton.Left)
                    { RoutedEvent = Button.ClickEvent };
                    SelectBtn.RaiseEvent(clickArgs);
                    return;
                }
            }
            // The continuation after the await returns to the UI thread. CheckUseDotnetRedFix runs
            // whether or not the install succeeded, and the result is then reported through the
            // Apm calls.
            bool isInstallSuccess = await StartInstallAsync();
            Helps.CheckUseDotnetRedFix();
            if (!isInstallSuccess)
            {
                Helps.OutPut("Install Failed");
                Helps.ApmInstallFailed(Helps.loggerStr);
                return;
            }
            Helps.OutPut("Install Success");
            Helps.ApmInstallSuccess();
        }
        #endregion
        #region  开始安装

        /// <summary>
        /// Performs the install, mostly on the UI thread, pushing only extraction and the closing
        /// animation to the thread pool. It returns true only when both the desktop shortcut and
        /// the uninstall entry succeed; autostart and channel-file results are logged but do not
        /// count. Any exception it does not catch itself stops the timer and returns false.
        /// </summary>
        private async System.Threading.Tasks.Task<bool> StartInstallAsync()
        {
            try
            {
                // The handler is attached on every call, and the timer starts before the
                // running-process check, so the counter advances even if that check aborts.
                InstallTimer.Elapsed += InstallTimer_Elapsed;
                InstallTimer.Start();
                var installpath = showSelectBlock.Text;
                // A running main program aborts the install before any tab change or file change.
                if (IsHappRun(installpath))
                {
                    InstallTimer.Stop();
                    return false;
                }
                //如果有老版本安装文件备份用户数据
                HasInstalled(showSelectBlock.Text);

                //开始安装
                MainTab.SelectedIndex = MainTab.SelectedIndex + 1;
                string binPath = installpath + "\\" + BIN_NAME;
                Helps.OutPut($"installpath=" + installpath);
                var InstallIsok = false;
                // Runs extraction off the UI thread so the progress bar keeps repainting;
                // InstallZip catches its own exceptions and reports only a bool.
                await System.Threading.Tasks.Task.Run(() =>
                {
                    InstallIsok = InstallZip(installpath);
                });
                if (!InstallIsok)
                {
                    InstallTimer.Stop();
                    var box = new PrivotecMessageBox("安装向导", "install.7z解压失败，本次安装失败！");
                    box.ShowDialog();
                    return false;
                }
                // 还原备份数据
                MoveData(showSelectBlock.Text);
                InstallTimer.Stop();
                // Finishes the animation from the current counter, adding 1 every 50 ms while it
                // is at most 100. For example, 98 becomes 99, 100 and then 101; the bar clamps at
                // its Maximum of 100, and SetProgressBar shows the completion text from 100 on.
                await System.Threading.Tasks.Task.Run(() =>
                {
                    while (percentage <= 100)
                    {
                        System.Threading.Thread.Sleep(50);
                        percentage++;
                        InstallBar.Dispatcher.BeginInvoke(new ProgressBarsetter(SetProgressBar), percentage);
                    }
                });

                // The presence of Product.xml in bin is the test that extraction produced a usable
                // install.
                if (!File.Exists(Path.Combine(binPath, PRODUCT_NAME)))
                {
                    Helps.OutPut($"have no Product.xml file");
                    var box = new PrivotecMessageBox("安装向导", "安装失败，请重新尝试!");
                    box.ShowDialog();
                    return false;
                }
                string linkname = ProductInfo.Current.ProductName;
                // A non-empty LinkName in InstallConfig replaces the product name as the shortcut
                // file name only; the description still uses the product name.
                if (InstallConfig.Current.TryGetValue("LinkName", out var customname) && !string.IsNullOrEmpty(customname))
                {
                    linkname = customname;
                }
                var IsCreateLinkOk = CreateDesktopLink(binPath, linkname, ProductInfo.Current.ProductName + "客户端");

                //添加卸载入口
                var IsWriteUninstallOk = WritUninstallInfo(binPath, ProductInfo.Current.ProductName, "Sample Software Co.,Ltd.");

                //  设置开机自启动
                Helps.OutPut($"AutoStartCheck.IsChecked={AutoStartCheck.IsChecked.Value}");
                // The checkbox is two-state here, so IsChecked always has a value.
                if (AutoStartCheck.IsChecked.Value)
                {
                    var res = SetAutostart(ProductInfo.Current.ProductName, Path.Combine(binPath, LAUNCHER_NAME));
                    Helps.OutPut($"IsSetAutoStartSuccess={res}");
                }
                else
                {
                    // Unchecking removes any autostart entry left by an earlier install.
                    Helps.RemoveAutoStart(ProductInfo.Current.ProductName);
                }
                //拷贝渠道文件
                string destDir = binPath + "\\" + CHANNEL_INFO_NAME;
                try
                {
                    // File.Exists is false for an empty path, so without the argument the copy is
                    // skipped. An existing channel file is overwritten, and copy errors are only
                    // logged.
                    if (File.Exists(QsidFilePath))
                    {
                        File.Copy(QsidFilePath, destDir, true);
                        Helps.OutPut($"Copy {CHANNEL_INFO_NAME} From Path:{QsidFilePath}  To Path: {destDir} **");
                    }
                    else
                    {
                        Helps.OutPut($" {CHANNEL_INFO_NAME} not exists !");
                    }
                }
                catch (Exception ex)
                {
                    Helps.OutPut(ex.ToString());
                }

                // Advances to the finish tab, index 2, even when the shortcut or uninstall entry
                // failed; only the return value reflects that.
                MainTab.SelectedIndex = MainTab.SelectedIndex + 1;

                Helps.OutPut($"CreateDesktopLink={IsCreateLinkOk}  WritUninstallInfo={IsWriteUninstallOk}");
                return IsCreateLinkOk && IsWriteUninstallOk;
            }
            catch (Exception ex)
            {
                InstallTimer.Stop();
                Helps.OutPut(ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Returns true and shows a message when the main program is running from the target.
        /// Otherwise it kills every other process found under bin, cache or transaction and waits
        /// for each to exit. Other matches are left alone when the main program blocks. Kill
        /// failures are logged and skipped.
        /// </summary>
        private bool IsHappRun(string installPath)
        {
            Process mainProcess = null;
            List<Process> processes = GetRunProcesses(installPath, ref mainProcess);
            if (mainProcess != null)
            {
                var path = Helps.GetExcutablePath(mainProcess);
                ShowTip("安装向导", $"{path}正在运行，本次无法安装，请先关闭相应的进程再重试！");
                return true;
            }
            foreach (var process in processes)
            {
                try
                {
                    if (!process.HasExited)
                    {
                        process.Kill();
                    }
                    process.WaitForExit();
                }
                catch (Exception ex)
                {

                    Helps.OutPut($"install kill process name {process.ProcessName}  error :{ex.ToString()} ");
                }
            }
            return false;
        }

        /// <summary>
        /// Adds 2 per tick but posts a UI update only while the counter is below 100. The
        /// post-extraction loop runs only while the counter is at most 100.
        /// </summary>
        private void InstallTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            percentage += 2;
            if (percentage < 100)
            {
                InstallBar.Dispatcher.BeginInvoke(new ProgressBarsetter(SetProgressBar), percentage);
            }
        }

        /// <summary>
        /// Scans every process and matches its executable path against the install's bin, cache and
        /// transaction folders by substring, skipping the installer itself. Processes whose path
        /// cannot be read throw and are silently skipped. When several paths contain HAPP_NAME, the
        /// last one found becomes mainProcess.
        /// </summary>
        private List<Process> GetRunProcesses(string installpath, ref Process mainProcess)
        {
            string bindir = installpath + "\\" + BIN_NAME;
            string cachedir = installpath + "\\" + CACHE_NAME;
            string transactiondir = installpath + "\\" + TRANSACTION_NAME;
            var processlist = new List<Process>();
            var processes = Process.GetProcesses();
            var mainProc = Process.GetCurrentProcess();
            foreach (var process in processes)
            {
                try
                {
                    var path = Helps.GetExcutablePath(process);
                    if (process.Id == mainProc.Id)
                    {
                        continue;
                    }
                    if (path.Contains(bindir) || path.Contains(cachedir) || path.Contains(transactiondir))
                    {
                        processlist.Add(process);
                        if (path.Contains(HAPP_NAME))
                        {
                            mainProcess = process;
                        }
                    }

                }
                catch
                {

                }
            }
            return processlist;
        }
        #endregion
        #region  修改安装位置
        /// <summary>
        /// Keeps the default path's relative part under the chosen folder. For example, default
        /// C:\Programs\App gives root C:\ and remainder Programs\App, so picking D:\Soft yields
        /// D:\Soft\Programs\App. Cancelling leaves the path unchanged; choosing refreshes the
        /// tooltip and the disk label for the new drive.
        /// </summary>
        private void SelectBtn_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            folderBrowserDialog.SelectedPath = showSelectBlock.Text;
            if (folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                var driver = Directory.GetDirectoryRoot(ProductInfo.Current.DefaultInstallPath);
                var dir = ProductInfo.Current.DefaultInstallPath.Replace(driver, "");
                var fullpath = Path.Combine(folderBrowserDialog.SelectedPath.Trim(), dir);
                showSelectBlock.ToolTip = fullpath;
                showSelectBlock.Text = fullpath;
                var selectedDriver = Directory.GetDirectoryRoot(fullpath);
                double totalsize = Helps.GetHardDiskSpace(selectedDriver, out double freesize);
                TotalSizeLab.Content = $"{selectedDriver} 共 {totalsize.ToString("F2")} GB，可用 {freesize.ToString("F2")} GB";
            }
        }
        #endregion

        #region 安装完成页
        /// <summary>
        ///安装过程
        /// </summary>
        /// <returns></returns>
        private TabItem MakeInstallLayout()
        {
            var tabitem = new TabItem();
            var grid = new Grid();
            grid.Children.Add(new Image());
            grid.Children.Add(InstallBar);
            grid.Children.Add(InstallProgressLab);
            grid.SetBackgroundKey(BrushKeys.Window);
            tabitem.Content = grid;
            return tabitem;
        }

        /// <summary>
        ///安装完成页
        /// </summary>
        /// <returns></returns>
        private TabItem MakeFinishLayout()
        {
            var tabitem = new TabItem();
            var grid = new Grid();
            grid.Children.Add(new Image());
            var StartBtn = new OkButton
            {
                Width = 200,
                Height = 40,
                Content = "立即使用",
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Bottom,
                Margin = new Thickness(0, 0, 0, 70)
            };
            grid.Children.Add(StartBtn);
            StartBtn.Click += StartBtn_Click;
            grid.SetBackgroundKey(BrushKeys.Window);
            StartBtn.FontSize = 18;
            tabitem.Content = grid;
            return tabitem;
        }

        /// <summary>
        ///点击 立即使用 事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void StartBtn_Click(object sender, RoutedEventArgs e)
        {
            var bindir = showSelectBlock.Text + "\\bin\\";
            var spath = bindir + LAUNCHER_NAME;
            if (spath.Length > 0 && File.Exists(spath))
            {
                Helps.OutPut("StartBtn_Click=" + spath);
                if (ProcessHelpers.IsAdmin())
                {
                    try
                    {
                        ProcessHelpers.ExecuteProcessUnElevated(spath, "", bindir);
                    }
                    catch
                    {
                        ProcessHelpers.LauncherProcess(spath, bindir);
                    }
                }
                else
                {
                    ProcessHelpers.LauncherProcess(spath, bindir);
                }
            }
            else
            {
                var box = new PrivotecMessageBox("安装向导", "主程序不存在！");
                box.ShowDialog();
            }
            Environment.Exit(0);
        }


        #endregion

        #region 鼠标事件
        private void TextMore_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            AgreementBlock.TextDecorations = TextDecorations.Underline;
            AgreementBlock.Cursor = System.Windows.Input.Cursors.Hand;
        }

        private void TextMore_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Restores the decoration by copying whatever showSelectBlock currently has instead of
            // clearing it.
            AgreementBlock.TextDecorations = showSelectBlock.TextDecorations;
            AgreementBlock.Cursor = System.Windows.Input.Cursors.Arrow;
        }
        #endregion
        #region 私有方法
        /// <summary>
        ///设置进度条
        /// </summary>
        /// <param name="value"></param>
        private void SetProgressBar(double value)
        {
            InstallBar.Value = value;
            if (value >= 100.0)
            {
                InstallProgressLab.Content = "安装完成" + 100.ToString() + "%";
            }
            else
            {
                InstallProgressLab.Content = "正在安装......" + value.ToString() + "%";
            }
        }

        /// <summary>
        /// 创建快捷方式
        /// </summary>
        /// <param name="binPath"></param>
        /// <param name="LnkName"></param>
        /// <param name="DescriptionName"></param>
        private bool CreateDesktopLink(string binPath, string LnkName, string DescriptionName)
        {
            try
            {
                Helps.OutPut($"binPath={binPath}**LnkName={LnkName}**DescriptionName={DescriptionName}");
                string systemdir = Environment.ExpandEnvironmentVariables("%systemdrive%");
                Helps.OutPut("systemdir=" + systemdir);
                string DesktopPath = systemdir + "\\Users\\public\\Desktop";
                if (!Directory.Exists(DesktopPath))
                {
                    Helps.OutPut(DesktopPath + " don't exist");
                    Directory.CreateDirectory(DesktopPath);
                    SetFileSecurity(DesktopPath);
                }
                string linkfilePath = DesktopPath + "\\" + LnkName + ".lnk";
                Helps.OutPut("LinkFilePath=" + linkfilePath);
                Helps.OutPut("DesktopPath=" + DesktopPath + "**binPath=" + binPath);
                var exepath = Path.Combine(binPath, LAUNCHER_NAME);
                return Shortcut.CreateDesktopShortcut(linkfilePath, exepath, binPath, DescriptionName, exepath);
            }
            catch (Exception ex)
            {
                Helps.OutPut(ex.ToString());
                return false;
            }
        }
        /// <summary>
        /// 添加任务列表卸载入口
        /// </summary>
        /// <param name="binPath"></param>
        /// <param name="Keyname"></param>
        /// <param name="PublisherName"></param>
        bool WritUninstallInfo(string binPath, string Keyname, string PublisherName)
        {
            try
            {
                RegistryKey hKLM = Registry.LocalMachine;
                string strKey = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\" + Keyname;
                hKLM.CreateSubKey(strKey);
                RegistryKey tempKLM = hKLM.OpenSubKey(strKey, true);
                tempKLM.SetValue("DisplayName", Keyname);
                tempKLM.SetValue("DisplayVersion", Helps.GetExeVersion());
                tempKLM.SetValue("DisplayIcon", Path.Combine(binPath, LAUNCHER_NAME));
                tempKLM.SetValue("InstallLocation", showSelectBlock.Text);
                tempKLM.SetValue("Publisher", PublisherName);
                // The uninstall command starts bin\PrivotecUninst\PrivotecUninst.exe through cmd
                // start, with /d setting that folder as the working directory; the empty quoted
                // string is start's window title.
                tempKLM.SetValue("UninstallString", $"cmd.exe /c start \"\" /d \"{Path.Combine(binPath, "PrivotecUninst")}\" \"{Path.Combine(Path.Combine(binPath, "PrivotecUninst"), "PrivotecUninst.exe")}\"");
                tempKLM.Close();
            }
            catch (Exception ex)
            {
                Helps.OutPut(ex.ToString());
                if (ex is UnauthorizedAccessException)
                {
                    var box = new PrivotecMessageBox("安装向导", "用户权限不足，请以管理员身份运行安装!");
                    box.ShowDialog();
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Shows a modal message and returns its dialog result.
        /// </summary>
        private bool? ShowTip(string title, string errorInfo)
        {
            var box = new PrivotecMessageBox(title, errorInfo);
            return box.ShowDialog();
        }

        /// <summary>
        /// 设置开机自启动
        /// </summary>
        /// <param name="KeyName"></param>
        /// <param name="exepath"></param>
        /// <returns></returns>
        private bool SetAutostart(string KeyName, string exepath)
        {
            try
            {
                var key = Registry.CurrentUser;
                string autorunDir = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run\\";
                key.CreateSubKey(autorunDir);
                var regikey = key.OpenSubKey(autorunDir, true);
                regikey.SetValue(KeyName, exepath);
            }
            catch (Exception ex)
            {
                Helps.OutPut(ex.ToString());
                return false;
            }
            return true;
        }
        /// <summary>
        /// 设置目录权限
        /// </summary>
        /// <param name="foldPath"></param>
        public void SetFileSecurity(string foldPath)
        {
            try
            {
                System.Security.AccessControl.DirectorySecurity accessControl = new System.Security.AccessControl.DirectorySecurity();
                accessControl.AddAccessRule(new System.Security.AccessControl.FileSystemAccessRule("Everyone",
                    System.Security.AccessControl.FileSystemRights.FullControl, System.Security.AccessControl.InheritanceFlags.ContainerInherit | System.Security.AccessControl.InheritanceFlags.ObjectInherit, System.Security.AccessControl.PropagationFlags.None, System.Security.AccessControl.AccessControlType.Allow));
                new DirectoryInfo(foldPath).SetAccessControl(accessControl);
            }
            catch (Exception ex)
            {
                Helps.OutPut("Install SetFileSecurity path : " + foldPath + " ex: " + ex.ToString());
            }
        }
        #endregion

        #region 控件构造实例和控件样式
        /// <summary>
        /// Builds an icon-only button from the geometry resource named by drawkey. Only the close
        /// geometry gets hover handlers that swap the fill between the Text and TextHighlight
        /// brushes.
        /// </summary>
        private CloseButton MakeCloseButton(string drawkey)
        {
            var img = new System.Windows.Shapes.Path();
            img.SetResourceReference(System.Windows.Shapes.Shape.FillProperty, BrushKeys.Text);
            img.SetResourceReference(System.Windows.Shapes.Path.DataProperty, drawkey);
            var btn = new CloseButton()
            {
                MinHeight = 30,
                MinWidth = 30,
                BorderThickness = new Thickness(0),
                Padding = new Thickness(0),
                Content = img
            };
            btn.SetFontSizeKey(FontKeys.Bigger);
            btn.SetResourceReference(System.Windows.Controls.Control.FontFamilyProperty, FontKeys.SystemButton);
            if (drawkey == "GeometryGroup.CloseBtn")
            {
                btn.MouseEnter += (sender, e) => { img.SetResourceReference(System.Windows.Shapes.Shape.FillProperty, BrushKeys.TextHighlight); };
                btn.MouseLeave += (sender, e) => { img.SetResourceReference(System.Windows.Shapes.Shape.FillProperty, BrushKeys.Text); };
            }
            return btn;
        }

        /// <summary>
        /// Runs on a worker thread. It clears the target, extracts install.7z into the install
        /// root, then extracts the runtime archive into bin. Both archives are looked for in the
        /// folder two GetParent steps above the base directory. The result is the runtime
        /// extraction's result, so both archives must succeed.
        /// </summary>
        private bool InstallZip(string InstallPath)
        {
            bool result = false;
            try
            {
                CreateDirectory(InstallPath);
                var parentDir = Directory.GetParent(Directory.GetParent(AppDomain.CurrentDomain.BaseDirectory).FullName).FullName;
                var _7zexe = Path.Combine(parentDir ?? "", "7z.exe");
                var _7zdll = Path.Combine(parentDir ?? "", "7z.dll");
                var _7zpath = Path.Combine(parentDir, "install.7z");
                var _7zruntimepath = Path.Combine(parentDir, $"{ProductInfo.Current.RuntimeFolderName}.7z");
                var binDir = Path.Combine(InstallPath, BIN_NAME);
                Helps.OutPut("_pparentDir=" + parentDir);
                var _7zexeResult = File.Exists(_7zexe);
                var _7zdllResult = File.Exists(_7zdll);
                var filePathResult = File.Exists(_7zpath);
                var uns7zResult = false;
                var runtimeUns7zResult = false;
                Helps.OutPut($"7z.exe filePath={_7zexe},isExists={_7zexeResult}");
                if (_7zexeResult)
                {
                    // 7z.exe is tried first. Its runtime extraction is attempted only when the
                    // main archive succeeded.
                    uns7zResult = Helps.SevenZipExecuteCommand(_7zexe, parentDir, new List<string> { "x", "-y", $"{_7zpath}", "-o" + InstallPath });
                    Helps.OutPut($"installUn7zResult={uns7zResult}");
                    if (uns7zResult)
                    {
                        runtimeUns7zResult = Helps.SevenZipExecuteCommand(_7zexe, parentDir, new List<string> { "x", "-y", $"{_7zruntimepath}", "-o" + binDir });
                        Helps.OutPut($"install unzip runtime {_7zruntimepath}  to  {binDir}  result is {runtimeUns7zResult}");
                    }
                }
                // SharpCompress re-extracts both archives, overwriting, when 7z.exe or 7z.dll is
                // missing or the runtime step failed by either route.
                if (!_7zexeResult || !_7zdllResult || !runtimeUns7zResult)
                {
                    uns7zResult = Unzip7zFile(_7zpath, InstallPath);
                    Helps.OutPut($"sharpcompress unzip installUn7zResult={uns7zResult}");
                    if (uns7zResult)
                    {
                        runtimeUns7zResult = Unzip7zFile(_7zruntimepath, binDir);
                        Helps.OutPut($"sharpcompress unzip installUnRuntime7zResult={runtimeUns7zResult}");
                    }
                }

                result = runtimeUns7zResult;
            }
            catch (Exception ex)
            {
                Helps.OutPut("extract falied:" + ex.ToString());
                if (ex is UnauthorizedAccessException)
                {
                    // This method runs off the UI thread, so the message box is marshalled to the
                    // dispatcher with a blocking Invoke.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        ShowTip("安装向导", "用户安装目录无写入权限!");
                    });
                }
                return false;
            }
            return result;
        }


        private void HasInstalled(string productpath)
        {
            string bindir = productpath + "\\" + BIN_NAME;
            if (File.Exists(Path.Combine(bindir, PRODUCT_NAME)))
            {
                Helps.OutPut("check that this directory have installed,begin backup users data");
                string userdatadir = bindir + "\\" + USERS_NAME;
                string userhistoryfile = bindir + "\\" + WORKSPACE_NAME + "\\" + USER_HISTORY_NAME;
                try
                {
                    if (Directory.Exists(userdatadir))
                    {
                        SetFileSecurity(userdatadir);
                        RemoveReadOnlyAttribute(new DirectoryInfo(userdatadir));
                        var backupdir = AppDomain.CurrentDomain.BaseDirectory + USERS_NAME;
                        if (Directory.Exists(backupdir))
                        {
                            Directory.Delete(backupdir, true);
                        }
                        Helps.CopyDirectory(userdatadir, backupdir);
                        Helps.OutPut($"copy  {userdatadir}  to  {backupdir}     ");
                    }

                    if (File.Exists(userhistoryfile))
                    {
                        SetFileSecurity(userhistoryfile);
                        RemoveReadOnlyAttribute(new DirectoryInfo(userhistoryfile));
                        var backupfile = AppDomain.CurrentDomain.BaseDirectory + USER_HISTORY_NAME;
                        if (File.Exists(backupfile))
                        {
                            File.Delete(backupfile);
                        }
                        File.Copy(userhistoryfile, backupfile, true);
                        Helps.OutPut($"copy  {userhistoryfile}  to  {backupfile}     ");
                    }
                }
                catch (Exception ex)
                {
                    Helps.OutPut("copy users history data falied:  " + ex.ToString());
                }

            }
        }

        /// <summary>
        /// Copies the backups made by HasInstalled into the new bin, but only when the extracted
        /// bin has Product.xml. It has no try block: a failure, such as File.Copy finding no
        /// bin\workspace folder, reaches StartInstallAsync's catch and fails the install. The
        /// backups are left in place.
        /// </summary>
        private void MoveData(string productpath)
        {
            string bindir = productpath + "\\" + BIN_NAME;
            if (File.Exists(Path.Combine(bindir, PRODUCT_NAME)))
            {
                Helps.OutPut("begin move users data to install path");
                string userdatadir = AppDomain.CurrentDomain.BaseDirectory + USERS_NAME;
                string userhistoryfile = AppDomain.CurrentDomain.BaseDirectory + USER_HISTORY_NAME;
                if (Directory.Exists(userdatadir))
                {
                    string dir = bindir + "\\" + USERS_NAME;
                    Helps.CopyDirectory(userdatadir, dir);
                    Helps.OutPut($"copy  {userdatadir}  to  {dir}   ");
                }
                if (File.Exists(userhistoryfile))
                {
                    string targetfile = bindir + "\\" + WORKSPACE_NAME + "\\" + USER_HISTORY_NAME;
                    File.Copy(userhistoryfile, targetfile, true);
                    Helps.OutPut($"copy  {userhistoryfile}  to  {targetfile}    ");
                }
            }
        }
        /// <summary>
        /// Builds the title bar from the app icon, the caption and the shared close button, and
        /// attaches CloseBtn_Click so that button shuts the application down.
        /// </summary>
        private DockPanel MakeTitle(string tip)
        {
            var tabitem = new DockPanel() { VerticalAlignment = VerticalAlignment.Top, LastChildFill = false };
            var curtabInfo = new Label { Content = tip, Margin = new Thickness(2, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center };
            var titleimg = new Image() { Source = CreateIconImageSource(), Height = 24, Width = 24, Margin = new Thickness(4, 3, 8, 3) };
            curtabInfo.SetFontSizeKey(FontKeys.Smaller);
            tabitem.SetBackgroundKey("PrivotecWindow.TitleBackground");
            tabitem.AddChild(titleimg, Dock.Left);
            tabitem.AddChild(curtabInfo, Dock.Left);
            tabitem.AddChild(CloseBtn, Dock.Right);
            CloseBtn.Click += CloseBtn_Click;
            return tabitem;
        }

        /// <summary>
        /// A missing install folder is created and nothing else is needed. An existing one has its
        /// permissions opened and read-only flags cleared, and then bin, cache and transaction are
        /// deleted recursively; other contents of the folder stay. Errors are logged, and
        /// extraction still runs.
        /// </summary>
        private void CreateDirectory(string dir)
        {
            try
            {
                string bindir = dir + "\\" + BIN_NAME;
                string cachedir = dir + "\\" + CACHE_NAME;
                string transactiondir = dir + "\\" + TRANSACTION_NAME;
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                    return;
                }
                //创建目录，取消只读权限，防止创建说明文件安装自定义目录程序只读问题。
                SetFileSecurity(dir);
                RemoveReadOnlyAttribute(new DirectoryInfo(dir));
                if (Directory.Exists(bindir))
                {
                    Directory.Delete(bindir, true);
                    Helps.OutPut("delete exist diretory  " + bindir + "***");
                }
                if (Directory.Exists(cachedir))
                {
                    Directory.Delete(cachedir, true);
                    Helps.OutPut("delete exist diretory  " + cachedir + "***");
                }
                if (Directory.Exists(transactiondir))
                {
                    Directory.Delete(transactiondir, true);
                    Helps.OutPut("delete exist diretory  " + transactiondir + "***");
                }
            }
            catch (Exception ex)
            {
                Helps.OutPut(ex.ToString());
            }
        }
        /// <summary>
        /// Opens the archive with SharpCompress and writes every entry under destPath, keeping
        /// folder structure and overwriting existing files. Any exception is logged with its
        /// message and returns false.
        /// </summary>
        bool Unzip7zFile(string sourcePath, string destPath)
        {
            try
            {
                using (SharpCompress.Archives.SevenZip.SevenZipArchive archive = SharpCompress.Archives.SevenZip.SevenZipArchive.Open(sourcePath))
                {
                    archive.ExtractAllEntries().WriteAllToDirectory(destPath, new SharpCompress.Common.ExtractionOptions()
                    {
                        ExtractFullPath = true,
                        Overwrite = true
                    });
                }
                return true;
            }
            catch (Exception ex)
            {
                Helps.OutPut($"Unzip7zFile From {sourcePath} To {destPath} Error:{ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// 设置为普通模式，取消只读。
        /// </summary>
        /// <param name="currentDirectory"></param>
        void RemoveReadOnlyAttribute(DirectoryInfo currentDirectory)
        {
            try
            {
                if ((currentDirectory.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                {
                    currentDirectory.Attributes = currentDirectory.Attributes & ~FileAttributes.ReadOnly;
                }
                foreach (FileInfo fileInfo in currentDirectory.GetFiles())
                {
                    if ((fileInfo.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                    {
                        fileInfo.Attributes = fileInfo.Attributes & ~FileAttributes.ReadOnly;
                    }
                }
                foreach (DirectoryInfo subDirectory in currentDirectory.GetDirectories())
                {
                    RemoveReadOnlyAttribute(subDirectory);
                }
            }
            catch (Exception ex)
            {
                Helps.OutPut($"Install RemoveReadOnlyAttribute Error path : {currentDirectory} error: {ex.Message}");
            }
        }
        #endregion
    }
}
