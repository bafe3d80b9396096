/*
 * Holds an observable list of MouseOrderData items for data binding.
 */
using System.Collections.ObjectModel;

namespace Flight.Product
{
    public class MouseOrderViewModel
    {
        public ObservableCollection<MouseOrderData> MouseOrderDatas { get; set; } = new ObservableCollection<MouseOrderData> ();
    }
}
