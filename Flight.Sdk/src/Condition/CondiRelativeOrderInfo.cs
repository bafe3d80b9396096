/*
 * Groups a parent order's OrderSysID and PreOrderNo with its CondiOrderInfo and stop-order list so
 * they can be matched locally. It only stores them, and every property starts null.
 */
using System.Collections.Generic;

namespace Flight.Sdk.Condition {
    public class CondiRelativeOrderInfo {
        // 条件委托推送的是 父单的 orderSysID 和 子单的 orderNo 需要本地层面 程序手动关联起来
        public string OrderSysID {
            get;
            set;
        }

        public string PreOrderNo {
            get;
            set;
        }

        public CondiOrderInfo CondiOrder {
            get;
            set;
        }

        public List<StopOrderInfo> StopOrderList {
            get;
            set;
        }
    }
}
