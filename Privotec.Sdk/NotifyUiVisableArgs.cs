using System;

namespace Privotec.Sdk
{
    /// <summary>
    /// Shows or hides a part of the notification centre, named by its path.
    /// </summary>
    public class NotifyUiVisableArgs : EventArgs
    {
        public string UiPath { get; set; }

        public bool Visable { get; set; }
    }
}
