namespace Privotec.CompositeControl
{
    /// <summary>
    /// The kinds of quote grid SecurityGridHelper makes; the commit names the DIY-arbitrage one only.
    /// </summary>
    public enum board_type
    {
        DiyArbitrage,
    }
}
