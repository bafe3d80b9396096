/*
 * Carries a requested main code into SetApplicationCode and SetMainCode, together with position
 * info and flags that are forwarded to the main-code-changed event; IsNeedSendParent defaults to
 * true.
 */
using Flight.Base;
using Jalsavan.Sdk;

namespace Flight.Sdk
{
    public class MainCodeArgs
    {
        public Code_F newCode { get; set; }

        public PositionInfo newPositionInfo { get; set; }

        public bool IsQryPosSet { get; set; }

        public bool ForceSkip { get; set; }

        /// <summary>
        /// need send information to Flight parent
        /// </summary>
        public bool IsNeedSendParent { get; set; } = true;
    }
}
