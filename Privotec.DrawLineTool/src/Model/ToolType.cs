/// <summary>
/// 画图工具的类型，在Line.png中位置的序号
/// </summary>
namespace Privotec.DrawLineTool.Model
{
    /// <summary>
    /// These values are the tool IDs, since GraphicsText.ID is (int)ToolType.Text. Changing a value
    /// changes the ID of its tool.
    /// </summary>
    public enum ToolType
    {
        /// <summary>
        /// Shares 0 with ViewToolsID.nothing.
        /// </summary>
        Pointer = 0,

        #region 前15个为小按钮

        /// <summary>
        /// 点开是带描点的线段
        /// </summary>
        Line = 16,

        /// <summary>
        /// 多圆弧 Multi-Arc Line   点开是用一条点开是用一条曲线画的不封闭椭圆曲线 多圆弧
        /// </summary>
        Ellipse = 18,

        /// <summary>
        /// 矩形ID
        /// </summary>
        Rectangle = 20,

        /// <summary>
        /// 上涨箭头类型ID
        /// </summary>
        ArrowMarkUp = 21,

        /// <summary>
        /// 0.618线ID
        /// </summary>
        GoldenSectionLine = 23,

        /// <summary>
        /// 周期线ID
        /// </summary>
        PeriodLine = 26,

        /// <summary>
        /// FIB周期线ID
        /// </summary>
        FibPeriodLine = 27,

        /// <summary>
        /// 平行线ID
        /// </summary>
        ParallelLine = 36,

        /// <summary>
        /// 百分比线ID
        /// </summary>
        PercentageLine = 39,

        /// <summary>
        /// 下跌箭头ID
        /// </summary>
        ArrowMarkDown = 40,

        /// <summary>
        /// 角度平行线 Angle Parallel Line     通道线类型ID 角度平行线 点开是两条与前一个线段角度相同的线
        /// </summary>
        ChannelLine = 47,

        /// <summary>
        /// 射线 Half Line
        /// </summary>
        HalfLine = 48,

        /// <summary>
        /// 直线 Straight Line  点开是一条点开是一条无限延长的直线 直线
        /// </summary>
        StraightLine = 49,

        /// <summary>
        /// 水平线ID
        /// </summary>
        HorizonLine = 54,

        /// <summary>
        /// Many values here equal the ViewToolsID button with the same shape, such as 54 and 55 for
        /// the horizontal and vertical lines.
        /// </summary>
        VerticalLine = 55,

        /// <summary>
        /// 八点波ID
        /// </summary>
        Lang8Line = 56,

        /// <summary>
        /// 五点波ID
        /// </summary>
        Lang5Line = 57,

        /// <summary>
        /// 三点波ID
        /// </summary>
        Lang3Line = 58,

        /// <summary>
        /// 通道线,移动的是线段本身: Path Line  点开是通过一条线段两点上面的点做的与它角度相同的直线；
        /// </summary>
        PathLine = 61,

        /// <summary>
        /// 箭头直线 Arrow Line  点开是两侧箭头直线
        /// </summary>
        ArrowLine = 62,

        /// <summary>
        /// Equals ViewToolsID.Linear_Regression_Line (66).
        /// </summary>
        RegressionTrend = 66,

        /// <summary>
        /// Text is 67, the value of ViewToolsID.Text_Expression_line, not of ViewToolsID.Text (22).
        /// </summary>
        Text = 67,

        /// <summary>
        /// Equals ViewToolsID.Text_BiaoZhu_Line (68).
        /// </summary>
        Callout = 68,

        /// <summary>
        /// 外接圆:True Circle 点开是一个外接圆
        /// </summary>
        TrueCircle = 70,

        /// <summary>
        /// 压力拱线 Resist Arch Line  点开是一个压力拱线
        /// </summary>
        ResistanceArchLine = 72,

        /// <summary>
        /// 时间刻度线 Time Scale Line    点开是一根时间刻度线
        /// </summary>
        TimeRuler = 79,

        /// <summary>
        /// 速度阻力带:Speed-Resistance Line  点开是两条速度阻力带线，正常画图可直接画.
        /// </summary>
        SpeedResistance = 81,

        /// <summary>
        /// 江恩角度线:Gann Angle Line  点开是彩色的角度线
        /// </summary>
        JiangEnAngleLine = 82,

        /// <summary>
        /// 三角形 Triangle  点开是一个彩色的三角形
        /// </summary>
        Triangle = 83,

        /// <summary>
        /// 目标测量线:Target Measure Line  点开是一条浮动测量线，两边各有一个坐标指示
        /// </summary>
        TargetMeasureLine = 87,

        /// <summary>
        /// 振幅测量线:Magnitude Foot Line  点开是两条上下可以拖动的竖线，然后两根红线上下两个跟随竖线，使用之前需要输入幅度
        /// </summary>
        AmplitudeRuler = 88,

        /// <summary>
        /// 幅度周期测量线: Wave Foot Line  点开是两个蓝色斜线上下移动
        /// </summary>
        WaveRuler = 89,

        /// <summary>
        /// 多回环线:Mul-Fence Line   点开是左右有两个绿色图标，可以移动整个线到其他地方
        /// </summary>
        FenceLine = 92,

        /// <summary>
        /// 安德鲁干草叉线:Andrew Pichfork Line  点开干草叉线紫色
        /// </summary>
        AndrewPichforkLine = 93,

        /// <summary>
        /// 盒子:Box   点开是绿色虚线矩形，里面有九木菱形;
        /// </summary>
        NewBoxLine = 97,

        /// <summary>
        /// Equals ViewToolsID.Warning_Line (103), which is above that enum's small-icon range.
        /// </summary>
        ArrowMarker = 103,
        #endregion 前15个为小按钮
        /// <summary>
        /// Values 105 to 108 have no counterpart in ViewToolsID.
        /// </summary>
        Graffiti = 105,
        BullProfitLine = 106,
        BearProfitLine = 107,
        FlagChannelLine = 108,
        /// <summary>
        /// Delete is declared out of numeric order. Its value 100 equals ViewToolsID.MAX_TOOLS_ID.
        /// </summary>
        Delete = 100,
        /// <summary>
        /// Max is larger than every other value in this enum.
        /// </summary>
        Max = 150
    }

    /// <summary>
    /// 个股指标公式画图工具按钮ID
    /// </summary>
    internal enum ViewToolsID
    {
        /// <summary>
        /// Values 1 to 14 are window and symbol actions, not drawing tools.
        /// </summary>
        nothing = 0,
        vcut_frm = 1, 	// 纵向切割窗口
        hcut_frm = 2, 	// 横向切割窗口
        share_time = 3, // 设置日期天数
        delobj = 4, 	// 删除图元
        share_code = 5, // 设置品种
        index_code = 6, // 设置指数品种
        rela_code = 7, 	// 设置相关走势品种,如果没有指定走势品种，则按F10，切换无效
        industry_code = 8, // 设行业相关走树品种
        link_index_code = 9, // 联动的大盘指数品种
        warrant_code = 10, //设置权证
        affiliated_code = 11, // 关联品种
        rela_industry_concept = 12,//行业相关走势品种（直接跟着强弱排序）
        rela_ustock_astock = 13, //行业相关走势品种（A+美）
        rela_so_share_code = 14,//相关走势切换为搜索合约（股指期货）
        /// <summary>
        /// Small icon buttons use the IDs from here up to MAX_TOOLS_ID (100).
        /// </summary>
        MIN_TOOLS_ID = 15, ///< 小图标起始ID

        /* 以下是小图标按钮ID */
        Single_Line = 16, ///< 线性回归，輸出線性回歸曲線（就是最優擬合直線）
        Arc_Line = 17, ///< 椭圆[多圆弧] arc line
        Round_Line = 18, ///< 椭圆
        Volution_Line = 19, ///< 螺旋线
        Rect_Line = 20, ///< 矩形
        Arrow_up = 21, ///< 上涨箭头标记
        /// <summary>
        /// ViewToolsID.Text is 22, while the text label tool's ToolType value is 67.
        /// </summary>
        Text = 22, ///< 文本[Plot Text]
        Gold_LineH = 23, ///< 横向黄金分割
        Gold_LineV = 24, ///< 纵向黄金分割
        Same_LineH = 25, ///< 横向相同线
        Same_LineV = 26, ///< 纵向相同线
        FIB_Line = 27, ///< 费波纳奇周期线
        Lucas_Line = 28, ///< 大矩形(L)
        Speed_Line = 29, ///< 速度阻力线
        Gan_Line = 30, ///< 江恩角度线
        FIBTime_Line = 31, ///< 费波时间周期线
        FIBRound_Line = 32, ///< 费波时间周期CIRCLE
        SameRound_Line = 33, ///<	扇形线
        Regress_Band = 34, ///<	线性回归通道
        Regress_ExBand = 35, ///<	线性回归带
        Regress_Line = 36, ///<	线性回归
        JiangEn_Box = 37, ///<	江恩轮中轮
        Fork_Line = 38, ///<	安德鲁干草叉
        Adjust_Line = 39, ///<	涨跌幅
        Arrow_Down = 40, ///<	下跌箭头标记
        Area_Static = 41, ///<	面积统计
        /// <summary>
        /// Values 42 to 46 are commands inside the icon range rather than shapes.
        /// </summary>
        Del_ALL = 42, ///<	删除所有图元
        Del_One = 43, ///<	删除一个图元
        Hide_All = 44, ///<	隐藏图元
        Show_ALL = 45, ///<	显示图元
        Magnet = 46, ///<	吸附标志
        Para_LineEx = 47,
        Radial_Line = 48,
        Beel_Line = 49,
        MultiCircle = 50,
        Spire_Line = 51,
        Scale_Line = 52,
        Select_Wave = 53,
        Hor_Line = 54, ///< 水平线
        Ver_Line = 55, ///< 垂直线
        Eight_Wave_Line = 56,
        Five_Wave_Line = 57,
        Three_Wave_Line = 58,
        HeadShoulders_Wave_Line = 59,
        MW_Wave_Line = 60,
        Sentine_Line = 61,
        Arrow_Single_Line = 62,
        FreePeriod_Line = 63,
        Up_Access_Line = 64,
        Down_Access_Line = 65,
        Linear_Regression_Line = 66, ///< 线性回归
        Text_Expression_line = 67, ///< 公式注释
        Text_BiaoZhu_Line = 68, ///< 标注
        Text_Price_Line = 69, ///< 实时价格
        True_Circle = 70, // 外接圆
        Parabola_Line = 71, ///< Parabola line.
        MultiArc_Line = 72, // 压力拱形线
        FischerRound_Line = 73, ///< Fisher圆.
        Sinusoidal_Line = 74, ///< Sinusoidal line.
        ThreePoint_Line = 75, ///< 三点弧线.
        Standard_Var_Line = 76, ///< S-V Standard variance.
        Symmetrical_Line = 77, ///< 对称直线.
        SytAngle_Line = 78, /// 角平分线
        TimeScale_Line = 79,
        FIBTime2_Line = 80, ///<  马航黄金分割
        SpeedRes_Line = 81, ///<  速度阻力线
        GannFan_Line = 82, ///<  江恩角度线中轮
        Triangle_Line = 83,	///<  三角形
        Rhomboid_Line = 84, ///< 平行四边形
        HorGoldenSplit_A_Line = 85,
        HorGoldenSplit_B_Line = 86,
        Target_Measure_Line = 87,
        Magnitude_Foot_Line = 88,
        Wave_Foot_Line = 89,
        Cancel_Point_Line = 90,
        Mul_Passage_Line = 91,
        Mul_Fence_Line = 92, ///< 多回环线
        Andrew_Pichfork_Line = 93,	///< 安德鲁干草叉
        Free_Fischer_Line = 94,	///< Fisher自由变换
        Time_Space_Rectangle = 95, ///< 时间空间矩形
        Linear_Regression_LineEx = 96, ///< 调整自线性回归
        NewBox_Line = 97, // Box盒子
        IWC_Press_line = 98, // 马航压力线
        IWC_Gold_line = 99, // 马航黄金分割

        /// <summary>
        /// IDs after this value (101 to 103) lie outside the small-icon range.
        /// </summary>
        MAX_TOOLS_ID = 100, ///< 小图标按钮ID终点

        START_EX_RALA = 101, ///< 关联品种切换
        rela_code_ah = 102, ///< 关联品种
        Warning_Line = 103, // 闪电提示箭头
    }
}
