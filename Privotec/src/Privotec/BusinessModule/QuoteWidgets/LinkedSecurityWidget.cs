using Privotec.Core;
using Privotec.Interface;
using Privotec.Sdk.ModuleModel;

namespace Privotec.BusinessModule
{
    /// <summary>
    /// A widget of one security, the one its window links (set through ISecuritySettable): a new
    /// security is followed (Follow); setting the same one again does nothing.
    /// </summary>
    public abstract class LinkedSecurityWidget : Widget, ISecuritySettable
    {
        private Security _security;

        public Security security
        {
            get => _security;
            set
            {
                if (Equals(_security, value))
                {
                    return;
                }
                _security = value;
                Follow();
            }
        }

        /// <summary>Shows the security's data (and follows it where the widget does).</summary>
        protected abstract void Follow();
    }
}
