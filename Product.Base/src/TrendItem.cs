
/*
 * Holds a numeric trend count with its dropdown and selection texts, both empty by default.
 */
namespace Product.Base
{
    public class TrendItem
    {
        public double Count { get; set; }




        public string DropdownText { get; set; } = string.Empty;



        public string SelectionText { get; set; } = string.Empty;

    }
}
