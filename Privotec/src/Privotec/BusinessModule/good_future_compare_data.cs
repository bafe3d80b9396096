/*
 * Sorts securities by one field of their per-security field map, then cuts out one page of the
 * sorted keys for a grid. It also reports the full count so the grid can size its scrolling. One
 * shared instance is reached through the static field, since the constructor is private. The two
 * sort methods differ only in how a security without the sort field is handled.
 */
using Privotec.Core;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System;

namespace Privotec.BusinessModule
{
    public class good_future_compare_data
    {
        public event stocklist_changed_handler receive_data_changed;
        private Dictionary<Block, List<Security>> stock_future_securites = new Dictionary<Block, List<Security>>();
        private Dictionary<SortParam, List<Security>> OrderedList = new Dictionary<SortParam, List<Security>>();
        public static good_future_compare_data instance = new good_future_compare_data();
        ReaderWriterLockSlim locker = new ReaderWriterLockSlim();
        private good_future_compare_data()
        {

        }

        /// <summary>
        /// The sort field is read with the Dictionary indexer, so any entry missing
        /// grid_sort_args.sort_by throws KeyNotFoundException. MainContractOrderBy exists for data
        /// where the field may be absent.
        /// </summary>
        public OrderedResult OrderBy(IEnumerable<KeyValuePair<Security, Dictionary<Field, object>>> data, SortArgs grid_sort_args)
        {
            var  list = (grid_sort_args.order == SortOrder.Ascending)
                    ? data.OrderBy(v => 
                    {
                        var mem = v.Value[grid_sort_args.sort_by];
                        // Values that IsBad flags get a sentinel so they end up last in both
                        // directions. Ascending uses double.MaxValue. The descending branch hits
                        // this Descending check and returns double.MinValue.
                        if (mem.IsBad() && grid_sort_args.order == SortOrder.Descending)
                        {
                        return double.MinValue;
                        }
                        if (mem.IsBad() )
                        {
                            return double.MaxValue;
                        }

                        return mem;
                    }).ToList()
                    :
                      data.OrderByDescending(v => 
                      {
                          var mem = v.Value[grid_sort_args.sort_by];
                          if (mem.IsBad() && grid_sort_args.order == SortOrder.Descending)
                          {
                              return double.MinValue;
                          }
                          if (mem.IsBad())
                          {
                              return double.MaxValue;
                          }
                          return mem;
                      }).ToList();
            // Paging example: with 10 sorted items, begin 8 and count 5, result_count is 2 and
            // GetRange(8, 2) returns items 8 and 9. With begin 12, result_count is -2 and an empty
            // list is returned.
            var result_count = list.Count - grid_sort_args.begin;
            var result = new List<Security>();
            if (result_count > 0)
            {
                // The min of result_count and count keeps GetRange inside the list whenever begin
                // is zero or more.
                result = list.Select(it => it.Key)
                                         .ToList().GetRange(grid_sort_args.begin, Math.Min(result_count, Math.Min(grid_sort_args.count, list.Count)));
            }
            // Total is the size of the whole sorted set, not of the returned page.
            return new OrderedResult {Securities= result, Total= list.Count };
        }
        public OrderedResult MainContractOrderBy(IEnumerable<KeyValuePair<Security, Dictionary<Field, object>>> data, SortArgs grid_sort_args)
        {
     
            var list = (grid_sort_args.order == SortOrder.Ascending)
                    ? data.OrderBy(v =>
                    {
                        // A missing sort field leaves mem null instead of throwing. The null then
                        // goes through the same IsBad checks as a stored value.
                        object mem = null;
                        if (v.Value.ContainsKey(grid_sort_args.sort_by))
                        {
                            mem = v.Value[grid_sort_args.sort_by];
                        }
                        if (mem.IsBad() && grid_sort_args.order == SortOrder.Descending)
                        {
                            return double.MinValue;
                        }
                        if (mem.IsBad() )
                        {
                            return double.MaxValue;
                        }

                        return mem;
                    }).ToList()
                    : data.OrderByDescending(v =>
                    {
                        object mem = null;
                        if (v.Value.ContainsKey(grid_sort_args.sort_by))
                        {
                            mem = v.Value[grid_sort_args.sort_by];
                        }
                      
                        if (mem.IsBad() && grid_sort_args.order == SortOrder.Descending)
                        {
                            return double.MinValue;
                        }
                        if (mem.IsBad())
                        {
                            return double.MaxValue;
                        }
                        return mem;
                    }).ToList();
            // Paging here matches OrderBy: Securities holds at most count keys starting at begin,
            // and Total counts every input entry.
            var result_count = list.Count - grid_sort_args.begin;
            var result = new List<Security>();
            if (result_count > 0)
            {
                result = list.Select(it => it.Key)
                                         .ToList().GetRange(grid_sort_args.begin, Math.Min(result_count, Math.Min(grid_sort_args.count, list.Count)));
            }
            return new OrderedResult { Securities = result, Total = list.Count };
        }
  
    } 
}
