// Stand-in for the draw-line cloud (the real one can't be had), served by WebServer on the paths the
// shipped HttpReplaceConfig.json gives the URL keys Privotec.DrawLineTool's DrawlineCloudStorageManager asks for. Each
// signed-in user (the userid cookie) keeps its lines in memory, per market and code:
// - /drawline/metadata/lines/v1/id?count=n: n new line ids;
// - /drawline/metadata/lines/v1/add_line: keeps the new lines at version 1;
// - /drawline/metadata/lines/v1/update_line: replaces kept lines, one version up (unknown ids are
//   left out of the answer);
// - /drawline/metadata/lines/v1/metadata_horizontal?market=&hq_code=: the lines kept for a
//   security, by period and page, with their versions;
// - /drawline/storage/lines/v2/download: the kept lines of the ids asked for, with their XML;
// - /drawline/metadata/lines/v1/delete_line: drops the ids given;
// - /drawline/metadata/report/v1/client_sync: takes the client's sync report.
// Every answer is {status_code, status_msg, data}; a request without a user is refused (-1).
using System.Collections.Concurrent;
using System.Collections.Specialized;
using Newtonsoft.Json.Linq;

namespace WebServer
{
    public class DrawLineCloudService
    {
        private class Line
        {
            public long Id;
            public string Period;
            public string Page;
            public int Source;
            public int Version;
            public string Data;
        }

        /// <summary>The lines of each user, security ("market_code") and line id.</summary>
        private readonly ConcurrentDictionary<string, ConcurrentDictionary<string, ConcurrentDictionary<long, Line>>> _lines =
            new ConcurrentDictionary<string, ConcurrentDictionary<string, ConcurrentDictionary<long, Line>>>();

        private long _lastId;

        public object Answer(string path, string user, NameValueCollection query, string requestBody)
        {
            if (!path.StartsWith("/drawline/"))
                return null;
            if (string.IsNullOrEmpty(user))
                return Reply(-1, null, "not signed in");
            var userLines = _lines.GetOrAdd(user, u => new ConcurrentDictionary<string, ConcurrentDictionary<long, Line>>());
            JObject body = requestBody.TrimStart().StartsWith("{") ? JObject.Parse(requestBody) : new JObject();
            var security = userLines.GetOrAdd((query["market"] ?? (string)body["market"]) + "_" + (query["hq_code"] ?? (string)body["hq_code"]),
                s => new ConcurrentDictionary<long, Line>());
            switch (path)
            {
                case "/drawline/metadata/lines/v1/id":
                    int count = int.TryParse(query["count"], out int n) ? n : 0;
                    return Reply(0, Enumerable.Range(0, count).Select(i => Interlocked.Increment(ref _lastId)).ToList());
                case "/drawline/metadata/lines/v1/add_line":
                    return Reply(0, Lines(body).Select(line =>
                    {
                        line.Version = 1;
                        security[line.Id] = line;
                        return new { line_id = line.Id, version = line.Version.ToString() };
                    }).ToList());
                case "/drawline/metadata/lines/v1/update_line":
                    return Reply(0, Lines(body).Where(line => security.ContainsKey(line.Id)).Select(line =>
                    {
                        line.Source = security[line.Id].Source;
                        line.Version = security[line.Id].Version + 1;
                        security[line.Id] = line;
                        return new { line_id = line.Id, version = line.Version.ToString() };
                    }).ToList());
                case "/drawline/metadata/lines/v1/metadata_horizontal":
                    return Reply(0, security.Values.GroupBy(line => new { line.Period, line.Page }).Select(group => new
                    {
                        period = group.Key.Period,
                        page = group.Key.Page,
                        lines = group.Select(line => new { line_id = line.Id, source = line.Source, version = line.Version.ToString() })
                    }).ToList());
                case "/drawline/storage/lines/v2/download":
                    var ids = body["line_list"]?.ToObject<List<long>>() ?? new List<long>();
                    return Reply(0, new
                    {
                        market = (string)body["market"],
                        hq_code = (string)body["hq_code"],
                        line_list = ids.Where(security.ContainsKey).Select(id => new { line_id = id, version = security[id].Version.ToString(), line_data = security[id].Data }).ToList()
                    });
                case "/drawline/metadata/lines/v1/delete_line":
                    foreach (var id in (body["lines"] as JArray ?? new JArray()).SelectMany(l => l["line_ids"]?.ToObject<List<long>>() ?? new List<long>()))
                        security.TryRemove(id, out _);
                    return Reply(0, true);
                case "/drawline/metadata/report/v1/client_sync":
                    return Reply(0, null);
            }
            return null;
        }

        private static IEnumerable<Line> Lines(JObject body)
        {
            return (body["lines"] as JArray ?? new JArray()).Select(l => new Line
            {
                Id = (long)l["line_id"],
                Period = (string)l["period"] ?? string.Empty,
                Page = (string)l["page"] ?? string.Empty,
                Source = (int?)l["source"] ?? 1,
                Data = (string)l["line_data"] ?? string.Empty,
            }).ToList();
        }

        private static object Reply(int code, object data, string message = "success") => new { status_code = code, status_msg = message, data };
    }
}
