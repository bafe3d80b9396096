using Privotec.Core;

namespace Privotec.Sdk
{
    /// <summary>
    /// The user's quote settings of this session: securities are the recently browsed ones (the
    /// block Blocks.my_recent). Nothing records a visit, so the list stays empty.
    /// </summary>
    public class UserConfig
    {
        public static UserConfig Current { get; } = new UserConfig();

        public List<Security> securities { get; } = new List<Security>();
    }
}
