namespace Privotec.Sdk
{
    /// <summary>
    /// The commands widgets of one window send each other.
    /// </summary>
    public static class ConsoleCommands
    {
        /// <summary>
        /// A security chosen in the keyboard wizard (KeyboardElfResultCastArgs).
        /// </summary>
        public static readonly ConsoleCommand keyboard_elf_result_cast = new ConsoleCommand(nameof(keyboard_elf_result_cast));

        /// <summary>
        /// Selects a sub page (sub_page_path_args) of the quotation page.
        /// </summary>
        public static readonly ConsoleCommand quotation_active_sub_page_tabitem = new ConsoleCommand(nameof(quotation_active_sub_page_tabitem));

        public static readonly ConsoleCommand F10_url_change_cast = new ConsoleCommand(nameof(F10_url_change_cast));

        public static readonly ConsoleCommand SetChartGroupFocus = new ConsoleCommand(nameof(SetChartGroupFocus));
    }
}
