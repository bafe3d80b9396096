/*
 * Result carrier for operations: ErrorNo 0 means success, and any other value makes IsError true,
 * with ErrorMsg describing the error. The generic form adds a typed Data that hides the base
 * object Data, so the two hold separate values.
 */
namespace Privotec.DrawLineTool.Model
{
    public class ResultInfo<T> : ResultInfo
    {
        public ResultInfo()
            : this(0, string.Empty, default(T))
        { }
        public ResultInfo(int errorNo, string errorMsg, T data = default(T)) : base(errorNo, errorMsg)
        {
            Data = data;
        }

        public T Data { get; set; }
    }

    public class ResultInfo
    {
        public ResultInfo()
            : this(0, string.Empty)
        { }

        public ResultInfo(int errorNo, string errorMsg)
        {
            ErrorNo = errorNo;
            ErrorMsg = errorMsg;
        }

        /// <summary>
        /// 0正常 其他异常
        /// </summary>
        public int ErrorNo { get; set; }

        public string ErrorMsg { get; set; }

        public object Data { get; set; }

        public bool IsError => ErrorNo != 0;
    }

}
