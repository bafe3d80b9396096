namespace Privotec.Interface
{
    /// <summary>
    /// Bag of per-grid feature switches; only IsSupportModifyBlock defaults to true, every other
    /// flag starts false unless the host sets it.
    /// </summary>
    public class PaintGridConfig
    {
        /// <summary>
        /// 该表格是否支持 复合证券成分股指标
        /// </summary>
        public bool IsSupportSecurityRepeatable { get; set; }

        /// <summary>
        /// 是否支持列头设置
        /// </summary>
        public bool IsSupportColumnHeaderSetting { get; set; }

        /// <summary>
        /// 是否支持 添加到自选股票的功能。
        /// </summary>
        public bool IsSupportAddSecurityMenuIten { get; set; }
        /// <summary>
        /// 是否支持期货套利选项，行情表格右键菜单增加上‘添加到套利自选’ ；‘添加到套利……’根据传入的套利自选页签Id下的套利列表进行‘添加到’子菜单，如果没有就是‘添加到新的套利’
        /// </summary>
        public bool IsSupportAddArbitrageMenuItem { get; set; }

        /// <summary>
        /// 是否支持标记排序MenuItem
        /// </summary>
        public bool IsSupportMarkSortMenuItem { get; set; }

        /// <summary>
        /// 是否支持小窗口滚动效果
        /// </summary>
        public bool IsSupportSmallWindowGridScroll { get; set; }

        /// <summary>
        /// 是否支持板块调整
        /// </summary>
        public bool IsSupportModifyBlock { get; set; } = true;
        
        /// <summary>
        /// 是否属于寻标决策专业版的表格
        /// </summary>
        public bool IsFromDiyWidget { get; set; } = false;
        
        /// <summary>
        /// 是否属于期货小窗口
        /// </summary>
        public bool IsFromFuturesSmallWindow { get; set; } = false;
        
        /// <summary>
        /// 是否属于期货合约页面左侧持仓列表
        /// </summary>
        public bool IsFromMainContractPage { get; set; } = false;

        /// <summary>
        /// 是否属于期货组合周期页面
        /// </summary>
        public bool IsFromMultipleGridPage { get; set; } = false;

        /// <summary>
        /// 刷新的时候千万不能丢弃invisible，invisible能减轻服务器请求很多数据。
        /// 出现状况时，刷新Veto后，直接按刷新，鼠标还不在报价页面，这时候我们认为需要把liveitem添加进去。
        /// </summary>
        public bool ShouldRequestWhenInvisible { get; set; } = false;
        
        /// <summary>
        /// Not initialised here, so it holds the enum's zero value until the host assigns a
        /// watch-list type.
        /// </summary>
        public WatchListType CurrentWatchListType { get; set; }
    }
}
