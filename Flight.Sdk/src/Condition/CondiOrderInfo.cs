/*
 * Holds one conditional order as a mutable record: account and instrument, side, offset, order
 * type, price and volume, the trigger condition and slide settings, status, expiry and any
 * attached stop orders. Every member is an auto-property with no validation, and IsOpen, its only
 * method, decides whether the order can still be cancelled purely from CondiOrderStatus.
 */
using System;
using System.Collections.Generic;
using Flight.Base;

namespace Flight.Sdk.Condition {
    public class CondiOrderInfo {
        // 策略单号// 由服务端传送
        public string ConditionID {
            get;
            set;
        }

        public BrokerAccount BrokerAccount {
            get;
            set;
        }

        public string Symbol {
            get;
            set;
        }

        public Exchange_F Exchange {
            get;
            set;
        }

        public OrderSide OrderSide {
            get;
            set;
        }

        public Offset Offset {
            get;
            set;
        }

        public OrderType OrderType {
            get;
            set;
        }

        public double OrderPrice {
            get;
            set;
        }

        public int Volume {
            get;
            set;
        }

        public ConditionType ConditionType {
            get;
            set;
        }

        public double SlideValue {
            get;
            set;
        }

        public string Condition {
            get;
            set;
        }

        public string ConditionAdded {
            get;
            set;
        }

        // 滑价的值类型
        public SlidePriceType SlidePriceType {
            // Starts as the cast value -1 rather than default(SlidePriceType), which is 0, so code
            // reading it can tell a never-assigned slide type from the enum's zero value.
            get;
            set;
        } = (SlidePriceType) (-1);

        public int PriceLimitUnit {
            get;
            set;
        }

        /// <summary>
        /// IsOpen reads only this status, and every status other than Active, Paused or Valid makes
        /// the order count as not cancellable.
        /// </summary>
        public ConditionStatus CondiOrderStatus {
            get;
            set;
        }

        public string TriggerTime {
            get;
            set;
        }

        public int OrderNo {
            get;
            set;
        }

        public string ErrorMsg {
            get;
            set;
        }

        public int ValidDays {
            get;
            set;
        }

        public string ExpireDate {
            get;
            set;
        }

        /// <summary>
        /// Has no initializer, so it stays null until assigned; HasStopOrder is a separate flag and
        /// is never computed from this list.
        /// </summary>
        public List<StopOrderInfo> StopOrders {
            get;
            set;
        }

        public bool HasStopOrder {
            get;
            set;
        }
        public bool IsReverse {
            get;
            set;
        }
        public string PreConditionID {
            get;
            set;
        }

        #region 时间相关
        /// <summary>
        /// 订单创建时间
        /// </summary>
        public DateTime CreateTime { get; set; } = DateTime.MinValue;
        /// <summary>
        /// 订单最后一次修改时间
        /// </summary>
        public DateTime ModifyTime { get; set; } = DateTime.MinValue;
        #endregion

        #region UI 相关
        /// <summary>
        /// Defaults to an empty string rather than null, unlike the other string properties here,
        /// so reading it before assignment never yields null.
        /// </summary>
        public string ParentOrderID { get; set; } = string.Empty;

        public ProductClass ProductClass { get; set; }
        #endregion

        #region 方法
        /// <summary>
        /// 是否可撤单
        /// </summary>
        public bool IsOpen() =>
            CondiOrderStatus == ConditionStatus.Active
            || CondiOrderStatus == ConditionStatus.Paused
            || CondiOrderStatus == ConditionStatus.Valid;
        #endregion
    }
}
