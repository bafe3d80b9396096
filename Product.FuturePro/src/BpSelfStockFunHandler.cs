/*
 * Mirrors a watch list owned by the data process: each edit is converted to DTOs and sent there
 * without touching the local list, and the local list is replaced only when Query returns. A
 * change notice triggers a Query, and SelfStockChanged is raised after that query completes, so
 * handlers read the refreshed SelfSecuities; mark notices pass straight through.
 */
using Jalsavan.Sdk;
using Privotec.Core;
using Privotec.Interface.Rpc;

namespace Product.FuturePro
{
    /// <summary>
    /// The watch list in a window process: kept by the data process (ISelfStockRpcService) and
    /// cached here; the cache is refreshed by Query and by the data process's change notices,
    /// which are handed on to the subscribers here as SelfStockChanged.
    /// </summary>
    public class BpSelfStockFunHandler : ISelfStockFun
    {
        private readonly ISelfStockRpcService _remote = DataProcessService.Get<ISelfStockRpcService>();

        private List<Security> _securities = new List<Security>();

        public BpSelfStockFunHandler()
        {
            // Attached in the constructor, so notices reach the instance as soon as it exists.
            _remote.SelfStockChanged += OnRemoteChanged;
            _remote.MarkChanged += () => MarkChanged?.Invoke();
        }

        public event SelfStockChangedEventHandler SelfStockChanged;

        public event Action MarkChanged;

        /// <summary>
        /// Returns the current list object; Query swaps in a new list rather than changing this
        /// one, so a reference taken earlier keeps the older contents.
        /// </summary>
        public List<Security> SelfSecuities => _securities;

        public bool IsSelfStockChanged => _remote.GetIsSelfStockChanged();

        public Task SyncNow() => Query();

        public async Task<List<Security>> Query()
        {
            var list = await _remote.Query().ConfigureAwait(false);
            // A null reply is treated as an empty watch list.
            _securities = (list ?? new List<SecurityDto>()).Select(s => s.ToModel()).ToList();
            return _securities;
        }

        /// <summary>
        /// Edits go to the data process only; SelfSecuities shows them after the next Query or
        /// change notice.
        /// </summary>
        public void Add(Security security, bool add_to_begin = true) => _remote.Add(security.ToDto(), add_to_begin);

        public void AddRange(IEnumerable<Security> securities, bool AddRange = true) => _remote.AddRange(ToDtos(securities), AddRange);

        public void Remove(Security security) => _remote.Remove(security.ToDto());

        public void RemoveRange(IEnumerable<Security> list) => _remote.RemoveRange(ToDtos(list));

        public bool Contains(Security security) => _remote.Contains(security.ToDto());

        public void MoveSecuritiesBefore(Security new_position_security, IEnumerable<Security> to_be_moved_securities) => _remote.MoveSecuritiesBefore(new_position_security.ToDto(), ToDtos(to_be_moved_securities));

        public void MoveSecuritiesAfter(Security new_position_security, IEnumerable<Security> to_be_moved_securities) => _remote.MoveSecuritiesAfter(new_position_security.ToDto(), ToDtos(to_be_moved_securities));

        public void MoveSecuritiesToEnd(IEnumerable<Security> to_be_moved_securities) => _remote.MoveSecuritiesToEnd(ToDtos(to_be_moved_securities));

        public void MoveSecuritiesToBegin(IEnumerable<Security> to_be_moved_securities) => _remote.MoveSecuritiesToBegin(ToDtos(to_be_moved_securities));

        public void NotifyMarkChanged() => _remote.NotifyMarkChanged();

        private void OnRemoteChanged(SelfStockChangedEventArgsDto args)
        {
            // ContinueWith without options runs whether Query succeeded or faulted, so the event
            // is still raised after a failed refresh; Added and Removed come from the notice
            // itself, with null lists turned into empty ones.
            _ = Query().ContinueWith(_ => SelfStockChanged?.Invoke(this, new SelfStockChangedEventArgs
            {
                Added = args?.Added?.Select(s => s.ToModel()).ToList() ?? new List<Security>(),
                Removed = args?.Removed?.Select(s => s.ToModel()).ToList() ?? new List<Security>(),
            }), TaskScheduler.Default);
        }

        /// <summary>
        /// A null sequence becomes an empty DTO list.
        /// </summary>
        private static List<SecurityDto> ToDtos(IEnumerable<Security> securities) => (securities ?? Enumerable.Empty<Security>()).Select(s => s.ToDto()).ToList();
    }
}
