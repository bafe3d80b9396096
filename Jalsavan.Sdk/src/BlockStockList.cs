using Jalsavan.Sdk;

namespace Privotec.Sdk
{
    /// <summary>
    /// The watchlist groups in the order the user sees them (platform type of namespace
    /// Privotec.Sdk, built in Jalsavan.Sdk beside BlockStockSubItem). bChanged is set by each change
    /// of the order or membership, so the order entry is uploaded again; Version is the cloud version
    /// of that entry.
    /// </summary>
    public class BlockStockList
    {
        public List<BlockStockSubItem> blocklist = new List<BlockStockSubItem>();

        public bool bChanged;

        public int Version;

        public List<BlockStockSubItem> GetList()
        {
            return blocklist;
        }

        public int GetCount()
        {
            return blocklist.Count;
        }

        /// <summary>
        /// The groups the user made himself, the default and indicator groups (ids 35 to 42) aside.
        /// </summary>
        public int GetUnSystemBlockCount()
        {
            return blocklist.Count(o => o.id < 35 || o.id > 42);
        }

        public bool Exis(BlockStockSubItem block)
        {
            return blocklist.Contains(block);
        }

        /// <summary>
        /// Appends the group; changed false when it is read from the file or the cloud, not edited.
        /// </summary>
        public void Add(BlockStockSubItem block, bool changed = true)
        {
            blocklist.Add(block);
            if (changed)
            {
                bChanged = true;
            }
        }

        public void Remove(BlockStockSubItem block)
        {
            if (blocklist.Remove(block))
            {
                bChanged = true;
            }
        }

        public void Clear()
        {
            blocklist.Clear();
        }

        /// <summary>
        /// Puts the groups in the order of the ids given; groups whose id is not given keep their
        /// order after them.
        /// </summary>
        public void Sort(List<int> ids)
        {
            blocklist = blocklist.OrderBy(o => ids.IndexOf(o.id) < 0 ? int.MaxValue : ids.IndexOf(o.id)).ToList();
            bChanged = true;
        }
    }
}
