using System;
using System.Collections.Generic;

namespace Jalsavan.Sdk
{
    /// <summary>
    /// Hands out ids for custom query fields. FavoriteTableHeadCloud asks for one when a downloaded
    /// field definition comes under an id that a different local definition already holds, so both
    /// are kept. A new id lies in the range the upload collects as field columns, has bits 12 to 14
    /// clear (its column key, GetRealId, is itself), and differs in that key from the clashing id and
    /// from every id handed out before.
    /// </summary>
    public static class IwencaiIdManager
    {
        private const int MinId = 33619968;
        private const int MaxId = 2147418112;
        private static readonly HashSet<int> issued = new HashSet<int>();
        private static readonly Random random = new Random();

        public static int CreateId(int id)
        {
            lock (issued)
            {
                while (true)
                {
                    int newId = random.Next(MinId, MaxId + 1) & ~0x7000;
                    if (newId != (id & ~0x7000) && issued.Add(newId))
                    {
                        return newId;
                    }
                }
            }
        }
    }
}
