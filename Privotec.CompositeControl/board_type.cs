namespace Privotec.CompositeControl
{
    /// <summary>
    /// The kinds of quote grid SecurityGridHelper makes; the DIY-arbitrage one is the only one known.
    /// </summary>
    public enum board_type
    {
        DiyArbitrage,
    }
}
