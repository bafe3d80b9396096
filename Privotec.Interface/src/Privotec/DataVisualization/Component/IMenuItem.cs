/*
 * Defines a context-menu item that is notified, with a security and a period, when its menu opens,
 * and that exposes a settable current security and a settable header text key.
 */
#region Using Directives

using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows;
using System.Windows.Controls;

using Privotec.Core;

#endregion

namespace Privotec.DataVisualization.Component
{
    public interface IMenuItem
    {
        /// <summary>
        /// 右键菜单item的跟新。
        /// </summary>

        void OnNotifyContextMenuOpening(Security security, Period period);

        /// <summary>
        /// 当前资源
        /// </summary>
        Security CurSecurity
        {
            get;
            set;
        }





        string HeaderTextKey
        {
            get;
            set;
        }
    }


}
