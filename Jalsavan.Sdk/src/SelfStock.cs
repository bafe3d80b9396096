/*
 * Holds the watch list in memory, read lazily from a per-account text file and written back only
 * by UploadSelfStockToCloud when an edit is pending. Every edit goes through Apply, which runs it
 * through MergeBehavors under the lock, replaces the cached list and raises SelfStockChanged with
 * what was added and removed. Query drops the cache and rereads the file, so edits not yet stored
 * are lost.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Privotec.Core;
using Privotec.Util;

namespace Jalsavan.Sdk
{
    /// <summary>
    /// The watch list of everything but futures, kept on this machine, one security a line in
    /// users\&lt;account&gt;\self_stock\SelfStock.txt (the futures watch list keeps its futures in the
    /// cloud). Edits apply at once and raise SelfStockChanged; UploadSelfStockToCloud stores them.
    /// </summary>
    public class SelfStock
    {
        private readonly object _lock = new object();
        private List<Security> _securities;

        public event SelfStockChangedEventHandler SelfStockChanged;

        /// <summary>True from an edit until the list is stored.</summary>
        public bool isNeedUpdate { get; private set; }

        public List<Security> SelfSecuities
        {
            // A copy, so callers cannot change the cached list.
            get { lock (_lock) return new List<Security>(Load()); }
        }

        /// <summary>
        /// With no account the empty part is skipped by Path.Combine, giving
        /// users\self_stock\SelfStock.txt.
        /// </summary>
        private static string FilePath => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", InnerUser.GetUserAccount() ?? string.Empty, "self_stock", "SelfStock.txt");

        public Task<List<Security>> Query()
        {
            lock (_lock)
            {
                _securities = null;
                return Task.FromResult(new List<Security>(Load()));
            }
        }

        public Task UploadSelfStockToCloud()
        {
            lock (_lock)
            {
                if (isNeedUpdate)
                {
                    var path = FilePath;
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    // One security per line by ToString; Load parses them back with FromString and
                    // drops any bad line.
                    File.WriteAllLines(path, Load().Select(s => s.ToString()));
                    isNeedUpdate = false;
                }
            }
            return Task.CompletedTask;
        }

        public void Add(Security security, bool addToBegin = true) => AddRange(new[] { security }, addToBegin);

        public void AddRange(IEnumerable<Security> securities, bool addToBegin = true) => Apply(SelfBehaveType.Add, addToBegin ? 0 : -1, securities);

        public void Remove(Security security) => RemoveRange(new[] { security });

        public void RemoveRange(IEnumerable<Security> securities) => Apply(SelfBehaveType.Remove, -1, securities);

        public void MoveSecuritiesBefore(Security security, IEnumerable<Security> securities)
        {
            var list = securities.ToList();
            lock (_lock)
            {
                // The position counts in the list with the moved securities taken out, as
                // MergeBehavors places a move: A,B,C,D moving [D] before B gives rest A,B,C, index
                // 1, result A,D,B,C.
                var rest = Load().Where(s => !list.Contains(s)).ToList();
                // An anchor not in the list gives -1, raised to 0: the head.
                Apply(SelfBehaveType.Move, Math.Max(rest.IndexOf(security), 0), list);
            }
        }

        public void MoveSecuritiesAfter(Security security, IEnumerable<Security> securities)
        {
            var list = securities.ToList();
            lock (_lock)
            {
                var rest = Load().Where(s => !list.Contains(s)).ToList();
                int index = rest.IndexOf(security);
                // An anchor not in the list sends them to the end; otherwise just past it, so
                // moving [A] after C in A,B,C,D gives rest B,C,D, index 2, result B,C,A,D.
                Apply(SelfBehaveType.Move, index < 0 ? -1 : index + 1, list);
            }
        }

        public void MoveSecuritiesToEnd(IEnumerable<Security> securities) => Apply(SelfBehaveType.Move, -1, securities);

        public void MoveSecuritiesToBegin(IEnumerable<Security> securities) => Apply(SelfBehaveType.Move, 0, securities);

        private void Apply(SelfBehaveType behave, int pos, IEnumerable<Security> securities)
        {
            // Bad securities are dropped before the edit is merged.
            var edit = new SelfStockEventInfo { Behave = behave, Pos = pos, securities = securities.Where(Security.IsGood).ToList() };
            List<Security> before, after;
            lock (_lock)
            {
                before = Load();
                // MergeBehavors returns a new list, so before keeps the old contents for the diff
                // below.
                after = before.MergeBehavors(new[] { edit });
                _securities = after;
                isNeedUpdate = true;
            }
            // A pure move yields empty Added and Removed.
            SelfStockChanged?.Invoke(this, new SelfStockChangedEventArgs
            {
                Added = after.Where(s => !before.Contains(s)).ToList(),
                Removed = before.Where(s => !after.Contains(s)).ToList(),
            });
        }

        private List<Security> Load()
        {
            if (_securities == null)
            {
                var path = FilePath;
                _securities = File.Exists(path) ? File.ReadAllLines(path).Select(Security.FromString).Where(Security.IsGood).ToList() : new List<Security>();
            }
            return _securities;
        }
    }
}
