/*
 * Forwards named actions, status updates and show requests to the controller held by
 * DrawLineToolInit.Instance, tagging each one with a page and, for actions, a mouse type. Every
 * method reads the controller at call time and does nothing while it is null.
 */
using Drawing.Abstraction.DrawLineToolInterface;
using System.Windows.Input;

namespace Privotec.DrawLineTool.Util
{
    public class DrawlineCbasControl
    {
        internal static void SendActionInPage(params string[] actionName)
        {
            if (DrawLineToolInit.Instance.CbasController != null)
                DrawLineToolInit.Instance.CbasController.SendActionHandler(ICbasController.ActionPage.KDataWindow, null, ICbasController.MouseType.Click, actionName);
        }

        /// <summary>
        /// Same as the click overload, but it passes the key event along and marks the action as an
        /// Enter key press.
        /// </summary>
        internal static void SendActionInPage(KeyEventArgs keyEventArgs, params string[] actionName)
        {
            if (DrawLineToolInit.Instance.CbasController != null)
                DrawLineToolInit.Instance.CbasController.SendActionHandler(ICbasController.ActionPage.KDataWindow, keyEventArgs, ICbasController.MouseType.EnterKey, actionName);
        }
        /// <summary>
        /// Sends to the Common page rather than KDataWindow, and passes no event or mouse type.
        /// </summary>
        internal static void SendStatusAnyWhere(params string[] actionName)
        {
            if (DrawLineToolInit.Instance.CbasController != null)
                DrawLineToolInit.Instance.CbasController.SendStatusHandler(ICbasController.ActionPage.Common, actionName);
        }
        internal static void SendShowHandler(params string[] actionName)
        {
            if (DrawLineToolInit.Instance.CbasController != null)
                DrawLineToolInit.Instance.CbasController.SendShowHandler(ICbasController.ActionPage.KDataWindow, actionName);
        }
    }
}
