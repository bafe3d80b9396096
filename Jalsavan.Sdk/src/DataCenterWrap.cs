/*
 * Builds key=value request strings for a quote server and hands them to the IQuoteRequestHandler
 * found in AppService, through the four forwarding methods RequestV2Async, RequestV3Async,
 * SubscribeV2Async and SubscribeV3Async. Most public methods combine a fixed "id=" key with
 * market, code, datatype and sort keys using DataCenterExtension helpers. Methods that take
 * several securities group them by market and run one request per market in parallel with
 * Task.WhenAll. A few replies are decoded here, chiefly the stock-name reply, which is split into
 * a header and three length-prefixed parts. Static state is shared by every caller: the cached
 * info_tree and two lock-guarded batchers that collect usage lines raised by CbasData events and
 * upload them Snappy-compressed and Base64-encoded.
 */
using System.Text;
using System.Threading.Tasks;
using Privotec.Cbas;
using Privotec.Core;
using Privotec.Core.Protocols;
using Privotec.Util;
using Snappy;
using Privotec.DrawLineTool.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using Privotec.Interface;
namespace Jalsavan.Sdk;
/// <summary>
/// Holds no instance state. Every field below is static, so the info tree cache and both usage-line
/// batches are shared across all callers and threads of the process.
/// </summary>
public static class DataCenterWrap
{
  /// <summary>
  /// Captured once, when the type is initialised.
  /// </summary>
  public static DataCenter DataCenter { get; } = DataCenter.Current;
  /// <summary>
  /// Starts null and is filled on the first call to the two-argument RequestSecurityInfoListV2.
  /// After that it is reused until code in the same assembly sets it again.
  /// </summary>
  public static InfoTree info_tree { get; internal set; } = null;
  
  /// <summary>
  /// Text of the next general usage upload. It is filled and turned into bytes under
  /// _cbasOperationLocker, and PushCbas empties it before the upload request is awaited.
  /// </summary>
  private static StringBuilder CbasBuffer = new StringBuilder();
  /// <summary>
  /// General usage lines waiting for a batch. They are keyed by the per-call counter id, so each
  /// value gets its own entry.
  /// </summary>
  private static Dictionary<int, string> CbasTemporaryStore = new Dictionary<int, string>();
  /// <summary>
  /// Threshold shared by both batchers. A non-urgent value is only stored while its store holds
  /// fewer than this many entries.
  /// </summary>
  private const int CbasChannelMaxCount = 20;
  /// <summary>
  /// Guards CbasBuffer and CbasTemporaryStore. Only short synchronous work runs under it, and the
  /// network call is made after the lock is left.
  /// </summary>
  private static object _cbasOperationLocker = new object();

  /// <summary>
  /// Text of the next hardware usage upload. PushHardwareCbas clears it only after the upload
  /// request has completed.
  /// </summary>
  private static StringBuilder CbasHardwareBuffer = new StringBuilder();
  /// <summary>
  /// Hardware usage lines waiting for a batch, kept as a plain list in arrival order.
  /// </summary>
  private static List<string> CbasHardwareTemporaryStore = new List<string>();
  /// <summary>
  /// Guards CbasHardwareBuffer and CbasHardwareTemporaryStore, separately from the general batcher,
  /// so the two kinds of lines never wait on each other's lock.
  /// </summary>
  private static object _cbasHardwareLocker = new object();

  /// <summary>
  /// Attaches the usage-log handlers once, on first use of this type. The handlers start the push
  /// without awaiting it, so any failure is not seen by the event raiser.
  /// </summary>
  static DataCenterWrap()
  {
    // These subscriptions sit in the static constructor, so the batchers begin receiving values
    // only after some member of DataCenterWrap has been touched.
    CbasData.OnPushCbas += CbasData_OnPushCbas;
    CbasData.OnPushHardwareCbas += CbasData_OnPushHardwareCbas;
  }

  /// <summary>
  /// Sends request 241 for a market's stock-name data and decodes the reply. It returns null for a
  /// bad response or when the three-part reader fails its length check. When the header names
  /// upnametype, it returns an array of three entries ordered real, history, base. Exceptions from
  /// the request or parsing reach the caller unchanged.
  /// </summary>
  public static async Task<StockNameData[]?> RequestMarketStockNames(Market market, string real = "", string history = "",
    string baseStr = "")
  {
    try
    {
      string request_id = "id=241";
      string market_string = $"market={market}";
      // The three version strings are joined with ';' in the order real, history, base, and then
      // encoded.
      string version_string = $"stocknamever=" +
                              PrivotecHelper.EncodeClientVersion(real + ';' + history + ';' + baseStr);
      // The three key=value pieces are combined by JoinKeyValuesV2 and sent as one V2 request.
      var response = await RequestV2Async(
        DataCenterExtension.JoinKeyValuesV2(request_id, market_string, version_string));
     
      if (response.IsBad) return null;
      // Parsing works on the decompressed reply, so every offset below counts in decompressed
      // bytes.
      var bytelist = response.DecompressedBytes;
      // The reply starts with a 4-byte length, then a GBK header ended by a zero byte. This index
      // counts from just after that prefix, so it also equals the header length.
      int firstZeroByte = bytelist.Skip(4).ToList().IndexOf(0);
      // If no zero byte follows the prefix, firstZeroByte is -1 and this allocation throws, so
      // such a reply ends in an exception rather than in null.
      var headData = new byte[firstZeroByte];
      Array.Copy(bytelist, 4, headData, 0, firstZeroByte);
      // The header is decoded with GBK, the same encoding later used for the three parts.
      string headString = PrivotecHelper.GbkEncoding.GetString(headData);
      LogHelper.Quote.LogInfo(" StockName Response Header:" + headString);
      // Passing the header length lets the reader skip the prefix, the header and its terminator
      // to reach the first block.
      var resultStr = GetRequestDataThreePartString(firstZeroByte, bytelist);
      if (resultStr == null) return null;
      // Only the first header line that starts with "upnametype" is used.
      var upnametype = headString.Split('\n').FirstOrDefault(p => p.StartsWith("upnametype"));
      if (!string.IsNullOrEmpty(upnametype))
      {
        // Each header token that names a kind is paired with the part at the same position. See
        // MakeUpStockNameDataModel.
        return MakeUpStockNameDataModel(upnametype, resultStr);
      }
      // When the header has no upnametype line, the caller gets three null entries rather than
      // null.
      return new StockNameData[3];
    }
    catch (Exception)
    {
      throw;
    }
  }

  /// <summary>
  /// Sends request 226 for one security, keyed only by market and code. The caller chooses no
  /// fields.
  /// </summary>
  public static async Task<DataResponseV2> RequestBidAsk500Rank(Security security)
  {
    string request_id = "id=226";
    string market_string = $"market={security.Market}";
    string code_string = $"code={security.Code}";

    return await RequestV2Async(
      DataCenterExtension.JoinKeyValuesV2(request_id, market_string, code_string));
  }

  /// <summary>
  /// Sends a single trend request with the given id and date for one security. The fields are sent
  /// as datatype values built from each FieldID, in list order.
  /// </summary>
  public static async Task<DataResponseV2> RequestTrendV2(int reuqest_id, Security security, string date, IEnumerable<QuoteField> fields, bool add_id = true)
  {
    // Copying into a new list keeps the caller's collection unchanged when latest or date_time is
    // appended.
    var new_fields = fields.ToList();
    // Trend request 207 always returns latest and date_time unless add_id is false. Each is
    // appended only if missing, so the list never gets duplicates.
    if (reuqest_id == 207 && add_id)
    {
      if (new_fields.IndexOf(QuoteFields.latest) < 0)
        new_fields.Add(QuoteFields.latest);
      if (new_fields.IndexOf(QuoteFields.date_time) < 0)
        new_fields.Add(QuoteFields.date_time);
    }

    // The id comes from the caller, so the same builder serves every trend request id that the
    // distribution step produces.
    string request_id = "id=" + reuqest_id;;
    string date_string = "date=" + date;
    string market_string = "market=" + security.Market;
    string code_string = "code=" + security.Code;
    string fields_string =
          DataCenterExtension.MakeKeyValues("datatype", new_fields.Select(field => field.FieldID.ToString()));

    return await RequestV2Async(
      DataCenterExtension.JoinKeyValuesV2(request_id, market_string, code_string, date_string, fields_string));
  }

  public static async Task<IEnumerable<DataResponseV2>> RequestTrendV2(Security security, string date, IEnumerable<QuoteField> fields)
  {
    // Fields are split across request ids by type. The trend requests run in parallel, and the
    // results come back in the order the requests were made.
    var distribute_requests =
      DataCenterExtension.DistributeRequestIds(fields, DataCenterExtension.RequestType.trend);
    var t_Response = new List<Task<DataResponseV2>>();
    foreach (var request in distribute_requests)
    {
      // add_id keeps its default of true, so any group assigned id 207 also receives latest and
      // date_time.
      t_Response.Add(RequestTrendV2(request.request_id, security, date, request.request_ids));
    }

    var data_responses = await Task.WhenAll(t_Response.ToArray());
    return data_responses;
  }
  
  /// <summary>
  /// Converts the end time to a timestamp using the security's time zone and daylight flag from
  /// PublicDictionary, then calls the int overload.
  /// </summary>
  public static async Task<DataResponseV2> RequestTradeHistoryV2(Security security, DateTime endtime, int count,
    ICollection<QuoteField> fields, string? date = null, bool is_detail = false, string filter = null)
  {
    long endStamp = 0;
    // The zone and daylight values depend on the security, so the same wall-clock end time can
    // give different stamps for different markets.
    int timeZone = PublicDictionary.instance.get_time_zone(security);
    bool dayLight = PublicDictionary.instance.get_time_daylights(security);
    // DateTime.MinValue means no end time, which is sent as end=0.
    if (!endtime.Equals(DateTime.MinValue))
    {
      endStamp = endtime.ToTimeStamp(timeZone, dayLight);
    }

    // The long timestamp is narrowed to int here.
    return await RequestTradeHistoryV2(security, (int)endStamp, count, fields, date, is_detail, filter);
  }

  /// <summary>
  /// Sends request 205 for the last count trades up to endtime. Optional keys for date, trace
  /// detail and trace filter are added only when asked for.
  /// </summary>
  public static async Task<DataResponseV2> RequestTradeHistoryV2(Security security, int endtime, int count,
      ICollection<QuoteField> fields, string? date = null, bool is_detail = false, string filter = null)
  {
    string request_id = "id=205";
    // A negative start asks for the last count records up to end. Example: count=50 sends
    // start=-50.
    string start_string = string.Format("start={0}", -count);
    // endtime is sent as received. The DateTime overload passes 0 when no end time was given.
    string end_string = string.Format("end={0}", endtime);
    string market_string = string.Format("market={0}", security.Market);
    string code_string = string.Format("code={0}", security.Code);
    string fields_string =
      DataCenterExtension.MakeKeyValues("datatype", fields.Select(field => field.FieldID.ToString()));

    string dateValue = string.Empty;
    // When date is null or empty, dateValue stays an empty string and is still passed into the
    // join.
    if (!String.IsNullOrEmpty(date))
    {
      dateValue = "date=" + date;
    }

    string isDetail = string.Format("tracedetail={0}", is_detail ? 1 : 0);
    
    string filterStr = "";
    if (!string.IsNullOrEmpty(filter) )
    {
      filterStr = "tracefilter=" + filter;
    }
    
    string response_string = string.Empty;
    // tracedetail is included only when detail is requested. Otherwise the key is left out
    // entirely.
    if (is_detail)
      response_string = DataCenterExtension.JoinKeyValuesV2(request_id,  market_string, code_string, start_string,
        end_string, dateValue,
        isDetail, fields_string,
        filterStr);
    else
      response_string = DataCenterExtension.JoinKeyValuesV2(request_id,  market_string, code_string, start_string,
        end_string, dateValue, fields_string,
        filterStr);

    return await RequestV2Async(response_string);
  }

  /// <summary>
  /// Sends request 220 for the last Count transaction details up to end_time. It uses the same
  /// negative-start form as request 205.
  /// </summary>
  public static async Task<DataResponseV2> RequestTransactionDetailV2(Security security,
      IEnumerable<QuoteField> fields, int Count, DateTime end_time)
  {
    string request_id = "id=220";
    string market_string = string.Format("market={0}", security.Market);
    string code_string = string.Format("code={0}", security.Code);

    string start_string = string.Format("start={0}", -Count);
    string end_string;
    // With no end time, end=0 is sent.
    if (end_time.Equals(DateTime.MinValue))
    {
      end_string = string.Format("end={0}", 0);
    }
    else
    {
      // The stamp comes from PrivotecHelper.DateTimeToUnixTimeStamp, not from the time-zone-aware
      // ToTimeStamp used for trade history.
      long time = PrivotecHelper.DateTimeToUnixTimeStamp(end_time);
      // For the three foreign-exchange markets, the timestamp is shifted by 28800 seconds before
      // it is sent.
      if (security.Market == Markets.BasicForeignExchange || security.Market == Markets.ReverseForeignExchange || security.Market == Markets.CrossForeignExchange) {
        // Example: a computed stamp of 1000 is sent as end=29800 for these markets and as end=1000
        // for all others.
        time += 28800;
      }
      end_string = string.Format("end={0}",time);
    }

    string fields_string =
      DataCenterExtension.MakeKeyValues("datatype", fields.Select(field => field.FieldID.ToString()));

    return await RequestV2Async(DataCenterExtension.JoinKeyValuesV2(request_id, market_string, code_string,
        start_string, end_string, fields_string));
  }

  /// <summary>
  /// Sends request 220 over an explicit range. start and end are sent exactly as given, with no
  /// sign change and no market-based shift.
  /// </summary>
  public static async Task<DataResponseV2> RequestTransactionDetailV2(Security security, IEnumerable<QuoteField> fields, long start_time, long end_time)
  {
    string request_id = "id=220";
    string market_string = "market=" + security.Market;
    string code_string = "code=" + security.Code;

    string start_string = "start=" + start_time;
    string end_string = "end=" + end_time;

    string fields_string =
      DataCenterExtension.MakeKeyValues("datatype", fields.Select(field => field.FieldID.ToString()));

    return await RequestV2Async(DataCenterExtension.JoinKeyValuesV2(request_id, market_string, code_string,
      start_string, end_string, fields_string));
  }

  /// <summary>
  /// Sends request 7 for securities linked to one security, sorted by sort_field. The linkcode
  /// value is the Security's own string form, not separate market and code keys.
  /// </summary>
  public static async Task<DataResponseV2> RequestRelatedSecuritiesV2(Security security, int sort_begin,
      int sort_count, QuoteField sort_field, SortOrder sort_order)
  {
    string request_id = "id=7";
    string link_code_string = string.Format("linkcode={0}", security);
    string sortbegin_string = string.Format("sortbegin={0}", sort_begin);
    string sortcount_string = string.Format("sortcount={0}", sort_count);
    string sortid_string = string.Format("sortid={0}", sort_field.FieldID);
    // Descending maps to D, and every other order maps to A.
    string sortorder_string = "sortorder=" + (sort_order == SortOrder.desc ? "D" : "A");

    string response_string = string.Empty;
    // FuncPeriod is added only when the sort field is one of the realtime year-period fields.
    if (DataCenterExtension.realtime_year_period_field.IndexOf(sort_field) >= 0)
    {
      // The FuncPeriod key and value are the same in every request builder that adds them.
      string fuquan = DataCenterExtension.MakeKeyValue("FuncPeriod", "28673");
      response_string = DataCenterExtension.JoinKeyValuesV2(request_id, link_code_string, sortbegin_string,
        sortcount_string, sortid_string, sortorder_string, fuquan);
    }
    else
    {
      response_string = DataCenterExtension.JoinKeyValuesV2(request_id, link_code_string, sortbegin_string,
        sortcount_string, sortid_string, sortorder_string);
    }

    // The already joined string goes through JoinKeyValuesV2 again, as its only argument, before
    // it is sent.
    return await RequestV2Async(DataCenterExtension.JoinKeyValuesV2(response_string));
  }

  /// <summary>
  /// Sends request 1007 to fetch a file from the info server. path is appended after URL= as given.
  /// </summary>
  public static async Task<DataResponseV2> RequestInfoServerFileV2(string path)
  {
    string request_id = "id=1007";
    string filepath_string = "URL=" + path;
    return await RequestV2Async(DataCenterExtension.JoinKeyValuesV2(request_id, filepath_string));
  }

  public static async Task<DataResponseV2> RequestStockLinkV2()
  {
    // The whole request is one fixed string, with reqid 19, the stocklink.ini file name and
    // downloadcrc=0.
    return await RequestV2Async("id=103&reqid=19&filename=stocklink.ini&downloadcrc=0");
  }
  
  /// <summary>
  /// Sends request 260 with a market name and a day time index, both passed through as strings.
  /// </summary>
  public static async Task<DataResponseV2> RequestMarketCheck(string market,string timeIndex)
  {
    string request_id = "id=260";
    string stock_id = "market=" + market;
    string time_index = "timeindexday=" + timeIndex;
    return await RequestV2Async(DataCenterExtension.JoinKeyValuesV2(request_id, stock_id, time_index));
  }

  /// <summary>
  /// Sends request 101 for an info-server file chosen by its numeric reqid, always with
  /// downloadcrc=0.
  /// </summary>
  public static async Task<DataResponseV2> RequestInfoServerFileV2(uint file_id)
  {
    string request_id = "id=101";
    string crc_string = string.Format("downloadcrc=0");
    string reqid_string = string.Format("reqid={0}", file_id);
    return await RequestV2Async(DataCenterExtension.JoinKeyValuesV2(request_id, crc_string, reqid_string));
  }

  /// <summary>
  /// Sends request 209 for one security's trading-time information for today.
  /// </summary>
  public static async Task<DataResponseV2> RequestTodayTimeInfoV2(Security security)
  {
    string request_id = "id=209";
    string market_string = string.Format("market={0}", security.Market);
    string code_string = string.Format("code={0}", security.Code);
    return await RequestV2Async(DataCenterExtension.JoinKeyValuesV2(request_id, market_string, code_string));
  }

  /// <summary>
  /// Sends request 240 for a market's ini file. versionFlag is sent as timemaa and defaults to 0.
  /// </summary>
  public static async Task<DataResponseV2> RequestMarketIniFileV2(Market market, int versionFlag = 0)
  {
    string request_id = "id=240";
    string time_maa = $"timemaa={versionFlag}";
    string market_string = $"market={market}";
    return await RequestV2Async(DataCenterExtension.JoinKeyValuesV2(request_id, time_maa, market_string));
  }

  /// <summary>
  /// Sends request 102 with funcid 14 and a codelist that groups the securities by market.
  /// </summary>
  public static async Task<DataResponseV2> RequestIndustryNameV2(IEnumerable<Security> securities)
  {
    string request_id = "id=102";
    string funcid = "funcid=14";

    var infos = from s in securities
                group s by s.Market into g
                select g;
    // Grouping makes each market a single key, so ToDictionary cannot meet a duplicate. Codes
    // inside one market keep their input order, and a repeated security is listed twice.
    var dict = infos.ToDictionary(g => g.Key, g => g.Select(s => s.Code));
    // Builds "market(code,code);market(code)". Example: two codes in one market and one in another
    // give "A(1,2);B(3)".
    var codelist = string.Join(";", from kv in dict select $"{kv.Key}({string.Join(",", from code in kv.Value select code)})");

    string code_string = "codelist=" + codelist;

    return await RequestV2Async(DataCenterExtension.JoinKeyValuesV2(request_id, funcid, code_string));
  }

  /// <summary>
  /// Same request as RequestIndustryNameV2, with one more key asking for the industry name.
  /// </summary>
  public static async Task<DataResponseV2> RequestBelongIndustryNameV2(IEnumerable<Security> securities)
  {
    string request_id = "id=102";
    string funcid = "funcid=14";

    var infos = from s in securities
                group s by s.Market into g
                select g;
    var dict = infos.ToDictionary(g => g.Key, g => g.Select(s => s.Code));
    // Uses the same market(code,...) grouping and ';' separators as RequestIndustryNameV2.
    var codelist = string.Join(";", from kv in dict select $"{kv.Key}({string.Join(",", from code in kv.Value select code)})");

    string code_string = "codelist=" + codelist;
    // The key name is spelled exactly as the server expects to receive it.
    string ind_string = "induestry=name";
    return await RequestV2Async(DataCenterExtension.JoinKeyValuesV2(request_id, funcid, code_string, ind_string));
  }

  /// <summary>
  /// Sends request 102 with funcid 18 for the block names one security belongs to.
  /// </summary>
  public static async Task<DataResponseV2> RequestSecurityBlockNamesV2(Security security)
  {
    string request_id = "id=102";
    string funcid = "funcid=18";
    string market_string = string.Format("market={0}", security.Market);
    string code_string = string.Format("code={0}", security.Code);
    return await RequestV2Async(DataCenterExtension.JoinKeyValuesV2(request_id, funcid, market_string, code_string));
  }

  /// <summary>
  /// Sends request 9 with the given code strings, unchanged, as the codelist values.
  /// </summary>
  public static async Task<DataResponseV2> RequestFuzzySecurityV2(IEnumerable<string> codes)
  {
    string request_id = "id=9";
    string code_string = DataCenterExtension.MakeKeyValues("codelist", codes);
    return await RequestV2Async(DataCenterExtension.JoinKeyValuesV2(request_id, code_string));
  }

  /// <summary>
  /// Sends request 10 for one security's price-volume distribution with the chosen fields.
  /// </summary>
  public static async Task<DataResponseV2> RequestPriceVolumeDistributionV2(Security security,
      IEnumerable<QuoteField> fields)
  {
    string request_id = "id=10";
    string market_string = string.Format("market={0}", security.Market);
    string code_string = string.Format("code={0}", security.Code);
    string fields_string =
      DataCenterExtension.MakeKeyValues("datatype", fields.Select(field => field.FieldID.ToString()));

    return await RequestV2Async(DataCenterExtension.JoinKeyValuesV2(request_id, market_string, code_string,
        fields_string));
  }

  /// <summary>
  /// Sends request 21 with sort and validity-window keys. Sortorder is passed through as a string,
  /// unlike the D or A mapping used by the request 7 builders.
  /// </summary>
  public static async Task<DataResponseV2> RequestContributionV2(Security security, int SortId,
      string Sortorder, int SortBegin, int SortCount, long ValidBegin, long ValidEnd, IEnumerable<QuoteField> fields)
  {
    string request_id = "id=21";
    string market_string = string.Format("market={0}", security.Market);
    string code_string = string.Format("code={0}", security.Code);
    string fields_string = DataCenterExtension.MakeKeyValues("datatype", fields.Select(field => field.FieldID.ToString()));
    string sortbegin_string = string.Format("SortBegin={0}", SortBegin);
    string sortcount_string = string.Format("SortCount={0}", SortCount);
    string sortid_string = string.Format("SortId={0}", SortId);
    string sortorder_string = "Sortorder=" + Sortorder;
    string ValidBegin_string = string.Format("ValidBegin={0}", ValidBegin);
    string ValidEnd_string = string.Format("ValidEnd={0}", ValidEnd);

    return await RequestV2Async(DataCenterExtension.JoinKeyValuesV2(request_id, market_string, code_string,
        fields_string, sortbegin_string, sortcount_string,
        sortid_string, sortorder_string, ValidBegin_string, ValidEnd_string));
  }


  /// <summary>
  /// Wraps the single sort field in a one-element list, so each market request carries one
  /// querykey, keyindex and timestamp. The as cast yields null if sort_by is not an IwencaiField.
  /// </summary>
  public static async Task<IEnumerable<DataResponseV2>> RequestWencaiSortedSecuritiesV2(IEnumerable<Security> securities, SortArgs sort_args)
  {
    // Only the sort field is requested, one request per market.
    var response = await RequestWencaiRealtime(securities, new List<IwencaiField> { sort_args.sort_by as IwencaiField });
      return response;
  }

  /// <summary>
  /// The three projections read the same field sequence, so position i in each list refers to the
  /// same field. As a result, querykey, keyindex and timestamp line up.
  /// </summary>
  public static async Task<IEnumerable<DataResponseV2>> RequestWencaiRealtime(IEnumerable<Security> securities, IEnumerable<IwencaiField> fields)
  {
      return await RequestWencaiRealtime(securities,
          fields.Select(item=>item.ui_text),
          fields.Select(item=>item.index.ToString()),
          fields.Select(item=>item.timestamp));
  }


  /// <summary>
  /// Securities are grouped by market, and one request per market runs in parallel.
  /// </summary>
  public static async Task<IEnumerable<DataResponseV2>> RequestWencaiRealtime(IEnumerable<Security> securities,
      IEnumerable<string> fields,IEnumerable<string> indexs ,IEnumerable<string> timespan)
  {
      var infos = from s in securities
                  group s by s.Market into g
                  select g;
      // Each market's securities are materialised once, and only their codes are passed on.
      var dict = infos.ToDictionary(g => g.Key, g => g.ToList());

      var t_Response = new List<Task<DataResponseV2>>();
      foreach (var kv in dict)
      {
        // The same fields, indexs and timespan sequences are reused for every market, so every
        // market request carries identical query keys.
        t_Response.Add(RequestWencaiRealtime(kv.Key, kv.Value.Select(s => s.Code), fields,indexs,timespan));
      }

      // Results come back in the order the per-market tasks were created, one response per market.
      var data_responses = await Task.WhenAll(t_Response);
      return data_responses;
  }
  /// <summary>
  /// Sends request 1600 for one market's codes with the given query keys, key indexes and
  /// timestamps.
  /// </summary>
  public static async Task<DataResponseV2> RequestWencaiRealtime(Market market, IEnumerable<Code> codes, IEnumerable<string> fields, IEnumerable<string> indexs, IEnumerable<string> timespan)
  {
      string request_id = "id=1600";
      string market_id = 
          DataCenterExtension.MakeKeyValue("market", market.ToString());
      string codes_id =
          DataCenterExtension.MakeKeyValues("codelist", codes.Select(code=>code.ToString()));
      string field_id =DataCenterExtension.MakeKeyValues("querykey", fields);
      string indexs_id = DataCenterExtension.MakeKeyValues("keyindex", indexs);
      string timespan_id = DataCenterExtension.MakeKeyValues("timestamp", timespan);
      var response = await RequestV2Async(DataCenterExtension.JoinKeyValuesV2(request_id, market_id, codes_id,field_id, indexs_id,timespan_id));
      // Tags the response with its market so the caller can tell the per-market replies apart.
      response.requestInfo = market;
      return response;
  }

  /// <summary>
  /// Sends the given request id for one security with datatype fixed at 10.
  /// </summary>
  public static async Task<DataResponseV2> RequestLevel2Data(int request_id, Security security, string start)
  {
      string requestidkv=DataCenterExtension.MakeKeyValue("id", request_id.ToString());
      string marketkv=DataCenterExtension.MakeKeyValue("market", security.Market.ToString());
      string codekv=DataCenterExtension.MakeKeyValue("code", security.Code.ToString());
      string datatype=DataCenterExtension.MakeKeyValue("datatype", "10");
      // The start key is sent only when a start value is given.
      if (!string.IsNullOrEmpty(start))
      {
          string startkv = DataCenterExtension.MakeKeyValue("start", start);
          return await RequestV2Async(DataCenterExtension.JoinKeyValuesV2(requestidkv,marketkv,codekv,datatype, startkv));
      }
      else
      {
          return await RequestV2Async(DataCenterExtension.JoinKeyValuesV2(requestidkv,marketkv,codekv,datatype));
      }
  }

  /// <summary>
  /// Sends request 242 for an auction data file. isClose defaults to true, which picks the close
  /// file name.
  /// </summary>
  public static async Task<DataResponseV2> RequestMarketIndexAuction(Security security, bool isClose = true)
  {
    string request_id = "id=242";
    string market_string = "market=" + security.Market.ToString();
    var urlString = string.Empty;
    if (!isClose)
    {
      // The path folder is the first three characters of the market name, so the market string
      // must have at least three characters. The close file name adds "_CLOSE_" before the code.
      urlString = $"url=/quote/auction/{security.Market.ToString().Substring(0, 3)}/{security.Market.ToString()}_{security.Code}.dat";
    }
    else
    {
      // Example: market ABCD with code 1 gives url=/quote/auction/ABC/ABCD_CLOSE_1.dat, and the
      // other branch gives ABCD_1.dat.
      urlString = $"url=/quote/auction/{security.Market.ToString().Substring(0, 3)}/{security.Market.ToString()}_CLOSE_{security.Code}.dat";
    }
    
    return await RequestV2Async(DataCenterExtension.JoinKeyValuesV2(request_id, market_string, urlString));
  }

  /// <summary>
  /// Splits the fields into calculated and classified request groups for one security, sends each
  /// group, and flattens all responses into one list.
  /// </summary>
  public static async Task<IEnumerable<DataResponseV2>> RequestRealtimeV2(Security security,
      IEnumerable<QuoteField> req_fields)
  {
    // Materialising the fields once keeps both distribution calls working on the same list.
    var fields = req_fields.ToList();
    var distributed_requests = new List<DataCenterExtension.QuoteFieldRequestInfo>();
    // Calculated-field requests come first, then the classified realtime ones. Their responses are
    // flattened in that same order.
    distributed_requests.AddRange(DataCenterExtension.ResetClaculatorIds(fields));
    distributed_requests.AddRange(DataCenterExtension.ClassifiedRealTimeRequestIds(new[] { security }, fields));
    var t_Response = new List<Task<IEnumerable<DataResponseV2>>>();
    // Created once outside the loop and shared as the fallback for every group that brings no
    // securities.
    var securities = new List<Security> { security };
    foreach (var request in distributed_requests)
    {
      // A request without its own securities falls back to the single security passed in.
      t_Response.Add(RequestRealtimeV2(request.request_id, request.securities ?? securities, request.request_ids));
    }

    // All groups are awaited together. all_result keeps group order, then market order within each
    // group.
    var data_responses = await Task.WhenAll(t_Response.ToArray());
    var all_result = new List<DataResponseV2>();
    foreach (var data_response in data_responses)
    {
      all_result.AddRange(data_response);
    }

    return all_result;
  }


  /// <summary>
  /// Groups the securities by market and sends one request with the given id per market, in
  /// parallel.
  /// </summary>
  public static async Task<IEnumerable<DataResponseV2>> RequestRealtimeV2(int id, IEnumerable<Security> securities
      , IEnumerable<QuoteField> fields)
  {
    var infos = from s in securities
                group s by s.Market into g
                select g;
    var dict = infos.ToDictionary(g => g.Key, g => g.ToList());

    var t_Response = new List<Task<DataResponseV2>>();
    foreach (var kv in dict)
    {
      t_Response.Add(RequestRealtimeV2(id, kv.Key, kv.Value.Select(s => s.Code), fields));
    }

    return await Task.WhenAll(t_Response.ToArray());
  }

  /// <summary>
  /// Sends one realtime request for a market's codes. codes is enumerated more than once, by Count
  /// and by the codelist builder, so a lazy sequence is evaluated more than once.
  /// </summary>
  public static async Task<DataResponseV2> RequestRealtimeV2(int id, Market market, IEnumerable<Code> codes
      , IEnumerable<QuoteField> fields)
  {
    // A null or bad market, or no codes, returns an empty response without contacting the server.
    if (Market.IsNullOrBad(market) || codes.Count() == 0)
      return new DataResponseV2();
    string id_string = DataCenterExtension.MakeKeyValue("id", id.ToString());
    string market_string = DataCenterExtension.MakeKeyValue("market", market.ToString());
    string codes_string = DataCenterExtension.MakeKeyValues("codelist", codes.Select(code => code.ToString()));
    // Duplicate fields are removed before sending.
    string fields_string =
      DataCenterExtension.MakeKeyValues("datatype", fields.Distinct().Select(field => field.FieldID.ToString()));

    // The string is built without FuncPeriod first. The block below replaces it when the
    // FuncPeriod rule matches.
    string response_string = DataCenterExtension.JoinKeyValuesV2(id_string, market_string, codes_string,
        fields_string);

    // FuncPeriod is added only for id 202, and only when the field count does not exceed the
    // year-period list and at least one requested field is in that list.
    if (id == 202 && fields.Count() <= DataCenterExtension.realtime_year_period_field.Count)
      if (fields.Where(item => DataCenterExtension.realtime_year_period_field.IndexOf(item) >= 0).Any())
      {
        // Example: id 202 with two fields, one of them in realtime_year_period_field, gets
        // FuncPeriod. The same fields sent with any other id do not.
        string fuquan = DataCenterExtension.MakeKeyValue("FuncPeriod", "28673");
        response_string = DataCenterExtension.JoinKeyValuesV2(id_string, market_string, codes_string, fields_string,
          fuquan);
      }

    return await RequestV2Async(response_string);
  }

  /// <summary>
  /// Multi-security form of RequestRealtimeV2. Groups that carry their own securities use those,
  /// and the others fall back to all the given securities.
  /// </summary>
  public static async Task<IEnumerable<DataResponseV2>> RequestRealtimeV2(IEnumerable<Security> securities
     , IEnumerable<QuoteField> req_fields)
  {
    var fields = req_fields.ToList();
    var distributed_requests = new List<DataCenterExtension.QuoteFieldRequestInfo>();
    distributed_requests.AddRange(DataCenterExtension.ResetClaculatorIds(fields));
    distributed_requests.AddRange(DataCenterExtension.ClassifiedRealTimeRequestIds(securities, fields));
    var t_Response = new List<Task<IEnumerable<DataResponseV2>>>();
    foreach (var request in distributed_requests)
    {
      // Each group still splits its securities by market inside the three-argument overload, so
      // one group can yield several responses.
      t_Response.Add(RequestRealtimeV2(request.request_id, (request.securities ?? securities), request.request_ids));
    }

    var data_responses = await Task.WhenAll(t_Response.ToArray());
    var all_result = new List<DataResponseV2>();
    foreach (var data_response in data_responses)
    {
      all_result.AddRange(data_response);
    }

    return all_result;
  }
  
  /// <summary>
  /// Wraps the single security in a list and uses the multi-security form.
  /// </summary>
  public static async Task<IEnumerable<DataResponseV2>> RequestOptionArg(Security security,
      IEnumerable<QuoteField> fields)
  {
    return await RequestOptionArg(new List<Security>() { security }, fields);
  }

  /// <summary>
  /// Sends request 202 option queries, one per market, in parallel, and returns the responses in
  /// that order.
  /// </summary>
  public static async Task<IEnumerable<DataResponseV2>> RequestOptionArg(IEnumerable<Security> securities, IEnumerable<QuoteField> fields)
  {
    var infos = from s in securities
      group s by s.Market into g
      select g;
    var dict = infos.ToDictionary(g => g.Key, g => g.ToList());
    // Copied into a new list so that adding full_code does not change the caller's collection. The
    // same list is shared by every market request.
    var ls_fields = fields.ToList();
    // full_code is always requested so each option row can be identified.
    if (ls_fields.IndexOf(QuoteFields.full_code) < 0)
    {
      ls_fields.Add(QuoteFields.full_code);
    }

    var t_Response = new List<Task<DataResponseV2>>();
    foreach (var kv in dict)
    {
      t_Response.Add(RequestOptionArg(kv.Key, kv.Value.Select(s => s.Code), ls_fields));
    }

    return await Task.WhenAll(t_Response.ToArray());
  }
  
  /// <summary>
  /// Sends request 202 with extmod=shopt. datatype lists every field, full_code included.
  /// </summary>
  public static async Task<DataResponseV2> RequestOptionArg(Market market, IEnumerable<Code> codes, IEnumerable<QuoteField> fields)
  {
    var id_string = DataCenterExtension.MakeKeyValue("id", "202");
    var market_string = DataCenterExtension.MakeKeyValue("market", market.ToString());
    var codes_string = DataCenterExtension.MakeKeyValues("codelist", codes.Select(code => code.ToString()));
    var fields_string = DataCenterExtension.MakeKeyValues("datatype", fields.Select(field => field.FieldID.ToString()));
    // extdatatype repeats the requested fields minus full_code.
    var new_fields = fields.Where(field => !field.Equals(QuoteFields.full_code)).ToList();
    var extdatatype_string = DataCenterExtension.MakeKeyValues("extdatatype", new_fields.Select(field => field.FieldID.ToString()));
    var extmod_string = DataCenterExtension.MakeKeyValue("extmod", "shopt");


    var option_Response = await RequestV2Async(DataCenterExtension.JoinKeyValuesV2(id_string, market_string,
      codes_string, fields_string, extdatatype_string, extmod_string));
     
    return option_Response;
  }

  /// <summary>
  /// Converts the adjustment settings and period to protocol form and calls the count-based
  /// overload. end_time must be numeric text: Convert.ToInt64 throws FormatException otherwise, and
  /// returns 0 for null.
  /// </summary>
  public static async Task<IEnumerable<DataResponseV2>> RequestCandleV2(Security security, Period period,
    long count,
    string end_time, IEnumerable<QuoteField> fields, RightArgs rights_args)
  {
    // RightConverter supplies the fuquan value and the volume option. Either may be empty, and an
    // empty one is then left out of the request.
    string Right = RightConverter.ToProtocolString(rights_args.Status);
    string Rights_Opt = RightConverter.VolumeToProtocolString(rights_args.IsVolumeExclude);

    return await RequestCandleV2(security, (uint)period.GetRealId(), count, Convert.ToInt64(end_time), fields, Right
      , Rights_Opt);
  }

  /// <summary>
  /// Range form: start_time and end_time are passed through as strings, after the same adjustment
  /// conversion.
  /// </summary>
  public static async Task<IEnumerable<DataResponseV2>> RequestCandleV2(Security security, Period period, string start_time, string end_time, IEnumerable<QuoteField> fields, RightArgs rights_args)
  {
    string Right = RightConverter.ToProtocolString(rights_args.Status);
    string Rights_Opt = RightConverter.VolumeToProtocolString(rights_args.IsVolumeExclude);
    return await RequestCandleV2(security, (uint)period.GetRealId(), start_time, end_time, fields, Right, Rights_Opt);
  }
  /// <summary>
  /// Splits the fields across candle request ids, sends one count-based request per id in parallel,
  /// and returns the responses in distribution order.
  /// </summary>
  public static async Task<IEnumerable<DataResponseV2>> RequestCandleV2(Security security, uint period, long count, long end_time,
    IEnumerable<QuoteField> fields, string Right, string Rights_Opt)
  {
    var distributed_requests =
        DataCenterExtension.DistributeRequestIds(fields, DataCenterExtension.RequestType.candle);
    var t_Response = new List<Task<DataResponseV2>>();
    foreach (var request in distributed_requests)
    {
      // Every request shares the same security, period, count, end time and adjustment strings.
      // Only the id and its field subset differ.
      t_Response.Add(RequestCandleV2(request.request_id, security, period, count, end_time, request.request_ids,
        Right,
        Rights_Opt));
    }

    var data_responses = await Task.WhenAll(t_Response.ToArray());
    // Only the first response carries requestSecurity. An empty distribution returns an empty
    // array.
    if(data_responses.Length >= 1)
      data_responses[0].requestSecurity = security;
    return data_responses;
  }

  /// <summary>
  /// Range counterpart of the count-based fan-out, with the same ordering and the same
  /// requestSecurity tagging of the first response.
  /// </summary>
  public static async Task<IEnumerable<DataResponseV2>> RequestCandleV2(Security security, uint period, string start_time, string end_time,
    IEnumerable<QuoteField> fields, string Right, string Rights_Opt)
  {
    var distributed_requests =
      DataCenterExtension.DistributeRequestIds(fields, DataCenterExtension.RequestType.candle);
    var t_Response = new List<Task<DataResponseV2>>();
    foreach (var request in distributed_requests)
    {
      t_Response.Add(RequestCandleV2(request.request_id, security, period, start_time, end_time, request.request_ids,
        Right, Rights_Opt));
    }

    var data_responses = await Task.WhenAll(t_Response.ToArray());
    if (data_responses.Length >= 1)
      data_responses[0].requestSecurity = security;
    return data_responses;
  }

  /// <summary>
  /// Builds one range candle request. The keys are added in list order, with fuquan and fuquanopt
  /// last when present.
  /// </summary>
  private static async Task<DataResponseV2> RequestCandleV2(int id, Security code, uint period, string start_time,
     string end_time, IEnumerable<QuoteField> fields, string Right, string Rights_Opt)
  {
     var id_string = DataCenterExtension.MakeKeyValue("id", id.ToString());
     string market_string = DataCenterExtension.MakeKeyValue("market", code.Market.ToString());
    string code_string = DataCenterExtension.MakeKeyValue("code", code.Code.ToString());
    // start_time is already a string, so ToString returns it unchanged.
    string start_string = DataCenterExtension.MakeKeyValue("start", start_time.ToString());
    string end_string = DataCenterExtension.MakeKeyValue("end", end_time.ToString());
    string fields_string =
      DataCenterExtension.MakeKeyValues("datatype", fields.Select(field => field.FieldID.ToString()));
    string period_string = DataCenterExtension.MakeKeyValue("period", period.ToString());


    var list = new List<string>
    {
      id_string,
      market_string,
      code_string,
      start_string,
      end_string,
      fields_string,
      period_string
    };

    // Adjustment keys are sent only for markets that are neither futures/spot nor options, and
    // only when their strings are not empty.
    if (!code.Market.IsFutureOrSpot() && !code.Market.IsOption())
    {
      // Example: a market that is neither futures/spot nor option, with Right "x" and an empty
      // Rights_Opt, gets fuquan only. A futures market gets neither key.
      if (Right.Length > 0)
      {
        string fuquan = DataCenterExtension.MakeKeyValue("fuquan", Right);
        list.Add(fuquan);
      }

      if (Rights_Opt.Length > 0)
      {
        string fuquanopt = DataCenterExtension.MakeKeyValue("fuquanopt", Rights_Opt);
        list.Add(fuquanopt);
      }

    }

    return await RequestV2Async(DataCenterExtension.JoinKeyValuesV2(list.ToArray()));
  }

  /// <summary>
  /// Count-based twin of the range builder above. The only difference is that start is derived from
  /// count.
  /// </summary>
  private static async Task<DataResponseV2> RequestCandleV2(int id, Security code, uint period, long count,
    long end_time, IEnumerable<QuoteField> fields, string Right, string Rights_Opt)
  {
    var id_string = DataCenterExtension.MakeKeyValue("id", id.ToString());
    string market_string = DataCenterExtension.MakeKeyValue("market", code.Market.ToString());
    string code_string = DataCenterExtension.MakeKeyValue("code", code.Code.ToString());
    // The count is sent as a negative start, meaning that many candles back from end_time.
    string start_string = DataCenterExtension.MakeKeyValue("start", (-count).ToString());
    string end_string = DataCenterExtension.MakeKeyValue("end", end_time.ToString());
    string fields_string =
      DataCenterExtension.MakeKeyValues("datatype", fields.Select(field => field.FieldID.ToString()));
    string period_string = DataCenterExtension.MakeKeyValue("period", period.ToString());


    var list = new List<string>
    {
      id_string,
      market_string,
      code_string,
      start_string,
      end_string,
      fields_string,
      period_string
    };

    // Same adjustment rule as the range builder: futures/spot and option markets never receive the
    // fuquan keys.
    if (!code.Market.IsFutureOrSpot() && !code.Market.IsOption())
    {
      if (Right.Length > 0)
      {
        string fuquan = DataCenterExtension.MakeKeyValue("fuquan", Right);
        list.Add(fuquan);
      }

      if (Rights_Opt.Length > 0)
      {
        string fuquanopt = DataCenterExtension.MakeKeyValue("fuquanopt", Rights_Opt);
        list.Add(fuquanopt);
      }

    }

    return await RequestV2Async(DataCenterExtension.JoinKeyValuesV2(list.ToArray()));
  }

  /// <summary>
  /// Returns a list of responses in both cases: one per market for a wencai sort, or a single one
  /// for a QuoteField sort.
  /// </summary>
  public static async Task<IEnumerable<DataResponseV2>> RequestSortedSecuritiesV2(IEnumerable<Security> securities,
      SortArgs sort_args)
  {
    // Sorting by a wencai field goes through the id 1600 path. Any other sort field is treated as
    // a QuoteField and gets a single response.
    if (sort_args.sort_by is IwencaiField)
    {
      var response = await RequestWencaiSortedSecuritiesV2(securities, sort_args);
      return response;
    }
    // If sort_by is neither kind, the as cast yields null, and reading FieldID in the called
    // method throws.
    var sortedResponse = await RequestSortedSecuritiesV2(securities, sort_args.begin, sort_args.count, (sort_args.sort_by as QuoteField)!, sort_args.order);

    return new List<DataResponseV2>() { sortedResponse };
  }

  /// <summary>
  /// Sends one request 7 for all securities, packed as market(code,...) groups under blockcodelist
  /// and sorted on the server.
  /// </summary>
  public static async Task<DataResponseV2> RequestSortedSecuritiesV2(IEnumerable<Security> securities,
    int sort_begin, int sort_count, QuoteField sort_field, SortOrder sort_order)
  {
    string request_id = "id=7";
    var infos = from s in securities
      group s by s.Market into g
      select g;
    var dict = infos.ToDictionary(g => g.Key, g => g.Select(s => s.Code));
    var blockcodelist = string.Join(";", from kv in dict select $"{kv.Key}({string.Join(",", from code in kv.Value select code)})");
    string blocklist = $"blockcodelist={blockcodelist}";
    string sortbegin_string = string.Format("sortbegin={0}", sort_begin);
    string sortcount_string = string.Format("sortcount={0}", sort_count);
    string sortid_string = string.Format("sortid={0}", sort_field.FieldID);
    // Descending maps to D, and every other SortOrder value is sent as A.
    string sortorder_string = "sortorder=" + (sort_order == SortOrder.desc ? "D" : "A");

    string response_string = string.Empty;
    if (DataCenterExtension.realtime_year_period_field.IndexOf(sort_field) >= 0)
    {
      string fuquan = DataCenterExtension.MakeKeyValue("FuncPeriod", "28673");
      response_string = DataCenterExtension.JoinKeyValuesV2(request_id, blocklist, sortbegin_string,
        sortcount_string,
        sortid_string,
        sortorder_string, fuquan);
    }
    else
    {
      response_string = DataCenterExtension.JoinKeyValuesV2(request_id, blocklist, sortbegin_string,
        sortcount_string,
        sortid_string,
        sortorder_string);
    }

    return await RequestV2Async(response_string);
  }

  /// <summary>
  /// Both branches return a single response for the block, whichever kind of sort field is used.
  /// </summary>
  public static async Task<DataResponseV2> RequestSortedCollectionV2(int block_id, SortArgs sort_args)
  {
    // The dispatch depends on the runtime type of sort_by.
    if (sort_args.sort_by is IwencaiField sort_field)
    {
      var response = await RequestWencaiCollectionV2(block_id, sort_args.begin, sort_args.count, sort_field, sort_args.order);
      return response;
    }
    else
    {
      return await RequestSortedCollectionV2(block_id, sort_args.begin, sort_args.count, sort_args.sort_by as QuoteField, sort_args.order);
    }
  }

  /// <summary>
  /// Sends request 1600 for a block sorted by a wencai field. sortid is fixed at 0 and needmarket
  /// at 1.
  /// </summary>
  public static async Task<DataResponseV2> RequestWencaiCollectionV2(int block_id, int sort_begin,
      int sort_count, IwencaiField sort_field, SortOrder sort_order)
  {  
    IwencaiField sort_field_new = sort_field;
 
    string request_id = "id=1600";
    // ui_text is sent as the query key and index as keyindex, the same pairing
    // RequestWencaiRealtime uses.
    string field_key = "querykey=" + sort_field_new.ui_text;

    string sortbegin_string = string.Format("sortbegin={0}", sort_begin);
    string sortcount_string = string.Format("sortcount={0}", sort_count);
    string indexkey_string =
      string.Format("keyindex={0}", sort_field_new.index);
    // The block id is sent in hexadecimal. Example: 255 is sent as "FF".
    string block_string = "blockid=" + block_id.ToString("X");
    // This request uses 1 or 0 for the sort order, while the id 7 requests use D or A.
    string sortorder_string = "sortorder=" + (sort_order == SortOrder.desc ? "1" : "0");
    string marketfield_string = "needmarket=1";
    string sortfield_string = "sortid=0";

    List<string> item = new List<string>
    {
      request_id, field_key, sortbegin_string, sortcount_string, indexkey_string
      , sortorder_string, marketfield_string
      , sortfield_string
    };
    // blockid is appended last, after the fixed keys.
    item.Add(block_string);

    return await RequestV2Async(DataCenterExtension.JoinKeyValuesV2(item.ToArray()));
  }

  /// <summary>
  /// Sends request 7 for a block sorted by a QuoteField, marked with reqflag=blockserver.
  /// </summary>
  public static async Task<DataResponseV2> RequestSortedCollectionV2(int block_id, int sort_begin,
    int sort_count, QuoteField sort_field, SortOrder sort_order)
  {
    string request_id = "id=7";
    // Uses the same hexadecimal form as the wencai block request, so both send 255 as FF.
    string block_string = "blockid=" + block_id.ToString("X");
    string reqflag_string = "reqflag=blockserver";
    string sortbegin_string = string.Format("sortbegin={0}", sort_begin);
    string sortcount_string = string.Format("sortcount={0}", sort_count);
    string sortid_string = string.Format("sortid={0}", sort_field.FieldID);
    string sortorder_string = "sortorder=" + (sort_order == SortOrder.desc ? "D" : "A");


    string response_string = string.Empty;
    if (DataCenterExtension.realtime_year_period_field.IndexOf(sort_field) >= 0)
    {
      string fuquan = DataCenterExtension.MakeKeyValue("FuncPeriod", "28673");
      response_string = DataCenterExtension.JoinKeyValuesV2(request_id, block_string, reqflag_string, sortbegin_string,
        sortcount_string, sortid_string, sortorder_string,
        fuquan);
    }
    else
    {
      response_string = DataCenterExtension.JoinKeyValuesV2(request_id, block_string, reqflag_string, sortbegin_string,
        sortcount_string, sortid_string, sortorder_string);
    }

    return await RequestV2Async(response_string);
  }
  
  /// <summary>
  /// Sends request 6 to list one market's securities sorted by a Field. The FuncPeriod test is made
  /// on the field seen as a QuoteField.
  /// </summary>
  public static async Task<DataResponseV2> RequestMarketSecurityListV2(Market market, int sort_begin,
      int sort_count, Field sort_field, SortOrder sort_order)
  {
    string request_id = "id=6";
    string market_string = "market=" + market.ToString();
    string sortbegin_string = string.Format("sortbegin={0}", sort_begin);
    string sortcount_string = string.Format("sortcount={0}", sort_count);
    string sortid_string = string.Format("sortid={0}", sort_field.FieldID);
    string sortorder_string = "sortorder=" + (sort_order == SortOrder.desc ? "D" : "A");

    string response_string = string.Empty;
    if (DataCenterExtension.realtime_year_period_field.IndexOf(sort_field as QuoteField) >= 0)
    {
      string fuquan = DataCenterExtension.MakeKeyValue("FuncPeriod", "28673");
      response_string = DataCenterExtension.JoinKeyValuesV2(request_id, market_string, sortbegin_string,
        sortcount_string,
        sortid_string,
        sortorder_string, fuquan);
    }
    else
    {
      response_string = DataCenterExtension.JoinKeyValuesV2(request_id, market_string, sortbegin_string,
        sortcount_string,
        sortid_string,
        sortorder_string);
    }

    return await RequestV2Async(response_string);
  }
  
  /// <summary>
  /// Sends one request 7 over several whole markets, naming each market with no codes.
  /// </summary>
  public static async Task<DataResponseV2> RequestMarketsSecurityListV2Async(List<Market> marketList,
  int sortBegin, int sortCount, Field sortField, SortOrder sortOrder)
  {
    string request_id = "id=7";
    // An empty marketList leaves the value empty, so only "blockcodelist=" is sent.
    string blockCodeList = "blockcodelist=";
    foreach (var item in marketList)
    {
      // Every market gets empty parentheses and a trailing ';'. Example: two markets give
      // "A();B();".
      blockCodeList += item.ToString() + "();" ;
    }
    
    string sortBeginString = string.Format("sortbegin={0}", sortBegin);
    string sortCountString = string.Format("sortcount={0}", sortCount);
    string sortIdString = string.Format("sortid={0}", sortField.FieldID);
    string sortOrderString = "sortorder=" + (sortOrder == SortOrder.desc ? "D" : "A");
    string responseString = string.Empty;
    if (DataCenterExtension.realtime_year_period_field.IndexOf(sortField as QuoteField) >= 0)
    {
      string fuquan = DataCenterExtension.MakeKeyValue("FuncPeriod", "28673");
      responseString = DataCenterExtension.JoinKeyValuesV2(request_id, blockCodeList, sortBeginString,
        sortCountString,
        sortIdString,
        sortOrderString, fuquan);
    }
    else
    {
      responseString = DataCenterExtension.JoinKeyValuesV2(request_id, blockCodeList, sortBeginString,
        sortCountString,
        sortIdString,
        sortOrderString);
    }

    return await RequestV2Async(responseString);
  }

  /// <summary>
  /// Sends request 8 with the query text, as given, as pattern.
  /// </summary>
  public static async Task<DataResponseV2> RequestQuerySecuritiesV2(string query_key)
  {
    string request_id = "id=8";
    string key_string = "pattern=" + query_key;
    return await RequestV2Async(DataCenterExtension.JoinKeyValuesV2(request_id, key_string));
  }
  
  /// <summary>
  /// Same pattern query as RequestQuerySecuritiesV2, with needmarket passed through as a string.
  /// </summary>
  public static async Task<DataResponseV2> RequestQuerySecuritiesWithMarketV2(string query_key, string needmarket)
  {
    string request_id = "id=8";
    string key_string = "pattern=" + query_key;
    string needmarket_string = "needmarket=" + needmarket;
    return await RequestV2Async(DataCenterExtension.JoinKeyValuesV2(request_id, key_string, needmarket_string));
  }

  /// <summary>
  /// Sends request 204 for one security's auction data between start and end, both passed as
  /// strings.
  /// </summary>
  public static async Task<DataResponseV2> RequestAuctionV2(Security security, string start, string end,
      IEnumerable<QuoteField> fields)
  {
    string request_id = "id=204";
    string market_string = string.Format("market={0}", security.Market);
    string code_string = string.Format("code={0}", security.Code);
    string start_string = "start=" + start;
    string end_string = "end=" + end;
    string fields_string = DataCenterExtension.MakeKeyValues("datatype", fields.Select(field => field.FieldID.ToString()));

    return await RequestV2Async(DataCenterExtension.JoinKeyValuesV2(request_id, market_string, code_string, start_string
        , end_string, fields_string));
  }

  /// <summary>
  /// Fetches the info tree first when none is cached, then asks for the whole list with no start
  /// time.
  /// </summary>
  public static async Task<DataResponseV2> RequestSecurityInfoListV2(Security security, InfoType info_field)
  {
    // The info tree is fetched on the first call and then reused.
    if (info_tree == null)
      info_tree = await RequestInfoTreeV2();
    return await RequestSecurityInfoListV2(security, info_field, DateTime.MinValue, 0);
  }

  /// <summary>
  /// Requests the info list for the info_tree_id type with no security and no start time. It
  /// returns only the tree part of the response.
  /// </summary>
  public static async Task<InfoTree> RequestInfoTreeV2()
  {
    // A null security makes the market and code pieces empty strings.
    var response = await RequestSecurityInfoListV2(null,
        DataCenterExtension.info_tree_id,
        DateTime.MinValue);
    return response.InfoTree;
  }

  /// <summary>
  /// Sends request 1001 for info texts of one type, for one security or for none. start chooses
  /// between a full fetch, sent as LastTextTime=0, and a fetch from a given time.
  /// </summary>
  public static async Task<DataResponseV2> RequestSecurityInfoListV2(Security security, InfoType info_field,
    DateTime start, int summary = 0)
  {
    // summary is set from info_field alone: 1 for macro, environment and newsletterbig, 0
    // otherwise. The summary argument passed in is not used.
    summary = info_field == InfoType.macro || info_field == InfoType.environment || info_field == InfoType.newsletterbig ? 1 : 0;
    string request_id = "id=1001";
    // The null checks let RequestInfoTreeV2 ask without a security.
    string market_string = security == null ? string.Empty : string.Format("market={0}", security.Market);
    string code_string = security == null ? string.Empty : string.Format("code={0}", security.Code);
    string textid_string = "textid=" + ((int)info_field);
    string LastTextTime_string = "LastTextTime=0";
    //差异更新
    if (start != DateTime.MinValue)
    {
      // The time goes through DateTimeToUnixTimeStamp with no market time-zone adjustment.
      LastTextTime_string = $"LastTextTime={PrivotecHelper.DateTimeToUnixTimeStamp(start)}";
    }
    string summary_string = "summary=" + summary;

    return await RequestV2Async(DataCenterExtension.JoinKeyValuesV2(request_id, market_string, code_string,
        textid_string, LastTextTime_string, summary_string));
  }

  /// <summary>
  /// Sends request 225 for one security's level-2 orders with the chosen fields.
  /// </summary>
  public static async Task<DataResponseV2> RequestLevel2OredrV2(Security security, ICollection<QuoteField> fields, bool isCheckNew = false)
  {
    string request_id = "id=225";
    string market_string = string.Format("market={0}", security.Market);
    string code_string = string.Format("code={0}", security.Code);
    string checkString = "";
    if (isCheckNew)
    {
      // A new-order check asks for the 10000 most recent entries.
      checkString = "end=0&start=-10000";
    }
    string fields_string = DataCenterExtension.MakeKeyValues("datatype", fields.Select(field => field.FieldID.ToString()));

    // Without isCheckNew, checkString stays empty and is still passed into the join.
    return await RequestV2Async(DataCenterExtension.JoinKeyValuesV2(request_id, market_string, code_string
        , fields_string, checkString));
  }
  
  /// <summary>
  /// Sends the given request id for one security's fields, with no start or end keys.
  /// </summary>
  public static async Task<DataResponseV2> RequestLevel2OneByeOneV2(int requestId, Security security, ICollection<QuoteField> fields)
  {
    string request_id = $"id={requestId}";
    string market_string = $"market={security.Market}";
    string code_string = $"code={security.Code}";
    string fields_string = DataCenterExtension.MakeKeyValues("datatype", fields.Select(field => field.FieldID.ToString()));

    return await RequestV2Async(DataCenterExtension.JoinKeyValuesV2(request_id, market_string, code_string, fields_string));
  }

  /// <summary>
  /// Sends a V3 orderkeeper query with subtype 1 for one order sequence number of one security.
  /// </summary>
  public static async Task<DataResponseV3> RequsetOrderDetailV3(Security sec, long orderbumb)
  {
    string requestStr = string.Empty;
    string method = "method=orderkeeper";
    // V3 requests identify the market by its old numeric id.
    string marketString = $"market={sec.Market.Info.OldID}";
    string codeString = $"code={sec.Code}";
    string orderSeqString = $"orderseq={orderbumb.ToString()}";
    string subString = $"subtype=1";
    // V3 requests are joined with JoinKeyValuesV3 and sent through RequestV3Async, not through the
    // V2 path.
    requestStr = DataCenterExtension.JoinKeyValuesV3(method, marketString, codeString, orderSeqString, subString);
    var response = await RequestV3Async(requestStr);
    return response;
  }

  /// <summary>
  /// Sends a V3 qurealorder query with reqtype 4 for one market, capped at 200 results.
  /// </summary>
  public static async Task<DataResponseV3> RequestFuturesWatchAssistV3(Market market, string startTime, string endTime)
  {
    string method = $"method=qurealorder";
    string reqtype = $"reqtype=4";
    // For new markets, the first three characters of the market name are sent. Other markets send
    // their old numeric id.
    string marketString = $"market={(market.IsNewMarket() ? market.ToString().Substring(0, 3) : market.Info.OldID.ToString())}";
    string maxCount = $"maxcount=200";
    string requestStr = DataCenterExtension.JoinKeyValuesV3(method, reqtype, marketString, maxCount);
    
    // starttime and endtime are appended only when given.
    if (!string.IsNullOrEmpty(startTime))
    {
      // The already joined string is joined again with the extra pair, so optional keys follow
      // maxcount.
      requestStr = DataCenterExtension.JoinKeyValuesV3(requestStr, $"starttime={startTime}");
    }

    if (!string.IsNullOrEmpty(endTime))
    {
      requestStr = DataCenterExtension.JoinKeyValuesV3(requestStr, $"endtime={endTime}");
    }
    
    var response = await RequestV3Async(requestStr);
    return response;
  }

  /// <summary>
  /// Sends a V3 qurealorder query with reqtype 4, a fixed datatype filter and a codelist naming the
  /// whole market.
  /// </summary>
  public static async Task<DataResponseV3> RequestOptionWatchAssistV3Async(Market market, string startTime, string endTime, int maxCount)
  {
    string method = $"method=qurealorder";
    string reqtype = $"reqtype=4";
    // For markets that are not new, the parent market's old id is used here, but codelist below
    // uses the market's own old id.
    string marketString = $"market={(market.IsNewMarket() ? market.ToString().Substring(0, 3) : market.ParentMarket.Info.OldID.ToString())}";
    // The doubled braces in this interpolated string produce single braces in the sent text.
    string datatype=$"datatype=723903{{19[10~-]}},723904{{19[-~-10]}},723901{{19[50~-]|17[5~-]}},723902{{19[50~-]|17[5~-]}}";
    // A maxCount of zero or less falls back to 200.
    string countString = maxCount > 0 ? $"maxcount={maxCount}" : $"maxcount=200";
    // The empty parentheses list the market with no codes. Example: a new market sends its full
    // name followed by "()".
    string codelist = "codelist=" + (market.IsNewMarket() ? market.ToString() : market.Info.OldID.ToString())+"()";
    string requestStr = DataCenterExtension.JoinKeyValuesV3(method, reqtype, marketString, countString, datatype, codelist);
    
    if (!string.IsNullOrEmpty(startTime))
    {
      requestStr = DataCenterExtension.JoinKeyValuesV3(requestStr, $"starttime={startTime}");
    }

    if (!string.IsNullOrEmpty(endTime))
    {
      requestStr = DataCenterExtension.JoinKeyValuesV3(requestStr, $"endtime={endTime}");
    }
    
    var response = await RequestV3Async(requestStr);
    return response;
  }

  /// <summary>
  /// Sends a V3 httpagent add action with the contract details and name. digits is sent as spread.
  /// </summary>
  public static async Task<DataResponseV3> AddDiyArbitrageAsyncV3(string contractDetail, string contractName, uint digits)
  {
    string method = $"method=httpagent";
    string action = $"action=add";
    string contractDetails = $"contract_details={contractDetail}";
    string contractNames = $"contract_name={contractName}";
    string spread = $"spread={digits}";
    return await RequestV3Async(DataCenterExtension.JoinKeyValuesV3(method, action, contractDetails, contractNames, spread));
  }
  
  /// <summary>
  /// Sends the same keys as the add action, plus contract_code to pick the entry to modify.
  /// </summary>
  public static async Task<DataResponseV3> ModifyDiyArbitrageAsyncV3(string contractCode, string contractDetail, string contractName, uint digits)
  {
    string method = $"method=httpagent";
    string action = $"action=modify";
    string contractCodes = $"contract_code={contractCode}";
    string contractDetails = $"contract_details={contractDetail}";
    string contractNames = $"contract_name={contractName}";
    string spread = $"spread={digits}";
    return await RequestV3Async(DataCenterExtension.JoinKeyValuesV3(method, action, contractCodes, contractDetails, contractNames, spread));
  }
  
  /// <summary>
  /// Deletes one entry by contract_code with the httpagent del action.
  /// </summary>
  public static async Task<DataResponseV3> DeleteDiyArbitrageAsyncV3(string contractCode)
  {
    string method = $"method=httpagent";
    string action = $"action=del";
    string contractCodes = $"contract_code={contractCode}";
    return await RequestV3Async(DataCenterExtension.JoinKeyValuesV3(method, action, contractCodes));
  }
  
  /// <summary>
  /// Lists entries with the httpagent query action. No other keys are sent.
  /// </summary>
  public static async Task<DataResponseV3> RequestDiyArbitrageListAsyncV3()
  {
    string method = $"method=httpagent";
    string action = $"action=query";
    return await RequestV3Async(DataCenterExtension.JoinKeyValuesV3(method, action));
  }

  /// <summary>
  /// Subscribes with push id 10101 to trend updates for one security's fields and returns the push
  /// job.
  /// </summary>
  public static async Task<DataPushJob> SubscribeTrendV2(string name, Security security, ICollection<QuoteField> fields)
  {
    var request_id = "id=10101";
    var market_string = $"market={security.Market}";
    // The code is written straight after codelist= instead of going through MakeKeyValues.
    var code_string = $"codelist=" + security.Code.ToString();
    var fields_string =
        DataCenterExtension.MakeKeyValues("datatype", fields.Select(field => field.FieldID.ToString()));
    return await SubscribeV2Async(DataCenterExtension.JoinKeyValuesV2(request_id, market_string, code_string,
        fields_string));
  }

  /// <summary>
  /// Subscribes with push id 10122 for one security's fields, in the same form as SubscribeTrendV2.
  /// </summary>
  public static async Task<DataPushJob> SubscribeBidV2(string name, Security security, ICollection<QuoteField> fields)
  {
    var request_id = "id=10122";
    var market_string = $"market={security.Market}";
    var code_string = $"codelist=" + security.Code.ToString();
    var fields_string =
      DataCenterExtension.MakeKeyValues("datatype", fields.Select(field => field.FieldID.ToString()));
    return await SubscribeV2Async(DataCenterExtension.JoinKeyValuesV2(request_id, market_string, code_string,
        fields_string));
  }

  /// <summary>
  /// Subscribes with push id 10001 to realtime fields for one security, with delay information
  /// requested.
  /// </summary>
  public static async Task<DataPushJob> SubscribeRealtimeV2(Security sec, IEnumerable<QuoteField> req_fields)
  {
    var fields = req_fields.ToList();
    // full_code is added if missing, so pushed rows can be matched to securities.
    if (fields.IndexOf(QuoteFields.full_code) < 0) fields.Add(QuoteFields.full_code);
    // The field list is passed to ResetClaculatorIds with true before the datatype string is built
    // from it.
    DataCenterExtension.ResetClaculatorIds(fields, true);
    var codes = new List<Code>() { sec.Code };
    var request_id = "id=10001";
    var market_string = $"market={sec.Market}";
    var code_string = DataCenterExtension.MakeKeyValues("codelist", codes.Select(code => code.ToString()));
    var fields_string = DataCenterExtension.MakeKeyValues("datatype", fields.Select(field => field.FieldID.ToString()));
    // adddelayinfo=1 asks the server to include delay information with each push.
    var delay_string = $"adddelayinfo=1";
    return await SubscribeV2Async(DataCenterExtension.JoinKeyValuesV2(request_id, market_string, code_string,
        fields_string, delay_string));
  }

  /// <summary>
  /// Subscribes one market's codes with the fields as given. Unlike the single-security form, it
  /// does not add full_code.
  /// </summary>
  public static async Task<DataPushJob> SubscribeRealtimeV2(Market market, IEnumerable<Code> codes,
     IEnumerable<QuoteField> fields)
  {
    string request_id = "id=10001";
    string market_string = $"market={market}";
    string code_string = DataCenterExtension.MakeKeyValues("codelist", codes.Select(code => code.ToString()));
    string fields_string = DataCenterExtension.MakeKeyValues("datatype", fields.Select(field => field.FieldID.ToString()));
    string delay_string = $"adddelayinfo=1";
    return await SubscribeV2Async(DataCenterExtension.JoinKeyValuesV2(request_id, market_string, code_string, fields_string, delay_string));
  }

  /// <summary>
  /// Subscribes realtime fields for many securities: one subscription per market, then one per
  /// calculated request group.
  /// </summary>
  public static async Task<IEnumerable<DataPushJob>> SubscribeRealtimeV2(IEnumerable<Security> securities
     , IEnumerable<QuoteField> Reqfields)
  {
    var fields = Reqfields.ToList();
    if (fields.IndexOf(QuoteFields.full_code) < 0)
      fields.Add(QuoteFields.full_code);
    // The calculated-field requests are subscribed separately after the per-market ones. Each
    // subscription is awaited in turn, and the jobs are returned in that order.
    var distributed_requests = DataCenterExtension.ResetClaculatorIds(fields, true);

    var infos = from s in securities
                group s by s.Market into g
                select g;
    var dict = infos.ToDictionary(g => g.Key, g => g.ToList());
    var push_jobs = new List<DataPushJob>();

    foreach (var kv in dict)
    {
      // Each subscription is awaited before the next starts, so a failure ends the loop and the
      // jobs already made are not returned.
      var push_job = await SubscribeRealtimeV2(kv.Key, kv.Value.Select(s => s.Code), fields);
      push_jobs.Add(push_job);
    }
    foreach (var request in distributed_requests)
    {
      // Each calculated request must carry at least one security, because its market is taken from
      // the first one.
      var push_job = await SubscribeRealtimeV2(request.securities.First().Market, request.securities.Select(s => s.Code), request.request_ids);
      push_jobs.Add(push_job);
    }

    return push_jobs;
  }

  /// <summary>
  /// Subscribes the given request id for one security with no datatype key.
  /// </summary>
  public static async Task<DataPushJob> SubscribeLevel2RankV2(int requestid, Security sec)
  {
    var request_id = $"id={requestid}";
    var market_string = $"market={sec.Market}";
    var code_string = DataCenterExtension.MakeKeyValue("codelist", sec.Code.ToString());
    return await SubscribeV2Async(DataCenterExtension.JoinKeyValuesV2(request_id, market_string, code_string));
  }
  
  /// <summary>
  /// Subscribes with push id 10121 to trade history for one security.
  /// </summary>
  public static async Task<DataPushJob> SubscribeTradeHistoryV2(Security sec, IEnumerable<QuoteField> fields)
  {
    var codes = new List<Code>() { sec.Code };
    var request_id = "id=10121";
    var market_string = $"market={sec.Market}";
    var code_string = DataCenterExtension.MakeKeyValues("codelist", codes.Select(code => code.ToString()));
    var fields_string =
      DataCenterExtension.MakeKeyValues("datatype", fields.Select(field => field.FieldID.ToString()));
    return await SubscribeV2Async(DataCenterExtension.JoinKeyValuesV2(request_id, market_string, code_string,
        fields_string));
  }

  /// <summary>
  /// Subscribes with push id 10201 to transaction details for one security.
  /// </summary>
  public static async Task<DataPushJob> SubscribeTraderDetailV2(Security sec, IEnumerable<QuoteField> fields)
  {
    var codes = new List<Code>() { sec.Code };
    var request_id = "id=10201";
    var market_string = $"market={sec.Market}";
    var code_string = DataCenterExtension.MakeKeyValues("codelist", codes.Select(code => code.ToString()));
    var fields_string =
      DataCenterExtension.MakeKeyValues("datatype", fields.Select(field => field.FieldID.ToString()));
    return await SubscribeV2Async(DataCenterExtension.JoinKeyValuesV2(request_id, market_string, code_string, fields_string));
  }

  /// <summary>
  /// Subscribes with push id 10207 for one security's chosen fields.
  /// </summary>
  public static async Task<DataPushJob> SubscribeBidAsk500Rank(Security sec, IEnumerable<QuoteField> fields)
  {
    var codes = new List<Code>() { sec.Code };
    var request_id = "id=10207";
    var market_string = $"market={sec.Market}";
    var code_string = DataCenterExtension.MakeKeyValues("codelist", codes.Select(code => code.ToString()));
    var fields_string =
      DataCenterExtension.MakeKeyValues("datatype", fields.Select(field => field.FieldID.ToString()));
    return await SubscribeV2Async(DataCenterExtension.JoinKeyValuesV2(request_id, market_string, code_string, fields_string));
  }

  /// <summary>
  /// Subscribes the caller's request id for one security's level-2 order fields.
  /// </summary>
  public static async Task<DataPushJob> SubscribeLevel2Order(int SubscribeId, Security security, ICollection<QuoteField> fields)
  {
    string request_id =$"id={SubscribeId.ToString()}";
    var market_string = $"market={security.Market}";
    var code_string = $"codelist=" + security.Code.ToString();
    var fields_string =
        DataCenterExtension.MakeKeyValues("datatype", fields.Select(field => field.FieldID.ToString()));
    return await SubscribeV2Async(DataCenterExtension.JoinKeyValuesV2(request_id, market_string, code_string,
        fields_string));
  }

  /// <summary>
  /// Adds or deletes a V3 subrealorder subscription for one market, asking for rettype=hqfile.
  /// </summary>
  public static async Task<DataPushJob?> SubscribeFuturesWatchAssistEventsV3(Market market, bool isSub)
  {
    string method = "method=subrealorder";
    // Same market rule as RequestFuturesWatchAssistV3: new markets send the first three characters
    // of their name, and others send their old id.
    string market_string = $"market={(market.IsNewMarket() ? market.ToString().Substring(0, 3) : market.Info.OldID.ToString())}";
    // isSub chooses between adding and deleting the subscription.
    string actionString = $"action=" +( isSub ? $"add" : $"delete");
    string rettypeString = $"rettype=hqfile";
    return await SubscribeV3Async(DataCenterExtension.JoinKeyValuesV3(method, market_string, actionString, rettypeString));
  }
  

  #region Public Methods
  /// <summary>
  /// The handler is looked up from the service container on every call.
  /// </summary>
  public static void RaisePushJob(string pushID, DataResponse dataResponse)
  {
    // Forwards a pushed response to the handler under pushID. No work is done here.
    AppService.GetService<IQuoteRequestHandler>().RaisePushJob(pushID, dataResponse);
  }

  /// <summary>
  /// Single entry point for all V2 requests in this class. Every V2 request builder above ends
  /// here.
  /// </summary>
  public static async Task<DataResponseV2> RequestV2Async(string requestStr)
  {
    // ConfigureAwait(false) lets the caller resume off the UI context after the request completes.
    return await AppService.GetService<IQuoteRequestHandler>().RequestV2Async(requestStr).ConfigureAwait(false);
  }

  public static async Task<DataResponseV3> RequestV3Async(string requestStr)
  {
      // Unlike RequestV2Async, this await has no ConfigureAwait(false), so the caller resumes on
      // its captured context.
      return await AppService.GetService<IQuoteRequestHandler>().RequestV3Async(requestStr);
  }

  /// <summary>
  /// All V2 subscriptions go through here and return the handler's push job.
  /// </summary>
  public static async Task<DataPushJob> SubscribeV2Async(string subscibeString)
  {
      return await AppService.GetService<IQuoteRequestHandler>().SubscribeV2Async(subscibeString);
  }

  /// <summary>
  /// All V3 subscriptions go through here.
  /// </summary>
  public static async Task<DataPushJob> SubscribeV3Async(string subscibeString)
  {
      return await AppService.GetService<IQuoteRequestHandler>().SubscribeV3Async(subscibeString);
  }

  #endregion

  #region Private Methods
  /// <summary>
  /// Reads the three length-prefixed parts that follow the header. The layout is: 4-byte total
  /// length, header, one zero byte, then three blocks of [4-byte length][bytes]. Example:
  /// firstZero=10 puts the first block at 4+10+1=15. If that block holds 20 bytes, the second block
  /// starts at 15+4+20=39.
  /// </summary>
  private static string[]? GetRequestDataThreePartString(int firstZero, byte[] bytelist)
  {
    // The total length is read in the platform's byte order, the same way as each block's length.
    int length = BitConverter.ToInt32(bytelist, 0);
    // This skips the 4-byte total length, the header bytes and the header's zero terminator.
    var pos = 4 + firstZero + 1;
    // The first two lengths are discarded. Only the third is checked against the total.
    byte[] firstPart = GetHeadDataArray(bytelist, pos, out var _);
    string firstString = PrivotecHelper.GbkEncoding.GetString(firstPart);
    // Each step moves past the 4-byte length prefix plus the block's own bytes.
    pos = pos + 4 + firstPart.Length;

    byte[] secondPart = GetHeadDataArray(bytelist, pos, out var _);
    string secondString = PrivotecHelper.GbkEncoding.GetString(secondPart);
    pos = pos + 4 + secondPart.Length;

    // lenn is the third block's byte count, used in the bounds check below.
    byte[] end = GetHeadDataArray(bytelist, pos, out int lenn);
    string endString = PrivotecHelper.GbkEncoding.GetString(end);

    // Returns null when the third block's start plus its byte count runs past the total length
    // read from the first four bytes. The third block's own 4-byte prefix is not counted in this
    // check.
    return pos + lenn > length ? null : new[] { firstString, secondString, endString };
  }

  /// <summary>
  /// Reads a 4-byte length at StartIndex in the platform's byte order, then copies that many bytes
  /// after it. It also hands back the length so the caller can check bounds.
  /// </summary>
  private static byte[] GetHeadDataArray(byte[] bytelist, int StartIndex, out int dataLength)
  {
    var length = new byte[4];
    Array.Copy(bytelist, StartIndex, length, 0, 4);
    // A prefix that decodes to a negative number makes the allocation below throw, and one that
    // runs past the array makes Array.Copy throw.
    dataLength = BitConverter.ToInt32(length, 0);
    var data = new byte[dataLength];
    Array.Copy(bytelist, StartIndex + 4, data, 0, dataLength);
    return data;
  }

  /// <summary>
  /// Builds up to three StockNameData objects from the header tokens and the three decoded parts.
  /// </summary>
  private static StockNameData[] MakeUpStockNameDataModel(string strHead, string[] resultStr)
  {
    StockNameData realData = null;
    StockNameData historyData = null;
    StockNameData baseData = null;
    // Splitting on '=', ';' and '\n' leaves "upnametype" at index 0. The loop therefore starts at
    // 1, and headIndex-1 picks the matching part. Example:
    // "upnametype=realdiff;historyfull;basemini" maps realdiff to resultStr[0], historyfull to
    // resultStr[1] and basemini to resultStr[2].
    var heads = strHead.Split(new[] { '=', ';', '\n' });
    // A header with more than three tokens after upnametype makes resultStr[headIndex - 1] read
    // past the third part, which throws.
    for (var headIndex = 1; headIndex < heads.Length; headIndex++)
    {
      if (heads[headIndex].StartsWith("real"))
      {
        // Example: the token "realfull" parses the part at its position, tags it realtime and sets
        // its size to full.
        realData = StockNameData.ParseFromIniString(resultStr[headIndex - 1]);
        realData.DataTag = StockNameDataTag.realtime;
        // A suffix of "diff" or "full" sets the size. Any other suffix falls back to mini.
        realData.DataSize = heads[headIndex].EndsWith("diff") ? StockNameSize.diff :
          heads[headIndex].EndsWith("full") ? StockNameSize.full : StockNameSize.mini;
      }
      else if (heads[headIndex].StartsWith("base"))
      {
        // Same steps as the real branch, tagged basic.
        baseData = StockNameData.ParseFromIniString(resultStr[headIndex - 1]);
        baseData.DataTag = StockNameDataTag.basic;
        baseData.DataSize = heads[headIndex].EndsWith("diff") ? StockNameSize.diff :
          heads[headIndex].EndsWith("full") ? StockNameSize.full : StockNameSize.mini;
      }
      else if (heads[headIndex].StartsWith("history"))
      {
        // Same steps as the real branch, tagged history.
        historyData = StockNameData.ParseFromIniString(resultStr[headIndex - 1]);
        historyData.DataTag = StockNameDataTag.history;
        historyData.DataSize = heads[headIndex].EndsWith("diff") ? StockNameSize.diff :
          heads[headIndex].EndsWith("full") ? StockNameSize.full : StockNameSize.mini;
      }
    }
    // The result order is always real, history, base, whatever order the header lists them in. A
    // kind the header does not name stays null.
    return new[] { realData, historyData, baseData };
  }
  #endregion
  #region  Internal/Private Methods

  /// <summary>
  /// Cancels a subscription by its push id through the handler.
  /// </summary>
  internal static async Task UnSubscribeQuote(string ID)
  {
    await AppService.GetService<IQuoteRequestHandler>().UnSubscribeQuote(ID);
  }

  #endregion
  
  private static void CbasData_OnPushHardwareCbas(string value, bool isRightNow)
  {
    PushHardwareCbas(value, isRightNow);
  }

  private static void CbasData_OnPushCbas(string value, bool isRightNow)
  {
    PushCbas(value, isRightNow);
  }

  /// <summary>
  /// Batches hardware usage lines. Non-urgent values are held until the store already has
  /// CbasChannelMaxCount (20) entries, so the 21st value triggers a send of all 21. An urgent value
  /// flushes whatever is stored, followed by itself. Lines are joined with CRLF, except that an
  /// urgent value is appended with no CRLF after it.
  /// </summary>
  public static async Task PushHardwareCbas(string value, bool isRightNow)
  {
    // Stays null on the paths that return from inside the lock, so only a completed batch reaches
    // the upload.
    byte[]? datas = null;
    lock (_cbasHardwareLocker)
    {
      // An urgent value empties the store into the buffer first, so the stored lines are sent
      // ahead of it.
      if (isRightNow)
      {
        foreach (var item in CbasHardwareTemporaryStore)
        {
          CbasHardwareBuffer.Append($"{item}\r\n");
        }

        CbasHardwareTemporaryStore.Clear();
        CbasHardwareBuffer.Append(value);

        // An urgent call with nothing stored and an empty value sends nothing.
        if (CbasHardwareBuffer.Length == 0)
        {
          return;
        }
      }
      else if (CbasHardwareTemporaryStore.Count < CbasChannelMaxCount)
      {
        // Example: with 5 entries stored, a non-urgent value becomes the 6th and nothing is sent.
        CbasHardwareTemporaryStore.Add(value);
        return;
      }
      else
      {
        // The store is at the threshold, so this value is added and the whole store is flushed
        // below.
        CbasHardwareTemporaryStore.Add(value);
      }

      // Reached on both the urgent path, where the store is already empty, and the full-store
      // path.
      foreach (var item in CbasHardwareTemporaryStore)
      {
        CbasHardwareBuffer.Append($"{item}\r\n");
      }

      CbasHardwareTemporaryStore.Clear();
      // The bytes are taken inside the lock, so compressing and sending happen outside it.
      datas = Encoding.UTF8.GetBytes(CbasHardwareBuffer.ToString());
    }

    if (datas == null)
    {
      return;
    }

    // The payload is the UTF-8 text, Snappy-compressed, then Base64-encoded so it fits in a
    // key=value request.
    var compressString = Convert.ToBase64String(Snappy.Snappy.Compress(datas));
    // Hardware lines go to request 1508, and general lines use 1507.
    string requestID = "id=1508";
    string isBasedFlag = "UaFlag=BASED";
    string data = "data=" + compressString;
    await RequestV2Async(DataCenterExtension.JoinKeyValuesV2(requestID, isBasedFlag, data));
    // The buffer is emptied only after the upload request has been awaited.
    lock (_cbasHardwareLocker)
    {
      CbasHardwareBuffer.Clear();
    }
  }

  /// <summary>
  /// Counter shared by all PushCbas calls. It supplies the dictionary keys for CbasTemporaryStore.
  /// </summary>
  private static int id = 0;

  /// <summary>
  /// Works like PushHardwareCbas, with three differences: text is GBK-encoded, the request id is
  /// 1507, and the buffer is cleared before the upload rather than after it.
  /// </summary>
  public static async Task PushCbas(string value, bool isRightNow)
  {
    // Interlocked gives each call a distinct key, so concurrent adds to the dictionary never
    // collide on a duplicate key.
    var cid = System.Threading.Interlocked.Increment(ref id);
    // Stays null when the value was only stored, or when the urgent buffer was empty.
    byte[]? datas = null;
    lock (_cbasOperationLocker)
    {
      if (isRightNow)
      {
        // Dictionary enumeration decides the line order within the batch.
        foreach (var item in CbasTemporaryStore)
        {
          CbasBuffer.Append($"{item.Value}\r\n");
        }

        CbasTemporaryStore.Clear();
        CbasBuffer.Append(value);

        if (CbasBuffer.Length == 0)
        {
          return;
        }
      }
      else if (CbasTemporaryStore.Count < CbasChannelMaxCount)
      {
        // Example: after a flush, the next 20 non-urgent values are stored, and the 21st sends all
        // 21.
        CbasTemporaryStore.Add(cid, value);
        return;
      }
      else
      {
        CbasTemporaryStore.Add(cid, value);
      }

      foreach (var item in CbasTemporaryStore)
      {
        CbasBuffer.Append($"{item.Value}\r\n");
      }

      CbasTemporaryStore.Clear();

      // GBK is used here, while the hardware batch uses UTF-8.
      datas = PrivotecHelper.GbkEncoding.GetBytes(CbasBuffer.ToString());
    }

    if (datas == null)
    {
      return;
    }

    // Same compression and Base64 step as the hardware upload.
    var compressString = Convert.ToBase64String(Snappy.Snappy.Compress(datas));
    string requestID = "id=1507";
    string isBasedFlag = "UaFlag=BASED";
    string data = "data=" + compressString;
    // The buffer is cleared before awaiting the upload, so lines added during the request land in
    // the next batch.
    lock (_cbasOperationLocker)
    {
      // Clearing here, before the await, means a line appended while the upload is in flight
      // starts a fresh buffer.
      CbasBuffer.Clear();
    }
    // The upload result is not inspected. A failing request surfaces as a faulted task returned by
    // PushCbas.
    await RequestV2Async(DataCenterExtension.JoinKeyValuesV2(requestID, isBasedFlag, data)); ;
  }

}
