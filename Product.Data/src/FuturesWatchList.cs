/*
 * Keeps a futures watch list in step with a cloud copy and passes every other kind of security to
 * a separate SelfStock instance. Edits to futures entries are not sent at once. They are queued as
 * behaviour records, applied over the last downloaded cloud snapshot by CurrentSecuities, and
 * uploaded by SyncFuturesWatchListAsync, which the timer runs every two minutes, or five seconds
 * after an edit. Each sync downloads against the local version, uploads the merged list against
 * that version, drops the behaviours that went up, and downloads again to adopt any newer
 * snapshot. The _isNeedUpdate flag marks the cached lists as stale. Only QueryWatchListAsync and
 * the end of a sync start the timer, and change events stay silent until a first snapshot is held.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using Privotec.Api.Web.JalsavanCloud;
using Privotec.Core;
using Privotec.Sdk;
using Jalsavan.Sdk;
using Privotec.Core.Protocols;
using Privotec.Util;
using Google.Protobuf;
using System.Text;

namespace Product.Data
{
    /// <summary>
    /// Implements ISelfStockFun by splitting each call by market. Securities whose market passes
    /// IsFuturesSelf take the queued-behaviour path here, diy arbitrage markets are dropped on add,
    /// and the rest go to _stockWatchListManager.
    /// </summary>
    public class FuturesWatchList : ISelfStockFun
    {
        /// <summary>
        /// Business name, storage path and client type are passed unchanged to both AccountStorage
        /// calls, so download and upload address the same stored data.
        /// </summary>
        private static readonly string s_bizName = "futures";
        private static readonly string s_path = "/futuresselfcode";
        private static readonly string s_clientType = "pc";
        /// <summary>
        /// Cap checked by IsFuturesWatchListFull with a strict greater-than. With 600 futures
        /// entries adds still go through; once the count is 601 or more they are refused.
        /// </summary>
        private static readonly int s_maxSelfCodeCount = 600;
        /// <summary>
        /// Normal sync period in milliseconds: 120000 ms is two minutes. AddBehaviour lowers it to
        /// 5000 ms, and the finally block of each sync sets it back to this value.
        /// </summary>
        private static readonly int s_updateInterval = 120000;
        /// <summary>
        /// Not started here. QueryWatchListAsync starts it, and each sync stops it while it runs
        /// and starts it again in finally, so ticks are paused during a sync.
        /// </summary>
        private readonly System.Timers.Timer _timer = new System.Timers.Timer();

        // 行为列表，保证加入、删除、删除、删除、移动、加入、加入、加入顺序不变，可以进行优化
        private readonly List<SelfStockEventInfo> _behavious = new List<SelfStockEventInfo>();
        /// <summary>
        /// Holds every non-futures security. Its SelfStockChanged is forwarded by
        /// CallBackSelfStockChanged, and its own isNeedUpdate flag feeds IsNeedUpdate.
        /// </summary>
        private readonly SelfStock _stockWatchListManager = new SelfStock();
        /// <summary>
        /// Serializes SyncFuturesWatchListAsync, so syncs from the timer and from SyncNow run one
        /// at a time.
        /// </summary>
        private readonly AsyncLock _watchListSyncLock = new AsyncLock();
        /// <summary>
        /// Shared empty list, sent as both Added and Removed when listeners only need to reread. It
        /// must stay empty because every such notification reuses it.
        /// </summary>
        private readonly List<Security> _emptySecurities = new List<Security>();

        /// <summary>
        /// Set while a sync is inside the lock; a caller that sees it set returns at once instead
        /// of queueing a second sync.
        /// </summary>
        private bool _isUpdating;
        /// <summary>
        /// Marks the cached lists as stale; CurrentSecuities clears it when it rebuilds.
        /// </summary>
        private bool _isNeedUpdate;
        /// <summary>
        /// Last cloud snapshot, null until a download succeeds. Its VersionNumber is the version
        /// sent on the next download and upload, and while it is null RaiseSelfStockChangedEvent
        /// raises nothing.
        /// </summary>
        private SelfStockStamp _currentSelfStockStamp;
        /// <summary>
        /// True when either this class or _stockWatchListManager has changes not yet folded into
        /// the caches.
        /// </summary>
        private bool IsNeedUpdate
        {
            get => _isNeedUpdate || _stockWatchListManager.isNeedUpdate;

        }
        /// <summary>
        /// Combined futures and other watch list; each read may rebuild the caches through
        /// GetAllWatchList.
        /// </summary>
        public List<Security> SelfSecuities { get => GetAllWatchList(); }
        public event SelfStockChangedEventHandler SelfStockChanged;
        public event Action MarkChanged;
        /// <summary>
        /// True while any futures edit is still queued, including edits whose upload failed and are
        /// waiting to be sent again.
        /// </summary>
        public bool IsSelfStockChanged
        {
            get
            {
                lock (_behavious)
                {
                    return _behavious.Count > 0;
                }

            }
        }
        /// <summary>
        /// Futures view: the snapshot's securities, plus any entries still held in the
        /// SelfStockManager arbitrage store, with the queued behaviours applied over them by
        /// MergeBehavors. When nothing is stale, or no snapshot exists yet, the previous result is
        /// returned unchanged even if the flag is set.
        /// </summary>
        public List<Security> CurrentSecuities
        {
            get
            {
                if (IsNeedUpdate && _currentSelfStockStamp != null)
                {
                    // Copied, so adding the arbitrage entries leaves the snapshot's own list
                    // untouched.
                    var currSelfCodeSecurities = new List<Security>(_currentSelfStockStamp.Securities);
                    // 兼容历史 行权自选存储的问题
                    foreach (var security in SelfStockManager.instance.ArbitrageSelfSecurities)
                    {
                        if (!currSelfCodeSecurities.Contains(security))
                        {
                            currSelfCodeSecurities.Add(security);
                        }
                    }
                    // Taken under the behaviour lock because edits and syncs change that list from
                    // timer and caller threads.
                    lock (_behavious)
                    {
                        _localWatchlistCacheSecurities = currSelfCodeSecurities.MergeBehavors(_behavious);
                    }
                    // Only this flag is cleared; _stockWatchListManager.isNeedUpdate is left as it
                    // is, so IsNeedUpdate can still read true after this rebuild.
                    _isNeedUpdate = false;
                }
                return _localWatchlistCacheSecurities;
            }
        }
        /// <summary>
        /// Both caches start empty, so the getters return a usable list before the first snapshot
        /// arrives.
        /// </summary>
        private List<Security> _localWatchlistCacheSecurities = new List<Security>(); // 仅仅用自选的标的
        private List<Security> _localAllWatchListCache = new List<Security>(); // 自选股中对应所有列表

        /// <summary>
        /// Wires the timer tick and the forwarding of the other list's change events. No network
        /// call happens until Query or SyncNow runs.
        /// </summary>
        public FuturesWatchList()
        {
            _timer.Interval = s_updateInterval;
            _timer.Elapsed += TickEventHandler;
            _stockWatchListManager.SelfStockChanged += CallBackSelfStockChanged;
        }

        /// <summary>
        /// 获取自选股中对应的所有列表
        /// </summary>
        /// <returns></returns>
        private List<Security> GetAllWatchList()
        {
            // Fast path returns a copy of the combined cache, so callers can change what they get
            // without touching the cache.
            if (!IsNeedUpdate)
            {
                return _localAllWatchListCache.ToList();
            }
            List<Security> watchSecurities;
            // The first read of CurrentSecuities does the rebuild and clears _isNeedUpdate; the
            // second read, on the next line, returns the cached result.
            if (CurrentSecuities != null)
            {
                watchSecurities = new List<Security>(CurrentSecuities);
            }
            else
            {
                watchSecurities = new List<Security>();
            }
            // Read after the futures view has been rebuilt, so the membership test below uses the
            // current futures cache.
            var localWatchListSecurities = _stockWatchListManager.SelfSecuities;
            if (localWatchListSecurities != null)
            {
                foreach (var localWatchListItem in localWatchListSecurities)
                {
                    // An other-list entry is added unless it is already in the futures view or its
                    // market counts as futures self, so a security held by both lists shows once.
                    // Futures entries come first, followed by the other entries in their own
                    // order.
                    if (!_localWatchlistCacheSecurities.Contains(localWatchListItem) &&
                        !localWatchListItem.Market.IsFuturesSelf())
                    {
                        watchSecurities.Add(localWatchListItem);
                    }
                }
            }
            // Drops null, bad and unsupported entries before caching the combined list.
            _localAllWatchListCache = watchSecurities.Where(f => !Security.IsNullOrBad(f) && (!f.isUnsurpport)).ToList();
            return _localAllWatchListCache;
        }

        /// <summary>
        /// Runs a sync on the thread pool and then asks listeners to refresh, whether or not
        /// anything changed. If a sync is already running, the call skips syncing but still sends
        /// the refresh.
        /// </summary>
        public Task SyncNow()
        {
            return Task.Run(async () =>
            {
                await SyncFuturesWatchListAsync();
                NotifyRefreshSelfStock();
            });
        }

        /// <summary>
        /// Timer callback declared async void, so all work sits inside try and failures only reach
        /// the log. It syncs the futures list, uploads the other list through
        /// _stockWatchListManager, marks the caches stale and notifies.
        /// </summary>
        private async void TickEventHandler(object sender, ElapsedEventArgs e)
        {
            try
            {
                await SyncFuturesWatchListAsync(); // 同步列表
                //自选内置股票去除后 定时触发通知前端刷新自选股
                await _stockWatchListManager.UploadSelfStockToCloud(); // 上传其他及（期货）自选
                // Set after both uploads, so the next read picks up whatever either list changed.
                _isNeedUpdate = true;
                NotifyRefreshSelfStock(); // 通知自选刷新
            }
            catch (Exception exc)
            {
                UploadLogToApm($"[TickEventHandler] 定时器触发事件异常 {exc}");
            }
        }

        /// <summary>
        /// An empty delta tells listeners to reread the lists rather than apply changes.
        /// </summary>
        private void NotifyRefreshSelfStock()
        {
            RaiseSelfStockChangedEvent(new SelfStockChangedEventArgs()
            {
                Added = _emptySecurities,
                Removed = _emptySecurities
            });
        }

        // 定期更新本地自选
        private async Task SyncFuturesWatchListAsync()
        {
            // Returns at once if another sync is running, instead of waiting to run a second one
            // straight afterwards.
            if (_isUpdating)
            {
                return;
            }
            using (await _watchListSyncLock.LockAsync())
            {
                _isUpdating = true;
                try
                {
                    // Stopped so that no tick fires during the sync; finally restarts the timer
                    // with the normal period.
                    _timer.Stop();
                    // 0 is used when no snapshot is held, and it is the only requested version for
                    // which DownloadCloudDataAsync seeds the default list.
                    long localWatchListVersion = 0;
                    if (_currentSelfStockStamp != null)
                    {
                        localWatchListVersion = _currentSelfStockStamp.VersionNumber;
                    }
                    var cloudWatchListSelfStockStamp = await DownloadCloudDataAsync(localWatchListVersion);//从云端下载自选股票
                    // A null result or a negative VersionNumber ends the sync here. Finally still
                    // restarts the timer, and queued behaviours wait for the next tick.
                    if (cloudWatchListSelfStockStamp == null || cloudWatchListSelfStockStamp.VersionNumber < 0)  //获取失败 退出方法 等待下次定时器触发
                    {
                        return;
                    }
                    // Cloud newer than local. With no local edits the snapshot is simply adopted.
                    // With edits, it is adopted and its version becomes the upload base, so the
                    // edits are replayed over the newer list. Example: local 5, cloud 7, one
                    // pending add: the snapshot becomes 7 and the merged list is uploaded against
                    // 7.
                    if (cloudWatchListSelfStockStamp.VersionNumber > localWatchListVersion)
                    {
                        lock (_behavious)
                        {
                            if (_behavious.Count == 0)//如果本地无行为
                            {
                                _currentSelfStockStamp = cloudWatchListSelfStockStamp;
                                _isNeedUpdate = true;
                                return;
                            }
                        }
                        _currentSelfStockStamp = cloudWatchListSelfStockStamp;
                        localWatchListVersion = cloudWatchListSelfStockStamp.VersionNumber;
                    }
                    else
                    {
                        // Cloud not newer and nothing queued: there is nothing to upload.
                        lock (_behavious)
                        {
                            if (_behavious.Count == 0)
                            {
                                return;
                            }
                        }
                    }
                    lock (_behavious)
                    {

                        // Tags only the behaviours present now. An edit queued during the upload
                        // keeps its own state, so it is not marked as done below.
                        foreach (var behaviour in _behavious)
                        {
                            behaviour.state = SelfState.Requesting;
                        }
                        // Forces CurrentSecuities, read on the upload line, to rebuild from the
                        // snapshot plus these behaviours instead of returning an older cache.
                        _isNeedUpdate = _behavious.Count > 0;
                    }
                    // Uploads the whole merged futures list, not just the changes, against
                    // localWatchListVersion.
                    bool hasUploadSuccess = await UploadDataToCloudAsync(CurrentSecuities, localWatchListVersion);
                    lock (_behavious)
                    {
                        // Only the behaviours that were sent receive the outcome; the others are
                        // left untouched.
                        foreach (var behaviour in _behavious)
                        {
                            if (behaviour.state == SelfState.Requesting)
                            {
                                behaviour.state = hasUploadSuccess ? SelfState.RequestSucceeded : SelfState.RequestFailed;
                            }
                        }
                    }
                    // On failure the behaviours stay queued as RequestFailed and are sent again by
                    // the next sync.
                    if (!hasUploadSuccess) //如果上传操作失败 退出方法 等待下次定时器触发
                    {
                        return;
                    }
                    lock (_behavious)
                    {
                        // Keeps every behaviour not marked RequestSucceeded, which covers edits
                        // queued during the upload, and flags the cache as stale if any remain.
                        var notRequested = _behavious.Where(item => item.state != SelfState.RequestSucceeded).ToList();//去除已上传自选股票
                        _behavious.Clear();
                        if (notRequested.Any())
                        {
                            _behavious.AddRange(notRequested);
                            _isNeedUpdate = true;
                        }
                    }
                    //兼容 行权自选存储 迁移回FuturesWatchList的cloud数据
                    var localWatchListArbitrageSelfStock = SelfStockManager.instance.ArbitrageSelfSecurities;
                    // After a successful upload, the arbitrage entries that CurrentSecuities
                    // merged in are part of what was sent, so the local arbitrage store is
                    // emptied.
                    if (localWatchListArbitrageSelfStock != null && localWatchListArbitrageSelfStock.Count > 0)
                    {
                        // 清空本地行权自选股数据
                        SelfStockManager.SaveArbitrageSecurities(new List<Security>());
                    }
                    // Downloads again with version 0 to read back what the cloud now holds, and
                    // adopts it only if its version is above the one just uploaded against.
                    var cloudWatchListSelfStockStampEnd = await DownloadCloudDataAsync(0);
                    if (cloudWatchListSelfStockStampEnd == null || cloudWatchListSelfStockStampEnd.VersionNumber < 0)
                    {
                        return;
                    }
                    // Example: uploading against 7 and reading back 8 replaces the snapshot and
                    // marks the caches stale; reading back 7 or less keeps the current snapshot.
                    if (cloudWatchListSelfStockStampEnd.VersionNumber > localWatchListVersion)
                    {
                        _currentSelfStockStamp = cloudWatchListSelfStockStampEnd;
                        _isNeedUpdate = true;
                    }
                }
                catch (Exception e)
                {
                    // Any exception ends the sync and is only logged. Queued behaviours stay in
                    // the list, and the next sync marks and sends them again.
                    UploadLogToApm($"[SyncFuturesWatchList] exception occurs: {e}");
                }
                finally
                {
                    // Setting Interval back to the normal period undoes any five-second shortening
                    // made by AddBehaviour.
                    _timer.Start();
                    _timer.Interval = s_updateInterval;
                    _isUpdating = false;
                }
            }

        }

        #region ISelfStockFun 实现
        /// <summary>
        /// Checks the combined list, so it covers both futures and other securities, and it may
        /// rebuild the caches.
        /// </summary>
        public bool Contains(Security security)
        {
            if (Security.IsNullOrBad(security))
                return false;
            return SelfSecuities.Contains(security);
        }

        /// <summary>
        /// 添加行为
        /// </summary>
        /// <param name="selfStockEventInfo"></param>
        private void AddBehaviour(SelfStockEventInfo selfStockEventInfo)
        {
            // Setting Interval on a running System.Timers.Timer restarts its countdown, so the
            // upload comes about five seconds after the latest edit. If the timer has not been
            // started yet, the edit waits until it is.
            lock (_behavious)
            {
                _behavious.Add(selfStockEventInfo);
                _isNeedUpdate = true;
                _timer.Interval = 5000; // 把时间缩短到5秒，避免用户的操作被覆盖
            }
        }

        /// <summary>
        /// 回调的自选变化事件
        /// </summary>
        /// <param name="sender">发送人</param>
        /// <param name="args">参数</param>
        private void CallBackSelfStockChanged(object sender, SelfStockChangedEventArgs args)
        {
            // Passes the other list's events through the same snapshot check and dispatcher as the
            // futures events.
            RaiseSelfStockChangedEvent(args);
        }

        /// <summary>
        /// 发送自选股刷新事件
        /// </summary>
        private void RaiseSelfStockChangedEvent(SelfStockChangedEventArgs args)
        {
            // Events are held back until a first snapshot exists, so edits made before the first
            // download raise nothing.
            if (_currentSelfStockStamp != null)
            {
                // Posted to the WPF dispatcher without waiting, so handlers run on the UI thread
                // after this method has returned.
                Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                {
                    SelfStockChanged?.Invoke(this, args);

                }));
            }
        }

        /// <summary>
        /// 判断是否期货自选集已满，不能超过最大值
        /// </summary>
        /// <returns></returns>
        private bool IsFuturesWatchListFull()
        {
            // Counts only entries whose market passes IsFuturesSelf; reading SelfSecuities may
            // rebuild the caches.
            return SelfSecuities.Count(f => f.Market.IsFuturesSelf()) > s_maxSelfCodeCount;
        }

        /// <summary>
        /// The cap check comes before the market split, so once the futures count is over the cap
        /// every add is refused, including other securities.
        /// </summary>
        public void Add(Security security, bool isAddToHead = true)
        {
            if (IsFuturesWatchListFull())
            {
                return;
            }
            if (Security.IsNullOrBad(security))
                return; // 不处理空数据

            // Securities in a diy arbitrage market are dropped with no notice.
            if (security.Market.IsDiyArbitrageMarket())
            {
                return;
            }

            // 不是期货自选，调用建栈的方式进行添加
            if (!security.Market.IsFuturesSelf())
            {
                // Other securities go straight to _stockWatchListManager, which raises its own
                // change event; only the cache flag is set here.
                _stockWatchListManager.Add(security, isAddToHead);
                _isNeedUpdate = true;
                return;
            }

            // 对于中金数据更改处理
            security = ChangeCMESecurity(security);

            // The mapped security, not the caller's original, is queued and reported to listeners.
            SelfStockEventInfo selfStockEventInfo = new SelfStockEventInfo();
            // 0 for the head and -1 for the tail, the same values MoveSecuritiesToBegin and
            // MoveSecuritiesToEnd use.
            selfStockEventInfo.Pos = isAddToHead ? 0 : -1;
            selfStockEventInfo.securities.Add(security);
            selfStockEventInfo.Behave = SelfBehaveType.Add;
            AddBehaviour(selfStockEventInfo);
            SelfStockChangedEventArgs args = new SelfStockChangedEventArgs
            {
                Added = new List<Security> { security },
                Removed = new List<Security>()
            };
            RaiseSelfStockChangedEvent(args);
        }

        /// <summary>
        /// Splits the input into other and futures groups, each kept in first-seen order without
        /// duplicates, so one call queues at most one futures behaviour.
        /// </summary>
        public void AddRange(IEnumerable<Security> securities, bool addToHead = true)
        {
            if (securities == null || IsFuturesWatchListFull())
            {
                return;
            }

            var otherSecurity = new List<Security>();
            var futureSecurity = new List<Security>();
            foreach (Security security in securities)
            {
                if (security.Market.IsDiyArbitrageMarket())
                {
                    continue;
                }
                if (!security.Market.IsFuturesSelf())
                {
                    if (!otherSecurity.Contains(security))
                    {
                        otherSecurity.Add(security);
                    }
                }
                else
                {
                    if (!futureSecurity.Contains(security))
                    {
                        futureSecurity.Add(security);
                    }
                }
            }
            if (otherSecurity.Count > 0)
            {
                _stockWatchListManager.AddRange(otherSecurity, addToHead);
                _isNeedUpdate = true;
            }
            if (futureSecurity.Count > 0)
            {
                SelfStockEventInfo selfStockEventInfo = new SelfStockEventInfo();
                selfStockEventInfo.Pos = addToHead ? 0 : -1;
                // A copy is mapped because ChangeCMESecurityList replaces entries in the list it
                // is given.
                var cmeAlreadyChange = ChangeCMESecurityList(futureSecurity.ToList());
                selfStockEventInfo.securities.AddRange(cmeAlreadyChange);
                selfStockEventInfo.Behave = SelfBehaveType.Add;
                AddBehaviour(selfStockEventInfo);
                SelfStockChangedEventArgs args = new SelfStockChangedEventArgs
                {
                    Added = cmeAlreadyChange,
                    Removed = new List<Security>()
                };
                RaiseSelfStockChangedEvent(args);
            }
        }

        /// <summary>
        /// Arbitrage securities are also taken out of the SelfStockManager store, and removal then
        /// goes on as for any other security.
        /// </summary>
        public void Remove(Security security)
        {
            if (Security.IsNullOrBad(security))
                return; // 不处理空数据

            if (security.Market.IsArbitrageMarket())
            {
                var currentArbitrageSecurities = SelfStockManager.instance.ArbitrageSelfSecurities;
                if (currentArbitrageSecurities.Count > 0 && currentArbitrageSecurities.Contains(security))
                {
                    // The list returned by ArbitrageSelfSecurities is changed here and then saved
                    // back.
                    currentArbitrageSecurities.Remove(security);
                    SelfStockManager.SaveArbitrageSecurities(currentArbitrageSecurities);
                }
            }

            // 不是期货自选，调用建栈的方式进行删除
            if (!security.Market.IsFuturesSelf())
            {
                _stockWatchListManager.Remove(security);
                _isNeedUpdate = true;
                return;
            }

            // A Remove behaviour carries no Pos; only its securities are set.
            var selfStockEventInfo = new SelfStockEventInfo();
            selfStockEventInfo.Behave = SelfBehaveType.Remove;
            selfStockEventInfo.securities.Add(security);
            AddBehaviour(selfStockEventInfo);
            var args = new SelfStockChangedEventArgs
            {
                Added = new List<Security>(),
                Removed = new List<Security> { security }
            };
            RaiseSelfStockChangedEvent(args);
        }

        /// <summary>
        /// Same split as AddRange, except that diy arbitrage entries are not skipped, and every
        /// arbitrage-market entry is first removed from the SelfStockManager store.
        /// </summary>
        public void RemoveRange(IEnumerable<Security> securities)
        {
            if (securities == null)
                return;

            var arbitragesSecurity = securities.Where(a => a.Market.IsArbitrageMarket()).ToList();
            if (arbitragesSecurity.Count > 0)
            {
                var currentSecurities = SelfStockManager.instance.ArbitrageSelfSecurities;
                // The store is saved only if it held something; removing entries it lacks leaves
                // it unchanged.
                if (currentSecurities.Count > 0)
                {
                    foreach (var security in arbitragesSecurity)
                    {
                        currentSecurities.Remove(security);
                    }
                    SelfStockManager.SaveArbitrageSecurities(currentSecurities);
                }
            }

            List<Security> otherSecurity = new List<Security>();
            List<Security> futureSecurity = new List<Security>();
            foreach (var security in securities)
            {
                if (!security.Market.IsFuturesSelf())
                {
                    if (!otherSecurity.Contains(security))
                    {
                        otherSecurity.Add(security);
                    }
                }
                else
                {
                    if (!futureSecurity.Contains(security))
                    {
                        futureSecurity.Add(security);
                    }
                }
            }

            if (otherSecurity.Count > 0)
            {
                _stockWatchListManager.RemoveRange(otherSecurity);
                _isNeedUpdate = true;
            }

            if (futureSecurity.Count > 0)
            {
                var selfStockEventInfo = new SelfStockEventInfo();
                selfStockEventInfo.Behave = SelfBehaveType.Remove;
                selfStockEventInfo.securities.AddRange(futureSecurity);
                AddBehaviour(selfStockEventInfo);
                SelfStockChangedEventArgs args = new SelfStockChangedEventArgs
                {
                    Added = new List<Security>(),
                    Removed = futureSecurity
                };
                RaiseSelfStockChangedEvent(args);
            }
        }

        /// <summary>
        /// Index in the merged futures view, or -1 when absent; each call may rebuild the view.
        /// </summary>
        private int GetSecurityIndex(Security code)
        {
            if (CurrentSecuities == null)
                return -1;
            return CurrentSecuities.IndexOf(code);
        }

        /// <summary>
        /// Computes the insertion index in the list as it looks once the moved items are taken out.
        /// Example: in [A, B, C, D], moving [A] before C gives index 2. A sits at 0, below 2, so
        /// Pos becomes 1, and inserting at 1 in [B, C, D] puts A between B and C.
        /// </summary>
        public void MoveSecuritiesBefore(Security security, IEnumerable<Security> movedSecurities)
        {
            if (!Security.IsGood(security))
                return; // 不处理空数据

            // Materialized once, because the list is both counted against and stored in the
            // behaviour.
            var securities = movedSecurities.ToList();
            // 不是期货自选，调用建栈的方式进行移动
            if (!security.Market.IsFuturesSelf())
            {
                _stockWatchListManager.MoveSecuritiesBefore(security, securities);
                _isNeedUpdate = true;
                return;
            }

            // If the anchor is not in the view, newPos is -1, no moved item has a smaller index,
            // and Pos stays -1, the value MoveSecuritiesToEnd uses.
            int newPos = GetSecurityIndex(security);
            var offset = securities.Count(se => GetSecurityIndex(se) != -1 && GetSecurityIndex(se) < newPos);
            newPos -= offset;

            var selfStockEventInfo = new SelfStockEventInfo();
            selfStockEventInfo.Behave = SelfBehaveType.Move;
            selfStockEventInfo.Pos = newPos;
            selfStockEventInfo.securities.AddRange(securities);
            AddBehaviour(selfStockEventInfo);
            SelfStockChangedEventArgs args = new SelfStockChangedEventArgs
            {
                Added = new List<Security>(),
                Removed = new List<Security>()
            };
            // Empty delta, because a move changes only the order.
            RaiseSelfStockChangedEvent(args);
        }

        public void MoveSecuritiesAfter(Security security, IEnumerable<Security> movedSecurities)
        {
            if (Security.IsNullOrBad(security))
                return; // 不处理空数据

            var securities = movedSecurities.ToList();
            // 不是期货自选，调用建栈的方式进行移动
            if (!security.Market.IsFuturesSelf())
            {
                _stockWatchListManager.MoveSecuritiesAfter(security, securities);
                _isNeedUpdate = true;
                return;
            }

            var selfStockEventInfo = new SelfStockEventInfo();
            selfStockEventInfo.Behave = SelfBehaveType.Move;
            // If the anchor is not found, -1 + 1 gives 0, so the items move to the head. Moved
            // items that sit above the anchor are taken out first and shift the position up.
            int newPos = GetSecurityIndex(security) + 1;
            newPos -= securities.Count(se => GetSecurityIndex(se) != -1 && GetSecurityIndex(se) < newPos);
            // Example: in [A, B, C, D], moving [A] after C gives 2 + 1 = 3. A at 0 is below 3, so
            // Pos becomes 2, and inserting at 2 in [B, C, D] gives [B, C, A, D].
            selfStockEventInfo.Pos = newPos;
            selfStockEventInfo.securities.AddRange(securities);
            AddBehaviour(selfStockEventInfo);
            SelfStockChangedEventArgs args = new SelfStockChangedEventArgs
            {
                Added = new List<Security>(),
                Removed = new List<Security>()
            };
            RaiseSelfStockChangedEvent(args);
        }

        /// <summary>
        /// Split like AddRange; the futures group is queued as one Move behaviour with Pos -1.
        /// </summary>
        public void MoveSecuritiesToEnd(IEnumerable<Security> movedSecurities)
        {
            if (movedSecurities == null)
                return;

            var otherSecurity = new List<Security>();
            var futureSecurity = new List<Security>();
            foreach (var security in movedSecurities)
            {
                if (!security.Market.IsFuturesSelf())
                {
                    if (!otherSecurity.Contains(security))
                        otherSecurity.Add(security);
                }
                else
                {
                    if (!futureSecurity.Contains(security))
                        futureSecurity.Add(security);
                }
            }

            if (otherSecurity.Count > 0)
            {
                _stockWatchListManager.MoveSecuritiesToEnd(otherSecurity);
                _isNeedUpdate = true;
            }

            if (futureSecurity.Count > 0)
            {
                var selfStockEventInfo = new SelfStockEventInfo();
                selfStockEventInfo.Behave = SelfBehaveType.Move;
                selfStockEventInfo.Pos = -1;
                selfStockEventInfo.securities.AddRange(futureSecurity);
                AddBehaviour(selfStockEventInfo);
                SelfStockChangedEventArgs args = new SelfStockChangedEventArgs
                {
                    Added = futureSecurity,
                    Removed = new List<Security>()
                };
                RaiseSelfStockChangedEvent(args);
            }
        }

        /// <summary>
        /// Same as MoveSecuritiesToEnd, but with Pos 0 for the head.
        /// </summary>
        public void MoveSecuritiesToBegin(IEnumerable<Security> movedSecurities)
        {
            if (movedSecurities == null)
                return;

            var otherSecurity = new List<Security>();
            var futureSecurity = new List<Security>();
            foreach (var security in movedSecurities)
            {
                if (!security.Market.IsFuturesSelf())
                {
                    if (!otherSecurity.Contains(security))
                        otherSecurity.Add(security);
                }
                else
                {
                    if (!futureSecurity.Contains(security))
                        futureSecurity.Add(security);
                }
            }

            if (otherSecurity.Count > 0)
            {
                _stockWatchListManager.MoveSecuritiesToBegin(otherSecurity);
                _isNeedUpdate = true;
            }

            if (futureSecurity.Count > 0)
            {
                var selfStockEventInfo = new SelfStockEventInfo();
                selfStockEventInfo.Behave = SelfBehaveType.Move;
                selfStockEventInfo.Pos = 0;
                selfStockEventInfo.securities.AddRange(futureSecurity);
                AddBehaviour(selfStockEventInfo);
                SelfStockChangedEventArgs args = new SelfStockChangedEventArgs
                {
                    Added = futureSecurity,
                    Removed = new List<Security>()
                };
                RaiseSelfStockChangedEvent(args);
            }
        }

        /// <summary>
        /// 从云端下载数据
        /// </summary>
        /// <param name="version"></param>
        /// <returns></returns>
        private async Task<SelfStockStamp> DownloadCloudDataAsync(Int64 version)
        {
            var watchListFutureCloudData = new SelfStockStamp();
            try
            {
                CloudRespondData response = await AccountStorage.DownloadSelfCodeDataAsync(NewProtocol.CurrentToken.Info, s_bizName, s_path, version, s_clientType);
                // Set before the status is checked, so every new snapshot returned below carries
                // the server version.
                watchListFutureCloudData.Version = response.Version.ToString();
                // An OK response with no files matches none of the branches below and ends as
                // null.
                if (response.files.Count > 0 && response.Code == HttpStatusCode.OK)
                {
                    EntityFile fileOne = response.files.FirstOrDefault();
                    if (null != fileOne)
                    {
                        #region 将期货自选代码转成 Security
                        List<SelfCode> cloudSelfCodeList = CloudStorageUtil.GetSecurityList<SelfCode>(fileOne);
                        // TransferSelfCodeToSecurityList skips option entries whose code reads as
                        // 0 and returns an empty list on error. Either loss shows up as a count
                        // mismatch below, and the whole download is then discarded.
                        var buffer = TransferSelfCodeToSecurityList(cloudSelfCodeList);

                        // 中金自选更换中金市场
                        buffer = ChangeCMESecurityList(buffer);

                        // 检查下自选的数量和云端返回的数量是否一致
                        if (buffer.Count != cloudSelfCodeList.Count)
                        {
                            UploadLogToApm(
                                $"[DownloadCloudDataAsync] 自选转换后数量不一致，返回的数量{cloudSelfCodeList.Count}，转换后的数量{buffer.Count}，返回 null。");
                            return null;
                        }
                        watchListFutureCloudData.Securities = buffer;
                        return watchListFutureCloudData;
                        #endregion
                    }
                    else
                    {
                        UploadLogToApm("[DownloadCloudDataAsync] 返回的file为空，返回null。");
                        return null;
                    }
                }
                else if (response.Code == HttpStatusCode.NotModified && response.Version > 0)
                {
                    // The same object is returned, so its version equals the local one and the
                    // sync sees nothing newer.
                    return _currentSelfStockStamp;
                }
                else if (response.Code == HttpStatusCode.NotFound && response.Version == 0 && version == 0)
                {
                    // 新用户没有自选股，第一次给其添加默认自选
                    UploadLogToApm("[DownloadCloudDataAsync] 用户从未进行过自选操作，默认给他几只自选。");
                    // Passed to AddRange, which queues these as a behaviour for upload when their
                    // market passes IsFuturesSelf, and also returned as the snapshot content.
                    List<Security> defaultDataList = new List<Security>
                    {
                        new Security(Markets.ShangHaiFutures, "au9999"),
                        new Security(Markets.ShangHaiFutures, "ag9999"),
                        new Security(Markets.ShangHaiFutures, "al9999"),
                        new Security(Markets.ShangHaiFutures, "cu9999"),
                    };
                    AddRange(defaultDataList);
                    watchListFutureCloudData.Securities = defaultDataList;
                    return watchListFutureCloudData;
                }
                else if (response.Code == HttpStatusCode.NotFound && response.Version == 0 && version != 0)
                {
                    // A 404 for a nonzero requested version is treated as a failure rather than as
                    // a new user, so no defaults are added.
                    UploadLogToApm($"[DownloadCloudDataAsync] 返回的Code 为 404，版本为 0，本地去请求的版本为{version}。");
                    return null;
                }
                // 兜底策略 500返回的数据版本丢失，跳过，不进行本地处理
                else if (response.Code == HttpStatusCode.InternalServerError && response.Version == 0)
                {
                    UploadLogToApm($"[DownloadCloudDataAsync] 自选股兜底，返回null。");
                    return null;
                }
            }
            catch (Exception e)
            {
                UploadLogToApm($"[DownloadCloudDataAsync] 请求云端数据异常，异常信息：{e}");
                return null;
            }
            // Reached by any status not handled above.
            return null;
        }

        /// <summary>
        /// 中金（旧外盘）自选股变更为中金代码
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        private List<Security> ChangeCMESecurityList(List<Security> list)
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].Market.Equals(Markets.ForeignFutures))
                {
                    string code = list[i].Code.ToString().TrimStart('@');
                    if (Privotec.Sdk.CMERealtimeSecurity.Instance.DicCodeMarket.TryGetValue(code, out var value))
                    {
                        list[i] = new Security(value, code);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// 中金（旧外盘）自选股变更为中金代码
        /// </summary>
        /// <param name="oldSecurity"></param>
        /// <returns></returns>
        private Security ChangeCMESecurity(Security oldSecurity)
        {
            if (oldSecurity.Market.Equals(Markets.ForeignFutures))
            {
                string code = oldSecurity.Code.ToString().TrimStart('@');

                if (Privotec.Sdk.CMERealtimeSecurity.Instance.DicCodeMarket.TryGetValue(code, out var value))
                {
                    return new Security(value, code);
                }
            }

            return oldSecurity;
        }

        /// <summary>
        /// 把标的进行转换，获取上传的自选股列表
        /// </summary>
        /// <param name="securities"></param>
        /// <returns></returns>
        private async Task<List<SelfCode>> GetUploadSelfCodes(IList<Security> securities)
        {
            List<SelfCode> selfCodeList = new List<SelfCode>();
            if (securities.Count == 0)
            {
                return selfCodeList;
            }
            // This request sits outside the try, so a failure here propagates to
            // UploadDataToCloudAsync, which logs it and reports failure.
            var response = await DataCenterWrap.RequestRealtimeV2(securities, new List<QuoteField>() { QuoteFields.security_name });
            RealtimeReplyData data = new RealtimeReplyData(response, new List<QuoteField>() { QuoteFields.security_name });
            try
            {
                foreach (var security in securities)
                {
                    SelfCode code = new SelfCode
                    {
                        StockCode = security.Code.ToString(),
                        StockMarket = security.Market.IsNewMarket() ? security.Market.ToString() : security.Market.Info.OldID.ToString()
                    };
                    if (data.data != null && data.data.ContainsKey(security))
                    {
                        code.StockName = data.data[security][QuoteFields.security_name].ValueAsString();
                    }
                    else
                    {
                        // A missing name becomes an empty string instead of dropping the entry, so
                        // the counts still match.
                        code.StockName = "";
                    }
                    selfCodeList.Add(code);
                }
            }
            catch (Exception ex)
            {
                UploadLogToApm($"[GetUploadSelfCodes] exception occurs {ex}");
                // On any error the partial list is rebuilt from scratch without names, keeping one
                // record per security.
                selfCodeList.Clear();
                foreach (var security in securities)
                {
                    SelfCode code = new SelfCode
                    {
                        StockCode = security.Code.ToString(),
                        StockMarket = security.Market.IsNewMarket() ? security.Market.ToString() : security.Market.Info.OldID.ToString(),
                        StockName = ""
                    };
                    selfCodeList.Add(code);
                }
            }
            return GetSortedSelfCodeList(selfCodeList, securities);
        }

        // 保持同原始列表相同顺序
        private List<SelfCode> GetSortedSelfCodeList(List<SelfCode> selfCodeList, IList<Security> originalSecurities)
        {
            List<SelfCode> sortedList = new List<SelfCode>();
            try
            {
                foreach (var item in originalSecurities)
                {
                    var sortedItem = selfCodeList.FirstOrDefault(f => f.StockCode.Equals(item.Code.ToString()) && f.StockMarket == (item.Market.IsNewMarket() ? item.Market.ToString() : item.Market.Info.OldID.ToString()));
                    if (null != sortedItem)
                    {
                        if (item.Market.IsCloudTransformedOptionMarket())
                        {
                            try
                            {
                                // If the conversion throws, the code keeps its base-32 form and
                                // the entry is still added.
                                sortedItem.StockCode = Privotec.Util.BaseConverter.ArbitraryToDecimalSystem(item.Code.ToString(), 32).ToString();
                            }
                            catch (Exception e)
                            {
                                UploadLogToApm($"[GetSortedSelfCodeList] Convert to decimal fail. exception occurs {e}.");
                            }
                        }
                        sortedList.Add(sortedItem);
                    }
                }
            }
            catch (Exception e)
            {
                UploadLogToApm($"[GetSortedSelfCodeList] exception occurs {e}.");
            }

            return sortedList;
        }

        /// <summary>
        /// 上传操作
        /// </summary>
        /// <param name="securities">标的代码列表</param>
        /// <param name="uploadVersionNum">上传时填写的版本号</param>
        private async Task<bool> UploadDataToCloudAsync(IList<Security> securities, Int64 uploadVersionNum)
        {
            try
            {
                if (securities == null)
                {
                    return false;
                }
                List<SelfCode> securityList = await GetUploadSelfCodes(securities);
                // Guards against losing entries in conversion: the upload sends the whole list, so
                // a shorter list would leave securities out.
                if (securityList.Count != securities.Count)
                {
                    UploadLogToApm("[UploadDataToCloudAsync] 上传自选列表和转换后的列表合约数量不一致，不进行上传操作。");
                    return false;
                }

                // 记录上传空列表的情况及其版本号
                if (securities.Count == 0)
                {
                    // An empty list is still uploaded; the only extra step is this log entry.
                    UploadLogToApm($"[UploadDataToCloudAsync] 上传的自选为空，上传的版本号为{uploadVersionNum}。");
                }

                var uploadData = GetComposedFileBytes(securityList);
                var result = await AccountStorage.PushSelfCodeToCloudAsync(NewProtocol.CurrentToken.Info, s_bizName, s_path, uploadVersionNum, uploadData, s_clientType);
                //剔除伪代码字段，仅判断接口返回码
                if (null != result && result.Code == HttpStatusCode.ServiceUnavailable)
                {
                    UploadLogToApm($"[UploadDataToCloudAsync] 版本错误，上传失败，下次定时器触发时进行上传。");
                    return false;
                }
                if (result != null)
                    return result.Code == HttpStatusCode.OK;
            }
            catch (Exception ex)
            {
                UploadLogToApm($"[UploadDataToCloudAsync] 自选股同步异常：{ex}");
            }

            return false;
        }

        /// <summary>
        /// 获取上传的字节数据
        /// </summary>
        /// <param name="selfCodeList"></param>
        /// <returns></returns>
        private static byte[] GetComposedFileBytes(IList<SelfCode> selfCodeList)
        {
            UploadRequest uploadRequest = new UploadRequest();
            try
            {
                EntityFile selfCodeFile = new EntityFile();
                string fileName = "futuresselfcode";
                selfCodeFile.Version = 0;
                selfCodeFile.Id = ByteString.CopyFrom(fileName, PrivotecHelper.GbkEncoding);
                StringBuilder jsonStringBuilder = new StringBuilder();
                jsonStringBuilder.Append("[");
                if (selfCodeList.Count != 0)
                {
                    foreach (var item in selfCodeList)
                    {
                        jsonStringBuilder.Append($"{{\"stockName\":\"{item.StockName}\",\"stockCode\":\"{item.StockCode}\",\"stockMarket\":\"{item.StockMarket}\"}},"); //{{ 转义出 {
                    }
                    // Removes the comma after the last object, so two records give [{...},{...}].
                    // The step is skipped for an empty list, which gives [].
                    jsonStringBuilder.Remove(jsonStringBuilder.Length - 1, 1);
                }
                jsonStringBuilder.Append("]");
                var value = ByteString.CopyFrom(HexinCloud.HeXinBase64Encode(Encoding.UTF8.GetBytes(jsonStringBuilder.ToString())), PrivotecHelper.GbkEncoding);
                selfCodeFile.Value = value;
                uploadRequest.File.Add(selfCodeFile);
                return uploadRequest.ToByteArray();
            }
            catch (Exception ex)
            {
                UploadLogToApm($"[GetComposedFileBytes] Exception occurs: {ex}");
                // On error an UploadRequest with no file is returned, so the caller still gets
                // bytes to send.
                return new UploadRequest().ToByteArray();
            }
        }

        /// <summary>
        /// 将SelfCode 转为Security
        /// </summary>
        /// <param name="selfCodeList"></param>
        /// <returns></returns>
        private static List<Security> TransferSelfCodeToSecurityList(List<SelfCode> selfCodeList)
        {
            List<Security> securityList = new List<Security>();
            try
            {
                if (null == selfCodeList || selfCodeList.Count == 0)
                {
                    return securityList;
                }
                foreach (var item in selfCodeList)
                {
                    // 提前对云数据的市场做特殊处理
                    if (!string.IsNullOrEmpty(item.StockMarket) && item.StockMarket != "SPECIAL" &&
                        (item.StockMarket[0] != 'U' && item.StockMarket[0] != 'u') &&
                        uint.TryParse(item.StockMarket, out uint marketUint) && (marketUint & 0x00FFFF00) > 0)
                    {
                        item.StockMarket = Encoding.ASCII.GetString(BitConverter.GetBytes(marketUint));
                    }

                    var marketType = Market.Parse(item.StockMarket);
                    // A missing market or code is still added, so the count stays equal to the
                    // cloud list.
                    if (marketType == null || string.IsNullOrEmpty(item.StockCode))
                    {
                        UploadLogToApm("[TransferSelfCodeToSecurityList] 返回的合约代码为空，构造空的代码 Security.");
                        securityList.Add(new Security(marketType, item.StockCode));
                        continue;
                    }

                    // 对期权市场数据进行处理，期权市场的代码是字母和数字组成的单边表达式，但是转成长整数之后就只有几位，需要做补0性质的操作
                    if (marketType.IsCloudTransformedOptionMarket())
                    {
                        try
                        {
                            // A code that fails to parse gives 0 and the record is skipped; only
                            // the count check in DownloadCloudDataAsync notices.
                            long.TryParse(item.StockCode, out var stockCodeDecimal);
                            if (stockCodeDecimal != 0)
                            {
                                var code = BaseConverter.DecimalToArbitrarySystem(stockCodeDecimal, 32);
                                // Only a five-character result is padded, with one leading zero;
                                // results of other lengths pass through as they are.
                                if (code.Length == 5)
                                {
                                    code = "0" + code;
                                }

                                securityList.Add(new Security(marketType, code));
                            }
                        }
                        catch (Exception e)
                        {
                            UploadLogToApm($"[TransferSelfCodeToSecurityList] DecimialToArbitrarySystem errors {e}.");
                            // On a conversion error the raw decimal code is kept.
                            securityList.Add(new Security(marketType, item.StockCode));
                        }

                        continue;
                    }

                    var security = new Security(marketType, item.StockCode);
                    securityList.Add(security);
                }
            }
            catch (Exception e)
            {
                UploadLogToApm($"[TransferSelfCodeToSecurityList] 将云存储的自选股转成Security异常 {e}");
                // Any other failure empties the result, which DownloadCloudDataAsync then rejects
                // unless the cloud list was empty too.
                return new List<Security>();
            }

            return securityList;
        }

        /// <summary>
        /// 一次性查询自选列表
        /// </summary>
        private async Task<List<Security>> QueryWatchListAsync()
        {
            try
            {
                _timer.Start();
                //第一次请求 显示自选股
                _currentSelfStockStamp = await DownloadCloudDataAsync(0);//从云端下载自选股票
                await _stockWatchListManager.Query();//获取其他(期货)自选本地列表
                _isNeedUpdate = true; //哪怕没有自选，也要获取其他自选股
                return SelfSecuities;
            }
            catch (Exception e)
            {
                UploadLogToApm($"[QueryWatchListAsync] Exception occurs: {e}");
                return new List<Security>();
            }
        }

        /// <summary>
        /// 同步查询自选列表
        /// </summary>
        public async Task<List<Security>> Query()
        {
            if (_currentSelfStockStamp == null)
            {
                var self = new List<Security>();
                var rsp = await QueryWatchListAsync();
                // Copies into a new list, so the caller does not hold the cache itself.
                self.AddRange(rsp.Where(f => !Security.IsNullOrBad(f) && (!f.isUnsurpport)));

                // 执行自选股刷新
                NotifyRefreshSelfStock();

                // 返回
                return self;
            }
            return SelfSecuities;
        }
        #endregion

        // 上传结果到apm日志中心
        private static void UploadLogToApm(string content)
        {
            // Every log line is prefixed with the class name before it goes to APMBussinessLog.
            APMBussinessLog.CollectFuturesSelfCodeLog($"[FuturesWatchList]: " + content);
        }

        /// <summary>
        /// Raises MarkChanged synchronously on the caller's thread. Unlike the watch list events,
        /// it is not posted to the dispatcher and does not wait for a snapshot.
        /// </summary>
        public void NotifyMarkChanged()
        {
            MarkChanged?.Invoke();
        }
    }
}
