using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Jalsavan.Sdk;
using Privotec.Core;
using Privotec.Core.Protocols;

namespace Privotec.BusinessModule
{
    /// <summary>
    /// The rows of the quote widgets: one per security, in the order given, holding the values the
    /// quote service answers for the widget's fields (DataCenterWrap's snapshot) and kept up to date
    /// from its realtime pushes. Changed is raised on the thread the data came in on.
    /// </summary>
    public class QuoteRows
    {
        private readonly List<QuoteField> _fields;
        private List<DataPushJob> _jobs = new List<DataPushJob>();
        private int _version;

        public QuoteRows(IEnumerable<QuoteField> fields)
        {
            _fields = new[] { QuoteFields.security_name }.Concat(fields).Distinct().ToList();
        }

        public List<QuoteRow> Rows { get; private set; } = new List<QuoteRow>();

        public event Action Changed;

        /// <summary>
        /// Shows these securities from now on: their snapshot, then their pushes. The rows of an
        /// earlier load stop following theirs; a load overtaken by a later one is dropped.
        /// </summary>
        public async Task Load(IEnumerable<Security> securities)
        {
            Stop();
            int version = _version;
            var rows = securities.Where(Security.IsGood).Distinct().Select(s => new QuoteRow(s)).ToList();
            Rows = rows;
            if (rows.Count > 0)
            {
                var list = rows.Select(r => r.Security).ToList();
                var snapshot = new RealtimeReplyData(await DataCenterWrap.RequestRealtimeV2(list, _fields));
                var jobs = (await DataCenterWrap.SubscribeRealtimeV2(list, _fields)).ToList();
                if (version != _version)
                {
                    jobs.ForEach(job => job.Stop());
                    return;
                }
                Update(rows, snapshot);
                jobs.ForEach(job => job.Pushed += OnPushed);
                _jobs = jobs;
            }
            Changed?.Invoke();
        }

        /// <summary>Stops following the pushes of the rows shown.</summary>
        public void Stop()
        {
            _version++;
            foreach (var job in _jobs)
            {
                job.Pushed -= OnPushed;
                job.Stop();
            }
            _jobs = new List<DataPushJob>();
        }

        private void OnPushed(DataPushJob job, DataResponse response)
        {
            if (Update(Rows, new RealtimeReplyData(response as DataResponseV2)))
            {
                Changed?.Invoke();
            }
        }

        private static bool Update(List<QuoteRow> rows, RealtimeReplyData reply)
        {
            bool updated = false;
            foreach (var row in rows)
            {
                if (reply.data.TryGetValue(row.Security, out Dictionary<Field, object> values))
                {
                    row.Update(values);
                    updated = true;
                }
            }
            return updated;
        }
    }
}
