namespace Privotec.Sdk
{
    /// <summary>
    /// Argument of ConsoleCommands.quotation_active_sub_page_tabitem: the key of the sub page
    /// (a period key) to select.
    /// </summary>
    public class sub_page_path_args
    {
        public sub_page_path_args(string primaryKey)
        {
            primary_key = primaryKey;
        }

        public string primary_key { get; }
    }
}
