using ProtoBuf;

namespace Flight.Base
{
    /// <summary>
    /// Call result that carries typed data. ErrorNo 0 means success. Crosses processes as the
    /// answer or event argument of a data-process service, with its code, message and data.
    /// </summary>
    [ProtoContract]
    public class ResultInfo<T> : ResultInfo
    {
        [ProtoMember(1)] private int SentErrorNo { get => ErrorNo; set => ErrorNo = value; }

        [ProtoMember(2)] private string SentErrorMsg { get => ErrorMsg; set => ErrorMsg = value; }

        private T m_rData;

        public ResultInfo()
            : this(0, string.Empty)
        {
        }

        /// <summary>
        /// Data defaults to default(T), so it is null for reference types and zero for numbers.
        /// </summary>
        public ResultInfo(int errorNo, string errorMsg, T data=default(T))
            : base(errorNo, errorMsg)
        {
            this.Data = data;
        }

        /// <summary>
        /// This hides the base object Data. Code that holds the value as a plain ResultInfo reads
        /// the base field instead, which this class never sets.
        /// </summary>
        [ProtoMember(3)]
        public T Data
        {
            get { return m_rData; }
            set { m_rData = value; }
        }

        public static ResultInfo<T> Success(T data, string message) => new ResultInfo<T>(SuccessNo, message, data);

        public static ResultInfo<T> Fail(int code, string message, T data) => new ResultInfo<T>(code, message, data);
    }

    [ProtoContract]
    public class ResultInfo
    {
        /// <summary>
        /// The ErrorNo of a successful call.
        /// </summary>
        public const int SuccessNo = 0;

        private int m_iErrorNo;
        private string m_strErrorMsg;
        private object m_oData;

        public ResultInfo()
        :this(0,string.Empty)
        {
        }

        public ResultInfo(int errorNo, string errorMsg)
        {
            this.ErrorNo = errorNo;

            this.ErrorMsg = errorMsg;
        }

        [ProtoMember(1)]
        public int ErrorNo
        {
            get { return m_iErrorNo; }
            set { m_iErrorNo = value; }
        }

        [ProtoMember(2)]
        public string ErrorMsg
        {
            get { return m_strErrorMsg; }
            set { m_strErrorMsg = value; }
        }

        /// <summary>
        /// ErrorMsg under the name some callers set it by.
        /// </summary>
        public string ErrorInfo
        {
            get { return ErrorMsg; }
            set { ErrorMsg = value; }
        }

        public object Data
        {
            get { return m_oData; }
            set { m_oData = value; }
        }

        /// <summary>
        /// Any non-zero code, negative as well as positive, counts as an error.
        /// </summary>
        public bool IsError
        {
            get { return (ErrorNo != 0); }
        }

        /// <summary>
        /// ErrorNo and ErrorMsg under the names Product.Data's condition service reads them by.
        /// </summary>
        public int Code => ErrorNo;

        public string Message => ErrorMsg;

        public static ResultInfo Success(string message) => new ResultInfo(SuccessNo, message);

        public static ResultInfo Success(int code, string message) => new ResultInfo(code, message);

        public static ResultInfo Fail(int code, string message) => new ResultInfo(code, message);
    }
}
