namespace Flight.Base
{
    /// <summary>
    /// A contract as the simulation counter lists it: the contract and its commission, one rate by
    /// money and one by volume.
    /// </summary>
    public class ContractInfoEx
    {
        public ContractInfo ContractInfo { get; set; }

        public double CommisionRate { get; set; }

        public double Commision { get; set; }
    }
}
