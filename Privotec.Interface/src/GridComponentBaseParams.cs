/*
 * Base parameter class for grid components, holding one flag, IsDiyWidget, false by default.
 */
namespace Privotec.Interface
{
    public class GridComponentBaseParams
    {

        public bool IsDiyWidget { get; set; }
    }
}
