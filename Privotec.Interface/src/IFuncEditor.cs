using System.Data;
using Privotec.Core;

namespace Privotec.Interface
{
    public interface IFuncEditor
    {
        /// <summary>
        /// 检测按钮是否被点击过
        /// </summary>
        bool IsBtnClick { get; set; }

        /// <summary>
        /// 更新编辑器测试状态
        /// </summary>
        /// <param name="data_table">输出值</param>
        void UpdateTestState(DataTable data_table);

        /// <summary>
        /// 处理plot后的结果
        /// </summary>
        /// <param name="isSuccess">是否成功</param>
        /// <param name="errMessage">错误信息</param>
        void HandlePlotResult(bool isSuccess, string errMessage, int errorLineNumber);
    }
}
