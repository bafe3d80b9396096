/*
 * Pairs a small-mode flag and an initial width with a read-only outer Border.
 */
namespace Privotec.Interface
{
    public interface ISmallOrMax
    {
        bool IsSmall { get; set; }

        double InitWidth { get; set; }

        System.Windows.Controls.Border outer_border { get; }
    }
}
