using System;

namespace Privotec.Sdk
{
    /// <summary>
    /// A notice that came in, and whether it pops up.
    /// </summary>
    public class NotifyIncomeArgs : EventArgs
    {
        public NotifyData data { get; set; }

        public bool IsPopu { get; set; }
    }
}
