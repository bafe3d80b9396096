namespace Privotec.Core
{
	/// <summary>
	/// Fixed market codes, parsed once when the class is first used. Several fields share a code,
	/// so comparing by field name does not tell markets apart.
	/// </summary>
	public sealed class Markets
	{ 
		public Markets()
		{ 
		} 
		#region 分析市场

		/// <summary> 
		/// 特殊
		/// </summary> 
		public static readonly Core.Market Special = Privotec.Core.Market.Parse( "SPECIAL" );

		/// <summary> 
		/// 上海A股
		/// </summary> 
		public static readonly Core.Market ShanghaiStockA = Privotec.Core.Market.Parse( "USHA" );

		/// <summary> 
		/// 上海B股
		/// </summary> 
		public static readonly Core.Market ShanghaiStockB = Privotec.Core.Market.Parse( "USHB" );

		/// <summary> 
		/// 沪深指数
		/// </summary> 
		public static readonly Core.Market ShanghaiIndex = Privotec.Core.Market.Parse( "USHI" );

		/// <summary> 
		/// 沪市基金
		/// </summary> 
		public static readonly Core.Market ShanghaiFund = Privotec.Core.Market.Parse( "USHJ" );

		/// <summary> 
		/// 风险警示（300%）
		/// </summary> 
		public static readonly Core.Market ShanghaiRisk = Privotec.Core.Market.Parse( "USHT" );

		/// <summary> 
		/// 自创 - 国际覆盖市场
		/// </summary> 
		public static readonly Core.Market UZZI = Privotec.Core.Market.Parse( "UZZI" );

		/// <summary> 
		/// 沪市CDR
		/// </summary> 
		public static readonly Core.Market ShanghaiCDR = Privotec.Core.Market.Parse( "USHC" );

		/// <summary> 
		/// 深市CDR
		/// </summary> 
		public static readonly Core.Market ShenzhenCDR = Privotec.Core.Market.Parse( "USZC" );

		/// <summary> 
		/// 暂停上市（退市整理期小于60个交易日）
		/// </summary> 
		public static readonly Core.Market StockOff = Privotec.Core.Market.Parse( "USHP" );

		/// <summary> 
		/// 退市整理期的个股
		/// </summary> 
		public static readonly Core.Market QuitArrange = Privotec.Core.Market.Parse( "USZP" );

		/// <summary> 
		/// 深圳A股
		/// </summary> 
		public static readonly Core.Market ShenzhenStockA = Privotec.Core.Market.Parse( "USZA" );

		/// <summary> 
		/// 深圳B股
		/// </summary> 
		public static readonly Core.Market ShenzhenStockB = Privotec.Core.Market.Parse( "USZB" );

		/// <summary> 
		/// 深圳指数
		/// </summary> 
		public static readonly Core.Market ShenzhenIndex = Privotec.Core.Market.Parse( "USZI" );

		/// <summary> 
		/// 深圳基金
		/// </summary> 
		public static readonly Core.Market ShenzhenFund = Privotec.Core.Market.Parse( "USZJ" );

		/// <summary> 
		/// 期货 - 指数
		/// </summary> 
		public static readonly Core.Market IndexFuture = Privotec.Core.Market.Parse( "UIFF" );

		/// <summary> 
		/// 板块指数
		/// </summary> 
		public static readonly Core.Market JalsavanIndex = Privotec.Core.Market.Parse( "URFI" );

		/// <summary> 
		/// 行业指数
		/// </summary> 
		public static readonly Core.Market JalsavanTreeIndustry = Privotec.Core.Market.Parse( "URFA" );

		/// <summary> 
		/// 港股
		/// </summary> 
		public static readonly Core.Market HongkongStock = Privotec.Core.Market.Parse( "UHKM" );

		/// <summary> 
		/// 港股指数
		/// </summary> 
		public static readonly Core.Market HongkongIndex = Privotec.Core.Market.Parse( "UHKI" );

		/// <summary> 
		/// 港股风险股（不含GEM）
		/// </summary> 
		public static readonly Core.Market HongkongStockG = Privotec.Core.Market.Parse( "UHKG" );

		/// <summary> 
		/// 港股基金
		/// </summary> 
		public static readonly Core.Market HongkongFund = Privotec.Core.Market.Parse( "UHKT" );

		/// <summary> 
		/// 港股权证
		/// </summary> 
		public static readonly Core.Market HongkongW = Privotec.Core.Market.Parse( "UHKW" );

		/// <summary> 
		/// 港股债券
		/// </summary> 
		public static readonly Core.Market HongkongD = Privotec.Core.Market.Parse( "UHKD" );

		/// <summary> 
		/// 港股REIT
		/// </summary> 
		public static readonly Core.Market HongkongB = Privotec.Core.Market.Parse( "UHKB" );

		/// <summary> 
		/// 期货 - 指数
		/// </summary> 
		public static readonly Core.Market HongKongFutures = Privotec.Core.Market.Parse( "UHFI" );

		/// <summary> 
		/// 期货 - 指数
		/// </summary> 
		public static readonly Core.Market HongKongFuturesIndex = Privotec.Core.Market.Parse( "UHFF" );

		/// <summary> 
		/// 期货 - 个股
		/// </summary> 
		public static readonly Core.Market HongKongFuturesStock = Privotec.Core.Market.Parse( "UHFS" );

		/// <summary> 
		/// 期货 - 金融
		/// </summary> 
		public static readonly Core.Market HongKongFuturesInterestRate = Privotec.Core.Market.Parse( "UHFR" );

		/// <summary> 
		/// 期货 - 其他
		/// </summary> 
		public static readonly Core.Market HongKongFuturesOtherMarket = Privotec.Core.Market.Parse( "UHFZ" );

		/// <summary> 
		/// 美股期权
		/// </summary> 
		public static readonly Core.Market UsaUnyc = Privotec.Core.Market.Parse( "UNYC" );

		/// <summary> 
		/// 美股指数
		/// </summary> 
		public static readonly Core.Market UsaUnyi = Privotec.Core.Market.Parse( "UNYI" );

		/// <summary> 
		/// 美股股票
		/// </summary> 
		public static readonly Core.Market UsaNyse = Privotec.Core.Market.Parse( "UNYN" );

		/// <summary> 
		/// 美股股票	AMEX
		/// </summary> 
		public static readonly Core.Market UsaAmes = Privotec.Core.Market.Parse( "UNYA" );

		/// <summary> 
		/// 美股指数	
		/// </summary> 
		public static readonly Core.Market UsaUnqi = Privotec.Core.Market.Parse( "UNQI" );

		/// <summary> 
		/// 美股股票	
		/// </summary> 
		public static readonly Core.Market UsaNasdaqQ = Privotec.Core.Market.Parse( "UNQQ" );

		/// <summary> 
		/// 美股股票	
		/// </summary> 
		public static readonly Core.Market UsaNasdaqS = Privotec.Core.Market.Parse( "UNQS" );

		/// <summary> 
		/// Bats交易所 归属NYSE交易所
		/// </summary> 
		public static readonly Core.Market UsaBatsNyse = Privotec.Core.Market.Parse( "UUSD" );

		/// <summary> 
		/// Bats交易所 归属Nsdq交易所
		/// </summary> 
		public static readonly Core.Market UsaBatsNsdq = Privotec.Core.Market.Parse( "UUSA" );

		/// <summary> 
		/// 美股指数	
		/// </summary> 
		public static readonly Core.Market UsaIndex = Privotec.Core.Market.Parse("UFII");

		/// <summary> 
		/// 外汇指数
		/// </summary> 
		public static readonly Core.Market foreign_exchange = Privotec.Core.Market.Parse("UFXI");

		/// <summary> 
		/// 外汇基本
		/// </summary> 
		public static readonly Core.Market BasicForeignExchange = Privotec.Core.Market.Parse("UFXB");

		/// <summary> 
		/// 外汇反转
		/// </summary> 
		public static readonly Core.Market ReverseForeignExchange = Privotec.Core.Market.Parse("UFXR");

		/// <summary> 
		/// 外汇穿透
		/// </summary> 
		public static readonly Core.Market CrossForeignExchange = Privotec.Core.Market.Parse("UFXC");

		/// <summary> 
		/// 申万行业指数 (一二三级)
		/// </summary> 
		public static readonly Core.Market ShenWanIndex = Privotec.Core.Market.Parse("USWS");

		/// <summary> 
		/// 商品期货指数
		/// </summary> 
		public static readonly Core.Market CommodityIndex = Privotec.Core.Market.Parse("UCFI");

		/// <summary> 
		/// 上海期货交易所
		/// </summary> 
		public static readonly Core.Market ShangHaiFutures = Privotec.Core.Market.Parse("UCFS");

		/// <summary> 
		/// 大连商品期货交易所
		/// </summary> 
		public static readonly Core.Market DaLianFutures = Privotec.Core.Market.Parse("UCFD");

		/// <summary> 
		/// 郑州商品期货交易所
		/// </summary> 
		public static readonly Core.Market ZhengZhouFutures = Privotec.Core.Market.Parse("UCFZ");

		/// <summary> 
		/// 国际期货某两个交易所
		/// </summary> 
		public static readonly Core.Market ForeignFutures = Privotec.Core.Market.Parse("UCMN");

		/// <summary> 
		/// 金融期货交易所
		/// </summary> 
		public static readonly Core.Market SpecialFutures = Privotec.Core.Market.Parse("UFIS");

		/// <summary>
		/// 上海金交所
		/// </summary> 
		public static readonly Core.Market ShangHaiGold = Privotec.Core.Market.Parse("USGG");

		/// <summary>
		/// 国际贵金属
		/// </summary> 
		public static readonly Core.Market PreciousMetal = Privotec.Core.Market.Parse("UCMC");

		/// <summary>
		/// 国际伦交所
		/// </summary> 
		public static readonly Core.Market LondonIce = Privotec.Core.Market.Parse("UCMS");

		/// <summary> 
		/// 新三板基础层
		/// </summary> 
		public static readonly Core.Market XinSanBan = Privotec.Core.Market.Parse( "USTA" );

		/// <summary> 
		/// 沪市债券
		/// </summary> 
		public static readonly Core.Market ShanghaiBond = Privotec.Core.Market.Parse("USHD");

		/// <summary>
		/// 深市债券
		/// </summary> 
		public static readonly Core.Market ShenzhenBond = Privotec.Core.Market.Parse("USZD"); 


		#region 强制使用unused命名
		/// <summary> 
		/// 新三板创新层
		/// </summary> 
		public static readonly Core.Market NewThreeBoardA = Privotec.Core.Market.Parse( "USTA" );

		/// <summary> 
		/// 新三板B(暂也就为基础层) 
		/// </summary> 
		public static readonly Core.Market NewThreeBoardB = Privotec.Core.Market.Parse( "USTB" );

		/// <summary> 
		/// 新三板TMT
		/// </summary> 
		public static readonly Core.Market NewThreeBoardT = Privotec.Core.Market.Parse( "USTT" );

		/// <summary> 
		/// 新三板指数
		/// </summary> 
		public static readonly Core.Market NewThreeBoardIndex = Privotec.Core.Market.Parse( "USTI" );

		#region 商品 
		
		/// <summary> 
		/// 国际财经：期货 - 商品 - 国际期货|国际财经
		/// </summary> 
		public static readonly Core.Market UKQBYG = Privotec.Core.Market.Parse( "UEUA" );

		/// <summary> 
		/// 国际财经：期货 - 指数
		/// </summary> 
		public static readonly Core.Market UKIndex = Privotec.Core.Market.Parse( "UEUI" );

		/// <summary> 
		/// 国际财经：期货 - 商品 - 国际期货|伦敦金银市场协会
		/// </summary> 
		public static readonly Core.Market YYLXFuture = Privotec.Core.Market.Parse( "UCMS" );

		#endregion

		#region 期权

		/// <summary> 
		/// 期权 - 指数
		/// </summary> 
		public static readonly Core.Market IndexOption = Privotec.Core.Market.Parse( "UIFB" );

		/// <summary> 
		/// 期权 - 大连
		/// </summary> 
		public static readonly Core.Market DLOption = Privotec.Core.Market.Parse( "UCFT" );
		
		/// <summary> 
		/// 期权 - 郑州
		/// </summary> 
		public static readonly Core.Market ZZOption = Privotec.Core.Market.Parse( "UCFL" );

		/// <summary> 
		/// 期权 - 上海
		/// </summary> 
		public static readonly Core.Market SHOption = Privotec.Core.Market.Parse( "UCFX" );

		/// <summary> 
		/// 期权 - 上海期权
		/// </summary> 
		public static readonly Core.Market SHANGFOption = Privotec.Core.Market.Parse(  "USOO" );

		/// <summary> 
		/// 期权 - 深圳期权
		/// </summary> 
		public static readonly Core.Market SHENFOption = Privotec.Core.Market.Parse(  "UZOO" );

		/// <summary> 
		/// 商品期货指数
		/// </summary> 
		public static readonly Core.Market UCMI = Privotec.Core.Market.Parse("UCMI");
		
		/// <summary> 
		/// 上证A股
		/// </summary> 
		public static readonly Core.Market USHA = Privotec.Core.Market.Parse("USHA");
				
		/// <summary> 
		/// 上证指数
		/// </summary> 
		public static readonly Core.Market USHI = Privotec.Core.Market.Parse("USHI");		

		/// <summary> 
		/// 深证A股
		/// </summary> 
		public static readonly Core.Market USZA = Privotec.Core.Market.Parse("USZA");
				
		/// <summary> 
		/// 深圳指数 
		/// </summary> 
		public static readonly Core.Market USZI = Privotec.Core.Market.Parse("USZI");

		/// <summary> 
		/// 风险警示（300%）
		/// </summary> 
		public static readonly Core.Market USHT = Privotec.Core.Market.Parse("USHT");

		/// <summary>
		/// 已交易日历
		/// </summary>
		public static readonly Core.Market USTM = Privotec.Core.Market.Parse("USTM");

		/// <summary>
		/// 郑州期货
		/// </summary>
		public static readonly Core.Market UDFM = Privotec.Core.Market.Parse("UDFM");

		/// <summary>
		/// 富时A2B+
		/// </summary>
		public static readonly Core.Market UZFM = Privotec.Core.Market.Parse("UZFM");

		/// <summary>
		/// 广期所指数
		/// </summary>
		public static readonly Core.Market UGFI = Privotec.Core.Market.Parse("UGFI");

		/// <summary>
		/// 广州期货交易所
		/// </summary>
		public static readonly Core.Market GuangZhouFutures = Privotec.Core.Market.Parse("UGFF");

		/// <summary>
		/// 广州商品期货交易所
		/// </summary>
		public static readonly Core.Market GZOption = Privotec.Core.Market.Parse("UGFO");

		/// <summary> 
		/// 科创板指数
		/// </summary>
		public static readonly Core.Market USKI = Privotec.Core.Market.Parse("USKI");
		
		/// <summary> 
		/// 科创板主板
		/// </summary>
		public static readonly Core.Market USKM = Privotec.Core.Market.Parse("USKM");

		/// <summary> 
		/// 科创板科技创新
		/// </summary>
		public static readonly Core.Market USKG = Privotec.Core.Market.Parse("USKG");

		/// <summary> 
		/// 创业板指数
		/// </summary>
		public static readonly Core.Market UZKI = Privotec.Core.Market.Parse("UZKI");

		/// <summary> 
		/// 创业板主板
		/// </summary>
		public static readonly Core.Market UZKM = Privotec.Core.Market.Parse("UZKM");

		/// <summary>
		/// 郑州商品系列期权
		/// </summary>
		public static readonly Core.Market ZZSOption = Privotec.Core.Market.Parse("UZSO");

		/// <summary>
		/// 大连商品系列期权
		/// </summary>
		public static readonly Core.Market DLSOption = Privotec.Core.Market.Parse("UDSO");

		/// <summary>
		/// 大连均价期货
		/// </summary>
		public static readonly Core.Market DaLianAvgFutures = Privotec.Core.Market.Parse("UDAF");

		/// <summary>
		/// 期权组合策略
		/// </summary>
		public static readonly Core.Market OptionStrategy = Privotec.Core.Market.Parse("UOPS");

		/// <summary>
		/// 广期所套利
		/// </summary>
		public static readonly Core.Market UGAM = Privotec.Core.Market.Parse("UGAM");

		/// <summary>
		/// CME实时行情
		/// </summary>
		public static readonly Core.Market UCTF = Privotec.Core.Market.Parse("UCTF");
		public static readonly Core.Market UCXF = Privotec.Core.Market.Parse("UCXF");
		public static readonly Core.Market UMEF = Privotec.Core.Market.Parse("UMEF");
		public static readonly Core.Market UNXF = Privotec.Core.Market.Parse("UNXF");

		/// <summary>
		/// 自定义套利
		/// </summary>
		public static readonly Core.Market UUAM = Privotec.Core.Market.Parse("UUAM");

		#endregion

		#endregion

		#endregion
	} 
}
