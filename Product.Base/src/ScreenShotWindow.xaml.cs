/*
 * Builds a shareable quote screenshot in two steps. First, SetScreentShotInfoAsync requests
 * realtime fields for a security and fills the bound text properties, the price brush and the
 * arrow flags. Then SetScreenShot renders a grid to a frozen bitmap and composes it under a header
 * with the name, market status, time, price, change, a QR code and a watermark. The composed
 * bitmap is kept in _bitmapSource and shown in ScreenShotImg, and the download, copy and share
 * buttons each re-encode it as PNG. Composition reads CurSecurity, so the info call has to
 * complete before SetScreenShot.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Privotec.Api.Quotes;
using Privotec.Cbas;
using Privotec.CompositeControl;
using Privotec.Core;
using Privotec.Interface;
using Privotec.Sdk;
using Privotec.Sdk.ModuleModel;
using Privotec.UI;
using Privotec.UI.Controls;
using Privotec.UI.StandardWindows;
using Privotec.Util;
using Product.Base.ScreenShotSharing;
using Jalsavan.Sdk;
using Jalsavan.Sdk.DiyArbitrage;
using Privotec.CompositeControl.Community;
using static Jalsavan.Sdk.TradeTimeServer;

namespace Product.Base
{
    /// <summary>
    /// ScreenShotWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ScreenShotWindow : PrivotecWindow, INotifyPropertyChanged
    {
        /// <summary>
        /// Watermark images loaded once in the constructor; SetScreenShotImage picks the white one
        /// for the light theme and the black one for any other theme.
        /// </summary>
        private BitmapImage _blackWaterMark;
        private BitmapImage _whiteWaterMark;
        /// <summary>
        /// Arrow flags are set by GetLatestContent and read only while composing. They raise no
        /// change notification, so they take effect only on the next composition.
        /// </summary>
        private bool _riseArrowVisible;
        private bool _fallArrowVisible;
        /// <summary>
        /// Composed screenshot, null until SetScreenShotImage has run. Saving, copying and sharing
        /// all encode this field, so they need a completed composition first.
        /// </summary>
        private BitmapSource _bitmapSource;
        public event PropertyChangedEventHandler PropertyChanged;
        private string _tipInfo;
        private string _securityCode;
        private string _securityName;
        private string _marketOpenCloseStatus;
        private string _currentTime;
        private string _price;
        private string _riseFallValue;
        private string _riseFallPercent;
        /// <summary>
        /// Getter-only text that is rebuilt on every read from the current account and today's
        /// date. The date uses the thread culture's short date pattern, so its format depends on
        /// the machine's locale.
        /// </summary>
        public string TipInfo
        {
            get
            {
                // Only the Date part of DateTime.Now is kept, so the time of day never appears in
                // the stamped tip.
                _tipInfo = "@" + NewProtocol.CurrentToken.Info.Account + "  截取于" + DateTime.Now.Date.ToShortDateString();
                return _tipInfo;
            }
        }
        /// <summary>
        /// Set first by SetScreentShotInfoAsync and then dereferenced by SetScreenShotImage and
        /// ShareImageBtn_Click; a null value there would throw.
        /// </summary>
        public Privotec.Core.Security CurSecurity { get; set; }
        /// <summary>
        /// Each text property below raises PropertyChanged with its own name, because DataContext
        /// is this window and the XAML binds to these names.
        /// </summary>
        public string SecurityCode
        {
            get => _securityCode;
            set
            {
                _securityCode = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("SecurityCode"));
            }
        }
        public string SecurityName
        {
            get => _securityName;
            set
            {
                _securityName = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("SecurityName"));
            }
        }
        public string MarketOpenCloseStatus
        {
            get => _marketOpenCloseStatus;
            set
            {
                _marketOpenCloseStatus = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("MarketOpenCloseStatus"));
            }
        }
        public string CurrentTime
        {
            get => _currentTime;
            set
            {
                _currentTime = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("CurrentTime"));
            }
        }
        public string Price
        {
            get => _price;
            set
            {
                _price = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Price"));
            }
        }
        public string RiseFallValue
        {
            get => _riseFallValue;
            set
            {
                _riseFallValue = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("RiseFallValue"));
            }
        }
        public string RiseFallPercent
        {
            get => _riseFallPercent;
            set
            {
                _riseFallPercent = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("RiseFallPercent"));
            }
        }
        /// <summary>
        /// Colour for the price and change text. It is a dependency property, so bindings see each
        /// write, including the interim value GetLatestContent sets before UpdateInfo overwrites
        /// it.
        /// </summary>
        public Brush PriceBrush
        {
            get => (Brush)GetValue(PriceBrushProperty);
            set => SetValue(PriceBrushProperty, value);
        }

        /// <summary>
        /// The DataRise brush used as the default is read from the theme once, when the type is
        /// initialised, so a later theme switch does not change this default.
        /// </summary>
        public static readonly DependencyProperty PriceBrushProperty = DependencyProperty.Register(
            "PriceBrush", typeof(Brush), typeof(ScreenShotWindow), new PropertyMetadata(Privotec.UI.Theme.Brushes[BrushKeys.DataRise]));

        /// <summary>
        /// Fields requested by SetScreentShotInfoAsync in one realtime call; the same list is
        /// passed to RealtimeReplyData so the reply can be mapped back to these fields.
        /// </summary>
        private List<QuoteField> StaticListFields = new List<QuoteField>()
        {
            QuoteFields.security_name,
            QuoteFields.full_code,
            QuoteFields.latest,
            QuoteFields.prev_close,
            QuoteFields.sign,
            QuoteFields.futures_rise_amount,
            QuoteFields.futures_rise_percentage,
            QuoteFields.rise_amount,
            QuoteFields.rise_percentage,
        };
        /// <summary>
        /// Both watermark paths are absolute, built on the application base directory, which lets
        /// them be passed straight to Uri in the constructor.
        /// </summary>
        private string _imgBlackPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"res\WaterMark\ScreenShotWaterMark_Black.png");
        private string _imgWhitePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"res\WaterMark\ScreenShotWaterMark_White.png");
        public string ImageUrl { get; set; }
        /// <summary>
        /// Re-entry guard for sharing: it is false while an upload and URL build are in flight, so
        /// repeated clicks during the awaits do nothing.
        /// </summary>
        private bool _shareCompleted = true;

        /// <summary>
        /// Hides the max and min buttons and binds the window to itself. The QR image path and both
        /// watermark bitmaps are loaded here, before any composition can use them.
        /// </summary>
        public ScreenShotWindow() : base(false, false)
        {
            InitializeComponent();

            HideMaxAndMinBtn();
            DataContext = this;
            SetTitleContent("截图分享");

            // String concatenation here relies on BaseDirectory ending with a separator; the
            // result is later turned into a Uri in SetScreenShotImage.
            ImageUrl = AppDomain.CurrentDomain.BaseDirectory + "res/ProductRes/AppDownLoadQRSmall.png";
            _blackWaterMark = new BitmapImage(new Uri(_imgBlackPath));
            _whiteWaterMark = new BitmapImage(new Uri(_imgWhitePath));
        }

        /// <summary>
        /// Saves the composed screenshot to a user-chosen file, reports a usage action and closes
        /// the window. Cancelling the dialog leaves the window open, and any exception is only
        /// logged.
        /// </summary>
        private void DownloadImageBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog();
                saveFileDialog.Filter = "图片(*.png)|*.png|图片(*.BMP)|*.bmp|图片(*.JPG)|*.jpg";
                // The default file name carries a timestamp to the second, for example
                // 20240102153045, so repeated saves within different seconds suggest distinct
                // names.
                saveFileDialog.FileName = "期货通截图_" + DateTime.Now.ToString("yyyyMMddHHmmss");
                if (saveFileDialog.ShowDialog() == true)
                {
                    SaveSharedImageToFile(saveFileDialog.FileName);
                    CbasControl.SendActionInPage(28707, CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, "截图", "下载");
                    Close();
                }
            }
            catch(Exception ex)
            {
                LogHelper.Quote.LogError("下载截图出错，错误：" + ex.ToString());
            }
        }

        /// <summary>
        /// Guests get a login prompt after the window closes. Logged-in users get the screenshot
        /// uploaded and a prefilled community post opened. The flow is async void, so every failure
        /// after the guard must be caught here.
        /// </summary>
        private async void ShareImageBtn_Click(object o, RoutedEventArgs re)
        {
            if(NewProtocol.CurrentToken.IsGuest)
            {
                Close();
                // Called from a click handler on the UI thread, so Invoke runs the prompt
                // synchronously at Send priority after Close. Choosing OK triggers the account
                // switch.
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Send, new Action(() =>
                {
                    try
                    {
                        if (DialogWindowShow.Show("游客账户不支持分享，请先登录账户。", "登录账户", "登录", "取消") == StandardDialogResult.OK)
                        {
                            AppService.ConsoleEvent.InvokeChangeAccout();
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Quote.LogError("截图分享登录，错误：" + ex.ToString());
                    }
                }
                ));
            }
            else
            {
                // If a previous share has not finished, the click is ignored.
                if (_shareCompleted)
                {
                    _shareCompleted = false;
                    Cursor = Cursors.Wait;
                    // The community tab event fires before the upload starts, with the security's
                    // market and code as strings.
                    AppService.ConsoleEvent.InvokeOpenCommunityTabEvent(false, CurSecurity.Market.ToString(), CurSecurity.Code.ToString());
                    try
                    {
                        // A fixed file in the base directory is reused and overwritten by each
                        // share before being read back for the upload.
                        string outputImgPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "screenshot.png");
                        SaveSharedImageToFile(outputImgPath);
                        // This can return null when the server gives no response. GetPostUrlAsync
                        // then formats the post URL without an image argument.
                        var imgUrl = await GetImgUrlAsync(outputImgPath);
                        LogHelper.Quote.LogInfo("图片上传地址 = " + imgUrl);

                        var title = "发表帖子";
                        var cbsComunityUrl = HttpManager.GetReplaceUrl(UrlType.CommunityPostUrl);
                        string url = await GetPostUrlAsync(CurSecurity, cbsComunityUrl, imgUrl);
                        LogHelper.Quote.LogInfo("社区地址 = " + url);

                        // The guard and cursor are restored before Close. Any exception in the
                        // block restores them in the catch instead, so a failed share does not
                        // lock out later attempts.
                        _shareCompleted = true;
                        Cursor = Cursors.Arrow;
                        Close();
                        CommunityManager.CommunityInstance.ShowCommunityWindow(title, url, EnumExtension.GetDescription(ComunityWindowType.TieziPostMode));
                        CbasControl.SendActionInPage(28706, CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, "截图", "分享");
                    }
                    catch (Exception ex)
                    {
                        Cursor = Cursors.Arrow;
                        _shareCompleted = true;
                        LogHelper.Quote.LogError("ShowCommunityWindow Error,Msg=" + ex.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Copies the composed screenshot to the clipboard through the WinForms clipboard, which
        /// takes a System.Drawing image. It then closes the window and shows a short tip centred on
        /// the window under the cursor.
        /// </summary>
        private void CopyImageBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Windows.Forms.Clipboard.SetImage(GetShareImage());
                CbasControl.SendActionInPage(28707, CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, "截图", "复制");
                Close();
                var focusLastActivateWindow = LayoutWindowManager.GetWindowWithInCursor();
                // The tip is offset by one eighth of the target window's height; the window
                // returned by GetWindowWithInCursor must not be null here.
                TippBox.Show("", "截图已复制至粘贴板", focusLastActivateWindow, System.Windows.Controls.Primitives.PlacementMode.Center, focusLastActivateWindow.ActualHeight / 8, 0, 2);
            }
            catch(Exception ex)
            {
                LogHelper.Quote.LogError("复制截图出错，错误：" + ex.ToString());
            }
        }

        /// <summary>
        /// Posts the PNG file as a multipart/form-data body with a single part named upload. It
        /// returns the url field from the JSON reply, or null when the HTTP helper returns null.
        /// </summary>
        private async Task<string> GetImgUrlAsync(string filePath)
        {
            try
            {
                // A tick-based hex suffix makes the boundary very unlikely to occur inside the PNG
                // bytes.
                string boundary = "---Boundary" + DateTime.Now.Ticks.ToString("x");
                //获取表单数据  
                byte[] formData;
                using (MemoryStream ms = new MemoryStream())
                {
                    // new StreamWriter(Stream) encodes as UTF-8 without a byte order mark, so the
                    // body starts directly with the boundary line.
                    using (StreamWriter sw = new StreamWriter(ms))
                    {
                        sw.WriteLine("--" + boundary);
                        sw.WriteLine("Content-Disposition: form-data; name=\"upload\"; filename=\"screen.png\"");
                        sw.WriteLine("Content-Type: application/octet-stream");
                        sw.WriteLine();
                        // Flushing before the raw file copy is required; without it the part
                        // headers would still sit in the writer's buffer and land after the image
                        // bytes.
                        sw.Flush();
                        using (var fs = File.Open(filePath, FileMode.Open, FileAccess.Read))
                        {
                            fs.CopyTo(ms);
                        }
                        // The CRLF after the file bytes ends the part, and the boundary with a
                        // trailing "--" closes the body.
                        sw.WriteLine();
                        sw.WriteLine("--" + boundary + "--");
                        sw.Flush();
                    }

                    string url = HttpManager.GetReplaceUrl(UrlType.CommunityUploadImgUrl);
                    // ToArray still returns the full contents after the writer's disposal has
                    // closed the MemoryStream.
                    formData = ms.ToArray();
                    // The upload uses a 4000 timeout value and a cookie that is awaited before the
                    // post starts.
                    var respStr = await HttpHelper.HttpPostByteAsync(url, formData, "multipart/form-data; boundary=" + boundary, 4000, null, await CookieManager.ForceGetCookie());
                    if(respStr != null)
                    {
                        var uploadRespModel = JsonParser.Instanse.DeserializeToStr<UploadImgResponseModel>(respStr);
                        return uploadRespModel.data.url;
                    }
                    return null;
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// FileMode.Create truncates an existing file, so a re-save fully replaces the old content
        /// with the PNG encoding of _bitmapSource.
        /// </summary>
        private void SaveSharedImageToFile(string filePath)
        {
            var bitpBitmapSource = this._bitmapSource;
            using (FileStream fs = new FileStream(filePath, FileMode.Create))
            {
                CreateImage(bitpBitmapSource, ImageFormat.PNG, fs);
            }
        }

        /// <summary>
        /// Encodes _bitmapSource as PNG in memory and decodes it as a System.Drawing image. It
        /// returns a new Bitmap copy because an image from Image.FromStream needs its stream to
        /// stay open, and both the stream and the decoded image are disposed on return.
        /// </summary>
        private System.Drawing.Image GetShareImage()
        {
            var bitpBitmapSource = this._bitmapSource;
            using (MemoryStream stream = new MemoryStream())
            {
                CreateImage(bitpBitmapSource, ImageFormat.PNG, stream);
                // Rewinds the stream to the start, since encoding left the position at the end and
                // FromStream reads from the current position.
                stream.Position = 0;
                using (System.Drawing.Image image = System.Drawing.Image.FromStream(stream))
                {
                    return new System.Drawing.Bitmap(image);
                }
            }
        }

        /// <summary>
        /// Writes a single frame with the encoder matching the format, falling back to JPEG for
        /// unknown values. Every caller in this class passes PNG.
        /// </summary>
        private void CreateImage(BitmapSource bitmapSource, ImageFormat imageFormat, Stream strem)
        {
            BitmapEncoder encoder;
            switch (imageFormat)
            {
                case ImageFormat.JPG:
                    encoder = new JpegBitmapEncoder();
                    break;
                case ImageFormat.BMP:
                    encoder = new BmpBitmapEncoder();
                    break;
                case ImageFormat.PNG:
                    encoder = new PngBitmapEncoder();
                    break;
                default:
                    encoder = new JpegBitmapEncoder();
                    break;
            }

            encoder.Frames.Add(BitmapFrame.Create(bitmapSource));
            encoder.Save(strem);
        }

        /// <summary>
        /// Sets the change amount and percent text and the price brush from the quote fields. Null
        /// data returns at once, leaving the existing values untouched. GetLatestContent runs
        /// first, so the brush it sets is then replaced by the colour key of the chosen change
        /// field.
        /// </summary>
        private void UpdateInfo(Dictionary<Privotec.Core.Field, object> dic, Privotec.Core.Security security)
        {
            var riseAmount = "--";
            var risePercent = "--";
            if (dic == null)
                return;
            GetLatestContent(QuoteFields.latest, dic, security);
            // The first branch takes every non-home-futures market, and home futures or options in
            // by-contract mode. Its change values come from the futures rise fields.
            if (security.Market.IsNotHomeFutures() ||
                 ((security.Market.IsHomeFutures() || security.Market.IsOption()) && RiseType.ShowRiseType == RiseType.RiseFallModeType.ByContract))
            {
                riseAmount = FieldTextConverter.Convert(security, QuoteFields.futures_rise_amount, dic, FieldValueFormat.ValueAdaptiveAlign);
                risePercent = FieldTextConverter.Convert(security, QuoteFields.futures_rise_percentage, dic, FieldValueFormat.ValueAdaptiveAlignWithTag);
                this.PriceBrush = Privotec.UI.Theme.Brushes[FieldColorKeyCoverter.Convert(security, QuoteFields.futures_rise_amount, dic)];
            }
            else if (security.Market.IsNotHomeFutures() ||
                 ((security.Market.IsHomeFutures() || security.Market.IsOption()) && RiseType.ShowRiseType == RiseType.RiseFallModeType.ByOpen))
            {
                riseAmount = FieldTextConverter.Convert(security, QuoteFields.rise_amount_byOpen, dic, FieldValueFormat.ValueAdaptiveAlign);
                risePercent = FieldTextConverter.Convert(security, QuoteFields.rise_percentage_byOpen, dic, FieldValueFormat.ValueAdaptiveAlignWithTag);
                this.PriceBrush = Privotec.UI.Theme.Brushes[FieldColorKeyCoverter.Convert(security, QuoteFields.rise_amount_byOpen, dic)];
            }
            else
            {
                riseAmount = FieldTextConverter.Convert(security, QuoteFields.rise_amount, dic, FieldValueFormat.ValueAdaptiveAlign);
                risePercent = FieldTextConverter.Convert(security, QuoteFields.rise_percentage, dic, FieldValueFormat.PercentMaxDecimal2);
                this.PriceBrush = Privotec.UI.Theme.Brushes[FieldColorKeyCoverter.Convert(security, QuoteFields.rise_amount, dic)];
            }
            this.RiseFallValue = riseAmount;
            this.RiseFallPercent = risePercent;
        }

        /// <summary>
        /// Formats the latest price into Price and sets the direction brush and arrow flags by
        /// comparing it with the previous value from RiseFallModeHelper. A missing field yields
        /// "--" with the flags unchanged; a bad or empty value is rendered by the converter and
        /// returns early, also leaving the flags as they were.
        /// </summary>
        private void GetLatestContent(Privotec.Core.Field id, Dictionary<Privotec.Core.Field, object> FieldData, Privotec.Core.Security security)
        {
            object quoteFieldValue;
            string text = "--";
            if (FieldData.TryGetValue(id, out quoteFieldValue))
            {
                if (quoteFieldValue.IsBad() || quoteFieldValue.ValueAsString() == "--" || quoteFieldValue.ToString() == "")
                {
                    this.Price = Privotec.Sdk.ModuleModel.FieldTextConverter.Convert(security, QuoteFields.latest, FieldData, FieldValueFormat.LatestPrice);
                    return;
                }
                else
                {
                    var value = quoteFieldValue.ValueAsDouble();
                    // The decimal count comes from the security's configuration, falling back to 2
                    // for a null or bad security. For example, 3456.5 with 2 decimals becomes "F2"
                    // and prints 3456.50.
                    uint codeDecimal = Privotec.Core.Security.IsNullOrBad(security) ? 2 : CodeDecimalHelper.GetCodeDecimal(security);
                    text = value.ToString("F" + codeDecimal);
                    var prePrice = RiseFallModeHelper.GetPreviousValue(security, FieldData);
                    // Lower than the previous value gives the fall colour and a down arrow, higher
                    // gives the rise colour and an up arrow, and equal gives the neutral C5 colour
                    // with no arrow.
                    if (value < prePrice)
                    {
                        PriceBrush = Privotec.UI.Theme.Brushes[Privotec.UI.BrushKeys.DataFall];
                        this._riseArrowVisible = false;
                        this._fallArrowVisible = true;
                    }
                    else if (value > prePrice)
                    {
                        PriceBrush = Privotec.UI.Theme.Brushes[Privotec.UI.BrushKeys.DataRise];
                        this._riseArrowVisible = true;
                        this._fallArrowVisible = false;
                    }
                    else
                    {
                        PriceBrush = Privotec.UI.Theme.Brushes[Privotec.UI.BrushKeys.C5];
                        this._riseArrowVisible = false;
                        this._fallArrowVisible = false;
                    }
                }
            }
            this.Price = text;
        }

        /// <summary>
        /// Composes the final image. The captured bitmap is drawn below an info area whose height
        /// and font metrics come from SizeConfig, with a 12 px margin on each side and at the
        /// bottom. The result is then scaled down for display if it is too tall for the screen.
        /// </summary>
        async Task SetScreenShotImage(BitmapImage bitmapImage)
        {
            var sizeConfig = new SizeConfig(bitmapImage.Width);
            // Adds 24 to the width for the 12 px left and right margins, and 12 to the height for
            // the bottom margin below the capture.
            double width = bitmapImage.Width + 24;
            double height = bitmapImage.Height + sizeConfig.InfoAreaHeight + 12;
            // The bitmap uses 96 DPI, so one device-independent unit maps to one pixel. Casting to
            // int truncates any fractional size.
            var composeImage = new RenderTargetBitmap((int)width, (int)height, 96, 96, PixelFormats.Default);
            var drawingVisual = new DrawingVisual();
            using (DrawingContext dc = drawingVisual.RenderOpen())
            {
                dc.DrawRectangle(Theme.Brushes[BrushKeys.F1], null, new Rect(0, 0, width, height));

                // The header shows the code and name, except for DIY arbitrage markets, where the
                // contract's own name replaces both.
                var codeAndName = $"{SecurityCode} {SecurityName}";
                if (CurSecurity.Market.IsDiyArbitrageMarket())
                {
                    var diyAC = await DiyArbitrageContractManager.GetDiyArbitrageContract(CurSecurity);
                    codeAndName = diyAC.Name;
                }

                var securityNameText = ChartHelpers.GetFormattedText(codeAndName, Theme.Brushes[BrushKeys.C1], sizeConfig.NameFontSize);
                securityNameText.SetFontWeight(FontWeights.Bold);
                Point pt = new Point(12, 16);
                dc.DrawText(securityNameText, pt);

                var marketInfoText = ChartHelpers.GetFormattedText($"{MarketOpenCloseStatus}  {CurrentTime}", Theme.Brushes[BrushKeys.Gray7], sizeConfig.TimeFontSize);
                pt = new Point(12, sizeConfig.TimePointY);
                dc.DrawText(marketInfoText, pt);

                var priceText = ChartHelpers.GetFormattedText(Price ?? "", PriceBrush, sizeConfig.PriceFontSize);
                priceText.SetFontWeight(FontWeights.Bold);
                pt = new Point(12, sizeConfig.PricePointY);
                dc.DrawText(priceText, pt);

                var riseFallText = ChartHelpers.GetFormattedText($"{RiseFallValue} {RiseFallPercent}", PriceBrush, sizeConfig.RiseFallFontSize);
                // The change text starts 36 px to the right of the price text's end, leaving room
                // for the arrow drawn at 22 px.
                pt = new Point(priceText.Width + 36, sizeConfig.RiseFallPointY);
                dc.DrawText(riseFallText, pt);

                //涨跌箭头
                if (_riseArrowVisible)
                {
                    // The rise arrow's tip is 7 px above the change text's vertical centre. The
                    // shape extends 13 px downward, so it spans from centre minus 7 to centre plus
                    // 6.
                    pt = new Point(priceText.Width + 22, sizeConfig.RiseFallPointY + riseFallText.Height / 2 - 7);
                    var rp = GetRisePathGeometry(pt, 1);
                    dc.DrawGeometry(Theme.Brushes[BrushKeys.DataRise], Theme.Pens.MakePen(BrushKeys.DataRise), rp);
                }
                if (_fallArrowVisible)
                {
                    // The fall arrow is mirrored, with its tip 7 px below the centre and its body
                    // extending 13 px upward.
                    pt = new Point(priceText.Width + 22, sizeConfig.RiseFallPointY + riseFallText.Height / 2 + 7);
                    var rp = GetDownPathGeometry(pt, 1);
                    dc.DrawGeometry(Theme.Brushes[BrushKeys.DataFall], Theme.Pens.MakePen(BrushKeys.DataFall), rp);
                }

                // The QR code is drawn 72 by 72 at 210 px in from the capture's right edge, with
                // its download captions 130 px in from that edge.
                dc.DrawImage(new BitmapImage(new Uri(ImageUrl)), new Rect(bitmapImage.Width - 210, sizeConfig.QRCodePointY - 10, 72, 72));
                var tipText1 = ChartHelpers.GetFormattedText("期货通APP扫码下载", Theme.Brushes[BrushKeys.Gray7], 12);
                pt = new Point(bitmapImage.Width - 130, sizeConfig.QRCodePointY);
                dc.DrawText(tipText1, pt);

                var tipText2 = ChartHelpers.GetFormattedText("期货通PC下载\r\ndl.futures-app.example/pc", Theme.Brushes[BrushKeys.Gray7], 12);
                pt = new Point(bitmapImage.Width - 130, sizeConfig.QRCodePointY + 19);
                dc.DrawText(tipText2, pt);

                // The capture sits at x 12 directly below the info area, and the watermark is
                // centred on the whole composed image, not only on the capture.
                dc.DrawImage(bitmapImage, new Rect(12, sizeConfig.InfoAreaHeight, bitmapImage.Width, bitmapImage.Height));
                if (ResourcesManager.Current.ThemeName.Equals("ThemeLight"))
                {
                    dc.DrawImage(_whiteWaterMark, new Rect(width / 2 - sizeConfig.WaterMarkWidth / 2, height / 2 - sizeConfig.WaterMarkHeight / 2, sizeConfig.WaterMarkWidth, sizeConfig.WaterMarkHeight));
                }
                else
                {
                    dc.DrawImage(_blackWaterMark, new Rect(width / 2 - sizeConfig.WaterMarkWidth / 2, height / 2 - sizeConfig.WaterMarkHeight / 2, sizeConfig.WaterMarkWidth, sizeConfig.WaterMarkHeight));
                }

                var tipText3 = ChartHelpers.GetFormattedText(TipInfo, Theme.Brushes[BrushKeys.Gray9], 12);
                // The account and date tip sits in the capture's bottom-right corner on a 35
                // percent opaque rounded background that is 10 px larger than the text, with the
                // text inset 5 px inside it.
                dc.DrawRoundedRectangle(Theme.SolidColorBrushes.MakeOpacityBrush(BrushKeys.F1, 0.35), null, new Rect(bitmapImage.Width - tipText3.Width - 15, sizeConfig.InfoAreaHeight + bitmapImage.Height - 35, tipText3.Width + 10, tipText3.Height + 10), 5, 5);
                pt = new Point(bitmapImage.Width - tipText3.Width - 10, sizeConfig.InfoAreaHeight + bitmapImage.Height - 30);
                dc.DrawText(tipText3, pt);

                // The border is drawn last so it stays on top of the capture edges.
                dc.DrawRectangle(null, Theme.Pens.MakePen(BrushKeys.L2), new Rect(12, sizeConfig.InfoAreaHeight, bitmapImage.Width, bitmapImage.Height));
            }
            composeImage.Render(drawingVisual);

            var workingArea = ScreenHelper.GetDpiAdaptiveWorkingAreaFromPoint(ScreenHelper.GetDpiAdaptiveMousePoint());

            // The on-screen size is limited to 70 percent of the working area's height minus 30.
            // For example, a composed height of 900 on a 1000 high area gives 700 < 930, so the
            // height becomes 670 and a width of 824 becomes 824 × 670 / 900 ≈ 613.
            if (workingArea.Height * 0.7 < height + 30)
            {
                height = workingArea.Height * 0.7 - 30;
                width = width * (workingArea.Height * 0.7 - 30) / (bitmapImage.Height + sizeConfig.InfoAreaHeight + 12);
            }

            // Only the displayed control is scaled; _bitmapSource keeps the full-size composition
            // used for saving, copying and sharing.
            ScreenShotImg.Width = width;
            ScreenShotImg.Height = height;
            ScreenShotImg.Source = composeImage;
            this._bitmapSource = composeImage;
        }

        /// <summary>
        /// Builds a closed up-arrow outline with its tip at pt: a 12-unit-wide head 6 units tall
        /// above a 5-unit-wide shaft, 13 units tall in total. Every offset is multiplied by scale.
        /// </summary>
        private PathGeometry GetRisePathGeometry(Point pt, double scale)
        {
            PathFigure pathFigure = new PathFigure();
            pathFigure.StartPoint = pt;
            pathFigure.Segments.Add(new LineSegment(new Point(pt.X + 6 * scale, pt.Y + 6 * scale), true));
            pathFigure.Segments.Add(new LineSegment(new Point(pt.X + 2.5 * scale, pt.Y + 6 * scale), true));
            pathFigure.Segments.Add(new LineSegment(new Point(pt.X + 2.5 * scale, pt.Y + 13 * scale), true));
            pathFigure.Segments.Add(new LineSegment(new Point(pt.X - 2.5 * scale, pt.Y + 13 * scale), true));
            pathFigure.Segments.Add(new LineSegment(new Point(pt.X - 2.5 * scale, pt.Y + 6 * scale), true));
            pathFigure.Segments.Add(new LineSegment(new Point(pt.X - 6 * scale, pt.Y + 6 * scale), true));
            pathFigure.Segments.Add(new LineSegment(new Point(pt.X, pt.Y), true));
            PathGeometry geometry = new PathGeometry();
            geometry.Figures.Add(pathFigure);
            return geometry;
        }
        /// <summary>
        /// Builds the mirror image of the rise arrow, with its tip at pt and the body extending 13
        /// units upward.
        /// </summary>
        private PathGeometry GetDownPathGeometry(Point pt, double scale)
        {
            PathFigure pathFigure = new PathFigure();
            pathFigure.StartPoint = pt;
            pathFigure.Segments.Add(new LineSegment(new Point(pt.X - 6 * scale, pt.Y - 6 * scale), true));
            pathFigure.Segments.Add(new LineSegment(new Point(pt.X - 2.5 * scale, pt.Y - 6 * scale), true));
            pathFigure.Segments.Add(new LineSegment(new Point(pt.X - 2.5 * scale, pt.Y - 13 * scale), true));
            pathFigure.Segments.Add(new LineSegment(new Point(pt.X + 2.5 * scale, pt.Y - 13 * scale), true));
            pathFigure.Segments.Add(new LineSegment(new Point(pt.X + 2.5 * scale, pt.Y - 6 * scale), true));
            pathFigure.Segments.Add(new LineSegment(new Point(pt.X + 6 * scale, pt.Y - 6 * scale), true));
            pathFigure.Segments.Add(new LineSegment(new Point(pt.X, pt.Y), true));
            PathGeometry geometry = new PathGeometry();
            geometry.Figures.Add(pathFigure);
            return geometry;
        }

        /// <summary>
        /// Fills communityUrl's format placeholders with a variety code and name, plus the image
        /// URL when there is one. Home futures other than the commodity index, the listed option
        /// markets and all other markets each derive the variety differently, and any other market
        /// gets "all" with an empty name.
        /// </summary>
        private async Task<string> GetPostUrlAsync(Privotec.Core.Security security, string communityUrl, string imgUrl)
        {
            string resultUrl;
            string varietyCode, varietyName;

            if (security.Market.IsHomeFutures() && !security.Market.Equals(Privotec.Core.Markets.CommodityIndex))
            {
                varietyCode = security.Code.ToString();
                Code_F code_F = new Code_F(varietyCode);
                // The Chinese variety name comes from the raw contract code, before the code below
                // is reduced to its variety form.
                varietyName = code_F?.GetVarietyChineseName();
                if (!security.Market.IsAvgFutures())
                {
                    varietyCode = MainContractClass.Getinstance().GetQuoteVarietyCode(security.Code.ToString());
                }
                else
                {
                    // For average futures, the first run of letters is taken as the variety; for
                    // instance "IF888" gives "IF". The digit-stripping fallback applies only when
                    // the code has no letters.
                    var collection = Regex.Matches(varietyCode, "[a-zA-Z]+");
                    if (collection.Count > 0)
                    {
                        varietyCode = collection[0].Value;
                    }
                    else
                    {
                        varietyCode = Regex.Replace(varietyCode, "[0-9]", "", RegexOptions.IgnoreCase);
                    }
                }
                // Codes containing these LX suffixes are reduced to their base variety, so "IFLX"
                // becomes "IF".
                if (varietyCode.Contains("ICLX"))
                {
                    varietyCode = "IC";
                }
                else if (varietyCode.Contains("IFLX"))
                {
                    varietyCode = "IF";
                }
                else if (varietyCode.Contains("IHLX"))
                {
                    varietyCode = "IH";
                }
                else if (varietyCode.Contains("TLX"))
                {
                    varietyCode = "T";
                }
                else if (varietyCode.Contains("TFLX"))
                {
                    varietyCode = "TF";
                }
                else if (varietyCode.Contains("TSLX"))
                {
                    varietyCode = "TS";
                }
            }
            else if (security.Market.IsOneOf(Privotec.Core.Markets.DLOption, Privotec.Core.Markets.DLSOption, Privotec.Core.Markets.SHOption, Privotec.Core.Markets.ZZOption, Privotec.Core.Markets.ZZSOption))
            {
                var fullCode = await CodeDBHelper.AsyncGetOptionCodeByKey(security);
                var fullName = CodeDBHelper.GetSecurityName(security.Code.ToString());

                // The variety is taken as the text before the first digit of both the full option
                // code and its name. For example, a code "m2409-C-3000" has its first digit at
                // index 1, giving "m".
                var codeCommonRegix = new Regex(@"\d");
                var codeCommonDigitIndex = codeCommonRegix.Match(fullCode).Index;
                var nameCommonlDigitIndex = codeCommonRegix.Match(fullName).Index;
                var codeCommon = string.Empty;
                var nameCommon = string.Empty;
                // A code with no digit makes Match.Index 0, as does a code that starts with a
                // digit or equals the short code. All of these fall back to "all" with an empty
                // name, and a name without digits likewise yields an empty name.
                if (codeCommonDigitIndex > 0 && nameCommonlDigitIndex >= 0 && fullCode != security.Code.ToString())
                {
                    codeCommon = new string(fullCode.Take(codeCommonDigitIndex).ToArray());
                    nameCommon = new string(fullName.Take(nameCommonlDigitIndex).ToArray());
                }
                else
                {
                    codeCommon = "all";
                }
                varietyCode = codeCommon;
                varietyName = nameCommon;
            }
            else
            {
                varietyCode = "all";
                varietyName = "";
            }

            // With no uploaded image URL, only the two variety arguments are supplied to the
            // format.
            if (string.IsNullOrEmpty(imgUrl))
            {
                resultUrl = string.Format(communityUrl, varietyCode, varietyName);
            }
            else
            {
                resultUrl = string.Format(communityUrl, varietyCode, varietyName, imgUrl);
            }

            return resultUrl;
        }

        /// <summary>
        /// Stores the security, resolves its display code and requests the realtime fields. It then
        /// fills the name, price and change, decides whether sharing is offered, and stamps the
        /// server time and market status. If the reply lacks the security, it logs and returns
        /// before any of this except the code.
        /// </summary>
        public async Task SetScreentShotInfoAsync(Privotec.Core.Security security)
        {
            CurSecurity = security;

            SecurityCode = security.Code.ToString();
            if (security.Market.IsOneOf(Privotec.Core.Markets.DLOption, Privotec.Core.Markets.DLSOption, Privotec.Core.Markets.SHOption, Privotec.Core.Markets.ZZOption, Privotec.Core.Markets.ZZSOption))
            {
                
                // For the listed option markets, the full option code replaces the short code, but
                // only when the lookup returns a non-empty value.
                var fullCode = await CodeDBHelper.AsyncGetOptionCodeByKey(security, true);
                if (!string.IsNullOrEmpty(fullCode))
                {
                    SecurityCode = fullCode;
                }
            }
            Privotec.Core.RealtimeReplyData reply;
            Dictionary<Privotec.Core.Field, object> quoteFields;
            var datas = await DataCenterWrap.RequestRealtimeV2(security, StaticListFields);
            reply = new Privotec.Core.RealtimeReplyData(datas, StaticListFields);
            // The raw reply is reset right after RealtimeReplyData has been built from it, so only
            // the reply's dictionary is used from here on.
            datas.Reset();
            if (reply.data.Count == 0 || !reply.data.ContainsKey(security))
            {
                LogHelper.Quote.LogDebug("截图 DoRequest reply.data.Count == 0" + security.Code.ToString());
                return;
            }

            quoteFields = reply.data[security];
            SecurityName = Privotec.Sdk.ModuleModel.FieldTextConverter.Convert(security, QuoteFields.security_name, quoteFields);
            UpdateInfo(quoteFields, security);
            // Sharing is offered only for home futures, options, foreign exchange and the
            // commodity index, and DIY futures indexes are excluded from those.
            if (CurSecurity.Market.IsHomeFutures() ||
                CurSecurity.Market.IsOption() ||
                CurSecurity.Market.IsForeignExchange() ||
                CurSecurity.Market.IsOneOf(Privotec.Core.Markets.CommodityIndex))
            {
                if (SecurityHelper.IsFuturesDIYIndex(CurSecurity))
                {
                    ShareImageBtn.Visibility = Visibility.Collapsed;
                }
                else
                {
                    ShareImageBtn.Visibility = Visibility.Visible;
                }
            }
            else
            {
                ShareImageBtn.Visibility = Visibility.Collapsed;
            }

            // The time label uses server time with a fixed 24-hour pattern, and the same server
            // time is passed to the trade-time check.
            CurrentTime = DateTimeService.ServerTime.ToString("yyyy/MM/dd HH:mm:ss") + " 北京时间";
            var marketStatus = await TradeTimeServer.IsTradeTime(security, DateTimeService.ServerTime);
            // Only the three statuses shown set text. Any other status leaves
            // MarketOpenCloseStatus at its previous value, which is null on first use.
            switch (marketStatus)
            {
                case MarketStatus.OpenMarket:
                    MarketOpenCloseStatus = "开市";
                    break;
                case MarketStatus.CloseMarket:
                    MarketOpenCloseStatus = "休市";
                    break;
                case MarketStatus.SuspendMarket:
                    MarketOpenCloseStatus = "闭市";
                    break;
            }
        }

        /// <summary>
        /// Renders the grid through a VisualBrush into a bitmap of the grid's actual size. It then
        /// round-trips it through PNG into a frozen BitmapImage and passes that to
        /// SetScreenShotImage, which sets _bitmapSource and the displayed image.
        /// </summary>
        public async Task SetScreenShot(Grid controlGrid)
        {
            Rect bounds = VisualTreeHelper.GetDescendantBounds(controlGrid);
            var Width = bounds.Width + bounds.X;
            var Height = bounds.Height + bounds.Y;
            var composeImage = new RenderTargetBitmap((int)controlGrid.ActualWidth, (int)controlGrid.ActualHeight, 96, 96, PixelFormats.Default);
            var drawingVisual = new DrawingVisual();
            using (DrawingContext dc = drawingVisual.RenderOpen())
            {
                VisualBrush vb = new VisualBrush(controlGrid);
                dc.DrawRectangle(vb, null, new Rect(new Point(bounds.X, bounds.Y), new Size(Width, Height)));
            }
            composeImage.Render(drawingVisual);

            BitmapImage bitmapImage = new BitmapImage();
            using (MemoryStream ms = new MemoryStream())
            {
                CreateImage(composeImage, ImageFormat.PNG, ms);
                ms.Position = 0;
                bitmapImage.BeginInit();
                bitmapImage.StreamSource = ms;
                // OnLoad decodes the whole stream during EndInit, so the BitmapImage stays valid
                // after the MemoryStream is disposed at the end of the using block.
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapImage.EndInit();
                // Freezing makes the bitmap read-only, so it can be drawn during composition and
                // shared across threads.
                bitmapImage.Freeze();
            }
            await SetScreenShotImage(bitmapImage);
        }

        /// <summary>
        /// Encoder choice for CreateImage; any value not listed here falls back to JPEG.
        /// </summary>
        enum ImageFormat
        {
            JPG,
            BMP,
            PNG
        }
    }
}
