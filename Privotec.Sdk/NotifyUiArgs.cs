using System;

namespace Privotec.Sdk
{
    /// <summary>
    /// A switch of the notification settings changed elsewhere, named by its path.
    /// </summary>
    public class NotifyUiArgs : EventArgs
    {
        public string UiPath { get; set; }

        public bool IsChecked { get; set; }
    }
}
