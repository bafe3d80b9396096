/*
 * Chart event arguments naming one ComponentType, given to the constructor and settable
 * afterwards.
 */
namespace Privotec.Interface.CustomizedArgs
{
    public class KeyResultArgs : ChartEventArgs
    {
        public ComponentType ComponentType { get; set; }

        public KeyResultArgs(ComponentType componentType)
        {
            this.ComponentType = componentType;
        }

    }
}
