/*
 * Configures a simple indicator selector for one component type through a single call.
 */
using System.Windows;
using System.Windows.Controls;
using Privotec.Core;

namespace Privotec.Interface
{
    /// <summary>
    /// 简易指标选择器接口
    /// </summary>
    public interface IIndicatorSelectorSimpleSetting
    {
        void SetSimpleSelector(ComponentType type);
    }
}
