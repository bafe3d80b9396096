/*
 * Identifies a widget linkage group by an integer id, with shared instances for the special groups
 * and for groups 1 to 4. WidgetGroup does not override Equals, so comparison is by reference, and
 * ToString gives G plus the id, for example G-2 for NoGroup.
 */
namespace Privotec.Interface
{
    public class WidgetGroup
    {
        private int group_id;

        public WidgetGroup(int group_id)
        {
            this.group_id = group_id;
        }

        public override string ToString()
        {
            return "G" + this.group_id.ToString();
        }
    }

    public sealed class WidgetGroups
    {
        public static WidgetGroup NoGroup = new WidgetGroup(-2);      //不参与组联动

        public static WidgetGroup Standalone = new WidgetGroup(-1); //单组件单独应用

        public static WidgetGroup InLayout = new WidgetGroup(0);    //组合布局场景

        public static WidgetGroup Number01 = new WidgetGroup(1);

        public static WidgetGroup Number02 = new WidgetGroup(2);

        public static WidgetGroup Number03 = new WidgetGroup(3);

        public static WidgetGroup Number04 = new WidgetGroup(4);
    }
}
