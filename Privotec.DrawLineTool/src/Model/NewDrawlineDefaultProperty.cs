using Privotec.DrawLineTool.Graphics;
using Privotec.DrawLineTool.UI;
using Newtonsoft.Json;
using System.Windows.Shapes;

namespace Privotec.DrawLineTool.Model
{
	/// <summary>
	/// 新图形默认属性
	/// </summary>
	public class NewDrawlineDefaultProperty
    {
        /// <summary>
        /// 缩放范围初始化
        /// </summary>
        public void InitListConfigs()
        {
            // Rebuilds the per-level list of each tool that derives from MultiScaleLineBase. The
            // eleven calls touch separate objects, so their order does not matter. Tools not
            // listed here keep whatever level list they already hold.
            AndrewPichforkLine.InitLinePropertyConfigs();
            GoldenSectionLine.InitLinePropertyConfigs();
            JiangEnAngleLine.InitLinePropertyConfigs();
            SpeedResistance.InitLinePropertyConfigs();
            ResistanceArchLine.InitLinePropertyConfigs();
            TargetMeasureLine.InitLinePropertyConfigs();
            WaveRuler.InitLinePropertyConfigs();
            RegressionLine.InitLinePropertyConfigs();
            PercentageLine.InitLinePropertyConfigs();
            BullProfitLoss.InitLinePropertyConfigs();
            BearProfitLoss.InitLinePropertyConfigs();
        }

        /// <summary>
        /// 1:3 线段
        /// </summary>
        public Lang3Line Lang3Line { get; set; } = new Lang3Line();

        /// <summary>
        /// 1:5 线段
        /// </summary>
        public Lang5Line Lang5Line { get; set; } = new Lang5Line();

        /// <summary>
        /// 1:8 线段
        /// </summary>
        public Lang8Line Lang8Line { get; set; } = new Lang8Line();

        /// <summary>
        /// 谐波尺 字符波尺
        /// </summary>
        public AmplitudeRuler AmplitudeRuler { get; set; } = new AmplitudeRuler();

        /// <summary>
        /// Andrew叉
        /// </summary>
        public AndrewPichforkLine AndrewPichforkLine { get; set; } = new AndrewPichforkLine();

        /// <summary>
        /// 箭型线
        /// </summary>
        public ArrowLine ArrowLine { get; set; } = new ArrowLine();

        /// <summary>
        /// 向下箭头
        /// </summary>
        public ArrowMarkDown ArrowMarkDown { get; set; } = new ArrowMarkDown();

        /// <summary>
        /// 向右箭头 向左箭头
        /// </summary>
        public ArrowMarker ArrowMarker { get; set; } = new ArrowMarker();

        /// <summary>
        /// 向上箭头
        /// </summary>
        public ArrowMarkUp ArrowMarkUp { get; set; } = new ArrowMarkUp();

        /// <summary>
        /// 标注文本标
        /// </summary>
        public Callout Callout { get; set; } = new Callout();

        /// <summary>
        /// 平行通道
        /// </summary>
        public ChannelLine ChannelLine { get; set; } = new ChannelLine();

        /// <summary>
        /// 椭圆 十字椭圆
        /// </summary>
        public Ellipse Ellipse { get; set; } = new Ellipse();

        /// <summary>
        /// 栅栏线 双栅栏线
        /// </summary>
        public FenceLine FenceLine { get; set; } = new FenceLine();

        /// <summary>
        /// 斐波纳序线
        /// </summary>
        public FibPeriodLine FibPeriodLine { get; set; } = new FibPeriodLine();

        /// <summary>
        /// 黄金分割
        /// </summary>
        public GoldenSectionLine GoldenSectionLine { get; set; } = new GoldenSectionLine();

        /// <summary>
        /// 射线
        /// </summary>
        public HalfLine HalfLine { get; set; } = new HalfLine();

        /// <summary>
        /// 水平线段 空中楼阁 空中楼阁 空中楼阁 前高压力线 前高压力线 前低支撑线 前低支撑线 黄金价位线 初升段高点 初跌段低点 x值尺
        /// </summary>
        public HorizonLine HorizonLine { get; set; } = new HorizonLine();

        /// <summary>
        /// 江恩角度线
        /// </summary>
        public JiangEnAngleLine JiangEnAngleLine { get; set; } = new JiangEnAngleLine();

        /// <summary>
        /// 线段 异色波尺
        /// </summary>
        public Line Line { get; set; } = new Line();

        /// <summary>
        /// 空心矩形
        /// </summary>
        public NewBoxLine NewBoxLine { get; set; } = new NewBoxLine();

        /// <summary>
        /// 平行线段
        /// </summary>
        public ParallelLine ParallelLine { get; set; } = new ParallelLine();
        
        /// <summary>
        /// 多点连线
        /// </summary>
        public PathLine PathLine { get; set; } = new PathLine();

        /// <summary>
        /// 周期线
        /// </summary>
        public PeriodLine PeriodLine { get; set; } = new PeriodLine();

        /// <summary>
        /// 实心矩形
        /// </summary>
        public RectangleLine RectangleLine { get; set; } = new RectangleLine();

        /// <summary>
        /// 阻力拱 矩形波尺
        /// </summary>
        public ResistanceArchLine ResistanceArchLine { get; set; } = new ResistanceArchLine();

        /// <summary>
        /// 速度阻力线
        /// </summary>
        public SpeedResistance SpeedResistance { get; set; } = new SpeedResistance();

        /// <summary>
        /// 直线
        /// </summary>
        public StraightLine StraightLine { get; set; } = new StraightLine();

        /// <summary>
        /// 目标测量线
        /// </summary>
        public TargetMeasureLine TargetMeasureLine { get; set; } = new TargetMeasureLine();

        /// <summary>
        /// 文字
        /// </summary>
        public Text Text { get; set; } = new Text();

        /// <summary>
        /// 时间尺 倍频时区线
        /// </summary>
        public TimeRuler TimeRuler { get; set; } = new TimeRuler();

        /// <summary>
        /// 圆心圆
        /// </summary>
        public TrueCircle TrueCircle { get; set; } = new TrueCircle();
        
        /// <summary>
        /// 垂直线段
        /// </summary>
        public VerticalLine VerticalLine { get; set; } = new VerticalLine();

        /// <summary>
        /// 波幅尺
        /// </summary>
        public WaveRuler WaveRuler { get; set; } = new WaveRuler();

        /// <summary>
        /// 涂鸦
        /// </summary>
        public Graffiti Graffiti { get; set; } = new Graffiti();

        /// <summary>
        /// 回归线 回归趋势线
        /// </summary>
        public RegressionTrend RegressionLine { get; set; } = new RegressionTrend();

        /// <summary>
        /// 百分比线
        /// </summary>
        public PercentageLine PercentageLine { get; set; } = new PercentageLine();

        /// <summary>
        /// 三角形
        /// </summary>
        public Triangle TriangleLine { get; set; } = new Triangle();

        /// <summary>
        /// 多单持仓盈亏
        /// </summary>
        public BullProfitLossLine BullProfitLoss { get; set; } = new BullProfitLossLine();

        /// <summary>
        /// 空单持仓盈亏
        /// </summary>
        public BearProfitLossLine BearProfitLoss { get; set; } = new BearProfitLossLine();

        /// <summary>
        /// 旗型
        /// </summary>
        public FlagChannelLine FlagChannel { get; set; } = new FlagChannelLine();
    }
}
