using System;
using System.Collections.Generic;

namespace Jalsavan.Sdk
{
    /// <summary>
    /// One column in a layout. Two items are equal when their real_id matches, so List.IndexOf and
    /// duplicate checks ignore id, Width and PrivotecWidth.
    /// </summary>
    public class TableSchemeItem:IEquatable<TableSchemeItem>
    {
        /// <summary>
        /// id is the value sent in the cloud string. real_id is the key used for matching, taken
        /// from id through FavoriteTableHeadCloud.GetRealId.
        /// </summary>
        public long id;
        public long real_id;
        public int Width;
        /// <summary>
        /// PrivotecWidth is never read from or written to the cloud string. Merge and Update carry it
        /// over from the local item with the same real_id.
        /// </summary>
        public int PrivotecWidth;
        public TableSchemeItem()
        {
        }
        public virtual bool Equals(TableSchemeItem other)
        {
            return real_id==other.real_id;
        }
    }
    /// <summary>
    /// A named, indexed column set. isChanged marks local edits that have not been uploaded yet. It
    /// decides how downloaded columns are combined with local ones.
    /// </summary>
    public class TableScheme
    {
        public List<TableSchemeItem> _items = new List<TableSchemeItem>();
        public string _name;
        public int _index;
        public bool isChanged = false;
        private object _sync = new object();
        public TableScheme(string scheme_name, int scheme_index)
        {
            _index = scheme_index;
            _name = scheme_name;
        }
        /// <summary>
        /// With local edits, the local order is kept and unseen remote columns are appended.
        /// Without them, the remote columns come first, followed by local-only columns. Items with
        /// real_id 0 are dropped from the source in both cases.
        /// </summary>
        public void Merge(List<TableSchemeItem> source)
        {
            lock (_sync)
            {
                if (isChanged)
                {
                    foreach (TableSchemeItem r in source)
                    {
                        // IndexOf compares by real_id, so a remote column whose real_id is already
                        // present is skipped even when its width differs.
                        if (r.real_id != 0 && _items.IndexOf(r) < 0)
                        {
                            _items.Add(r);
                        }
                    }
                }
                else
                { 
                    // Copy PrivotecWidth onto the incoming items before they replace the local ones,
                    // so the local-only width survives the merge.
                    foreach (TableSchemeItem r in source)
	                {
                        foreach(TableSchemeItem t in _items)
                        {
                            if(t.real_id==r.real_id)
                            {
                                r.PrivotecWidth = t.PrivotecWidth;
                                break;
                            }
                        }
	                }
                    // Build a new list instead of editing _items in place. Duplicate real_ids in
                    // the source collapse to the first one.
                    List<TableSchemeItem> temp = new List<TableSchemeItem>();
                    foreach (TableSchemeItem r in source)
                    {
                        if (r.real_id != 0 && temp.IndexOf(r) < 0)
                        {
                            temp.Add(r);
                        }
                    }
                    // Local columns that are missing remotely are kept, including ones with
                    // real_id 0.
                    foreach (TableSchemeItem r in _items)
                    {
                        if (temp.IndexOf(r) < 0)
                        {
                            temp.Add(r);
                        }
                    }
                    _items = temp;
                }
            }
        }
        /// <summary>
        /// Replaces the columns with the source list outright. Only PrivotecWidth is kept from matching
        /// local items. The list object itself becomes _items, so later changes to source show up
        /// here.
        /// </summary>
        public void Update(List<TableSchemeItem> source)
        {
            lock (_sync)
            {
                foreach (TableSchemeItem r in source)
                {
                    foreach (TableSchemeItem t in _items)
                    {
                        if (t.real_id == r.real_id)
                        {
                            r.PrivotecWidth = t.PrivotecWidth;
                            break;
                        }
                    }
                }
                _items = source;
            }
        }
    }
}
