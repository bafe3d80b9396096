/*
 * Contract a host uses to tell a drawing-line control which page owns it and which security and
 * period it should show, and whether the control can be shared.
 */
using Privotec.Core;
using System.Windows.Controls;

namespace Drawing.Abstraction.DrawLineToolInterface
{
    public enum DrawLineControlOwnerType
    {
        IndividualStockPage, //个股tab
        MultiStockPage,      //多股同列tab
        DIYPage,             //定制tab
        K线图,
        分时图,
        /// <summary>
        /// Default is an alias of IndividualStockPage, so both names have the same value.
        /// </summary>
        Default = IndividualStockPage
    }

    public interface IDrawLineControl
    {
        /// <summary>
        /// /5.2.20版本开始，[IndividualStockPage]要求平仓线使用带合约盈亏和持仓量的静态划线数据，不带合约盈亏和持仓量的静态划线数据传"Multi_Page"；
        /// /6.3.0版本开始，[MultiStockPage]不允许创建平仓线，模版保存包含平仓线的静态数据，传"Multi_Page"；
        /// /[DIYPage]不创建平仓线，不使用静态数据，使用"DIY_BUSINESS_PAGE"；
        /// /实现[DrawLineControlOwnerType]枚举值的的绘图服务器请求的消息体不一样
        /// /使用枚举值的来源为ICandleFunction的IDrawLineControl widget
        /// </summary>
        void SetDrawLineControlOwnerType(DrawLineControlOwnerType type);

        void SetPeriod(Security security, int periodID, Grid grid);

        bool Shareable { get; set; }

        /// <summary>
        /// Takes exactly the same arguments as SetPeriod.
        /// </summary>
        void SetNewSecurity(Security security, int periodID, Grid grid);

    }
}
