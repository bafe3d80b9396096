/*
 * Builds a two-half account funds panel once and then refreshes its figures from an AssetInfo
 * snapshot. The constructor sets the background, makes mainGrid the widget's Content and calls
 * InitView. InitView splits mainGrid into two equal halves holding leftGrid and rightGrid. Each
 * half is a two-column table: GridAddNameLabel puts a bordered caption in column 0, and
 * GridAddValueLabel puts one of the pre-made value Label fields in column 1 of the same row.
 * UpdateCapital only rewrites those fields' Content, so every refresh reuses the same label
 * instances and never touches the layout.
 */
using Flight.Base;
using Flight.Product.Controls;
using Privotec.UI;
using Privotec.UI.Controls;
using System.Windows;
using System.Windows.Controls;
using UserControl = System.Windows.Controls.UserControl;

namespace Flight.Product;

/// <summary>
/// Content is assigned in this class's constructor, which runs after the Widget base constructor,
/// so it replaces any content the base may have set.
/// </summary>
public class CapitalStatusWidget : Widget
{
    /// <summary>
    /// Root layout: column 0 holds leftGrid and column 1 holds rightGrid.
    /// </summary>
    private Grid mainGrid = new()
    {
        HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
        VerticalAlignment = System.Windows.VerticalAlignment.Stretch
    };

    /// <summary>
    /// Stretch alignment lets the table fill its whole half, so the star rows and columns divide
    /// the full available space.
    /// </summary>
    private Grid leftGrid = new()
    {
        HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
        VerticalAlignment = System.Windows.VerticalAlignment.Stretch
    };

    private Grid rightGrid = new()
    {
        HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
        VerticalAlignment = System.Windows.VerticalAlignment.Stretch
    };

    /// <summary>
    /// Every value cell is a field so that UpdateCapital can reach it. Each one is created here
    /// with right alignment and a 5-unit bottom margin, and InitView gives it its cell. Each field
    /// must be placed only once, because a WPF element that already has a visual parent cannot be
    /// added under a second border.
    /// </summary>
    private Label
        lblQcqy = new()
        {
            Margin = new Thickness(0, 0, 0, 5),
            VerticalAlignment = VerticalAlignment.Center,
            HorizontalAlignment = System.Windows.HorizontalAlignment.Right
        }, //期初权益

        lblDtqy = new()
        {
            Margin = new Thickness(0, 0, 0, 5),
            VerticalAlignment = VerticalAlignment.Center,
            HorizontalAlignment = System.Windows.HorizontalAlignment.Right
        }, //动态权益

        lblHbzr = new()
        {
            Margin = new Thickness(0, 0, 0, 5),
            VerticalAlignment = VerticalAlignment.Center,
            HorizontalAlignment = System.Windows.HorizontalAlignment.Right
        }, //货币质入

        lblHbzc = new()
        {
            Margin = new Thickness(0, 0, 0, 5),
            VerticalAlignment = VerticalAlignment.Center,
            HorizontalAlignment = System.Windows.HorizontalAlignment.Right
        }, //货币质出

        lblKzyje = new()
        {
            Margin = new Thickness(0, 0, 0, 5),
            VerticalAlignment = VerticalAlignment.Center,
            HorizontalAlignment = System.Windows.HorizontalAlignment.Right
        }, //可质押金额

        lblCrj = new()
        {
            Margin = new Thickness(0, 0, 0, 5), VerticalAlignment = VerticalAlignment.Center,
            HorizontalAlignment = System.Windows.HorizontalAlignment.Right
        }, //出入金

        lblQlj = new()
        {
            Margin = new Thickness(0, 0, 0, 5), VerticalAlignment = VerticalAlignment.Center,
            HorizontalAlignment = System.Windows.HorizontalAlignment.Right
        }, //权利金

        lblSxf = new()
        {
            Margin = new Thickness(0, 0, 0, 5), VerticalAlignment = VerticalAlignment.Center,
            HorizontalAlignment = System.Windows.HorizontalAlignment.Right
        }, //手续费

        lblKyzj = new()
        {
            Margin = new Thickness(0, 0, 0, 5), VerticalAlignment = VerticalAlignment.Center,
            HorizontalAlignment = System.Windows.HorizontalAlignment.Right
        }, //可用资金

        lblKqzj = new()
        {
            Margin = new Thickness(0, 0, 0, 5), VerticalAlignment = VerticalAlignment.Center,
            HorizontalAlignment = System.Windows.HorizontalAlignment.Right
        }, //可取资金

        lblPcyk = new()
        {
            Margin = new Thickness(0, 0, 0, 5), VerticalAlignment = VerticalAlignment.Center,
            HorizontalAlignment = System.Windows.HorizontalAlignment.Right
        }, //平仓盈亏（率）

        lblDsfy = new()
        {
            Margin = new Thickness(0, 0, 0, 5), VerticalAlignment = VerticalAlignment.Center,
            HorizontalAlignment = System.Windows.HorizontalAlignment.Right
        }, //盯市浮盈（率）

        lblBz = new()
        {
            Margin = new Thickness(0, 0, 0, 5), VerticalAlignment = VerticalAlignment.Center,
            HorizontalAlignment = System.Windows.HorizontalAlignment.Right
        }, //币种

        lblQqsz = new()
        {
            Margin = new Thickness(0, 0, 0, 5), VerticalAlignment = VerticalAlignment.Center,
            HorizontalAlignment = System.Windows.HorizontalAlignment.Right
        }, //期权市值

        lblSzqy = new()
        {
            Margin = new Thickness(0, 0, 0, 5), VerticalAlignment = VerticalAlignment.Center,
            HorizontalAlignment = System.Windows.HorizontalAlignment.Right
        }, //市值权益

        lblBzj = new()
        {
            Margin = new Thickness(0, 0, 0, 5), VerticalAlignment = VerticalAlignment.Center,
            HorizontalAlignment = System.Windows.HorizontalAlignment.Right
        }, //保证金

        lblGdbzj = new()
        {
            Margin = new Thickness(0, 0, 0, 5), VerticalAlignment = VerticalAlignment.Center,
            HorizontalAlignment = System.Windows.HorizontalAlignment.Right
        }, //挂单保证金

        lblDjzz = new()
        {
            Margin = new Thickness(0, 0, 0, 5), VerticalAlignment = VerticalAlignment.Center,
            HorizontalAlignment = System.Windows.HorizontalAlignment.Right
        }, //冻结资金

        lblGdsxf = new()
        {
            Margin = new Thickness(0, 0, 0, 5), VerticalAlignment = VerticalAlignment.Center,
            HorizontalAlignment = System.Windows.HorizontalAlignment.Right
        }, //挂单手续费

        lblZjsyl = new()
        {
            Margin = new Thickness(0, 0, 0, 5), VerticalAlignment = VerticalAlignment.Center,
            HorizontalAlignment = System.Windows.HorizontalAlignment.Right
        }; //资金使用率

    /// <summary>
    /// InitView fills mainGrid after it has become Content; all label fields already exist at this
    /// point because field initializers run first.
    /// </summary>
    public CapitalStatusWidget()
    {
        this.SetBackgroundKey(BrushKeys.F1);
        Content = mainGrid;
        InitView();
    }

    private void InitView()
    {
        // Two equal star columns give each table half the widget's width.
        mainGrid.AddColumns(new GridLength(1, GridUnitType.Star), new GridLength(1, GridUnitType.Star));
        mainGrid.AddChildFLight(leftGrid, 0, 0);
        mainGrid.AddChildFLight(rightGrid, 1, 0);

        mainGrid.SetBackgroundKey(BrushKeys.F1);

        // Both tables use the same top and bottom margins (10 and 40), so their heights match and
        // their rows line up. The right table has no left margin because the left table's 20-unit
        // right margin already separates them.
        leftGrid.Margin = new Thickness(20, 10, 20, 40);
        rightGrid.Margin = new Thickness(0, 10, 20, 40);

        //添加资金列表的数据部分
        {
            // These eleven equal star rows, plus the one added further down, give twelve rows of
            // equal height for captions and values in rows 0 to 11.
            leftGrid.AddRows(new GridLength(1, GridUnitType.Star), new GridLength(1, GridUnitType.Star),
                new GridLength(1, GridUnitType.Star), new GridLength(1, GridUnitType.Star),
                new GridLength(1, GridUnitType.Star), new GridLength(1, GridUnitType.Star),
                new GridLength(1, GridUnitType.Star), new GridLength(1, GridUnitType.Star),
                new GridLength(1, GridUnitType.Star), new GridLength(1, GridUnitType.Star),
                new GridLength(1, GridUnitType.Star));

            leftGrid.AddColumns(new GridLength(1, GridUnitType.Star), new GridLength(1, GridUnitType.Star));

            // Arguments are column then row, so these captions fill column 0 of rows 0 to 6.
            GridAddNameLabel(leftGrid, "期初权益", 0, 0);
            GridAddNameLabel(leftGrid, "动态权益", 0, 1);
            GridAddNameLabel(leftGrid, "货币质入", 0, 2);
            GridAddNameLabel(leftGrid, "货币质出", 0, 3);
            GridAddNameLabel(leftGrid, "可质押金额", 0, 4);
            GridAddNameLabel(leftGrid, "出入金", 0, 5);
            GridAddNameLabel(leftGrid, "权利金", 0, 6);

            // Each value label must use the same row index as its caption; a wrong index puts a
            // figure beside the wrong caption.
            GridAddValueLabel(leftGrid, lblQcqy, 1, 0);
            GridAddValueLabel(leftGrid, lblDtqy, 1, 1);
            GridAddValueLabel(leftGrid, lblHbzr, 1, 2);
            GridAddValueLabel(leftGrid, lblHbzc, 1, 3);
            GridAddValueLabel(leftGrid, lblKzyje, 1, 4);
            GridAddValueLabel(leftGrid, lblCrj, 1, 5);
            GridAddValueLabel(leftGrid, lblQlj, 1, 6);

            // This adds the twelfth row, which rows 7 to 11 need. Without it, WPF would clamp row
            // 11 onto the last defined row (10), and the last two entries would overlap.
            leftGrid.AddRows(new GridLength(1, GridUnitType.Star));

            GridAddNameLabel(leftGrid, "手续费", 0, 7);
            GridAddNameLabel(leftGrid, "可用资金", 0, 8);
            GridAddNameLabel(leftGrid, "可取资金", 0, 9);
            GridAddNameLabel(leftGrid, "平仓盈亏（率）", 0, 10);
            GridAddNameLabel(leftGrid, "盯市浮盈（率）", 0, 11);


            GridAddValueLabel(leftGrid, lblSxf, 1, 7);
            GridAddValueLabel(leftGrid, lblKyzj, 1, 8);
            GridAddValueLabel(leftGrid, lblKqzj, 1, 9);
            GridAddValueLabel(leftGrid, lblPcyk, 1, 10);
            GridAddValueLabel(leftGrid, lblDsfy, 1, 11);
        }

        //添加资金列表的数据部分
        {
            // This table also gets twelve equal rows but uses only rows 0 to 7, so rows 8 to 11
            // stay empty. Because both tables have the same height and row count, each caption
            // here stays level with the matching row on the left.
            rightGrid.AddRows(new GridLength(1, GridUnitType.Star), new GridLength(1, GridUnitType.Star),
                new GridLength(1, GridUnitType.Star), new GridLength(1, GridUnitType.Star),
                new GridLength(1, GridUnitType.Star), new GridLength(1, GridUnitType.Star),
                new GridLength(1, GridUnitType.Star), new GridLength(1, GridUnitType.Star),
                new GridLength(1, GridUnitType.Star), new GridLength(1, GridUnitType.Star),
                new GridLength(1, GridUnitType.Star));

            // Same two-column split as the left table: captions in column 0, values in column 1.
            rightGrid.AddColumns(new GridLength(1, GridUnitType.Star), new GridLength(1, GridUnitType.Star));

            GridAddNameLabel(rightGrid, "币种", 0, 0);
            GridAddNameLabel(rightGrid, "期权市值", 0, 1);
            GridAddNameLabel(rightGrid, "市值权益", 0, 2);
            GridAddNameLabel(rightGrid, "保证金", 0, 3);
            GridAddNameLabel(rightGrid, "挂单保证金", 0, 4);
            GridAddNameLabel(rightGrid, "冻结资金", 0, 5);

            GridAddValueLabel(rightGrid, lblBz, 1, 0);
            GridAddValueLabel(rightGrid, lblQqsz, 1, 1);
            GridAddValueLabel(rightGrid, lblSzqy, 1, 2);
            GridAddValueLabel(rightGrid, lblBzj, 1, 3);
            GridAddValueLabel(rightGrid, lblGdbzj, 1, 4);
            GridAddValueLabel(rightGrid, lblDjzz, 1, 5);

            rightGrid.AddRows(new GridLength(1, GridUnitType.Star));

            GridAddNameLabel(rightGrid, "挂单手续费", 0, 6);
            GridAddNameLabel(rightGrid, "资金使用率", 0, 7);

            GridAddValueLabel(rightGrid, lblGdsxf, 1, 6);
            GridAddValueLabel(rightGrid, lblZjsyl, 1, 7);
        }
    }

    /// <summary>
    /// Builds a fresh caption cell on each call. The label stretches to fill the border, with its
    /// text left-aligned and centred vertically, and gets the F1 background so the cell interior
    /// matches the panel. The border gets a 1-unit outline in the L1 brush.
    /// </summary>
    private void GridAddNameLabel(Grid grid, string caption, int column, int row)
    {
        var label = new Label
        {
            VerticalAlignment = System.Windows.VerticalAlignment.Stretch,
            HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
            HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left,
            VerticalContentAlignment = System.Windows.VerticalAlignment.Center
        };
        var border = new System.Windows.Controls.Border
        {
            VerticalAlignment = System.Windows.VerticalAlignment.Stretch,
            HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
            BorderThickness = new Thickness(1),
            Child = label
        };
        // The caption and background are set after the objects are built but before the cell is
        // added to the grid.
        border.SetBorderBrushKey(BrushKeys.L1);
        label.Content = caption;
        label.SetBackgroundKey(BrushKeys.F1);
        grid.AddChildFLight(border, column, row, 1, 1);
    }

    /// <summary>
    /// Wraps an existing field label in the same kind of 1-unit L1 border used for captions, so the
    /// value cells match the caption cells. The label keeps its own right alignment and margin from
    /// its field initializer.
    /// </summary>
    private void GridAddValueLabel(Grid grid, Label label, int column, int row)
    {
        var border = new System.Windows.Controls.Border
        {
            VerticalAlignment = System.Windows.VerticalAlignment.Stretch,
            HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
            BorderThickness = new Thickness(1),
            Child = label
        };
        border.SetBorderBrushKey(BrushKeys.L1);
        grid.AddChildFLight(border, column, row, 1, 1);
    }

    /// <summary>
    /// Overwrites every value label from one snapshot and builds no new elements. As with any WPF
    /// element, the labels may only be changed on the thread that created them. A null assetInfo
    /// throws on the first property read, before any label changes. The "f2" format uses the
    /// current culture, so 1234.5 shows as 1234.50 where the decimal separator is a dot.
    /// </summary>
    public void UpdateCapital(AssetInfo assetInfo)
    {
        lblQcqy.Content = assetInfo.PreBalance.ToString("f2"); //期初权益
        lblDtqy.Content = assetInfo.CurrentBalance.ToString("f2"); //动态权益
        lblHbzr.Content = assetInfo.MortgageIn.ToString("f2"); //货币质入
        lblHbzc.Content = assetInfo.MortgageOut.ToString("f2"); //货币质出
        lblKzyje.Content = assetInfo.MortgageableFund.ToString("f2"); //可质押金额
        // The net deposit shown is inflow minus outflow. For example, InBalance 2000 and
        // OutBalance 1000 give 1000.00; if outflow is larger, the result is negative.
        lblCrj.Content = (assetInfo.InBalance - assetInfo.OutBalance).ToString("f2"); //出入金
        lblQlj.Content = assetInfo.Premium.ToString("f2"); //权利金
        lblSxf.Content = assetInfo.Commission.ToString("f2"); //手续费
        lblKyzj.Content = assetInfo.Available.ToString("f2"); //可用资金
        lblKqzj.Content = assetInfo.Withdraw.ToString("f2"); //可取资金

        //根据资金曲线算，（上日余额+今日入金-今日出金）
        var ylNetAmount = assetInfo.CloseProfit;
        // The ratio's base is the previous balance plus today's net deposit. For example,
        // CloseProfit 500 with PreBalance 10000, InBalance 2000 and OutBalance 1000 gives 500 /
        // 11000 ≈ 0.0455, which FormatPercent then renders. What appears when that base is zero
        // depends on Divide.
        var percent = ylNetAmount.Divide(assetInfo.PreBalance + assetInfo.InBalance - assetInfo.OutBalance);
        lblPcyk.Content = $"{assetInfo.CloseProfit:f2}" + $"({percent.FormatPercent()})"; //平仓盈亏（率）
        // The second ratio is measured against Margin rather than the balance base used above. For
        // example, DropIncome 300 with Margin 6000 gives 0.05.
        lblDsfy.Content = $"{assetInfo.DropIncome:f2}" +
                          $"({assetInfo.DropIncome.Divide(assetInfo.Margin).FormatPercent()})"; //盯市浮盈（率）

        // The currency cell shows the enum member's description from GetEnumDescription, not a
        // number.
        lblBz.Content = assetInfo.Currency.GetEnumDescription(); //币种
        lblBzj.Content = $"{assetInfo.Margin:f2}"; //保证金
        lblGdbzj.Content = $"{assetInfo.FrozenMargin:f2}"; //挂单保证金
        lblDjzz.Content = $"{assetInfo.FrozenBalance:f2}"; //冻结资金
        lblGdsxf.Content = $"{assetInfo.FrozenCommission:f2}"; //挂单手续费

        // Usage is one minus the share of the current balance that is still available. For
        // example, Available 8000 and CurrentBalance 10000 give 1 - 0.8 = 0.2 before formatting.
        lblZjsyl.Content =
            (1 - assetInfo.Available.Divide(assetInfo.CurrentBalance)).FormatPercent("f2"); //资金使用率
        // These two cells belong to the right table but are filled last; the order here does not
        // matter, because each assignment touches only its own label.
        lblQqsz.Content = assetInfo.OptionBalance.ToString("f2"); //期权市值
        lblSzqy.Content = assetInfo.MarketValue.ToString("f2"); //市值权益
    }
}
