namespace Privotec.CompositeControl.Trade
{
    /// <summary>
    /// A bank card of the bank-futures transfer boxes.
    /// </summary>
    public class BankAccountItem
    {
        public string bankId { get; set; }

        public string bankName { get; set; }

        public string bankCardId { get; set; }

        public override string ToString() => bankName + " " + bankCardId;
    }
}
