/*
 * Styles a data grid through brush keys passed as strings, plus a header brush object and a column
 * padding width.
 */
namespace Privotec.Interface
{
    public interface ISetSecurityGridUI
    {
        void SetDataGridBackGround(string BackGroundKey);

        void SetAlternativeBackGround(string DefaultBrush, string AlternativeBrush);

        void SetHeaderBackGround(string brushkey, System.Windows.Media.Brush Background);

        void SetColumnPadding(double width);
    }
}
