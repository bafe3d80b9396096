namespace Privotec.Cbas
{
    /// <summary>
    /// Collects the usage records of this process and hands them on to CbasData as one batch
    /// (records joined by CRLF): when CacheMaxCount records are held, on PushCacheData, and at the
    /// end on PushAll, which asks for an upload at once. An empty cache hands nothing on.
    /// </summary>
    public class PrivotecCbas
    {
        public const int CacheMaxCount = 50;

        public static PrivotecCbas Current { get; } = new PrivotecCbas();

        private readonly List<string> _cache = new List<string>();

        internal void Add(string record)
        {
            string batch = null;
            lock (_cache)
            {
                _cache.Add(record);
                if (_cache.Count >= CacheMaxCount)
                {
                    batch = TakeBatch();
                }
            }
            if (batch != null)
            {
                CbasData.PushCbas(batch, false);
            }
        }

        public void PushCacheData()
        {
            Push(false);
        }

        public void PushAll()
        {
            Push(true);
        }

        private void Push(bool isRightNow)
        {
            string batch;
            lock (_cache)
            {
                batch = TakeBatch();
            }
            if (batch != null)
            {
                CbasData.PushCbas(batch, isRightNow);
            }
        }

        private string TakeBatch()
        {
            if (_cache.Count == 0)
            {
                return null;
            }
            var batch = string.Join("\r\n", _cache);
            _cache.Clear();
            return batch;
        }
    }
}
