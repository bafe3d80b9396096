using System.Collections.Generic;
using System.Linq;
using Privotec.Core;

namespace Jalsavan.Sdk
{
    public static class SelfStockExtension
    {
        /// <summary>
        /// A copy of the list with the queued edits applied in their order: an add puts the
        /// securities not yet listed at its place, a remove takes them out, a move takes them out
        /// and puts them back at its place.
        /// </summary>
        public static List<Security> MergeBehavors(this List<Security> securities, IEnumerable<SelfStockEventInfo> behaviours)
        {
            var result = new List<Security>(securities ?? new List<Security>());
            foreach (var behaviour in behaviours)
            {
                var moved = behaviour.securities ?? new List<Security>();
                switch (behaviour.Behave)
                {
                    case SelfBehaveType.Add:
                        Insert(result, behaviour.Pos, moved.Where(s => !result.Contains(s)).Distinct().ToList());
                        break;
                    case SelfBehaveType.Remove:
                        result.RemoveAll(moved.Contains);
                        break;
                    case SelfBehaveType.Move:
                        var present = moved.Where(result.Contains).Distinct().ToList();
                        result.RemoveAll(present.Contains);
                        Insert(result, behaviour.Pos, present);
                        break;
                }
            }
            return result;
        }

        private static void Insert(List<Security> list, int pos, List<Security> items)
        {
            list.InsertRange(pos < 0 || pos > list.Count ? list.Count : pos, items);
        }
    }
}
