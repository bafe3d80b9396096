/*
 * Function switches identified by name. no_func is 0 and the rest follow with implicit values, so
 * inserting or reordering members changes their integers. They cover chart title code display,
 * data grid focus and clearing, multi-trend controls, page linkage, custom sorting, watchlist
 * sources, refresh from an external executable, watermark, commodity index and row compression.
 */
namespace Privotec.Interface
{
    public enum privotec_function
    {
        no_func,
        add_chart_title_expand_func,
        add_chart_title_code_type,
        hide_chart_title_code_type,
        show_chart_title_code_type,
        releted_page_double_click_setting_func,
        datagrid_first_unsell_func,
        datagrid_first_focus_func,
        datagrid_BlockSame_func,
        float_horizontal_scrollbar,
        datagrid_second_focus_func,
        datagrid_clear_data,
        re_update_trend_and_ma,
        MiancontractorKind,
        MiancontractorList,
        add_multi_trend_contros,
        releted_page_unlinkage, //关联页面是否关联主页面
        set_in_quotion_page,//设置是否在行情页
        Industry_in_quotion_page,//行业在行情页
        GetTopperParent,
        futures_mutiples_page,
        futures_main,
        block_custom_sorting, // 是否开启板块行情自定义排序
        market_custom_sorting,
        FuturesSelfStock,//期货通自选
        StockSelfStock,//同花顺自选
        BothSelfStock,//期货通自选 + 同花顺自选
        AddStockRecommendClock,//个股自选新增推荐时间栏位
        DataFromHexinExe, // 由kelper.exe传数据刷新
        ShowWaterEffect,//水印
        CommodityIndex, // 商品指数
        CompressRowHeight, //压缩行高（用于行情页面）
    }
}
