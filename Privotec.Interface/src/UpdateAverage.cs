/*
 * Callback that carries a percentage as a double.
 */
namespace Privotec.Interface
{
    public delegate void UpdateAverageHandle(double percentage);
}
