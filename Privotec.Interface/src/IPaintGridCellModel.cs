/*
 * Describes one painted grid cell. It holds the cell's text, numeric source value and format,
 * brushes, layout rectangles, the field and security it belongs to, and text styling flags.
 */
using System.Windows;
using System.Windows.Media;
using Privotec.Core;

namespace Privotec.Interface
{
    public interface IPaintGridCellModel
    {
        string DisplayText
        {
            // Emptiness of the text is what sorting uses to tell rows with
            // data from rows without.
            get;set;//用于排序有无数据的基础数据
        }

        /// <summary>
        /// SourceData is a double while DisplayText is a string, so the cell keeps a raw number
        /// beside its shown text.
        /// </summary>
        double SourceData
        {
            get;
            set;
        }

        CellValueFormat CellFormat
        {
            get;
            set;
        }

        bool IsTextDisabled
        {
            get;
            set;
        }

        /// <summary>
        /// The foreground is a read-only Brush while the background is a settable key string, so
        /// the two are supplied in different ways.
        /// </summary>
        Brush ForegroundBrush
        {
            get;
        }

        string BackgroundBrushKey
        {
            get;
            set;
        }

        /// <summary>
        /// Two rectangles are kept, one for the whole cell and a separate one for the security
        /// name.
        /// </summary>
        Rect CurrentCellRect
        {
            get;
            set;
        }

        Rect SecurityNameRect
        {
            get;
            set;
        }

        /// <summary>
        /// Field and Security are read-only here, so through this interface a cell stays tied to
        /// one field and one security.
        /// </summary>
        Field Field
        {
            get;
        }

        Security Security
        {
            get;
        }

        bool IsUnderLine
        {
            get;
            set;
        }

        bool IsBold
        {
            get;
            set;
        }

        /// <summary>
        /// 是否显示当前合约-合约实现上添加合约标识
        /// </summary>
        bool IsShowMainContractBorder
        {
            get; set;
        }
    }
}
