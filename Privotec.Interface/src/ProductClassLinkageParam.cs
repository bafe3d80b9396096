using Flight.Base;

namespace Privotec.Interface
{
    /// <summary>
    /// A widget's product-class linkage: the class it chose and where it sits (page, container,
    /// group), so the widgets of its group follow it.
    /// </summary>
    public class ProductClassLinkageParam
    {
        public ProductClass ProductClass { get; set; }

        public int DiyPageHashCode { get; set; } = -1;

        public int DiyContainerHashCode { get; set; } = -1;

        public string DiyGroupName { get; set; } = string.Empty;
    }
}
