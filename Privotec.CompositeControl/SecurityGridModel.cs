using Privotec.Core;

namespace Privotec.CompositeControl
{
    /// <summary>
    /// What a quote grid made by SecurityGridHelper shows and offers: its block, board kind, first
    /// sort, name, frozen columns and the menu items and icons it supports.
    /// </summary>
    public class SecurityGridModel
    {
        public Block ReqBlock { get; set; }

        public board_type BoardType { get; set; }

        public Field SortField { get; set; }

        public SortOrder SortOrder { get; set; }

        public string GridDisplayName { get; set; }

        public int DefaultFrozenColumnCount { get; set; }

        public bool IsSupportOrderMenuItem { get; set; }

        public bool IsSupportColumnSet { get; set; }

        public bool IsSupportGoToQuotationPage { get; set; }

        public bool IsFromArbitrageRightMeun { get; set; }

        public bool IsSupportAddArbitrageMenuItem { get; set; }

        public bool IsSupportMarkSortMenuItem { get; set; }

        public bool IsSupportAddSecurityIcon { get; set; }
    }
}
