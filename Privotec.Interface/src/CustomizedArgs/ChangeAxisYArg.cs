/*
 * Carries one Y-axis value type as chart event data; the constructor sets it.
 */
namespace Privotec.Interface.CustomizedArgs
{
    public class ChangeAxisYArg : ChartEventArgs
    {
        /// <summary>
        /// axis Y type
        /// </summary>
        public Axis.YAxisValueType yType;

        public ChangeAxisYArg(Axis.YAxisValueType type)
        {
            yType = type;
        }
    }
}
