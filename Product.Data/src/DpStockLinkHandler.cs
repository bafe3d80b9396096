/*
 * Gets the stock-link text from the data center, keeps it in a static snapshot shared by every
 * instance, and writes it to a local StockLink.ini. When the request comes back bad or throws, the
 * snapshot is rebuilt from that file and marked as from cache, carrying the error text. An async
 * lock makes concurrent loads run one at a time.
 */
using Privotec.Core;
using Privotec.Interface.Rpc;
using Privotec.Sdk.StockDataCorrelation;
using Privotec.Util;
using System.IO;
using System.Text;
using Jalsavan.Sdk;

namespace Product.Data
{
    internal class DpStockLinkHandler : IStockLinkService
    {
        private static StockLinkSnapshot? _snapshot;
        private static readonly AsyncLock _asyncLock = new AsyncLock();

        public async Task<StockLinkSnapshot?> GetStockLinkSnapshot(bool refresh)
        {
            return await GetStockLinkSnapshotAsync(refresh);
        }

        private static async Task<StockLinkSnapshot?> GetStockLinkSnapshotAsync(bool refresh)
        {
            // Lock-free fast path; refresh=true always skips it and forces a new request.
            if (!refresh && HasContent(_snapshot))
            {
                return _snapshot;
            }

            using (await _asyncLock.LockAsync())
            {
                // Checked again under the lock, since a caller that was waiting may find the
                // snapshot already loaded by the one before it.
                if (!refresh && HasContent(_snapshot))
                {
                    return _snapshot;
                }

                var stockLinkIniPath = System.IO.Path.Combine(StockCommonClass.InternalDirectoryPath, "StockLink.ini");
                try
                {
                    var respondV2 = await DataCenterWrap.RequestStockLinkV2().ConfigureAwait(false);
                    if (respondV2.IsBad)
                    {
                        LogHelper.Quote.LogError("StockLink请求超时或空包");
                        // The earlier snapshot is replaced even if it held fresh content.
                        _snapshot = LoadFromLocalFile(stockLinkIniPath, "StockLink请求超时或空包");
                        return _snapshot;
                    }

                    // A null data field becomes an empty string, which is still saved and stored;
                    // HasContent then rejects it, so the next call requests again.
                    var blkStr = (await Task.Run(() => new InfoServerFileReplyData(respondV2)).
                        ConfigureAwait(false)).data ?? string.Empty;

                    // SaveToLocalFile logs and swallows its own errors, so a failed write does not
                    // stop the fresh content being returned.
                    SaveToLocalFile(stockLinkIniPath, blkStr);

                    _snapshot = new StockLinkSnapshot
                    {
                        StockLinkContent = blkStr,
                        IsFromCache = false
                    };

                    LogHelper.Quote.LogInfo("StockLink加载完成");
                    return _snapshot;
                }
                catch (Exception ex)
                {
                    LogHelper.Quote.LogError("StockLink加载失败：" + ex.ToString());
                    _snapshot = LoadFromLocalFile(stockLinkIniPath, ex.Message);
                    return _snapshot;
                }
            }
        }

        private static bool HasContent(StockLinkSnapshot? snapshot)
        {
            // Empty content counts as no snapshot, so a fallback that found no file makes the next
            // call retry.
            return snapshot != null && !string.IsNullOrEmpty(snapshot.StockLinkContent);
        }

        private static void SaveToLocalFile(string stockLinkIniPath, string content)
        {
            try
            {
                string? directoryPath = System.IO.Path.GetDirectoryName(stockLinkIniPath);
                // GetDirectoryName gives null or empty for a bare file name, in which case no
                // directory is created.
                if (!string.IsNullOrEmpty(directoryPath) && !Directory.Exists(directoryPath))
                {
                    Directory.CreateDirectory(directoryPath);
                }

                File.WriteAllText(stockLinkIniPath, content, Encoding.Default);
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError("StockLink本地缓存保存失败：" + ex.ToString());
            }
        }

        private static StockLinkSnapshot LoadFromLocalFile(string stockLinkIniPath, string errorMessage)
        {
            try
            {
                if (File.Exists(stockLinkIniPath))
                {
                    return new StockLinkSnapshot
                    {
                        StockLinkContent = File.ReadAllText(stockLinkIniPath, Encoding.Default),
                        IsFromCache = true,
                        ErrorMessage = errorMessage
                    };
                }
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError("StockLink本地缓存读取失败：" + ex.ToString());
                // The read error's message replaces the one passed in.
                errorMessage = ex.Message;
            }

            // Reached when the file is missing or could not be read.
            return new StockLinkSnapshot
            {
                StockLinkContent = string.Empty,
                IsFromCache = true,
                ErrorMessage = errorMessage
            };
        }
    }
}
