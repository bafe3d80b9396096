using System.Collections.Generic;
using Privotec.Core;

namespace Privotec.Interface
{
    /// <summary>
    /// Holds editor state for testing a formula.
    /// </summary>
    public interface IFormulaGettable
    {
        /// <summary>
        /// 是否测试模式
        /// </summary>
        bool IsTestMode { get; set; }

        /// <summary>
        /// 是否加载源代码
        /// </summary>
        bool IsLoadedSourceCode { get; set; }

        /// <summary>
        /// 当前编辑器
        /// </summary>
        IFuncEditor CurFuncEditor { get; set; }

        /// <summary>
        /// 当前的代码；判断指标是否已修改
        /// </summary>
        string CurrentSourceCode { get; set; }

        /// <summary>
        /// 编辑器中的代码；判断指标是否已修改
        /// </summary>
        string EditorSourceCode { get; set; }

        /// <summary>
        /// 用来设置普通用法的检测
        /// </summary>
        string Params { get; set; }

        /// <summary>
        /// 副Y轴参数同主图类同普通用法参数
        /// </summary>
        string ExtraYAxisParams { get; set; }

        /// <summary>
        /// 用来设置检测指标名
        /// </summary>
        string TestModeIndicatorName { get; set; }

        /// <summary>
        ///  用来检测指标的线条样式设置
        /// </summary>
        string LineStyleStr { get; set; }

        /// <summary>
        /// 指标数据对应的线条状态信息
        /// </summary>
         Dictionary<string, LineInfo> IndicatorLineInfos { get; set; }

        /// <summary>
        ///  获取编辑过的指标解析成功或失败
        /// </summary>
        bool GetIndicatorParseResult();
    }
}
