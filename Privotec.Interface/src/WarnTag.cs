using Privotec.Core;

namespace Privotec.Interface
{
    /// <summary>
    /// The security a search box last chose, with its display name, kept in the box's Tag for the
    /// warning to be set on it.
    /// </summary>
    public class WarnTag
    {
        public WarnTag(Security security, string name)
        {
            Security = security;
            Name = name;
        }

        public Security Security { get; }

        public string Name { get; }
    }
}
