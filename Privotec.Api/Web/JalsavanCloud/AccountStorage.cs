using System.Net;
using System.Net.Http;
using System.Text;
using Google.Protobuf;
using Privotec.Core.Auth.V1;

namespace Privotec.Api.Web.JalsavanCloud
{
    /// <summary>
    /// The account's cloud storage: files kept per business space and path, each store with a
    /// version that a push raises. A pull is a GET and a push a POST of the files (an
    /// UploadRequest) to StorageUrl/space?userid=..&amp;sessionid=..&amp;path=..&amp;version=..;
    /// the server answers with the store's version in the "version" header and, for a pull, the
    /// files as an UploadRequest body.
    /// </summary>
    public static class AccountStorage
    {
        /// <summary>
        /// How the names in a storage query are encoded: left as they are, as GBK or as UTF-8.
        /// </summary>
        public enum QueryEncoding
        {
            UnCrypt,
            Gbk,
            GBK = Gbk,
            UFTF8,
        }

        /// <summary>Address of the storage server; a setting may point it elsewhere.</summary>
        public static string StorageUrl { get; set; } = "https://cloud.finportal.example/storage";

        private static readonly HttpClient _client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        public static Task<CloudRespondData> PullCloundData(AuthSessionInfo info, string bizName, string storePath, long version, QueryEncoding encoding)
        {
            return SendAsync(new HttpRequestMessage(HttpMethod.Get, StoreUrl(info, bizName, storePath, version, encoding)));
        }

        public static Task<CloudRespondData> PushCloundData(AuthSessionInfo info, string bizName, string storePath, long version, string fileListName, byte[] data, QueryEncoding encoding)
        {
            var url = StoreUrl(info, bizName, storePath, version, encoding) + "&list=" + Encode(fileListName, encoding);
            return SendAsync(new HttpRequestMessage(HttpMethod.Post, url) { Content = new ByteArrayContent(data ?? Array.Empty<byte>()) });
        }

        /// <summary>The watch list's file (futures codes) for a client type, as PullCloundData reads a store.</summary>
        public static Task<CloudRespondData> DownloadSelfCodeDataAsync(AuthSessionInfo info, string bizName, string storePath, long version, string clientType)
        {
            return SendAsync(new HttpRequestMessage(HttpMethod.Get, StoreUrl(info, bizName, storePath, version, QueryEncoding.UFTF8) + "&clienttype=" + Uri.EscapeDataString(clientType ?? string.Empty)));
        }

        /// <summary>Stores the watch list's upload (a composed file list) for a client type under the version it was based on.</summary>
        public static Task<CloudRespondData> PushSelfCodeToCloudAsync(AuthSessionInfo info, string bizName, string storePath, long version, byte[] data, string clientType)
        {
            var url = StoreUrl(info, bizName, storePath, version, QueryEncoding.UFTF8) + "&clienttype=" + Uri.EscapeDataString(clientType ?? string.Empty);
            return SendAsync(new HttpRequestMessage(HttpMethod.Post, url) { Content = new ByteArrayContent(data ?? Array.Empty<byte>()) });
        }

        private static string StoreUrl(AuthSessionInfo info, string bizName, string storePath, long version, QueryEncoding encoding)
        {
            return $"{StorageUrl.TrimEnd('/')}/{Uri.EscapeDataString(bizName ?? string.Empty)}?userid={info?.UserID}&sessionid={info?.SessionID}&path={Encode(storePath, encoding)}&version={version}";
        }

        private static string Encode(string text, QueryEncoding encoding)
        {
            text = text ?? string.Empty;
            switch (encoding)
            {
                case QueryEncoding.Gbk:
                    return string.Concat(Encoding.GetEncoding(936).GetBytes(text).Select(b => "%" + b.ToString("X2")));
                case QueryEncoding.UFTF8:
                    return Uri.EscapeDataString(text);
                default:
                    return text;
            }
        }

        /// <summary>A failed exchange answers with the failure's status and version 0, which the callers read as not stored.</summary>
        private static async Task<CloudRespondData> SendAsync(HttpRequestMessage request)
        {
            var result = new CloudRespondData();
            try
            {
                using (var response = await _client.SendAsync(request).ConfigureAwait(false))
                {
                    result.Code = response.StatusCode;
                    if (response.Headers.TryGetValues("version", out var versions) && long.TryParse(versions.FirstOrDefault(), out var version))
                    {
                        result.Version = version;
                    }
                    var body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    if (response.StatusCode == HttpStatusCode.OK && request.Method == HttpMethod.Get && body.Length > 0)
                    {
                        var files = new UploadRequest();
                        files.MergeFrom(body);
                        result.files.AddRange(files.File);
                    }
                }
            }
            catch (Exception ex) when (ex is HttpRequestException || ex is TaskCanceledException || ex is Google.Protobuf.InvalidProtocolBufferException)
            {
                result.Code = HttpStatusCode.ServiceUnavailable;
            }
            return result;
        }
    }
}
