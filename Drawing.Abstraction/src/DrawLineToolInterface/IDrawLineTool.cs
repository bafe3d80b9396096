using Privotec.Core;
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Drawing.Abstraction.DrawLineToolInterface
{
    /// <summary>
    /// Everything the host passes to the draw-line tool: the user, the theme, services and
    /// callbacks.
    /// </summary>
    public interface IDrawLineTool
    {
        /// <summary>
        /// 接口初始化，获取当前登录用户ID
        /// </summary>
        string UserName { get; set; }

        /// <summary>
        /// 涨颜色id，用于线段默认颜色
        /// </summary>
        string RiseBrushKey { get; set; }

        /// <summary>
        /// 跌颜色id，用于线段默认颜色
        /// </summary>
        string FallBrushKey { get; set; }

        /// <summary>
        /// 判断是否是暗黑主题
        /// </summary>
        bool IsDarkThemeColor { get; set; }

        /// <summary>
        /// 返回行情程序传来的日志类
        /// </summary>
        ILogger Logger { get; }

        /// <summary>
        /// 返回行情程序传来的命令报送类
        /// </summary>
        ICbasController CbasController { get; }

        /// <summary>
        /// 目前需要实现3个接口：获取合约交易乘数，获取合约最小跳动价位, 获取合约的交易时间段
        /// </summary>
        ITradeDataProvider TradeDataProvider { get; }

        /// <summary>
        /// Plan-sharing services from the host.
        /// </summary>
        IDrawLinePlanShare DrawLinePlanShare { get; }

        /// <summary>
        /// http请求统一接口
        /// </summary>
        IDrawLineHttpHelper DrawLineHttpHelper { get; }

        /// <summary>
        /// 获取当前时间
        /// </summary>
        /// <returns></returns>
        DateTime GetCurrentTime();

        /// <summary>
        /// 获取跨周期显示状态：显示为true，隐藏taskfalse，用于显示跨周期线段
        /// </summary>
        /// <param name="periodID"></param>
        /// <returns></returns>
        bool GetCrossPeriodLineVisible(int periodID);

        /// <summary>
        /// 获取K线是否翻转：翻转是需要y轴低位往高位摆放，顺序对调一下
        /// </summary>
        /// <returns></returns>
        bool GetKLineAxisOverTurn();


        /// <summary>
        /// 获取cookie信息
        /// </summary>
        /// <returns></returns>
        System.Threading.Tasks.Task<string> GetCookie();

        /// <summary>
        /// 获取输入字符的首字母
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        string GetFirstPinYinSpell(string text);

        /// <summary>
        /// tip提示，Line和自由文本Text文字过长时需要用到提示
        /// </summary>
        /// <param name="tipMessage"></param>
        void ShowTipOnMainWindow(string tipMessage);

        /// <summary>
        /// 鼠标移动时增加tip显示
        /// </summary>
        /// <param name="tipMessage"></param>
        /// <param name="uIElement"></param>
        /// <param name="placementMode"></param>
        void ShowTipOnElement(string tipMessage, UIElement uIElement, PlacementMode placementMode);

        /// <summary>
        /// 打开行情程序的通知框，底部按钮选择确定或者取消都返回true,false
        /// </summary>
        /// <param name="content"></param>
        /// <param name="okContent"></param>
        /// <param name="cancelContent"></param>
        /// <param name="ownerWindow"></param>
        /// <returns></returns>
        bool ShowNotifyBox(string content, string okContent, string cancelContent, Window ownerWindow);

        /// <summary>
        /// 上传错误日志接口
        /// </summary>
        /// <param name="bussiness"></param>
        /// <param name="subname"></param>
        /// <param name="exception"></param>
        /// <param name="logMessage"></param>
        void UploadErrorInfo(string bussiness, string subname, Exception exception, string logMessage);

        /// <summary>
        /// 切换主题触发
        /// </summary>
        Action NewThemeColorChangedHandler { get; set; }

        /// <summary>
        /// 画线工具监听行情中的快捷键
        /// </summary>
        PreviewKeyDown PreviewKeyDownHandler { get; set; }

        /// <summary>
        /// 画线工具推送的数据上行到行情
        /// </summary>
        DrawLineDataPush DrawlineDataPushHandler { get; set; }


        /// <summary>
        /// The tool sets this to receive the host's key presses before they are otherwise handled.
        /// </summary>
        delegate void PreviewKeyDown(object sender, KeyEventArgs e);

        /// <summary>
        /// PushDrawLineData 绘图推送的数据不经过本地处理分发，直接由行情推送到App界面
        /// </summary>
        /// <param name="pushData">推送数据</param>
        delegate void DrawLineDataPush(string pushData);

    }
}
