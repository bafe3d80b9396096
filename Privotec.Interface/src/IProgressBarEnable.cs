/*
 * Exposes a single readable and settable Enabled flag for a progress bar.
 */
using System.Windows.Controls;
using System.Windows;
using Privotec.Core;
using System.Windows.Threading;

namespace Privotec.Interface
{
    public interface IProgressBarEnable
    {
        bool Enabled
        {
            get;
            set;
        }
    }
}
