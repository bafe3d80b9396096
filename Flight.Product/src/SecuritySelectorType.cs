namespace Flight.Product
{
    /// <summary>
    /// What the contract picker is opened for; the order board opens it to select a contract.
    /// </summary>
    public enum SecuritySelectorType
    {
        Sellect,
    }
}
