/*
 * Tracks parent orders and the orders bound to them. Parent orders are looked up by condition
 * order ID, with an optional trade group ID defaulting to empty, or by their own ID. Orders are
 * added, bound, updated, modified or deleted per BrokerAccount, and whole accounts or groups can
 * be removed.
 */
using Flight.Base;

namespace Privotec.Interface.Rpc
{
    public interface IMultiCondiOrderManagerService
    {
        CondiParentOrder GetParentOrder(string conditionOrderID, string tradeGroupID = "");

        CondiParentOrder GetParentOrderByID(string parentOrderID);

        /// <summary>
        /// order defaults to null, so a binding can be made from the parent ID, account and order
        /// ID alone.
        /// </summary>
        void BindOrder(string parentOrderID, BrokerAccount account, string orderID, CondiRespOrder order = null);

        void AddParentOrder(ParentOrder parentOrder);

        void UpdateOrder(ParentOrder parentOrder, BrokerAccount account, CondiRespOrder order);

        void ModifyOrder(ParentOrder parentOrder, BrokerAccount account, string orderID);
        void DeleteOrder(ParentOrder parentOrder, BrokerAccount account, string orderID);

        void UpdateOrAddOrder(BrokerAccount account, CondiRespOrder order);

        void RemoveAccount(BrokerAccount account, string oldGroupID);

        void Remove(string groupID);
    }
}
