/*
 * Static helpers for the line-drawing tool. They cover geometry that stretches lines to the edges
 * of a plot rectangle, intersects lines and measures distances, plus cloud upload, image file
 * input and output, formatting and chart price ranges. The upload path runs from
 * GetResponseDrawlineData through DrawlineHttpCommonRequestAsync to the HttpHelper on
 * DrawLineToolInit.Instance, then through GetResponseJsonData, which returns the data member of a
 * reply whose status_code is 0. Two static fields are shared: _source, a one-entry dictionary sent
 * with every request, and _version, the cached entry-assembly file version that can feed it.
 * Geometry uses screen coordinates, where Y grows downward, so Top is above Bottom.
 */
using Privotec.Core;
using Drawing.Abstraction.DrawLineToolInterface;
using Privotec.DrawLineTool.Util;
using Privotec.DrawLineTool.UI;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Media;

namespace Privotec.DrawLineTool.Util
{
    public static class DrawlineUtil
    {
        /// <summary>
        /// Built on the first request and kept while it holds an entry, so the product name and
        /// version are fixed from then on.
        /// </summary>
        private static System.Collections.Generic.Dictionary<string, string> _source;

        /// <summary>
        /// 如果一条线段是水平的，那么它占横坐标轴的全部
        /// </summary>
        public static void GetSeglineByTwoPoints(Rect plotArea, Point ptStart, Point ptEnd, ref Point ptLeft, ref Point ptRight)
        {
            // Swaps only when ptStart lies right of ptEnd; otherwise the code below works on
            // whatever ptLeft and ptRight values were passed in.
            if (ptStart.X > ptEnd.X)
            {
                ptLeft = ptEnd;
                ptRight = ptStart;
            }

            // Slope magnitude only; the branches below supply the direction. Equal X values divide
            // by zero, which for doubles gives infinity (NaN for identical points) rather than an
            // exception.
            Double absK = Math.Abs((ptLeft.Y - ptRight.Y) / (ptLeft.X - ptRight.X));
            if (ptLeft.Y == ptRight.Y) //水平线
            {
                // A horizontal line keeps its Y and simply spans the full plot width.
                ptLeft.X = plotArea.Left;
                ptRight.X = ptLeft.X + plotArea.Width;
                return;
            }
            // Y grows downward, so here the line falls to the right: the left end moves up-left to
            // whichever of the Left or Top edge it meets first, and the right end moves down-right
            // to Bottom or Right. Example on a 0..100 square with ptLeft (20,30) and ptRight
            // (40,50): absK is 1, cutx 20 ≤ 30 so the left end becomes (0,10); cuty 50 ≤ 60 so the
            // right end becomes (90,100).
            if (ptLeft.Y < ptRight.Y)
            {
                double cutx = absK * (ptLeft.X - plotArea.Left);
                // cutx is how far Y rises when walking back to the Left edge; if that stays within
                // the Top edge the line leaves through Left, otherwise it leaves through Top.
                if (cutx <= (ptLeft.Y - plotArea.Top))
                {
                    ptLeft.X = plotArea.Left;
                    ptLeft.Y = ptLeft.Y - cutx;
                }
                else
                {
                    ptLeft.X = ptLeft.X - (ptLeft.Y - plotArea.Top) / absK;
                    ptLeft.Y = plotArea.Top;
                }
                // Keeps the left end from landing left of the Left edge.
                if (ptLeft.X < plotArea.Left) { ptLeft.X = plotArea.Left; }
                // cuty is the X distance needed to drop to Bottom; if it fits before the Right
                // edge the line exits through Bottom, otherwise through Right at the matching Y.
                double cuty = (plotArea.Bottom - ptRight.Y) / absK;
                if (cuty <= (plotArea.Right - ptRight.X))
                {
                    ptRight.Y = plotArea.Bottom;
                    ptRight.X = ptRight.X + cuty;
                }
                else
                {
                    ptRight.Y = ptRight.Y + (plotArea.Right - ptRight.X) * absK;
                    ptRight.X = plotArea.Right;
                }
            }
            else
            {
                // Rising-to-the-right case, mirroring the branch above: the left end goes
                // down-left to Left or Bottom, and the right end goes up-right to Top or Right.
                double cutx = absK * (ptLeft.X - plotArea.Left);
                if (cutx <= (plotArea.Bottom - ptLeft.Y))
                {
                    ptLeft.X = plotArea.Left;
                    ptLeft.Y = ptLeft.Y + cutx;
                }
                else
                {
                    ptLeft.X = ptLeft.X - (plotArea.Bottom - ptLeft.Y) / absK;
                    ptLeft.Y = plotArea.Bottom;
                }
                if (ptLeft.X < plotArea.Left) { ptLeft.X = plotArea.Left; }
                // Also keeps the left end from going below Bottom.
                if (ptLeft.Y > plotArea.Bottom) { ptLeft.Y = plotArea.Bottom; }

                double cuty = (ptRight.Y - plotArea.Top) / absK;
                if (cuty <= (plotArea.Right - ptRight.X))
                {
                    ptRight.Y = plotArea.Top;
                    ptRight.X = ptRight.X + cuty;
                }
                else
                {
                    ptRight.Y = ptRight.Y - (plotArea.Right - ptRight.X) * absK;
                    ptRight.X = plotArea.Right;
                }
            }
        }

        /// <summary>
        /// Same edge-stretching as GetSeglineByTwoPoints, but the line passes through ptStart with
        /// slope magnitude k. The incoming ptLeft and ptRight only give the direction: they are put
        /// in X order and compared on Y to pick the falling or rising branch, then overwritten.
        /// Example on a 0..100 square, falling branch, k 0.5, ptStart (40,50): cutx 20 ≤ 50 gives
        /// left (0,30); cuty 100 &gt; 60, so right becomes (100,80).
        /// </summary>
        public static void GetSeglineByOnePointAndK(Rect plotArea, double k, Point ptStart, ref Point ptLeft, ref Point ptRight)
        {
            if (ptLeft.X > ptRight.X)
            {
                Point temp = ptLeft;
                ptLeft = ptRight;
                ptRight = temp;
            }
            double cutTmpX1 = plotArea.Left;
            // Horizontal direction: both ends take ptStart's Y and span the full width.
            if (ptLeft.Y == ptRight.Y) //水平线
            {
                ptLeft.X = cutTmpX1;
                ptRight.X = ptLeft.X + plotArea.Width;
                ptLeft.Y = ptStart.Y;
                ptRight.Y = ptStart.Y;
                return;
            }
            if (ptLeft.Y < ptRight.Y)
            {
                //计算左端点
                double cutx = k * (ptStart.X - cutTmpX1);
                if (cutx <= (ptStart.Y - plotArea.Top))
                {
                    ptLeft.X = cutTmpX1;
                    ptLeft.Y = ptStart.Y - cutx;
                }
                else
                {
                    ptLeft.X = ptStart.X - (ptStart.Y - plotArea.Top) / k;
                    ptLeft.Y = plotArea.Top;
                }
                if (ptLeft.X < cutTmpX1) { ptLeft.X = cutTmpX1; }

                //计算右端点
                double cuty = (plotArea.Bottom - ptStart.Y) / k;
                if (cuty <= (plotArea.Right - ptStart.X))
                {
                    ptRight.Y = plotArea.Bottom;
                    ptRight.X = ptStart.X + cuty;
                }
                else
                {
                    ptRight.Y = ptStart.Y + (plotArea.Right - ptStart.X) * k;
                    ptRight.X = plotArea.Right;
                }
            }
            else
            {
                //计算左端点
                double cutx = k * (ptStart.X - cutTmpX1);
                if (cutx <= (plotArea.Bottom - ptStart.Y))
                {
                    ptLeft.X = cutTmpX1;
                    ptLeft.Y = ptStart.Y + cutx;
                }
                else
                {
                    ptLeft.X = ptStart.X - (plotArea.Bottom - ptStart.Y) / k;
                    ptLeft.Y = plotArea.Bottom;
                }
                if (ptLeft.X < cutTmpX1) { ptLeft.X = cutTmpX1; }
                if (ptLeft.Y > plotArea.Bottom) { ptLeft.Y = plotArea.Bottom; }

                //计算右端点
                double cuty = (ptStart.Y - plotArea.Top) / k;
                if (cuty <= (plotArea.Right - ptStart.X))
                {
                    ptRight.Y = plotArea.Top;
                    ptRight.X = ptStart.X + cuty;
                }
                else
                {
                    ptRight.Y = ptStart.Y - (plotArea.Right - ptStart.X) * k;
                    ptRight.X = plotArea.Right;
                }
            }
        }

        /// <summary>
        /// Intersection of the infinite lines p1-p2 and p3-p4. It returns false with a default
        /// Point when the slopes are equal. Two vertical lines are parallel, so they also return
        /// false.
        /// </summary>
        public static bool TryGetTwoLineInteractionPoint(Point p1, Point p2, Point p3, Point p4, out Point interaction)
        {
            // For a vertical line this division gives an infinite or NaN slope. The vertical
            // branches below never use that slope; they evaluate the other line's equation at the
            // vertical X.
            double k1 = (p2.Y - p1.Y) / (p2.X - p1.X);
            double k2 = (p4.Y - p3.Y) / (p4.X - p3.X);
            // k1 == k2 covers parallel lines, including two vertical lines with equal infinite
            // slopes. The X test also catches vertical pairs whose infinities differ in sign.
            if (k1 == k2 || (p1.X == p2.X && p3.X == p4.X))
            {
                interaction = new Point();
                return false;
            }
            double interactionX = 0;
            double interactionY = 0;
            if (p1.X == p2.X) //line1 垂直于X轴
            {
                double c2 = p3.Y - p3.X * k2;
                interactionX = p1.X;
                interactionY = interactionX * k2 + c2;
            }
            else if (p3.X == p4.X)
            {
                double c1 = p1.Y - p1.X * k1;
                interactionX = p3.X;
                interactionY = interactionX * k1 + c1;
            }
            else
            {
                // Both lines are written as y = kx + c and solved for equal y. Example:
                // (0,0)-(1,1) and (0,2)-(1,1) give k1 1, k2 -1, c1 0 and c2 2, so x = (0-2)/(-1-1)
                // = 1 and y = 1.
                double c1 = p1.Y - p1.X * k1;
                double c2 = p3.Y - p3.X * k2;
                interactionX = (c1 - c2) / (k2 - k1);
                interactionY = k1 * interactionX + c1;
            }
            interaction = new Point(interactionX, interactionY);
            return true;
        }

        /// <summary>
        /// Perpendicular distance from point3 to the line through point1 with slope k. point2 is
        /// only compared with point1 to detect a vertical line, in which case the X gap is
        /// returned. Example: k 1, point1 (0,0), point3 (1,0): b is 0, so the result is |1 - 0 + 0|
        /// / √2 ≈ 0.707.
        /// </summary>
        public static double GetMinDistance(double k, Point point1, Point point2, Point point3)
        {
            if (point1.X == point2.X)
            {
                return Math.Abs(point3.X - point1.X);
            }
            else
            {
                //y=kx+b  求得b
                var b = point1.Y - k * point1.X;
                //根据点与线的距离  求得与直线的最小距离
                return Math.Abs(k * point3.X - point3.Y + b) / Math.Sqrt(k * k + 1);
            }
        }

        /// <summary>
        /// 线段与圆的交点
        /// </summary>
        public static Point GetCircleLineCrossPoint(Point p0, Point p1, Point p2)
        {
            // The circle is centred at p0 with radius |p0p1|. The result is the point on it along
            // the unit direction from p0 toward p2, or the opposite direction when p1 is not left
            // of p0. Example: p0 (0,0), p1 (-3,4) gives radius 5; p2 (6,8) gives unit vector
            // (0.6,0.8); p1.X < p0.X, so the result is (3,4).
            double dX = p2.X - p0.X;
            double dY = p2.Y - p0.Y;
            double dist = Math.Sqrt(dX * dX + dY * dY);
            double lineDist = Math.Sqrt((p1.X - p0.X)*(p1.X - p0.X) + (p1.Y - p0.Y)*(p1.Y - p0.Y));
            Point vector = new Point(dX / dist, dY / dist);
            if (p1.X < p0.X)
            {
                return new Point { X = p0.X + vector.X * lineDist, Y = p0.Y + vector.Y * lineDist }; 
            }
            else
            {
                return new Point { X = p0.X - vector.X * lineDist, Y = p0.Y - vector.Y * lineDist };
            }
        }
        /// <summary>
        /// Checks run in this order and the first match wins. It returns 1 when IsHomeFutures,
        /// IsHongKongFutures or IsForeignExchange matches, 2 for IsOption, 3 for the A-share or
        /// B-share checks, and 4 otherwise.
        /// </summary>
        public static int GetMarketType(Security security)
        {
            if (MarketHelper.IsHomeFutures(security.Market)
                || MarketHelper.IsHongKongFutures(security.Market)
                || MarketHelper.IsForeignExchange(security.Market))
            {
                return 1;
            }
            if (MarketHelper.IsOption(security.Market))
            {
                return 2;
            }
            if (MarketHelper.IsOneOfShanghaiShenzhenStockA(security.Market)
                || MarketHelper.IsOneOfStockB(security.Market))
            {
                return 3;
            }
            return 4; //其他证券品种类型
        }

        /// <summary>
        /// Returns the helper's reply, or an empty string when no HttpHelper is registered or the
        /// reply is null or empty; exceptions from the helper reach the caller.
        /// </summary>
        public static async Task<string> DrawlineHttpCommonRequestAsync(IDrawLineHttpHelper.HttpMethod method, string urlKey, string contentType, string data, string parameters)
        {
            try
            {
                if (DrawLineToolInit.Instance.HttpHelper != null)
                {
                    // On first use this takes the configured Version, or the entry assembly's file
                    // version when that is empty, and joins it to ProductName with an underscore.
                    if (_source == null || _source.Count == 0)
                    {
                        var version = DrawLineToolInit.Instance.Version;
                        if (string.IsNullOrEmpty(DrawLineToolInit.Instance.Version))
                        {
                            version = GetExeVersion();
                        }
                        _source = new System.Collections.Generic.Dictionary<string, string>();
                        _source.Add("source", DrawLineToolInit.Instance.ProductName + "_" + version);
                    }
                    var result = string.Empty;
                    // ConfigureAwait(false) lets the rest of this method, and of awaiting helpers
                    // such as GetResponseDrawlineData, resume off the caller's context, so that
                    // code must not touch UI objects.
                    result = await DrawLineToolInit.Instance.HttpHelper.DrawlineHttpCommonRequestAsync(method, urlKey, contentType, 4000, data, _source, parameters).ConfigureAwait(false);
                    if (!string.IsNullOrEmpty(result))
                    {
                        return result;
                    }
                }
                return string.Empty;
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// Cache for GetExeVersion; an empty string means the version has not been read yet.
        /// </summary>
        public static string _version = string.Empty;
        public static string GetExeVersion()
        {
            if (_version.Length == 0)
            {
                _version = System.Diagnostics.FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location).FileVersion;
            }
            return _version;
        }
        /// <summary>
        /// Parses the reply as a JSON object. A status_code of 0 logs successMSG through
        /// LogWhenInnerUser and returns the data token. Any other or missing code logs errorCodeMSG
        /// with the code and returns null, as does empty input. Text that is not a JSON object
        /// makes JObject.Parse throw to the caller.
        /// </summary>
        public static JToken GetResponseJsonData(string respones, string successMSG, string errorCodeMSG)
        {
            if (!string.IsNullOrEmpty(respones))
            {
                JObject json = JObject.Parse(respones);
                JToken ctrl = json["status_code"];
                if (ctrl != null && (int)ctrl == 0)    //因为返回的不一定是jobject 只有当data为结果时候才能直接用JObject
                {
                    LogHelper.Quote.LogWhenInnerUser(successMSG);
                    return json["data"];
                }
                else
                {
                    LogHelper.Quote.LogError(string.Format("{0}，code={1}", errorCodeMSG, ctrl));
                }
            }
            return null;
        }

        /// <summary>
        /// MIME strings passed as the contentType argument of DrawlineHttpCommonRequestAsync.
        /// </summary>
        public class HttpContentType
        {
            public const string URLENCODED = "application/x-www-form-urlencoded";
            public const string FORMDATA = "multipart/form-data";
            public const string JSON = "application/json";
            public const string TEXT = "text/xml";
        }
        /// <summary>
        /// Sends new lines by POST or modified lines by PUT, each to a URL named by key, and maps
        /// the reply's data array to line_id → version. Any other OperationType sends nothing and
        /// yields an empty dictionary, as does an empty or non-zero reply.
        /// </summary>
        public static async Task<Dictionary<long, string>> GetResponseDrawlineData(string data, OperationType type)
        {
            JToken result = null;
            switch (type)
            {
                case OperationType.New:
                    LogHelper.Quote.LogWhenInnerUser("Upload new drawline, data=" + data);
                    string response = await DrawlineHttpCommonRequestAsync(IDrawLineHttpHelper.HttpMethod.POST, "UploadDrawLineToCloudUrl", HttpContentType.JSON, data, string.Empty);
                    result = GetResponseJsonData(response, "Upload New Lines Successed!", "Upload New Lines to cloud error");
                    break;
                case OperationType.Modify:
                    LogHelper.Quote.LogWhenInnerUser("Upload modified drawline data =" + data + "!");
                    string updateResponse = await DrawlineHttpCommonRequestAsync(IDrawLineHttpHelper.HttpMethod.PUT, "UploadModifiedLineToCloudUrl", HttpContentType.JSON, data, string.Empty);
                    result = GetResponseJsonData(updateResponse, "Upload modified drawline Successed!", "update cloud drawline error");
                    break;
            }
            if (result != null)
            {
                Dictionary<long, string> dict = new Dictionary<long, string>();
                // data must convert to an array. Items lacking line_id or version are skipped, and
                // a repeated line_id makes Dictionary.Add throw.
                foreach (var item in result.Value<JArray>())
                {
                    var line_id = item["line_id"];
                    var version = item["version"];
                    if (line_id != null && version != null)
                    {
                        dict.Add((long)line_id, version.ToString());
                    }
                }
                return dict;
            }
            else
            {
                return new Dictionary<long, string>();
            }
        }

        /// <summary>
        /// Fetches url as bytes and writes them to fileFullName, replacing any existing file
        /// (FileMode.Create). Returns true only when the bytes were written. A missing helper, a
        /// null buffer or any exception gives false; exceptions are also logged and reported
        /// through UploadException.
        /// </summary>
        public static async Task<bool> DownloadImageAsync(string url, string fileFullName)
        {
            try
            {
                if (DrawLineToolInit.Instance.HttpHelper != null)
                {
                    byte[] buffer = await DrawLineToolInit.Instance.HttpHelper?.HttpGetByteArrayAsync(url, 4000);
                    if (buffer == null)
                    {
                        LogHelper.Quote.LogError("Plan Image:" + url + " Download failed");
                        return false;
                    }
                    using (System.IO.FileStream fs = new System.IO.FileStream(fileFullName, System.IO.FileMode.Create))
                    {
                        fs.Write(buffer, 0, buffer.Length);
                    }
                    return true;
                }
                return false;
            }
            catch (Exception e)
            {
                LogHelper.Quote.LogError("Plan Image:" + url + " Download failed, exception:" + e.ToString());
                DrawLineToolInit.Instance.UploadException("画线", "Drawline.DownloadFile", e,"");
                return false;
            }

        }

        public static BitmapImage GetBitmapImageFromFile(string path)
        {
            try
            {
                // A missing file returns this empty, uninitialised BitmapImage rather than null;
                // null comes back only after an exception.
                BitmapImage bitmapImage = new BitmapImage();
                if (File.Exists(path))
                {
                    using (FileStream fs = new FileStream(path, FileMode.Open))
                    {
                        bitmapImage.BeginInit();
                        bitmapImage.StreamSource = fs;
                        // OnLoad decodes the whole image during EndInit, which is why the file
                        // stream can be disposed right after; Freeze makes the image usable from
                        // other threads.
                        bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                        bitmapImage.EndInit();
                        bitmapImage.Freeze();
                    }
                }
                return bitmapImage;
            }
            catch (Exception e)
            {

                LogHelper.Quote.LogError("Get BitmapImage from file error:" + e.ToString());
                DrawLineToolInit.Instance.UploadException("画线", "分享", e,"");
                return null;
            }
        }
        /// <summary>
        /// judge the string is num
        /// </summary>
        public static bool isNumberic(string str)
        {
            // Null or empty is false; otherwise every char must pass char.IsDigit. That also
            // accepts non-ASCII decimal digits but rejects signs and decimal points, so "-1" and
            // "1.5" are false.
            if (string.IsNullOrEmpty(str))
                return false;
            foreach (char c in str)
            {
                if (!char.IsDigit(c))
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// 画线类型
        /// </summary>
        public static DashStyle GetDashStyle(int drawLineType)
        {

            // 0 and any unknown value return null, meaning a solid pen. Dash lengths are multiples
            // of pen thickness, so 1 gives dashes and gaps of 3 and 2 gives 1.5.
            if (drawLineType.Equals(0))// 实线
            {
                return null;
            }

            if (drawLineType.Equals(1))
            {
                return new DashStyle(new double[] { 3 }, 1); //虚线
            }

            if (drawLineType.Equals(2))
            {
                return new DashStyle(new double[] { 1.5 }, 1.5); //点线
            }

            return null;
        }

        public static string ConvertToDateTime(long timestamp, string fomart)
        {
            // Treats timestamp as milliseconds since the Unix epoch, shifts the epoch by the local
            // UTC offset in effect now, then formats with fomart. Example: in a zone eight hours
            // ahead of UTC, 3,600,000 shows the epoch plus nine hours.
            string timeStr = TimeZoneInfo.Local.Id;
            DateTime dt_1970 = new DateTime(1970, 1, 1);
            long time_lag = TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).Ticks;
            DateTime dt_1970_local = TimeZoneInfo.ConvertTime(new DateTime(dt_1970.Ticks + time_lag), TimeZoneInfo.FindSystemTimeZoneById(timeStr));
            return dt_1970_local.AddMilliseconds(timestamp).ToString(fomart);
        }

        public static Window GetOwnerWindow(DependencyObject control)
        {
            // Starts at the parent, so a Window passed in is not returned itself. It climbs the
            // visual tree until it finds a Window or reaches the root, giving null when no Window
            // is above.
            DependencyObject current = VisualTreeHelper.GetParent(control);
            while (current != null && (current as Window) == null)
            {
                current = VisualTreeHelper.GetParent(current);
            }
            return current as Window;
        }
        public static BitmapImage ScreenShot(string folderPath, string fileName, Grid chartGrid)
        {
            BitmapImage bitmapImage = new BitmapImage();
            try
            {
                // Size is truncated to whole pixels at 96 DPI. The grid is drawn through a
                // VisualBrush over the F1 theme brush, so transparent areas get that background.
                RenderTargetBitmap bmp = new RenderTargetBitmap((int)chartGrid.ActualWidth, (int)chartGrid.ActualHeight, 96, 96, System.Windows.Media.PixelFormats.Default);
                DrawingVisual dv = new DrawingVisual();
                using (DrawingContext dc = dv.RenderOpen())
                {
                    dc.DrawRectangle(Theme.Brushes[BrushKeys.F1], null, new Rect(new Point(0, 0), new Size(chartGrid.ActualWidth, chartGrid.ActualHeight)));
                    VisualBrush b = new VisualBrush(chartGrid);
                    dc.DrawRectangle(b, null, new Rect(new Point(0, 0), new Size(chartGrid.ActualWidth, chartGrid.ActualHeight)));
                }
                bmp.Render(dv);
                // The PNG goes to memory first to build the returned image; OnLoad lets the memory
                // stream be disposed after EndInit.
                BitmapEncoder encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(bmp));
                using (MemoryStream ms = new MemoryStream())
                {
                    encoder.Save(ms);
                    bitmapImage.BeginInit();
                    bitmapImage.StreamSource = ms;
                    bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                    bitmapImage.EndInit();
                    bitmapImage.Freeze();
                }
                // A BitmapEncoder can be saved only once, so a fresh encoder is built for the file
                // copy.
                encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(bmp));
                var outFilePath = System.IO.Path.Combine(folderPath, fileName);
                // An existing file is overwritten; otherwise the folder is created when needed
                // before writing.
                if (System.IO.File.Exists(outFilePath))
                {
                    using (System.IO.FileStream fs = new System.IO.FileStream(outFilePath, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite, System.IO.FileShare.None))
                    {
                        encoder.Save(fs);
                    }
                }
                else
                {
                    if (!Directory.Exists(folderPath))
                    {
                        Directory.CreateDirectory(folderPath);
                    }
                    using (System.IO.FileStream fs = new System.IO.FileStream(outFilePath, System.IO.FileMode.Create))
                    {
                        encoder.Save(fs);
                    }
                }
                return bitmapImage;
            }
            catch
            {
                // Any failure is swallowed, and the image built so far, possibly uninitialised, is
                // returned.
                return bitmapImage;
            }
        }

        public static void GetPriceRange(DrawLineChartFunction func, out double highPrice, out double lowPrice)
        {
            // Reads the visible top and bottom price from the source that matches the chart. A sub
            // chart uses the indicator axis at pixel rows 0 and Bottom, a candle chart uses the
            // candle max/min, and otherwise the trend Y axis at ratios 1 and 0 is used.
            if (func.IsDeputyChart)
            {
                highPrice = func.DataProvider.IndicatorCollection.GetYValueByMouseY(0);
                lowPrice = func.DataProvider.IndicatorCollection.GetYValueByMouseY(func.PlotAreaData().GetPlotArea().Bottom);
            }
            else if (func.IsCandle())
            {
                highPrice = func.DataProvider.CandleDataCollection.maxPrice;
                lowPrice = func.DataProvider.CandleDataCollection.minPrice;
            }
            else
            {
                highPrice = func.DataProvider.TrendDataCollection.GetYAxis().ConvertRatioToPrice(1);
                lowPrice = func.DataProvider.TrendDataCollection.GetYAxis().ConvertRatioToPrice(0); //低点
            }
            // Widens the range far past the visible one: high gains 100 spans and low is replaced
            // by -10 spans. Example: 12 and 10 give space 2, high 212 and low -20.
            var space = highPrice - lowPrice;
            highPrice = highPrice + space * 100; //高度留部分余量，因为画线区域可以超过这个部分隐藏掉这个余量
            lowPrice = -space * 10;
        }

        public static bool IsLineCrossPlotArea(Rect plotArea, Point ptLeft, Point ptRight)
        {
            // Only X extents are compared and Y is ignored. The segment counts as outside when it
            // ends at or left of Left, or starts at or right of Right. Example: with Left 0 and
            // Right 100, X values -20 and 0 give false, because touching the edge does not count.
            if (ptLeft.X < ptRight.X) //左到右
            {
                if (ptRight.X <= plotArea.Left || ptLeft.X >= plotArea.Right)
                {
                    return false;
                }
            }
            else  //右到左
            {
                if (ptLeft.X <= plotArea.Left || ptRight.X >= plotArea.Right)
                {
                    return false;
                }
            }
            return true;
        }

        public static bool IsRectCrossPlotArea(Rect plotArea, Rect rect)
        {
            return plotArea.IntersectsWith(rect);
        }
        /// <summary>
        /// Snaps price to a multiple of priceStep in decimal. A zero step or an exact multiple
        /// returns the price unchanged; a sell (isBuy false) takes the multiple below and a buy the
        /// one above. Example: 10.37 with step 0.05 gives 207 steps, so 10.35 to sell and 10.40 to
        /// buy.
        /// </summary>
        public static decimal GetNearestPrice(double price, double priceStep, bool isBuy)
        {
            var curPriceDec = Flight.Base.Extension.ToDecimal(price);
            var stepDec = Flight.Base.Extension.ToDecimal(priceStep);
            if (stepDec == 0)
            {
                return curPriceDec;
            }

            if (curPriceDec % stepDec == 0)
            {
                return curPriceDec;
            }
            // The step count comes from the double quotient cast to int, which truncates toward
            // zero.
            int bs = (int)(price / priceStep);
            decimal result = stepDec * bs;
            if (!isBuy)
            {
                return result;
            }
            else
            {
                return result + stepDec;
            }
        }
    }
}
