/*
 * Lets functions register with a chart, exposes the main function list, and looks one up by
 * component type.
 */
using System.Collections.Generic;
using System.Windows;
using Privotec.Core;

namespace Privotec.Interface
{
    /// <summary>
    /// 有功能注册的接口
    /// </summary>
    public interface IChartRegisterable
    {
        void RegisterFunction(IChartFunction value);

        List<IChartFunction> MainFuncList { get; set; }

        IChartFunction GetChartFunction(ComponentType type);
    }
}
