using System.Collections.Generic;

namespace Privotec.CompositeControl.WatchAssist
{
    /// <summary>
    /// The user's own blocks of the watch assistant, by block id.
    /// </summary>
    public class WatchAssistSelfBlockModel
    {
        public List<int> BlockIds { get; set; } = new List<int>();
    }
}
