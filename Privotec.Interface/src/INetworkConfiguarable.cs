using System.Windows;

namespace Privotec.Interface
{
    /// <summary>
    /// 定义自定义网络选项的接口
    /// </summary>
    public interface INetworkConfiguarable
    {
        
        /// <summary>
        /// 点击“确定”时发生
        /// </summary>
        event RoutedEventHandler Ok;
        
        /// <summary>
        /// 点击“取消”时发生
        /// </summary>
        event RoutedEventHandler Cancel;

        /// <summary>
        /// 当前选项显示在哪个元素上（一般为一个按钮或选项集合（按钮）
        /// </summary>
        FrameworkElement Owner { get; set; }

        /// <summary>
        /// Tip configuration shown together with these network options.
        /// </summary>
        ITipConfigurarable TipConfigurarable { get; set; }
    }

   
}
