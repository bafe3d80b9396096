/*
 * Describes an option ranking list filtered by a market set and an option kind list. It also holds
 * a cached filtered security list, a night-session flag, a feed predicate and a settable sort
 * start index.
 */
using System;
using System.Collections.Generic;
using Privotec.Core;

namespace Privotec.Interface
{
    public interface IOptionRankSecurityInterface
    {
        /// <summary>
        /// 过滤条件--市场
        /// </summary>
        HashSet<Market> FilterMarketList
        {
            get;
            set;
        }

        /// <summary>
        /// 过滤条件--期权类型
        /// </summary>
        List<string> OptionKindType
        {
            get;
            set;
        }

        /// <summary>
        /// 走提供的Filter过滤器过滤后的证券集合，仅在本地缓存，没有数据推送
        /// </summary>
        List<Security> FilterSecuritiesCache
        {
            get;
        }

        /// <summary>
        /// A replaceable predicate over Security; its bool result is the filter decision for each
        /// security.
        /// </summary>
        Func<Security, bool> IsFeedFilterFunc
        {
            get;set;
        }
        /// <summary>
        /// 是否处于夜盘交易时间
        /// </summary>
        bool IsInNightTradeTime
        {
            get;
            set;
        }

        /// <summary>
        /// 期权排行榜使用
        /// 设置列表开始位置
        /// </summary>
        /// <param name="index"></param>
        void SetSortBegin(int index);

        /// <summary>
        /// Takes no arguments, so new filter values are set through the properties before it is
        /// called.
        /// </summary>
        void OnFilterChanged();
    }
}
