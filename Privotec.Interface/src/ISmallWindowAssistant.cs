using System.Windows;
using System.Windows.Controls;

namespace Privotec.Interface
{
    /// <summary>
    /// 设置小窗显示是否可用
    /// </summary>
    public interface ISmallWindowAssistant
    {
        /// <summary>
        /// 添加内容元素
        /// </summary>
        /// <param name="uIElement"></param>
        void AddChild( UIElement uIElement );
        /// <summary>
        /// 刷新 当前品种序号，名称，最新价等内容
        /// </summary>
        void RefreshTotalCount();
    }
}
