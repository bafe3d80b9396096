using System;
using System.Collections.Generic;
using System.Windows.Controls;
using Privotec.Core;
using Privotec.Util;

namespace Privotec.BusinessModule
{
    /// <summary>
    /// The hits of a typed key (KeyboardElfSearch), one KeyboardElfItem each, the first selected;
    /// a clicked hit is Picked. A search overtaken by a later one is dropped.
    /// </summary>
    public class KeyboardElfHitList : ListBox
    {
        private int _query;

        public event Action<Security> Picked;

        public async void Find(string key)
        {
            int query = ++_query;
            List<CodeListItem> hits;
            try
            {
                hits = await KeyboardElfSearch.Search(key);
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError("KeyboardElfHitList search error:" + ex);
                return;
            }
            if (query != _query)
            {
                return;
            }
            Items.Clear();
            foreach (var hit in hits)
            {
                var item = new KeyboardElfItem { code_item = hit };
                item.ClickHandler += security => Picked?.Invoke(security);
                Items.Add(item);
            }
            SelectedIndex = hits.Count > 0 ? 0 : -1;
        }

        /// <summary>Picks the selected hit, if any.</summary>
        public void PickSelected()
        {
            if (SelectedItem is KeyboardElfItem item)
            {
                Picked?.Invoke(new Security(item.code_item.market_str, item.code_item.code));
            }
        }
    }
}
