using System.Windows.Controls;

namespace Privotec.Sdk
{
    /// <summary>
    /// The period chooser shared by the chart groups of the program: one check box per period
    /// (its Tag the period), checked for the periods the bar shows.
    /// </summary>
    public class MultiPageSettingInstance
    {
        public static readonly MultiPageSettingInstance instance = new MultiPageSettingInstance();

        public List<CheckBox> list_check_box { get; } = new List<CheckBox>();
    }
}
