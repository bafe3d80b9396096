using System.Windows;

namespace Flight.BusinessModule
{
    public class ColumnConfig
    {
        public ColumnColorType ColorType;

        public Visibility Visibility;

        public ColumnStyleType ColumnStyle;

        public int ID { get; set; }

        public bool CanEdit { get; set; }

        public string Name { get; set; }

        public int Width { get; set; }

        public ColumnType ColumnType { get; set; }

        /// <summary>
        /// -1 appears to mark a column with no sequence number set.
        /// </summary>
        public int SequenceNumber { get; set; } = -1;

        /// <summary>
        /// Columns default to right alignment.
        /// </summary>
        public HorizontalAlignment Horizontal = HorizontalAlignment.Right;
    }

    public enum ColumnColorType
    {
        Custom = 0,
        /// <summary>
        /// Presumably colours a value by its sign relative to zero; the shown code does not read
        /// this value.
        /// </summary>
        RiseByZero = 1,
        // names the tool bar's grids spell: rise-and-fall and profit-and-loss colouring by sign
        Fluctuate = RiseByZero, PNL = RiseByZero,
    }

    public enum ColumnStyleType
    {
        Default = 0,
        TextLink = 1,
        ShowTip = 2,
        Combox = 3,
        // names the query grids spell: link columns, and columns that answer a click (a code that jumps to its chart, an account with its details) with a hand cursor and tip
        链接类型 = TextLink, link = TextLink, HyperLink = TextLink, Underline = TextLink, 按钮类型 = ShowTip, CtrlToSkip = ShowTip, DblClickToSkip = ShowTip, Code = ShowTip, SymbolCode = ShowTip, FuturesStyle = ShowTip, AccountDetail = ShowTip, FetchName = ShowTip,
    }

    public enum ColumnType
    {
        // names the query grids spell; Dynamic, Color and Money columns are drawn their own way
        Text = String, TextColumn = String, Normal = String, Int = Number, IntNumber = Number, Integer = Number, number = Number, Numbers = Number, NumberColumn = Number,
        NumberWithoutZeroDecimal = Number, Double = Preceise, FloatNumber = Preceise, Price = Preceise, Fractions_3 = Preceise, Percent = Percentage, Dynamic = 4, Color, Money,
        String = 0,
        Preceise = 1,
        Number = 2,
        Percentage = 3,
    }
}
