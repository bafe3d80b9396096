using ProtoBuf;

namespace Flight.Base
{
    /// <summary>
    /// 新建条件单数据模型
    /// </summary>
    [ProtoContract]
    public class CondiCreateReq
    {
        /// <summary>
        /// Always "create" for this request.
        /// </summary>
        [ProtoMember(1)]
        /// <summary>
        /// 固定:create
        /// </summary>
        public string action { get; set; }

        [ProtoMember(2)]
        /// <summary>
        /// 资金账号
        /// </summary>
        public string investor_id { get; set; }

        [ProtoMember(3)]
        /// <summary>
        /// 合约
        /// </summary>
        public string instrument_id { get; set; }

        /// <summary>
        /// Integer codes whose meanings come from the server protocol. Create and modify share
        /// them.
        /// </summary>
        [ProtoMember(4)]
        /// <summary>
        /// 条件下单类型
        /// </summary>
        public int order_price_type { get; set; }

        [ProtoMember(5)]
        /// <summary>
        /// 买卖方向
        /// </summary>
        public int direction { get; set; }

        [ProtoMember(6)]
        /// <summary>
        /// 开平标志
        /// </summary>
        public string comb_offset_flag { get; set; }

        [ProtoMember(7)]
        /// <summary>
        /// 触发价
        /// </summary>
        public double limit_price { get; set; }

        [ProtoMember(8)]
        /// <summary>
        /// 委托量
        /// </summary>
        public int volume_total_original { get; set; }

        [ProtoMember(9)]
        /// <summary>
        /// 交易所代码
        /// </summary>
        public string exchange_id { get; set; }

        /// <summary>
        /// Only "n" (greater than) or "l" (less than) are sent. They are mapped from "&gt;" and
        /// "&lt;" when converting.
        /// </summary>
        [ProtoMember(10)]
        /// <summary>
        /// 条件类型（n: 大于(感叹号+大于号), l: 小于）做转换时需要使用 ">"，或者 "<" 代替
        /// </summary>
        public string condition { get; set; }

        /// <summary>
        /// 5 means valid for the day and 6 means permanent.
        /// </summary>
        [ProtoMember(11)]
        /// <summary>
        /// 有效期类型：5和6表示当日有效和永久有效
        /// </summary>
        public int valid_period_count { get; set; }

        /// <summary>
        /// 1 is a conditional order, 2 is stop loss/take profit, and 3 is a trigger order. When
        /// both price condition and order price type are empty, the type must be 3.
        /// </summary>
        [ProtoMember(12)]
        /// <summary>
        /// 条件单类型：1、条件单；2、止损/止盈单；3、触发单；4、备用4;注意：当价格条件和订单价格类型同时空时条件类型必定为3-触发单
        /// </summary>
        public int condition_type { get; set; }

        [ProtoMember(13)]
        /// <summary>
        /// 初始涨跌标志：1、立即下单；2、非立即下单
        /// </summary>
        public int init_flag { get; set; }

        [ProtoMember(14)]
        /// <summary>
        /// 登录数据
        /// </summary>
        public CondiLoginReq login_data { get; set; }

        [ProtoMember(15)]
        /// <summary>
        /// 券商连接ID
        /// </summary>
        public string qsid { get; set; }

        [ProtoMember(16)]
        /// <summary>
        /// 委托连接ID
        /// </summary>
        public string wtid { get; set; }

        /// <summary>
        /// 0 uses a fixed value. 1 uses a floating offset, read from price_difference.
        /// </summary>
        [ProtoMember(17)]
        /// <summary>
        /// 止损类型 0: 使用使用固定值, 1: 使用浮动值
        /// </summary>
        public int stop_loss_type { get; set; }

        [ProtoMember(18)]
        /// <summary>
        /// 同时跟随报价类型， 0: 对价, 1: 挂价, 2: 最新价, 3: 潜在指标, 4: 对手价对手价偏移, 5: 挂单价偏移, 6: 对价偏移
        /// </summary>
        public int base_price_type { get; set; }

        /// <summary>
        /// Read only when stop_loss_type is 1.
        /// </summary>
        [ProtoMember(19)]
        /// <summary>
        /// 当stop_loss_type=1时, 跟随报价偏离行情报价的数值
        /// </summary>
        public double price_difference { get; set; }

        [ProtoMember(20)]
        /// <summary>
        /// 父订单Id
        /// </summary>
        public string ParentOrderID { get; set; }

        [ProtoMember(21)]
        /// <summary>
        /// 现价的偏移类型 0静态点差 1现价的静态点差 
        /// </summary>
        public int slideprice_type { get; set; }

        [ProtoMember(22)]
        /// <summary>
        /// 现价的偏移点差
        /// </summary>
        public double slide_value { get; set; }
        /// <summary>
        /// 0 means futures and 1 means options. Because 0 is also the uint default, an unset value
        /// sends futures.
        /// </summary>
        [ProtoMember(23)]
        /// <summary>
        /// 合约类型 期货 期货期权。特殊枚举处理，此时为0-代表期货，1-代表期权
        /// </summary>
        public uint instrument_type { get; set; }
    }
    /// <summary>
    /// 暂停/恢复参数模型
    /// </summary>
    public class CondiSetStatusReq
    {
        /// <summary>
        /// 固定:pause / resume
        /// </summary>
        public string action { get; set; }

        /// <summary>
        /// 资金账号
        /// </summary>
        public string investor_id { get; set; }

        /// <summary>
        /// 订单号
        /// </summary>
        public string order_no { get; set; }

        /// <summary>
        /// 券商连接ID
        /// </summary>
        public string qsid { get; set; }

        /// <summary>
        /// 委托连接ID
        /// </summary>
        public string wtid { get; set; }
    }

    /// <summary>
    /// 修改参数模型
    /// </summary>
    [ProtoContract]
    public class CondiModifyReq
    {
        /// <summary>
        /// Tag numbers differ from CondiCreateReq for the same field names, for example limit_price
        /// is 10 here and 7 there. A create payload cannot be parsed as a modify payload.
        /// </summary>
        [ProtoMember(1)]
        /// <summary>
        /// 固定:modify
        /// </summary>
        public string action { get; set; }

        [ProtoMember(2)]
        /// <summary>
        /// 资金账号
        /// </summary>
        public string investor_id { get; set; }

        [ProtoMember(3)]
        /// <summary>
        /// 合约
        /// </summary>
        public string instrument_id { get; set; }

        [ProtoMember(4)]
        /// <summary>
        /// 订单号
        /// </summary>
        public string order_no { get; set; }

        [ProtoMember(5)]
        /// <summary>
        /// 条件下单类型
        /// </summary>
        public int order_price_type { get; set; }
        [ProtoMember(6)]
        /// <summary>
        /// 现价的偏移类型
        /// </summary>
        public int slideprice_type { get; set; }
        [ProtoMember(7)]
        /// <summary>
        /// 现价的偏移点差
        /// </summary>
        public double slide_value { get; set; }
        [ProtoMember(8)]
        /// <summary>
        /// 买卖方向
        /// </summary>
        public int direction { get; set; }

        [ProtoMember(9)]
        /// <summary>
        /// 开平标志
        /// </summary>
        public string comb_offset_flag { get; set; }

        [ProtoMember(10)]
        /// <summary>
        /// 触发价
        /// </summary>
        public double limit_price { get; set; }

        [ProtoMember(11)]
        /// <summary>
        /// 委托量
        /// </summary>
        public int volume_total_original { get; set; }

        [ProtoMember(12)]
        /// <summary>
        /// 条件类型（n: 大于(感叹号+大于号), l: 小于）做转换时需要使用 ">"，或者 "<" 代替
        /// </summary>
        public string condition { get; set; }

        [ProtoMember(13)]
        /// <summary>
        /// 条件单类型：1、条件单；2、止损/止盈单；3、触发单；4、备用4;注意：当价格条件和订单价格类型同时空时条件类型必定为3-触发单
        /// </summary>
        public int condition_type { get; set; }

        [ProtoMember(14)]
        /// <summary>
        /// 有效期类型：5和6表示当日有效和永久有效
        /// </summary>
        public int valid_period_count { get; set; }

        [ProtoMember(15)]
        /// <summary>
        /// 初始涨跌标志：1、立即下单；2、非立即下单
        /// </summary>
        public int init_flag { get; set; }

        [ProtoMember(16)]
        /// <summary>
        /// 券商连接ID
        /// </summary>
        public string qsid { get; set; }

        [ProtoMember(17)]
        /// <summary>
        /// 委托连接ID
        /// </summary>
        public string wtid { get; set; }
    }

    /// <summary>
    /// 根据订单号查询
    /// </summary>
    [ProtoContract]
    public class CondiQueryReq
    {
        /// <summary>
        /// Always "query" for this request.
        /// </summary>
        [ProtoMember(1)]
        /// <summary>
        /// 固定:query / CondiAction.Query
        /// </summary>
        public string action { get; set; }

        [ProtoMember(2)]
        /// <summary>
        /// 资金账号
        /// </summary>
        public string investor_id { get; set; }

        [ProtoMember(3)]
        /// <summary>
        /// 订单号
        /// </summary>
        public string order_no { get; set; }

        /// <summary>
        /// Format "YYYYMMDD HH:MM:SS". If empty, the range starts at 00:00:00.
        /// </summary>
        [ProtoMember(4)]
        /// <summary>
        /// 不传代表从初始值00:00:00开始；(YYYYMMDD HH:MM:SS格式)
        /// </summary>
        public string begin_time { get; set; }

        /// <summary>
        /// Format "YYYYMMDD HH:MM:SS". If empty, the range ends at 23:59:59.999.
        /// </summary>
        [ProtoMember(5)]
        /// <summary>
        /// 不传代表到23:59:59.999结束(YYYYMMDD HH:MM:SS格式)
        /// </summary>
        public string end_time { get; set; }

        [ProtoMember(6)]
        /// <summary>
        /// 条件单类型
        /// </summary>
        public int condition_type { get; set; }

        [ProtoMember(7)]
        /// <summary>
        /// 条件单状态: 0-待监控; 1-触发失败; 2-已触发待下单; 3-已下单; 4-已撤销; 不传则查询全部
        /// </summary>
        public int condition_status { get; set; }

        /// <summary>
        /// 0 is order number descending, 1 is ascending, 2 is last change descending and 3 is last
        /// change ascending.
        /// </summary>
        [ProtoMember(8)]
        /// <summary>
        /// 按报单编号倒排 0,正排 1;按照最后变更时间倒排 2;按照最后变更时间正排3; 默认按最后变更时间倒排
        /// </summary>
        public int sort { get; set; }

        [ProtoMember(9)]
        /// <summary>
        /// 登录数据
        /// </summary>
        public CondiLoginReq login_data { get; set; }

        [ProtoMember(10)]
        /// <summary>
        /// 券商连接ID
        /// </summary>
        public string qsid { get; set; }

        [ProtoMember(11)]
        /// <summary>
        /// 委托连接ID
        /// </summary>
        public string wtid { get; set; }
        /// <summary>
        /// 0 means futures and 1 means options, as in CondiCreateReq.
        /// </summary>
        [ProtoMember(12)]
        /// <summary>
        /// 合约代码
        /// 期货 期货期权。特殊枚举处理，此时为0-代表期货，1-代表期权
        /// </summary>
        public uint instrument_type { get; set; }
    }

    /// <summary>
    /// 通用请求返回参数
    /// </summary>
    public class CondiResp
    {
        /// <summary>
        /// 返回码 0表示成功
        /// </summary>
        public int code { get; set; }

        /// <summary>
        /// 返回消息
        /// </summary>
        public string message { get; set; }

        /// <summary>
        /// 请求返回结果 如果返回码code为0才会返回相应参数
        /// </summary>
        public CondiRespOrder result { get; set; }
    }

    /// <summary>
    /// 通用请求返回参数
    /// </summary>
    public class CondiQryResp
    {
        /// <summary>
        /// 返回码 0表示成功
        /// </summary>
        public int code { get; set; }

        /// <summary>
        /// 返回消息
        /// </summary>
        public string message { get; set; }
        /// <summary>
        /// 请求返回结果 如果返回码code为0才会返回相应参数
        /// </summary>
        public CondiQryResult result { get; set; }
    }
}
