/*
 * Builds a fixed-size login form in code and runs the sign-in flow behind it. Init lays out the
 * form and wires the handlers. HandleLoaded then restores user history, network and proxy settings
 * and the last active user, and can start an automatic login once the window first renders.
 * Password, guest and web-page logins (pages call back through OnWebCall) all end in DoLogin,
 * which takes a lock flag in LoginStatus, authenticates, handles a risk check, saves the user
 * history and raises LoginSuccess. The server connection result arrives on the UI thread in
 * HandleHqRequest, and failures go through HandleLoginFailed or LoginFailed to restore the form
 * and release the lock. Other helpers build the compatibility dialog, the error and message
 * dialogs and the embedded-browser windows.
 */
using Product.Data.BaseControl;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Xml.Linq;
using Flight.Base;
using Privotec.BusinessModule;
using Privotec.CompositeControl;
using Privotec.Core;
using Privotec.Cbas;
using Privotec.Core.Protocols;
using Privotec.Core.Proxy;
using Privotec.Interface;
using Privotec.UI;
using Privotec.UI.Controls;
using OkButton = Product.Data.BaseControl.OkButton;
using static Privotec.UI.Theme;
using Brushes = System.Windows.Media.Brushes;
using Privotec.Sdk;
using Privotec.Sdk.FuturePro;
using Privotec.CompositeControl.WebIntegration;
using Privotec.Util;
using Jalsavan.Sdk;
using Privotec.Core.Operations;

namespace Product.Data
{
    /// <summary>
    /// The login box widget.
    /// </summary>
    public partial class LoginBoxWidget : Grid, ILoginable, IHotKeyboardGlobal
	{

        /// <summary>
        /// The login status label.
        /// </summary>
		private TextBlock loginStatusLabel = new TextBlock()
		{
			Text = "正在登录中...",
			HorizontalAlignment = HorizontalAlignment.Center,
			Margin=new Thickness(0,20,0,0)
		};

        /// <summary>
        /// The dock input area.
        /// </summary>
        private DockPanel dock_input_area = new DockPanel()
        {
            Margin= new Thickness(0, 0, 0, 0),
            LastChildFill = false
        };

        /// <summary>
        /// The dock loading area.
        /// </summary>
        private DockPanel dock_loading_area = new DockPanel
        {
            Visibility = Visibility.Collapsed,
            VerticalAlignment=VerticalAlignment.Center
        };

		/// <summary>
		/// Holds the forgot-password and register links with a separator between them; BeforeLogin
		/// hides it and LoginFailed shows it again.
		/// </summary>
		private DockPanel tool_dock = new DockPanel()
		{
			HorizontalAlignment = HorizontalAlignment.Center,
			Margin = new Thickness(0, 10, 0, 0),
			LastChildFill = false
		};

		/// <summary>
		/// Five equal columns, one for each alternative login button added in Init; it is hidden
		/// while a login runs and shown again by LoginFailed.
		/// </summary>
		private Grid other_login_ways_grid = new Grid()
		{
			Margin = new Thickness(0, 15, 0, 0),
		};

		/// <summary>
		/// The error dock.
		/// </summary>
		private DockPanel error_dock = new DockPanel()
		{
			LastChildFill = false,
			Visibility = Visibility.Hidden,
			Margin = new Thickness(0, 3, 0, 0),
			Height = 48
		};

		/// <summary>
		/// The error message.
		/// </summary>
		private TextBlock error_message = new TextBlock()
		{
			TextWrapping = TextWrapping.Wrap,
			Text = "登录失败",
		};


		/// <summary>
		/// Created in Init rather than here; UnLoadedHandled detaches its click handler and then
		/// sets it to null.
		/// </summary>
		private OtherLoginButton sms_login_button;

        /// <summary>
        /// The process.
        /// </summary>
        private LoadingProcess process = new LoadingProcess(2)
        {
            VerticalAlignment = VerticalAlignment.Bottom,
        };

		private Label free_register_link = new Label
		{
			FontSize = 12,
			Content = "注册账号",
			Foreground = text_brush,
			VerticalAlignment = VerticalAlignment.Center
		};

		private Label forget_password_label = new Label()
		{
			FontSize = 12,
			Content = "忘记密码",
			VerticalContentAlignment = VerticalAlignment.Center,
			Foreground = text_brush,
		};


		private OtherLoginButton _qqLoginButton = new OtherLoginButton("GeometryGroup.Login.LogoQQ",
	   "BaseBrush.OtherLoginButton", "BaseBrush.Background", "BaseBrush.QQ", "QQ登录");
		private OtherLoginButton _wechatLoginButton = new OtherLoginButton("GeometryGroup.Login.LogoWechat",
			 "BaseBrush.OtherLoginButton", "BaseBrush.Background", "BaseBrush.WX", "微信登录");
		private OtherLoginButton _weiboLoginButton = new OtherLoginButton("GeometryGroup.Login.LogoWeibo",
			  "BaseBrush.OtherLoginButton", "BaseBrush.Background", "BaseBrush.WB", "微博登录");

		private OtherLoginButton _guestLoginButton = new OtherLoginButton("GeometryGroup.Login.LogoGuest",
			  "BaseBrush.OtherLoginButton", "BaseBrush.Background", "BaseBrush.Register", "游客登录");

		/// <summary>
		/// Top strip of the right column, holding the system button group and the settings icon.
		/// </summary>
		private readonly DockPanel title_bar_panel = new DockPanel() { LastChildFill = false, Background = Brushes.Transparent };

		/// <summary>
		/// Compatibility settings window, built on the first click of the settings icon and then
		/// kept. Its Closing handler hides it and cancels the close, so later clicks show the same
		/// instance with the same checkboxes.
		/// </summary>
		private PrivotecWindow _settingWindow;

		/// <summary>
		/// Auto-login value read from LoginManager when the form loaded. DoLogin compares the
		/// checkbox with it and writes the setting back only when the user changed it.
		/// </summary>
		private bool AutoLoginFlag = false;

		private SystemButtonGroup sbg = new SystemButtonGroup();

		private UserNameTextBox user_name_box = new UserNameTextBox();

		private PasswordTextBox password_box = new PasswordTextBox();

		private CuteCheckBox save_password_checkbox = new CuteCheckBox()
		{
			Content = "记住密码",
			VerticalContentAlignment = VerticalAlignment.Center
		};

		private CuteCheckBox auto_login_checkbox = new CuteCheckBox()
		{
			Content = "自动登录",
			VerticalContentAlignment = VerticalAlignment.Center
		};

		private LoginButton login_button = new LoginButton()
		{
			Margin = new Thickness(0, 18, 0, 0),
			BorderThickness = new Thickness(1)
		};

		/// <summary>
		/// One cancellation source for the whole life of the widget. The cancel button cancels it
		/// and restarts the process, and IsCancelling reports it. Nothing replaces it, so after a
		/// cancel every later DoLogin sees the request at its check after the history is saved.
		/// </summary>
		private CancellationTokenSource LogingCts = new CancellationTokenSource();

		public delegate void delegate_web_control_call(string type, object params1, object params2);
		/// <summary>
		/// Embedded-browser windows made by GetWebWindow, keyed by the window Name. An entry is
		/// removed when its window closes, and a cached entry is reused only while it is still
		/// loaded.
		/// </summary>
		public Dictionary<string, PrivotecWindow> webWindows = new();
		private static readonly string login_key = "other_login_key";
		private Window _newWebWindow;
		/// <summary>
		/// Window opened by OpenWebWindow. OnWebCall closes it when the page reports a registration
		/// or third-party login success. OpenWebWindow resets it to null before it builds a new
		/// window.
		/// </summary>
		public Window _webWindow;

        private static readonly string ScanLoginStr = "扫码登录";
        private static readonly string SmsLoginStr = "短信登录";

		/// <summary>
		/// Init adds KeyDownHandler to KeyDownAction, so Enter pressed in the form starts a login.
		/// </summary>
		public Action<HotkeyEnum, object, KeyEventArgs> PreviewKeyDownAction { get; set; }

		public Action<HotkeyEnum, object, KeyEventArgs> KeyDownAction { get; set; }

		/// <summary>
		/// Raised by DoLogin once authentication has succeeded, with the widget's cancellation
		/// token and the server connection task; DoLogin awaits the handler before it reports
		/// success.
		/// </summary>
		public event LoginOkHandler LoginSuccess;

        /// <summary>
        /// Initializes a new instance of the <see cref="LoginBoxWidget"/> class.
        /// </summary>
        public LoginBoxWidget()
        {
			GridExtension.SetBackgroundKey(this, "BaseBrush.Background");
			password_box.PassWord.tb_main.CaretBrush = Brushes.Gray;
			this.Focusable = true;
			this.Focus();
			// Init does all the layout and event wiring, so the widget is fully built before the
			// constructor returns.
			Init();
        }

		private void Init()
		{
			this.BeginInit();
			// Fixed size of 654 by 404. The right column below is 250 wide, so the star column for
			// the left panel gets 654 - 250 = 404, the same as the 404-square default left
			// background.
			Width = 654;
			MaxWidth = 654;
			Height = 404;
			MaxHeight = 404;

			// Replaces the resource dictionary with the login style. The settings and message
			// windows reuse this same dictionary through window.Resources = Resources, so their
			// theme keys resolve the same way.
			Resources = new ResourceDictionary
			{
				Source =new Uri("pack://Application:,,,/Product.Data;component/LoginBox/LoginStyle.xaml")
			};

			loginStatusLabel.SetFontSizeKey(FontKeys.Big);
			loginStatusLabel.SetForegroundKey("BaseBrush.TextHighLight");
			// Requires the Debug, Cef and Console elements and the enable attribute to exist in
			// the config. XElement.Element returns null for a missing element, and the next call
			// in the chain would then throw. Only the exact text "true" turns the console on.
			Helpers.IsOpenCefConsole = NewProtocol.DataCenter.ConfigXml.Element("Debug").Element("Cef").Element("Console").Attribute("enable").Value == "true";

			GridExtension.AddColumns(this,
			   new GridLength(1, GridUnitType.Star),
			   new GridLength(250)
			   );

			GridExtension.AddRows(this,
				new GridLength(32),
				GridLength.Auto,
				new GridLength(4)
				);

			// The left panel, either an ad image or the default logo, spans all three rows. The
			// login form, the title bar and the progress bar each take one row of the second
			// column.
			GridExtension.AddElement(this,
				GetLoginLeftPanel(),
				0, 0, 1, 3);

			var login_panel = new StackPanel
			{
				Orientation = Orientation.Vertical,
				Margin=new Thickness(25)
			};

			GridExtension.AddElement(this, login_panel, 1, 1, 1, 1);
			GridExtension.AddElement(this, title_bar_panel, 1, 0, 1, 1);

			var welcome_text = new TextBlock()
			{
				Text = "登录期货通",
				FontWeight = FontWeights.SemiBold,
			};
			welcome_text.SetFontSizeKey(FontKeys.Biggest);
			welcome_text.SetForegroundKey("BaseBrush.Text");

			// Holds the heading and, below it, error_dock. Because error_dock starts Hidden rather
			// than Collapsed, its 48-pixel height stays reserved and the form does not jump when
			// LoginFailed shows it.
			var error_panel = new DockPanel()
			{
				LastChildFill = false,
				Margin = new Thickness(0, 12, 0, 0)
			};

			error_panel.AddChild(welcome_text, Dock.Top);

			var error_icon = new PrivotecIcon("GeometryGroup.Login.Error.Small",
				"BaseBrush.Main",
				"BaseBrush.Main")
			{
				VerticalAlignment = VerticalAlignment.Top,
				Margin = new Thickness(0, 2, 4, 0)
			};

			error_panel.AddChild(error_dock, Dock.Top);
			error_dock.AddChild(error_icon, Dock.Left);
			error_dock.AddChild(error_message, Dock.Left);

			login_panel.Children.Add(error_panel);

			error_message.SetForegroundKey("BaseBrush.Main");
			error_message.SetFontSizeKey("FontSize.Small");

			// A 100-high cell where the input area and the loading area overlap. BeforeLogin and
			// LoginFailed swap which one is Collapsed, so only one of them shows at a time.
			var loading_grid = new Grid
			{
				Height = 100,
			};

			// loading
			dock_loading_area.AddChild(new Privotec.CompositeControl.Loading(6, 40, 2, 5), Dock.Top);
			dock_loading_area.AddChild(loginStatusLabel, Dock.Top);

			login_panel.Children.Add(loading_grid);

			// 输入界面
			loading_grid.Children.Add(dock_input_area);
			loading_grid.Children.Add(dock_loading_area);

			// 用户名
			dock_input_area.AddChild(user_name_box, Dock.Top);

			// 密码
			dock_input_area.AddChild(password_box, Dock.Top);

			var save_panel = new DockPanel()
			{
				LastChildFill = false,
				Margin = new Thickness(0, 8, 0, 0)
			};

			save_panel.AddChild(save_password_checkbox, Dock.Left);
			save_panel.AddChild(auto_login_checkbox, Dock.Right);

			//自动登录
			dock_input_area.AddChild(save_panel, Dock.Top);

			sms_login_button = new OtherLoginButton(
				"GeometryGroup.Login.LogoSms",
				"BaseBrush.OtherLoginButton",
				"BaseBrush.Background",
				"BaseBrush.SMS",
				"短信登录");

			//登录按钮
			login_panel.Children.Add(login_button);

			login_panel.Children.Add(tool_dock);
			login_panel.Children.Add(other_login_ways_grid);
			// Five star columns of equal width, one for each alternative login button placed
			// below.
			other_login_ways_grid.ColumnDefinitions.Add(new ColumnDefinition());
			other_login_ways_grid.ColumnDefinitions.Add(new ColumnDefinition());
			other_login_ways_grid.ColumnDefinitions.Add(new ColumnDefinition());
			other_login_ways_grid.ColumnDefinitions.Add(new ColumnDefinition());
			other_login_ways_grid.ColumnDefinitions.Add(new ColumnDefinition());
			GridExtension.AddElement(other_login_ways_grid, _qqLoginButton, 0, 0, 1, 1);
			GridExtension.AddElement(other_login_ways_grid, _wechatLoginButton, 1, 0, 1, 1);
			GridExtension.AddElement(other_login_ways_grid, _weiboLoginButton, 2, 0, 1, 1);
			GridExtension.AddElement(other_login_ways_grid, sms_login_button, 3, 0, 1, 1);
			GridExtension.AddElement(other_login_ways_grid, _guestLoginButton, 4, 0, 1, 1);

			KeyDownAction += KeyDownHandler;

			// The login box has a fixed size, so only minimise and close remain in the system
			// button group.
			sbg.MaximizeButton.Visibility = Visibility.Collapsed;
			DockPanel.SetDock(sbg, Dock.Right);
			tool_dock.AddChild(forget_password_label, Dock.Left);
			forget_password_label.Hover();

			free_register_link.SetForegroundKey("BaseBrush.Main");
			tool_dock.AddChild(free_register_link, Dock.Right);
			free_register_link.Hover();

			var line = new Line()
			{
				X1 = 0,
				X2 = 0,
				Y1 = 0,
				Y2 = 11,
				VerticalAlignment = VerticalAlignment.Center,
				Margin = new Thickness(13, 0, 13, 0)
			};
			line.SetResourceReference(Line.StrokeProperty, "Checkbox.Static.Border");
			tool_dock.AddChild(line, Dock.Left);

			// Settings icon in the title bar; a click opens the modal compatibility dialog built
			// by SettingBtn_MouseLeftButtonDown.
			PrivotecIcon setting_btn = new("GeometryGroup.SysSetting.Settings", "BaseBrush.OtherLoginButton", "BaseBrush.Main");
			setting_btn.Margin = new Thickness(0, 0, 5, 0);
			setting_btn.MouseLeftButtonDown += SettingBtn_MouseLeftButtonDown;

            setting_btn.ToolTip = "兼容模式";
			DockPanel.SetDock(setting_btn, Dock.Right);

			title_bar_panel.Children.Add(sbg);
			title_bar_panel.Children.Add(setting_btn);

			GridExtension.AddElement(this, process, 1, 2, 1, 1);

			// UnLoadedHandled detaches most of these subscriptions again when the widget leaves
			// the tree.
			password_box.PassWord.tb_main.PasswordChanged += HandlePasswordChanged;
			user_name_box.TextBox.TxtMain.TextChanged += HandleUserNameBoxTextChanged;
			save_password_checkbox.Unchecked += save_password_checkbox_Unchecked;
			// Checking auto-login runs save_password_checkbox_checked, which checks save password.
			// Together with the Unchecked handler above, auto-login can only stay on while save
			// password is on.
			auto_login_checkbox.Checked += save_password_checkbox_checked;

			login_button.login.MouseLeftButtonDown += OnHandleClickLoginButton;
			login_button.qrCode.MouseLeftButtonDown += OnHandleClickLoginButtonQtCode;
			sms_login_button.MouseLeftButtonDown += sms_login_button_handle_down;
			login_button.CancelArea.PreviewMouseLeftButtonDown += OnHandleClickLoginButtonCancel;
			free_register_link.MouseLeftButtonDown += free_register_link_handle_down;
			forget_password_label.MouseLeftButtonDown += forget_password_label_MouseLeftButtonDown;
			_qqLoginButton.MouseLeftButtonDown += Qq_login_button_MouseLeftButtonDown;
			_wechatLoginButton.MouseLeftButtonDown += Wechat_login_button_MouseLeftButtonDown;
			_weiboLoginButton.MouseLeftButtonDown += Weibo_login_button_MouseLeftButtonDown;
			_guestLoginButton.MouseLeftButtonDown += GuestLoginButtonMouseLeftButtonDown;
			this.Loaded += HandleLoaded;
			// Status text written to LoginStatus.Process reaches the loading label through
			// Process_OutPut; UnLoadedHandled detaches it and sets the process to null.
			LoginStatus.Process.OutPut += Process_OutPut;//加载界面
			this.Unloaded += UnLoadedHandled;

			//登录按钮判断
			login_button.LoginEnable = password_box.Text.Length != 0;

			this.EndInit();
		}

        /// <summary>
        /// Adds the rendering compatibility checkbox and its note. Its state is simply whether
        /// users\softLinkNew.txt exists under the application base directory.
        /// </summary>
        private void InitCompatileSetting(DockPanel mainDockPanel)
        {
			//软解析
			CuteCheckBox checkBox = new()
			{
				Content = " 兼容模式",
				Margin = new Thickness(20, 20, 0, 0),
            };
			checkBox.SetForegroundKey("BaseBrush.TextHighLight");

			TextBlock textBlock = new TextBlock()
			{
				Text = "注:勾选后,会导致性能下降! 若软件无异常情况,请勿勾选",
				Margin=new Thickness(23,5,0,0),
                FontSize=12,
			};

            textBlock.SetForegroundKey("BaseBrush.TextHighLight");
			textBlock.Opacity = 0.5;

            mainDockPanel.AddChild(checkBox, Dock.Top);
			mainDockPanel.AddChild(textBlock, Dock.Top);

			var path = AppDomain.CurrentDomain.BaseDirectory + ("users\\softLinkNew.txt");

			bool FileExsists=File.Exists(path);

			// Set before the handlers are attached, so restoring the saved state does not create
			// or delete the marker file.
			checkBox.IsChecked = FileExsists;


            checkBox.Checked += CompatileCheckBox_Checked;
            checkBox.Unchecked += CompatileCheckBox_Unchecked;
		}

		/// <summary>
		/// Adds the web-page compatibility checkbox; its state is whether users\cefhwnd.txt exists
		/// under the application base directory.
		/// </summary>
		private void InitCefHwndSetting(DockPanel mainDockPanel)
		{
			//软解析
			CuteCheckBox checkBox = new()
            {
                Content = " 使用网页兼容模式",
                Margin = new Thickness(20, 25, 0, 0),
            };
			checkBox.SetForegroundKey("BaseBrush.TextHighLight");

			TextBlock textBlock = new TextBlock()
			{
				Text = "注:勾选后,会导致部分网页异常。若软件无异常情况,请勿勾选",
				Margin = new Thickness(23, 5, 0, 0),
				FontSize = 12,
			};

			textBlock.SetForegroundKey("BaseBrush.TextHighLight");
			textBlock.Opacity = 0.5;

			mainDockPanel.AddChild(checkBox, Dock.Top);
			mainDockPanel.AddChild(textBlock, Dock.Top);

			var path = AppDomain.CurrentDomain.BaseDirectory + ("users\\cefhwnd.txt");

			bool FileExsists = File.Exists(path);

			// Also set before the handlers are attached, so restoring the saved state does not
			// write the marker file.
			checkBox.IsChecked = FileExsists;


			checkBox.Checked += CefHwndCheckbox_Checked;
			checkBox.Unchecked += CefHwndCheckbox_Unchecked;
		}

        /// <summary>
        /// Deletes the marker only when it is present, and logs only when a file was actually
        /// removed.
        /// </summary>
        private void CefHwndCheckbox_Unchecked(object sender, RoutedEventArgs e)
        {
			//删除文件
			string path = AppDomain.CurrentDomain.BaseDirectory + ("users\\cefhwnd.txt");
			if (File.Exists(path))
			{
				File.Delete(path);

                LogHelper.Quote.LogInfo("关闭Cef兼容模式");
            }
		}

        private void CefHwndCheckbox_Checked(object sender, RoutedEventArgs e)
        {
			string path = AppDomain.CurrentDomain.BaseDirectory + ("users\\cefhwnd.txt");

			if (!File.Exists(path))
			{
				// File.Create returns an open stream; the using block closes it at once, so only
				// an empty marker file remains.
				using (File.Create(path))
				{
					LogHelper.Quote.LogInfo("开启Cef兼容模式");
				}
            }
		}

		private void SettingBtn_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// Builds the window and its contents only once. Later clicks reuse the hidden
			// instance, whose checkboxes then show the state they had when it was hidden.
			if (_settingWindow == null)
			{
				_settingWindow = MakeSettingWindow();//配置窗口颜色等
				_settingWindow.Closing += SettingWindow_Closing;

				DockPanel mainDockPanel=new DockPanel();

				InitCompatileSetting(mainDockPanel);
				InitCefHwndSetting(mainDockPanel);

				var bottom_panel = new DockPanel()
				{
					LastChildFill = false
				};

				OkButton okButton = new OkButton("LoginBox.DialogOK")
				{
					Height = 28,
					Width = 55,
					BorderThickness = new Thickness(0),
					Margin = new Thickness(0, 0, 35, 0),
				};
				okButton.Click += OkBtn_Click;
				bottom_panel.AddChild(okButton, Dock.Right);

				mainDockPanel.AddChild(bottom_panel, Dock.Bottom);

				_settingWindow.Content = mainDockPanel;
			}
			// ShowDialog is modal, so the login form cannot be used until the dialog is hidden by
			// OK or the close button.
			_settingWindow.ShowDialog();
		}

        /// <summary>
        /// Removing the marker also switches WPF rendering for the whole process back to the
        /// default. This happens only if the file existed.
        /// </summary>
        private void CompatileCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
			//删除文件
			string path = AppDomain.CurrentDomain.BaseDirectory + ("users\\softLinkNew.txt");
			if (File.Exists(path))
			{
				File.Delete(path);
				RenderOptions.ProcessRenderMode = System.Windows.Interop.RenderMode.Default;
			}
		}

        /// <summary>
        /// Creating the marker switches WPF rendering for the whole process to software only, right
        /// away. If the file already exists, neither step runs.
        /// </summary>
        private void CompatileCheckBox_Checked(object sender, RoutedEventArgs e)
        {
			string path = AppDomain.CurrentDomain.BaseDirectory + ("users\\softLinkNew.txt");

			if (!File.Exists(path))
			{
				using (File.Create(path))
				{
					RenderOptions.ProcessRenderMode = System.Windows.Interop.RenderMode.SoftwareOnly;
				}
            }
		}

		/// <summary>
		/// Only hides the window; SettingWindow_Closing keeps it alive for the next time the icon
		/// is clicked.
		/// </summary>
		private void OkBtn_Click(object sender, RoutedEventArgs e)
		{
			_settingWindow.Hide();
		}

		/// <summary>
		/// Owned by this widget's window and centred on it. It shares this widget's Resources so
		/// the brush keys below resolve.
		/// </summary>
		private PrivotecWindow MakeSettingWindow()
		{
			var window = new PrivotecWindow(false, false)
			{
				Title = "兼容设置",
				Owner = Window.GetWindow(this),
				WindowStartupLocation = WindowStartupLocation.CenterOwner,
				ResizeMode = ResizeMode.NoResize,
				Width = 400,
				Height = 330,
				Padding = ThickNessHelper.zero
			};
			window.EnableDragging();
			window.Resources = Resources;
			window.SetBorderBrushKey("BaseBrush.TextHighLight");
			window.Loaded += SettingWindow_Loaded;

			return window;
		}

		/// <summary>
		/// Colours the caption bar and hides the minimise and maximise buttons once the window has
		/// loaded.
		/// </summary>
		private void SettingWindow_Loaded(object sender, RoutedEventArgs e)
		{
			var window = (PrivotecWindow)sender;
			window.SetTitleContent("兼容设置");
			window.CaptionBar.Title.SetForegroundKey("BaseBrush.TextHighLight");
			window.CaptionBar.SetForegroundKey("BaseBrush.TextHighLight");
			window.CaptionBar.SetBackgroundKey("BaseBrush.Background");
			window.CaptionBar.SetBorderBrushKey("BaseBrush.CaptionBar.Border");
			window.SetBackgroundKey("BaseBrush.Background");
			window.MinimizeButton.Visibility = Visibility.Collapsed;
			window.MaximizeButton.Visibility = Visibility.Collapsed;

		}

		/// <summary>
		/// Turns a close into a hide, so the cached _settingWindow stays usable.
		/// </summary>
		private void SettingWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			_settingWindow.Hide();
			e.Cancel = true;
		}

		/// <summary>
		/// The ad image is used only when opening an account is available, an ad for the login box
		/// exists, and its image URL is not empty. Otherwise the default logo panel is returned.
		/// </summary>
		private UIElement GetLoginLeftPanel()
        {
            if (OemManager.Instance.GetOpenAccountAvalible())
            {
                var info =
                    AppService.GetService<Privotec.Interface.Rpc.IAdOperationService>()
                        .GetAdOperation(Privotec.Interface.Rpc.AdOperationType.LoginBoxPicture);
                if (info != null)
                {
                    var c = AppService.GetService<Privotec.Interface.Rpc.IAdOperationService>()
                        .GetLoginBoxImageUrl();
                    if (!string.IsNullOrEmpty(c))
                    {
                        var ad_image = Helpers.GetExitResImage(c);
                        ad_image.Cursor = Cursors.Hand;
                        ad_image.PreviewMouseLeftButtonDown += OnLoginImagePreviewMouseLeftButtonDown;
                        // Each time the ad is shown, its page fatigue count goes up by one and an
                        // exposure event is sent.
                        AdOperationConfig.Instance.IncrementCountFatigue(info.Id,
                            Privotec.Interface.Rpc.AdOperationType.LoginBoxPicture, Privotec.Interface.Rpc.AdFatigueType.Page);

                        CbasControl.SendActionOnce(24834, "AdOperationLoginBoxWidget",
                            "MiddlePlatformAdvertisementExposure", Privotec.Cbas.CbasKeyInput.NoneKey,
                            Privotec.Cbas.CbasMouseInput.NoneMouse, Privotec.Cbas.CbasBurying.Exposure,
                            Privotec.Interface.Rpc.AdOperationType.LoginBoxPicture.ToString(), info.Id.ToString());
                        return ad_image;
                    }
                }
            }

            return GetDefaultLoginLeftPanel();
        }

        /// <summary>
        /// Called when [login image preview mouse left button down].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The </param>
        private void OnLoginImagePreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Looks the ad up again at click time; if it is no longer available, the click does
            // nothing.
            var info =
                AppService.GetService<Privotec.Interface.Rpc.IAdOperationService>()
                    .GetAdOperation(Privotec.Interface.Rpc.AdOperationType.LoginBoxPicture);
            if (info == null) return;

            // OpenType 0 opens the link in the external browser. Any other value opens it in an
            // in-app browser window that Escape closes.
            if (info.OpenType == 0)
            {
                ExplorerHelper.OpenHttp(info.LinkUrl);
            }
            else
            {
                Window w = new AdOperationCefWindow(Application.Current.MainWindow, info.LinkUrl,
                    "MiddlePlatformAdvertisementClickOrClose", Privotec.Interface.Rpc.AdOperationType.LoginBoxPicture.ToString(), info.Id.ToString());
                w.EnableEscapeQuit();
                w.Show();
            }

            // The click is reported with clicktype set to 1, together with the ad type and id.
            Dictionary<string, string> dic_param = new Dictionary<string, string>();
            dic_param.Add("clicktype", "1");
            CbasControl.SendActionAnywhere(24834, "MiddlePlatformAdvertisementClickOrClose",
                Privotec.Cbas.CbasKeyInput.NoneKey,
                Privotec.Cbas.CbasMouseInput.NoneMouse, Privotec.Cbas.CbasBurying.Bury, dic_param,
                Privotec.Interface.Rpc.AdOperationType.LoginBoxPicture.ToString(), info.Id.ToString(), "click");
        }

        /// <summary>
        /// Gets the default login left panel.
        /// </summary>
        /// <returns>
        /// UIElement.
        /// </returns>
        private UIElement GetDefaultLoginLeftPanel()
        {
            // A 96-pixel logo is centred inside a 104-pixel frame and set 111 pixels from the top
            // of a 404-square background, with the product name 45 pixels above the bottom.
            var root_panel = new Grid();
            var logo_panel = new Grid();
            var logo_frame = new PrivotecIconConst("DrawingGroup.Login.LogoFrame")
            {
                Height = 104,
                Width = 104
            };
            var logo_image = Helpers.GetResImage("res/ProductRes/qht.png");
            logo_image.VerticalAlignment = VerticalAlignment.Center;
            logo_image.HorizontalAlignment = HorizontalAlignment.Center;
            logo_image.Width = 96;
            logo_image.Height = 96;
            logo_panel.Width = 104;
            logo_panel.Height = 104;
            logo_panel.VerticalAlignment = VerticalAlignment.Center;
            logo_panel.Margin = new Thickness(0, 111, 0, 0);
            logo_panel.Children.Add(logo_image);
            logo_panel.Children.Add(logo_frame);
            var left_background = new Label
            {
                Width = 404,
                Height = 404,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                Content = logo_panel
            };
            left_background.SetBackgroundKey("Gradient.LeftLayerBack");
            var software_name = new TextBlock()
            {
                FontSize = 17,
                Text = "同花顺期货通客户端",
                Foreground = Brushes.White,
                FontWeight = FontWeights.Medium,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Bottom,
                Margin = new Thickness(0, 0, 0, 45)
            };
            root_panel.Children.Add(left_background);
            root_panel.Children.Add(software_name);
            return root_panel;
        }

		private async void GuestLoginButtonMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// A guest login uses no salt and no auth-type confirmation. The login button is
			// disabled while the guest account is fetched.
			AuthCenter.IsNeedSalt = false;
			AuthCenter.IsNeedConfirmAuthType = false;
			login_button.LoginEnable = false;//禁用按钮
			var userRecord = await NewProtocol.UserRecordHistory.GetGuestUser();

			CbasControl.SendActionAnywhere(25058, PageNames.GlobalPage, CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown,
				CbasBurying.Normal, null, "游客登录");

            // If the guest account cannot be obtained, a message is shown and the button is
            // enabled again; no login is attempted.
            if (userRecord.IsBad()) {
                MessageBox.Show("注册游客账户失败！");
				login_button.LoginEnable = true;
				return;
			}

			await DoLogin(userRecord, LogingCts.Token);
        }
        private void Weibo_login_button_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// Save password is checked before the third-party page opens, so the account that
			// comes back through OnWebCall is stored with its password.
			save_password_checkbox.IsChecked = true;

			//url登录
			var url = "https://upass.cyvinor.com.cn/third?platform=pc&type=weibo";

			CbasControl.SendActionAnywhere(25045, PageNames.GlobalPage, CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown,
				CbasBurying.Normal, null, "微博登陆");
			OpenWebWindow(url, "微博登陆", 759, 471);
		}

		private void Wechat_login_button_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			//url登录
			var new_hevowindow = show_web_window(
				login_key,
				"微信登录",
				"https://upass.cyvinor.com.cn/wechatlogin/wxScanLogin?platform=qh_client");
			// The window comes from show_web_window, then gets its size here and is shown without
			// blocking.
			new_hevowindow.Width = 620;
			new_hevowindow.Height = 570;

			CbasControl.SendActionAnywhere(25035, PageNames.GlobalPage, CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown,
				CbasBurying.Normal, null, "微信登录");

			new_hevowindow.Show();
		}

		private void Qq_login_button_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// Checks save password before opening the page, as the other third-party login does.
			save_password_checkbox.IsChecked = true;
			//url登录
			var url = "https://upass.cyvinor.com.cn/third?platform=pc&type=qq";

			CbasControl.SendActionAnywhere(25061, PageNames.GlobalPage, CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown,
				CbasBurying.Normal, null, "QQ登录");
			OpenWebWindow(url, "QQ登录", 783, 423);
		}

		private void forget_password_label_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			var url = "https://upass.cyvinor.com.cn/lostpass/index/";
			OpenWebWindow(url, "忘记密码", 800, 700);
		}

        /// <summary>
        /// The login button is enabled only when both the password and the user name hold non-blank
        /// text; it is checked again on every password change.
        /// </summary>
        private void HandlePasswordChanged(object obj, EventArgs e)
		{
			var pass_word = password_box.Text;
			var user_name = user_name_box.Text;

			if (string.IsNullOrWhiteSpace(pass_word) || string.IsNullOrWhiteSpace(user_name))
				login_button.LoginEnable = false;
			else
				login_button.LoginEnable = true;

		}

		/// <summary>
		/// Unchecking save password also clears auto-login, because auto-login needs a saved
		/// password.
		/// </summary>
		void save_password_checkbox_Unchecked(object obj, EventArgs e)
        {
			auto_login_checkbox.IsChecked = false;
		}

		void save_password_checkbox_checked(object obj, EventArgs e)
        {
			// Attached to the auto-login checkbox, so checking auto-login forces save password on.
			save_password_checkbox.IsChecked = true;
		}
        /// <summary>
        /// Fills the password from history when the typed name matches a saved record exactly. A
        /// blank name clears the password and disables login.
        /// </summary>
        private void HandleUserNameBoxTextChanged(object obj, EventArgs e)
        {
            string user_name = user_name_box.Text;
            if (string.IsNullOrWhiteSpace(user_name))
            {
                password_box.Text = "";
                login_button.LoginEnable = false;
                return;
            }

            var ret = NewProtocol.UserRecordHistory.Where(record => record.InputedUserName == user_name);
            if (ret == null) return;

            // Only the first matching record is used. A match with a saved password also checks
            // save password; otherwise the password box is cleared.
            var item = ret.Any() ? ret.First() : null;
            if (item != null && !string.IsNullOrEmpty(item.SavedPassword))
            {
                save_password_checkbox.IsChecked = true;
                password_box.Text = item.SavedPassword;
                return;
            }

            password_box.Text = "";
        }

		/// <summary>
		/// Keys down handler.
		/// </summary>
		/// <param name="hotkeyEnum">HotkeyEnum.</param>
		/// <param name="obj">Object.</param>
		/// <param name="e">KeyEventArgs.</param>
		public void KeyDownHandler(HotkeyEnum hotkeyEnum, Object obj, KeyEventArgs e)
		{
			// Enter starts the same login path as the button, by calling on_click_login_button
			// directly.
			if (e.Key == Key.Enter)
			{
				on_click_login_button();
			}
		}

        private void HandleLoaded(object obj, EventArgs e)
        {
            if (LogHelper.Quote.EnableDebugLog)
            {
                RuntimeMonitor.Current.OpenMonitorWindow();
            }

			// Detached at once, so this setup runs only the first time the widget loads.
			Loaded -= HandleLoaded;
			// Automatic login waits for the window's first ContentRendered, so the form is painted
			// before the login starts; AutoLogin detaches itself after that first event.
			Window.GetWindow(this).ContentRendered += AutoLogin;
            try
            {
                 InitUserRecordHistory();

                // Makes sure the config folder exists. The network settings are then saved from
                // the current values the first time, and loaded from the file on later runs.
                if (!System.IO.Directory.Exists(NewProtocol.UserConfigFilePath))
                {
                    System.IO.Directory.CreateDirectory(NewProtocol.UserConfigFilePath);
                }
                if (!System.IO.File.Exists(NewProtocol.NetWorkSettingFilePath))
                {
                    NetworkManager.Current.ExportConfig().Save(NewProtocol.NetWorkSettingFilePath);
                }
                else
                {
                    NetworkManager.Current.ImportConfig(XElement.Load(NewProtocol.NetWorkSettingFilePath));
              }

            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError("LoginBoxWidget HanldeLoaded Error " + ex.ToString()+" ");
            }

			// Restores the last active user: the name, the saved password when it was kept, the
			// expiry and change-password data, and the persisted auto-login value.
			var active_record = NewProtocol.UserRecordHistory.GetActiveUser();
			if (active_record != null)
			{
				user_name_box.Text = active_record.InputedUserName;
				if (active_record.IsPasswordSaved)
				{
					password_box.Text = active_record.SavedPassword;			
					save_password_checkbox.IsChecked = true;
				}
				LoginData.ExpireTimestamp = active_record.ExpireTimestamp;
				LoginData.ModifyPasswordCue = active_record.NeetPromptChangePassword;
				if (LoginManager.instance.GetAutoValue())
				{
					auto_login_checkbox.IsChecked = true;
				}
				else
                {
					auto_login_checkbox.IsChecked = false;
				}
				// Kept so DoLogin can tell whether the user changed the auto-login checkbox before
				// it writes the setting back.
				AutoLoginFlag = LoginManager.instance.GetAutoValue();
			}

			ProxyInit();

			// Runs after proxy setup, so a requested SMS login page opens with the proxy already
			// applied.
			CommunitySmsLogin();//判断是否需要 直接短信登录
		}

		/// <summary>
		/// Shows the sms login window when it was requested.
		/// </summary>
		private void CommunitySmsLogin()
		{
			// A marker file next to the executable asks for the SMS login window at startup.
			var path= System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ReLoginAndShowSmsLogin.txt");

			if (System.IO.File.Exists(path))
			{
				// The marker is deleted before the window opens. If the delete fails, nothing is
				// shown, so one marker can open the window at most once.
				try
				{
                    System.IO.File.Delete(path);
                }
				catch 
				{
					return;
				}
				var new_hevowindow = show_web_window(
					login_key,
					SmsLoginStr, "https://upass.cyvinor.com.cn/smslogin");
				new_hevowindow.HideCaptionBar();
				new_hevowindow.Width = 602;
				new_hevowindow.Height = 432;
				new_hevowindow.WindowStartupLocation= WindowStartupLocation.CenterScreen;
				new_hevowindow.Show();
			}
		}

		/// <summary>
        /// Inits the user record history.
        /// </summary>
        private void InitUserRecordHistory()
        {
            // Ensures the app data folder exists, then loads the user history. The newer history
            // file wins when present; otherwise the older file is migrated and the saved passwords
            // are converted.
            try
            {
                if (!System.IO.Directory.Exists(NewProtocol.AppdataPath))
                {
                    System.IO.Directory.CreateDirectory(NewProtocol.AppdataPath);
                }

                if (File.Exists(NewProtocol.UserHistoryMD5Path))
                {
                    // The file text goes through D before it is parsed as XML.
                    var element = XElement.Parse((System.IO.File.ReadAllText(NewProtocol.UserHistoryMD5Path)).D());

                    NewProtocol.UserRecordHistory.ImportConfig(element);
                    return;
                }
                else
                {
                    // Migration order: import and save the old file to the new path, then convert
                    // every non-empty saved password, then save again so the new file holds the
                    // converted values.
                    OriginalInitUserHistory();
                    NewProtocol.UserRecordHistory.ForEach(userRecord =>
                    {
                        if (!string.IsNullOrEmpty(userRecord.SavedPassword))
                        {
                            userRecord.SavedPassword = userRecord.SavedPassword.ConvertSavePasswordToBase64Md5Encry();
                        }
                    });
                    NewProtocol.UserRecordHistory.Save(NewProtocol.UserHistoryMD5Path);
                }
            }
            catch (Exception E)
            {
                // Any error here is logged and leaves the history as far as it got; HandleLoaded
                // goes on after it.
                LogHelper.Quote.LogError("LoginBoxWidget HandleLoaded Error " + E.Message);
            }

        }

        /// <summary>
        /// Runs only if the old history file exists. It imports the file, writes the new file and
        /// deletes the old one, so the migration happens once.
        /// </summary>
        private void OriginalInitUserHistory()
        {
            if (File.Exists(NewProtocol.UserHistoryPath))
            {
                var element = XElement.Parse((System.IO.File.ReadAllText(NewProtocol.UserHistoryPath)).D());

                NewProtocol.UserRecordHistory.ImportConfig(element);
                NewProtocol.UserRecordHistory.Save(NewProtocol.UserHistoryMD5Path);

                File.Delete(NewProtocol.UserHistoryPath);
            }
        }

        /// <summary>
        /// Proxy init
        /// </summary>
        private void ProxyInit()
		{
			// The proxy provider is created first, then the global HTTP proxy is applied through
			// it.
			NetworkManager.Current.CreateProxyProvider();

			ProxyProvider.Current.HttpGlobalProxy();
		}

		/// <summary>
		/// Ontos the login.
		/// </summary>
		/// <param name="obj">The object.</param>
		/// <param name="e">The </param>
		private void AutoLogin(object obj, EventArgs e)
		{
			(obj as Window).ContentRendered -= AutoLogin;
			// Starts a login only when the auto-login box is checked, which HandleLoaded sets from
			// the persisted value.
			if (auto_login_checkbox.IsChecked.Value)
			{
				on_click_login_button();
			}
		}

		/// <summary>
		/// Uns the loaded handled.
		/// </summary>
		/// <param name="obj">The object.</param>
		/// <param name="e">The </param>
		private void UnLoadedHandled(object obj, RoutedEventArgs e)
		{
			// Unlinks the widget from its hosting window and drops its children before the
			// handlers are detached.
			if (this.Parent is PrivotecWindow privotecWindow)
			{
				privotecWindow.Content = null;
			}
			this.Children.Clear();

			// HandleHqRequest and LoginFailed check process for null, so they stay harmless if a
			// login result arrives after unload.
			process = null;

			LoginStatus.Process.OutPut -= Process_OutPut;
			// HandleHqRequest also checks LoginStatus.Process for null and stops early after this.
			LoginStatus.Process = null;

			login_button.login.MouseLeftButtonDown -= OnHandleClickLoginButton;
			login_button.qrCode.MouseLeftButtonDown -= OnHandleClickLoginButtonQtCode;
			login_button.CancelArea.PreviewMouseLeftButtonDown -= OnHandleClickLoginButtonCancel;
			password_box.PassWord.tb_main.PasswordChanged -= HandlePasswordChanged;
			this.user_name_box.TextBox.TxtMain.TextChanged -= HandleUserNameBoxTextChanged;
			save_password_checkbox.Unchecked -= save_password_checkbox_Unchecked;
			auto_login_checkbox.Checked -= save_password_checkbox_checked;
			sms_login_button.MouseLeftButtonDown -= sms_login_button_handle_down;
			free_register_link.MouseLeftButtonDown -= free_register_link_handle_down;
			forget_password_label.MouseLeftButtonDown -= forget_password_label_MouseLeftButtonDown;
			_qqLoginButton.MouseLeftButtonDown -= Qq_login_button_MouseLeftButtonDown;
			_wechatLoginButton.MouseLeftButtonDown -= Wechat_login_button_MouseLeftButtonDown;
			_weiboLoginButton.MouseLeftButtonDown -= Weibo_login_button_MouseLeftButtonDown;

			if (this.Parent is PrivotecWindow privotecWindow1)
			{
				privotecWindow1.Content = null;
			}
			this.other_login_ways_grid.Children.Clear();
			this.Unloaded -= UnLoadedHandled;
			sms_login_button = null;
			// The later fields set to null are not touched again in this class after unload.
			free_register_link = null;
		}

		/// <summary>
		/// Befores the login.
		/// </summary>
		private void BeforeLogin()
        {
            // Switches to the loading state: the login button becomes a cancel button, errors and
            // alternative logins are hidden, the input area is collapsed and the progress
            // animation starts.
            login_button.SwitchToCancel();
			error_dock.Visibility = Visibility.Hidden;
			other_login_ways_grid.Visibility = Visibility.Hidden;
			tool_dock.Visibility = Visibility.Hidden;

			dock_loading_area.Visibility = Visibility.Visible;
			dock_input_area.Visibility = Visibility.Collapsed;
			process.Processing(new Dictionary<double, double>
			{
                { 187, 500 },
				{ 250, 60000 }
			});
			// The AppStarting cursor stays until HandleLoginFailed sets the arrow back.
			Cursor = Cursors.AppStarting;
		}

		/// <summary>
		/// Logins the failed.
		/// </summary>
		private void LoginFailed()
		{
			// Reverses BeforeLogin: shows the error line and the input area again, restores the
			// login button and resets the progress bar if it still exists.
			error_dock.Visibility = Visibility.Visible;
			login_button.SwitchToNormal();
			other_login_ways_grid.Visibility = Visibility.Visible;
			tool_dock.Visibility = Visibility.Visible;

			dock_loading_area.Visibility = Visibility.Collapsed;
			dock_input_area.Visibility = Visibility.Visible;
			if (process != null)
				process.Reset();
		}

		/// <summary>
		/// Ons the click login button.
		/// </summary>
		/// <param name="isAccountPasswordLogin">if set to <c>true</c> [is account password login].</param>
		public async void on_click_login_button(bool isAccountPasswordLogin = true)
		{
			// Salt is on by default. A password of 32 or more characters takes its salt and
			// auth-type flags from the saved history record when one with a saved password exists.
			// A non-account login, such as SMS or scan, turns salt off.
			AuthCenter.IsNeedSalt = true;
			AuthCenter.IsNeedConfirmAuthType = false;
			if (isAccountPasswordLogin)
			{
				if (password_box.Text.Length < 32)
				{
					AuthCenter.IsNeedSalt = true;
				}
				else
				{
					var userRecord = NewProtocol.UserRecordHistory.FindUserhistoryRecord(user_name_box.Text);
					if (userRecord != null && !string.IsNullOrEmpty(userRecord.SavedPassword))
					{
						AuthCenter.IsNeedConfirmAuthType = userRecord.IsNeedConfirmAuthType;
						AuthCenter.IsNeedSalt = userRecord.IsSaltAuth;
					}
				}
			}
			else
			{
				AuthCenter.IsNeedSalt = false;
			}
			// The change-password flag and expiry come from LoginData, which HandleLoaded filled
			// from the active record.
			var user_record = CreateUserRecord(LoginData.ModifyPasswordCue, LoginData.ExpireTimestamp);
			if (user_record == null) return;

			// isAccountPasswordLogin also tells DoLogin whether a restored saved password should
			// be decoded.
			await DoLogin(user_record, LogingCts.Token, isAccountPasswordLogin);
		}

		/// <summary>
		/// Ons the handle click login button.
		/// </summary>
		/// <param name="obj">The object.</param>
		/// <param name="e">The </param>
		public void OnHandleClickLoginButton(object obj, MouseButtonEventArgs e)
		{
			on_click_login_button();

		}
		/// <summary>
		/// Handles the click on the sms login button.
		/// </summary>
		/// <param name="obj">The object.</param>
		/// <param name="e">The </param>
		public void sms_login_button_handle_down(object obj, MouseButtonEventArgs e)
		{
			// Opens the SMS login page without a caption bar at 602 by 432, records the click and
			// shows it without blocking.
			var new_hevowindow = show_web_window(
				login_key, 
				SmsLoginStr, "https://upass.cyvinor.com.cn/smslogin");
			new_hevowindow.HideCaptionBar();
			new_hevowindow.Width= 602;
			new_hevowindow.Height = 432;

			CbasControl.SendActionAnywhere(25069, PageNames.GlobalPage, CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown,
				CbasBurying.Normal, null, "短信验证登录");

			new_hevowindow.Show();
		}
		/// <summary>
		/// Ons the handle click login button QtCode.
		/// </summary>
		/// <param name="obj">The object.</param>
		/// <param name="e">The </param>
		public void OnHandleClickLoginButtonQtCode(object obj, MouseButtonEventArgs e)
		{
			var new_hevowindow = show_web_window(
				login_key, 
				ScanLoginStr, "https://upass.cyvinor.com.cn/scan");
			new_hevowindow.HideCaptionBar();
			new_hevowindow.Width = 602;
			new_hevowindow.Height = 432;

			CbasControl.SendActionAnywhere(25041, PageNames.GlobalPage, CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown,
				CbasBurying.Normal, null, "二维码登录");

			new_hevowindow.Show();
			// Marks the click as handled, so the routed mouse event does not bubble further up the
			// login button.
			e.Handled = true;
		}

        public void free_register_link_handle_down(object obj, MouseButtonEventArgs e)
        {
            // The two placeholders are filled with the current Qsid and a Version value before the
            // registration page opens.
            var reg_url = "https://upass.cyvinor.com.cn/register?act=enter_client&guid=&qsid={0}&autoreg=0&version={1}&product=S01&ruserid=&source=";
            var version=new Version();
			reg_url = string.Format(reg_url, Qsid.Current, version.ToString());

            OpenWebWindow(reg_url, "新用户注册", 635, 470);
        }

		/// <summary>
		/// Ons the handle click login button cancel.
		/// </summary>
		/// <param name="obj">The object.</param>
		/// <param name="e">The </param>
		public void OnHandleClickLoginButtonCancel(object obj, MouseButtonEventArgs e)
		{
			// 取消
			LogingCts.Cancel();
			LoginManager.instance.SetAutoValue(false);
			Product.Base.ProcessHelper.exeStartMutex.Close();
            System.Windows.Forms.Application.Restart();
            Application.Current.Shutdown();
        }

		/// <summary>
		/// Creates the user record.
		/// </summary>
		/// <param name="is_passwd_unchanged">if set to <c>true</c> [is passwd unchanged].</param>
		/// <param name="expire_timestamp">The expire timestamp.</param>
		/// <returns>
		/// UserRecord.
		/// </returns>
		private UserRecord CreateUserRecord(bool is_passwd_unchanged, string expire_timestamp)
		{
			// For a login that is not new, the expiry is cleared when the saved password is no
			// longer valid for the stored expiry.
			if (!LoginData.IsNewLogin && !LoginData.IsSavedPassword(LoginData.ExpireTimestamp))
			{
				expire_timestamp = "";
			}

            // The typed password is converted using the user name and the history before it goes
            // into the record; salt and the save flag come from the current state.
            var inputed_password = this.password_box.Text.ConvertInPutPasswordToMd5Encry(this.user_name_box.Text, NewProtocol.UserRecordHistory);

            //实例化登录参数中间类
            UserRecord userRecord = new UserRecord(
                user_name_box.Text,
                inputed_password,
                save_password_checkbox.IsChecked == true,
                is_passwd_unchanged,
                expire_timestamp,
                AuthCenter.IsNeedSalt);

			return userRecord;
		}

		private async Task DoLogin(UserRecord userRecord, CancellationToken globalToken, bool isPasswordConvert = true)
		{
            // Only one login at a time: the exchange sets the flag to 1 and returns the old value.
            // A second call while one is running sees 1 and returns. Every end path calls
            // LoginStatus.ResetLocker.
            if (Interlocked.Exchange(ref LoginStatus.LoginingLocker, 1) != 0)
            {
                return;
            }
			Privotec.Util.APMImport.APMInit("", userRecord.InputedUserName, "");
			Privotec.Util.APMQuoteLogin.MarkLoginStep(Privotec.Util.QuoteLoginStep.APMLoginSDKInit, "", "", "");

			// The UI switches to loading before any network work, so the form stays locked for the
			// whole attempt.
			BeforeLogin();
			//如果为默认实例化所以不配置
			NetworkManager.Current.CreateProxyProvider();
			string actual_password = userRecord.SavedPassword;

			var history_record = NewProtocol.UserRecordHistory.FindUserhistoryRecord(userRecord.InputedUserName);

			//处理契约变化
			if (isPasswordConvert == true && history_record != null && history_record.SavedPassword.Equals(actual_password))
            {
				var bytes = Convert.FromBase64String(actual_password);

				actual_password = System.Text.Encoding.ASCII.GetString(bytes);
			}

			NewProtocol.Password = actual_password;
			NewProtocol.UserName = userRecord.InputedUserName;
            CbasControl.SendActionAnywhere(25079, PageNames.GlobalPage, CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, CbasBurying.Normal, null, "登录点击", "性能");
            // AuthAsync gets the user name and password; the token it returns is checked below,
            // after the risk check.
            NewProtocol.CurrentToken = await AuthCenter.AuthAsync.Invoke(NewProtocol.UserName, NewProtocol.Password);//认证作为一个闭包，因为在监控生命周期要用到认证所以才有。

			// A false result means the user did not pass the risk dialog; the form is already
			// restored and the lock released.
			var risk_verification_result = await HandleRiskVerification();
			if (!risk_verification_result)
                return;

			//先把错误压在里前面，方便后面监控不同的模块出的错误。

			Privotec.Util.APMQuoteLogin.MarkLoginStep(Privotec.Util.QuoteLoginStep.TokenAPIRequest, "", "", "");
			//先认证，要先判断token是否为空
			if (NewProtocol.CurrentToken == null)
			{
				// A null token covers both a failed authentication call and a failed passport
				// fetch after the risk check.
				HandleLoginFailed("认证中心连接失败", "authentication", -100, "authentication center connect failed");
				return;
			}

			// If more than one part failed, the code and message come from the first bad one, in
			// this order: public key, then info, then passport. If none set a code, -100 and a
			// generic message are used.
			if (NewProtocol.CurrentToken.AuthPublicKey.IsBad ||
				NewProtocol.CurrentToken.Info.IsBad ||
				NewProtocol.CurrentToken.AuthPassport.IsBad)
			{
				int error_code=-100;
				String error_msg = "未知错误";
				if (NewProtocol.CurrentToken.AuthPublicKey.IsBad)
				{
					error_code = NewProtocol.CurrentToken.AuthPublicKey.ErrorCode;
					error_msg = NewProtocol.CurrentToken.AuthPublicKey.ErrorMessage;
				}
				else if (NewProtocol.CurrentToken.Info.IsBad)
                {
					error_code = NewProtocol.CurrentToken.Info.ErrorCode;
					error_msg = NewProtocol.CurrentToken.Info.ErrorMessage;
				}
				else if (NewProtocol.CurrentToken.AuthPassport.IsBad)
                {
					error_code = NewProtocol.CurrentToken.AuthPassport.ErrorCode;
					error_msg = NewProtocol.CurrentToken.AuthPassport.ErrorMessage;
				}

				HandleLoginFailed(error_msg, "NewProtocol.CurrentToken", error_code, error_msg);
				return;
			}
			// The user id, input name and account from the token are used for the inner user and
			// for monitoring.
			InnerUser.Init(NewProtocol.CurrentToken.Info.UserID, NewProtocol.CurrentToken.Info.InputUserName, NewProtocol.CurrentToken.Info.Account);
			Privotec.Util.APMImport.APMInit(NewProtocol.CurrentToken.Info.UserID, NewProtocol.CurrentToken.Info.InputUserName, NewProtocol.CurrentToken.Info.Account);

			//游客登录不存储自动登录状态
			if (!userRecord.IsGuest())
			{
				// A guest login never changes the stored auto-login value, and others write it
				// only when the checkbox differs from what was loaded.
				if (this.AutoLoginFlag != auto_login_checkbox.IsChecked.Value)
				{
					LoginManager.instance.SetAutoValue(auto_login_checkbox.IsChecked.Value);
				}
			}

			NewProtocol.DataCenter.UserToken = NewProtocol.CurrentToken;

			//上一次登录用户 记录在 xml 中
			if (userRecord.IsPasswordSaved == false)
			{
				// If the password is not kept, the saved value is cleared. Otherwise it is stored
				// as Base64 of the ASCII bytes, with the salt flag used, so the decode branch
				// above can reverse it next time.
				userRecord.SavedPassword = string.Empty;
			}
			else
            {
				var bytes=System.Text.Encoding.ASCII.GetBytes(actual_password);
				userRecord.SavedPassword=Convert.ToBase64String(bytes);
				userRecord.IsSaltAuth = AuthCenter.IsNeedSalt;
			}
			// The record becomes the active user and the history file is written before the server
			// connection starts.
			NewProtocol.UserRecordHistory.SetActiveUser(userRecord);

			//让OtherClient读取我们的帐号设置
			NewProtocol.UserRecordHistory.Save(NewProtocol.UserHistoryMD5Path);
			//先连接行情服务器
			if (globalToken.IsCancellationRequested)
			{
                // On cancel the lock is released and the failure reported; the connection is not
                // started.
                LoginStatus.ResetLocker();
				Privotec.Util.APMQuoteLogin.QuoteLoginFailed(NewProtocol.UserName, "IsCancellationRequested",
					"", "global_token.IsCancellationRequested", TraceIDControl.instance.GetV2Ip());
				return;
			}

			// The status text goes to the loading label through Process_OutPut.
			LoginStatus.Process.Write("认证成功,正在连接服务器...");

    		Privotec.Util.APMQuoteLogin.MarkLoginStep(Privotec.Util.QuoteLoginStep.ConnectQuoteServer, "", "", "");
    
            // The async lambda makes StartNew return a task whose result is the inner connection
            // task, so two awaits are needed to get the bool.
            var task = Task.Factory.StartNew<Task<bool>>(async () =>
           {
               return await NewProtocol.DataCenter.TryStartAsync();
           }, TaskCreationOptions.PreferFairness);


			//将行情接受的任务转移到主线程执行登录请求
			var hq_is_connected = true;
			// When the outer task finishes, the inner result is awaited on the UI thread and
			// handed to HandleHqRequest. Meanwhile LoginSuccess below runs with the outer task.
			task.ContinueWith(t => {
				this.Dispatcher.Invoke(async () =>
				{
					var ret = await t.Result;
					hq_is_connected = ret;
					HandleHqRequest(hq_is_connected, globalToken);
				});}, TaskContinuationOptions.RunContinuationsAsynchronously);//采用异步方式运行回调。

			//触发Logined成功，可以在相关事件中进行相关的操作
			await this.LoginSuccess(LogingCts.Token, task, null);

			// Reported once the LoginSuccess handlers finish. The connection result is handled
			// separately in HandleHqRequest.
			Privotec.Util.APMQuoteLogin.QuoteLoginSuccess(NewProtocol.CurrentToken.Info.UserID,
				NewProtocol.CurrentToken.Info.InputUserName,
				NewProtocol.CurrentToken.Info.Account);
		}
		/// <summary>
		/// On connection failure it goes to the normal failure path. On success it disables the
		/// login button, completes the progress bar, notifies the data service and starts session
		/// monitoring.
		/// </summary>
		private void HandleHqRequest(bool is_ok,CancellationToken globalToken)
		{
			if (is_ok == false)
			{
				HandleLoginFailed("服务连接失败", "ServerConnectFailed", -100, "server connect failed");
				return;
            }
			this.login_button.IsEnabled = false;//扰民优化 登录成功后禁用登录按钮
			// Both checks stop early if the widget was unloaded while connecting; the lock then
			// stays set.
			if (LoginStatus.Process == null) return;
			LoginStatus.Process.Write("连接成功,正在加载中...");
			if (process == null) return;
			process.Completed(0);

			DataService.OnLoginOK(globalToken);

			// A stored reduce-level entry overrides the auto-login setting once and is then
			// deleted.
			var upFirstRightDown = RightDownManager.Instance.GetReduceLevel();
			if (upFirstRightDown != null)
			{
				LoginManager.instance.SetAutoValue(upFirstRightDown.isAutoLogin);
				RightDownManager.Instance.DeleteReduceLevel();
			}

			//必须等到所有的都连接成功才开始监控生命周期。
			NewProtocol.DataCenter.StartSessionMonitor();
			// Session monitoring starts only after everything else has connected, and the lock is
			// released as the last step.
			LoginStatus.ResetLocker();
		}

		/// <summary>
		/// The modal error dialog comes first. After it closes, the form is restored, the cursor
		/// reset, the lock released and the failure reported with the module and code.
		/// </summary>
		private void HandleLoginFailed(string friendlyErrorMsg, string errorModule,
			int errorCode, string errorMsg)
		{
			ShowErrorMsgWindow(errorCode, friendlyErrorMsg);
			login_button.LoginEnable = true;
			LoginFailed();
			this.Cursor = Cursors.Arrow;
			LoginStatus.ResetLocker();
			Privotec.Util.APMQuoteLogin.QuoteLoginFailed(NewProtocol.UserName, errorModule,
				errorCode.ToString(), errorMsg, TraceIDControl.instance.GetV2Ip());
		}

        /// <summary>
        /// Handles the risk verification.
        /// </summary>
        /// <returns></returns>
        private async Task<bool> HandleRiskVerification()
        {
            // No token lets the flow go on to DoLogin's null check, which reports the failure.
            if (NewProtocol.CurrentToken == null) return true;

            // This info error code triggers the modal risk dialog. Anything but a true result
            // restores the form, releases the lock and stops the login.
            if (NewProtocol.CurrentToken.Info.ErrorCode == -10510)
            {
                bool? ret = new LoginRiskCefWindow(this.Parent as PrivotecWindow).ShowDialog();
                if (ret != true)
                {
                    login_button.LoginEnable = true;
                    LoginFailed();
                    this.Cursor = Cursors.Arrow;
                    LoginStatus.ResetLocker();
                    return false;
                }

                // After the check passes, a new passport is fetched into the current token.
                await GetAuthPassportAsync();
            }

            return true;
        }

        /// <summary>
        ///<requet name = "风控验证" cmd = "" in="">
        ///<request>
        ///</request>
        ///<broadcast name="风控验证返回" /> 
        ///</requet>  
        /// </summary>
        private async Task GetAuthPassportAsync()
        {
            if (NewProtocol.CurrentToken == null) return;

            // A null passport also clears the token, so DoLogin fails at its token check;
            // otherwise the passport replaces the token's old one.
            var ret = await AuthCenter.GetAuthPassportAsync(NewProtocol.CurrentToken.Info);
            if (ret == null)
            {
                LogHelper.Quote.LogError("GetAuthPassportAsync return Error");
                NewProtocol.CurrentToken = null;
            }
            else
            {
                NewProtocol.CurrentToken.AuthPassport = ret;
            }
        }

		/// <summary>
		/// Process s the output.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The </param>
		private void Process_OutPut(object sender, EventArgs e)
		{
			// The sender carries the status text itself; any non-string sender is ignored.
			var text = sender as string;
			if (text != null)
			{
				loginStatusLabel.Text = text;
			}
		}

		/// <summary>
		/// Receives events from pages in windows opened by OpenWebWindow. Registration success
		/// fills the form. Login success also sets save password from the expiry. The *_and_login
		/// types close the page or start a non-account login.
		/// </summary>
		public void OnWebCall(string type, Object params1, Object params2)
		{
			if (type == "free_reg_success")
			{
				user_name_box.Text = params1.ToString();
				password_box.Text = params2.ToString();
			}
			else if (type == "new_login_success")
			{
				user_name_box.Text = params1.ToString();
				password_box.Text = params2.ToString();

				// Save password follows whether the stored expiry still allows a saved password.
				if (LoginData.IsSavedPassword(LoginData.ExpireTimestamp))
				{
					save_password_checkbox.IsChecked = true;
				}
				else
				{
					save_password_checkbox.IsChecked = false;
				}
			}
			else if (type == "free_reg_success_and_login")
			{
				if (_webWindow != null)
				{
					_webWindow.Close();
				}
			}
			else if (type == "login_uesr_reg_success_and_login")
			{
				on_click_login_button(false); //是否是账号密码登录true是账号密码登录，false是验证码登录和二维码扫描登录
			}
			else if (type == "third_login_uesr_reg_success_and_login")
			{
				if (_webWindow != null)
				{
					// Setting DialogResult before closing ends the modal ShowDialog in
					// OpenWebWindow with a true result; the login then starts without
					// account-password handling.
					_webWindow.DialogResult = true;
					_webWindow.Close();
				}
				on_click_login_button(false);//是否是账号密码登录true是账号密码登录，false是验证码登录和二维码扫描登录
			}
		}

		/// <summary>
		/// Opens a modal browser window owned by this widget's window. Because ShowDialog blocks,
		/// the callback is detached and the window closed only after the user or OnWebCall ends it.
		/// </summary>
		public void OpenWebWindow(string url, string title, int width, int height)
		{
			_newWebWindow = null;
			_webWindow = null;

			_newWebWindow = new Window();
			if (!_newWebWindow.IsVisible)
			{

				_newWebWindow.Owner = Window.GetWindow(this);
				_newWebWindow.Width = width;
				_newWebWindow.Height = height;
				_newWebWindow.Title = title;
				var isear_web = new CefWPFBrowser(DispatchType.LogDispatch) { Url = url };
				_newWebWindow.Content = isear_web;

				// Stored in _webWindow so that OnWebCall can close it from a page callback.
				_webWindow = _newWebWindow;

				isear_web.WebControlCallEvent += OnWebCall;
				_newWebWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
				_newWebWindow.Closed += NewWebWindow_Closed;
				_newWebWindow.ShowDialog();
				isear_web.WebControlCallEvent -= OnWebCall;
				_newWebWindow.Close();
			}
		}

		/// <summary>
		/// Disposes the embedded browser when the window closes, and detaches itself so it runs
		/// once.
		/// </summary>
		private void NewWebWindow_Closed(object sender, EventArgs e)
		{
			_newWebWindow.Closed -= NewWebWindow_Closed;
			((_newWebWindow.Content as CefWPFBrowser))?.CefDisposed();
		}

		/// <summary>
		/// Shows a modal error dialog with the message, the error code in hex and links to the
		/// solution and contact pages.
		/// </summary>
		private void ShowErrorMsgWindow(int code, string message)
		{
			var new_window = MakeLoginWindow(message, "DrawingGroup.Login.Error.Big",
				"登录错误提示", false, false);

			// The code is printed as eight hex digits of its two's-complement value; for example,
			// -100 is shown as 0xFFFFFF9C.
			var error_tip_text=new TextBlock
			{
				Text = string.Format("错误码: 0x{0:X8}", code),
				Margin=new Thickness(0,2,0,0)
			};

			error_tip_text.SetFontSizeKey("FontSize.Small");

			new_window.text_dock_panel.Children.Add(error_tip_text);

			var error_and_contact_tip_dock = new DockPanel { HorizontalAlignment = HorizontalAlignment.Left ,Margin=new Thickness(0,12,0,0),};

			//查看解决方法 
			var check_error_tip_label=new TextBlock
			{
				Text="查看解决方法",
			};

			// Both links open URLs from HttpManager in the external browser.
			check_error_tip_label.MouseLeftButtonDown += (sender, e) =>
			{
				ExplorerHelper.OpenHttp(HttpManager.GetReplaceUrl(UrlType.LoginErrorTipUrl_LookSolution));
			};

			check_error_tip_label.Hover();

			//获取帮助
			var contact_with_us_label=new TextBlock
			{
				Text="联系我们",
			};

			contact_with_us_label.MouseLeftButtonDown += (sender1, e) =>
			{
				ExplorerHelper.OpenHttp(HttpManager.GetReplaceUrl(UrlType.LoginErrorTipUrl_ContactWithUs));
			};

			contact_with_us_label.Hover();

			contact_with_us_label.SetForegroundKey("BaseBrush.Main");

			check_error_tip_label.SetForegroundKey("Checkbox.Static.Fore");

			var line = new Line()
			{
				X1 = 0,
				X2 = 0,
				Y1 = 0,
				Y2 = 11,
				VerticalAlignment = VerticalAlignment.Center,
				Margin = new Thickness(13, 0, 13, 0)
			};

			line.SetResourceReference(Line.StrokeProperty, "Checkbox.Static.Border");

			error_and_contact_tip_dock.AddChild(check_error_tip_label, Dock.Left);

			error_and_contact_tip_dock.AddChild(contact_with_us_label, Dock.Right);

			// The separator is added last but docked left, so it sits after the left label and
			// before the right-docked contact link.
			error_and_contact_tip_dock.AddChild(line, Dock.Left);

			new_window.text_dock_panel.Children.Add(error_and_contact_tip_dock);
            new_window.ShowDialog();
		}

		/// <summary>
		/// Makes the login window.
		/// </summary>
		/// <param name="message">The message.</param>
		/// <param name="picKey">The picture key.</param>
		/// <param name="title">The title.</param>
		/// <param name="showOk">if set to <c>true</c> [show ok].</param>
		/// <param name="showCancel">if set to <c>true</c> [show cancel].</param>
		/// <returns>LoginMessageWindow.</returns>
		public LoginMessageWindow MakeLoginWindow(string message, string picKey, string title, bool showOk = true, bool showCancel = false)
		{
			// Sizes to its content, with a minimum of 320 by 155. The fixed title is replaced on
			// Loaded by SetTitleContent(title).
			var window = new LoginMessageWindow(message, picKey, "")
			{
				Title = "提示",
				Owner = Window.GetWindow(this),
				MinWidth = 320,
				MinHeight = 155,
				SizeToContent = SizeToContent.WidthAndHeight,
				WindowStartupLocation = WindowStartupLocation.CenterScreen,
				ResizeMode = ResizeMode.NoResize,
			};

			window.SetForegroundKey("BaseBrush.TextHighLight");
			window.Padding = ThickNessHelper.zero;
			window.EnableDragging();
			window.Resources = Resources;
			window.SetBorderBrushKey("BaseBrush.TextHighLight");
			// Caption colours and the title are applied once the window has loaded; minimise and
			// maximise are hidden.
			window.Loaded += (sender, o) =>
			{
				window.CaptionBar.Title.SetForegroundKey("BaseBrush.TextHighLight");
				window.CaptionBar.SetForegroundKey("BaseBrush.TextHighLight");
				window.CaptionBar.SetBackgroundKey("BaseBrush.Background");
				window.CaptionBar.SetBorderBrushKey("BaseBrush.CaptionBar.Border");
				window.SetTitleContent(title);
				window.MinimizeButton.Visibility = Visibility.Collapsed;
				window.MaximizeButton.Visibility = Visibility.Collapsed;
			};


			// With showOk, an OK button is docked right, and its click sets DialogResult true,
			// which closes the modal dialog.
			if (showOk)
			{
				var ok = new OkButton("LoginBox.DialogOK");

				window.button_dock.LastChildFill = false;
				window.button_dock.AddChild(ok, Dock.Right);

				ok.Click += (sender, e) =>
				{
					window.DialogResult = true;
				};
			}
			return window;
		}

		/// <summary>
		/// Returns a cached window for the key while it is still loaded, updating only its caption.
		/// Otherwise it builds a new browser window, stores it and removes it again on close.
		/// </summary>
		public PrivotecWindow GetWebWindow(PrivotecWindow mainWindow, string Key, string title, params DispatchType[] dispatch_list)
		{
			PrivotecWindow new_hevowindow = null;

			if (webWindows.TryGetValue(Key, out new_hevowindow) && new_hevowindow.IsLoaded)
			{
				new_hevowindow.CaptionBar.SetContent(title);
				return new_hevowindow;
			}

			// The key is used as the WPF Name and as the cache key, so it must be a valid element
			// name; the Closed handler removes the entry by this Name.
			new_hevowindow = new PrivotecWindow(true, false) { Name = Key };
			new_hevowindow.Loaded += (sender, e) =>
			{
				new_hevowindow.CaptionBar.SetContent(title);
			};

			//事件 esc返回上级窗口
			new_hevowindow.EnableEscapeQuit();

			var isear_web = new CefWPFBrowser(dispatch_list)
			{
				Background = Brushes.White
			};
			new_hevowindow.Content = isear_web;

			new_hevowindow.EnableDragging();

			new_hevowindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
			new_hevowindow.Owner = mainWindow;

			webWindows[Key] = new_hevowindow;
			// On close, the owner is activated again, the embedded browser disposed and the cache
			// entry removed.
			new_hevowindow.Closed += (sender3, e3) =>
			{
				var win = sender3 as PrivotecWindow;
				var mw = win.Owner;

				       mw?.Activate();

				       (win.Content as CefWPFBrowser)?.CefDisposed();
                webWindows.Remove(win.Name);
			};
			return new_hevowindow;
		}
		#region ILoginable 接口实现

		/// <summary>
		/// Allow.
		/// </summary>
		/// <returns>
		/// bool.
		/// </returns>
		public bool IsCancelling()
		{
			// True once the cancel button has been clicked; nothing resets it.
			return LogingCts.IsCancellationRequested;
		}

		#endregion

		/// <summary>
		/// Static, so it is initialised before any instance exists and the field initialisers above
		/// that use it already see a brush.
		/// </summary>
		private static SolidColorBrush text_brush = SolidColorBrushes.CreateFrozenSolidColorBrush(Color.FromRgb(174, 175, 180));
	}
}
