namespace Privotec.Interface
{
    /// <summary>
    /// A chart that takes the display context of the page that holds it (which toolbox parts it
    /// shows, how it remembers its period).
    /// </summary>
    public interface IDiyContext
    {
        ChartDisplayContext ChartDisContext { get; set; }
    }
}
