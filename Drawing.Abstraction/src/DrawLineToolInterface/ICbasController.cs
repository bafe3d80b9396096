using System.Windows.Input;

namespace Drawing.Abstraction.DrawLineToolInterface
{
   /// <summary>
   /// Bridges draw-line actions and statuses to the host command system. Each action array carries
   /// the command name and the component name.
   /// </summary>
   public interface ICbasController
    {
        /// <summary>
        /// cbas的注册命令接口
        /// </summary>
        /// <param name="actionPage">命令的触发页面</param>
        /// <param name="keyEventArgs">键盘按键信息</param>
        /// <param name="mouseType">鼠标点击信息</param>
        /// <param name="action">命令名称和发送此命令的组件的名称</param>
       void SendActionHandler(ActionPage actionPage, KeyEventArgs keyEventArgs, MouseType mouseType, string[] action);

        /// <summary>
        /// 相应cbas的状态
        /// </summary>
        /// <param name="action">命令名称和执行此命令的组件的名称</param>
        void SendStatusHandler(ActionPage actionPage, string[] action);

        /// <summary>
        /// 响应cbas的数据回调
        /// </summary>
        /// <param name="action">命令名称和执行此命令的组件的名称</param>
        void SendShowHandler(ActionPage actionPage, string[] action);

        /// <summary>
        /// 页面枚举类, 界面内为tab页面内的画线工具，全局是包含所有界面的画线工具，主要是用于从底层到上层的cbas动作相对应
        /// </summary>
        enum ActionPage{
            InPage,
            Global,
            KDataWindow = InPage,
            Common = Global
        }

        /// <summary>
        /// 鼠标点击类型枚举, 右键为打开画线工具，双键用于自由文本， 需要传递给cbas来判断
        /// </summary>
        enum MouseType{
            LeftClick,
            RightClick,
            DoubleClick,
            None,
            EnterKey,
            Click = LeftClick
        }
    }
}
