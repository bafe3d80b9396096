namespace Privotec.Cbas
{
    /// <summary>
    /// What the mouse did for a usage event.
    /// </summary>
    public enum CbasUserInput
    {
        none,
        click,
        double_click,
        center_roll,
        hover,
        up_roll,
        down_roll,
    }
}
