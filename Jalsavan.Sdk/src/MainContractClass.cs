/*
 * Keeps a single cached copy of futures main contracts fetched from a web endpoint, their
 * per-variety details, and a lookup keyed by a display name built by replacing each contract's
 * variety code with its variety name. Loading is guarded by volatile flags that are checked before
 * and again after taking a lock, so callers that race each other fetch only once. The name lookup
 * is built from the contract list, so the list is loaded first. A server-time handler clears the
 * flags and reloads once more than an hour of server time has passed. Variety lookups go through a
 * cache that is filled lazily and cleared whenever a new contract list replaces the old one.
 */
using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Windows;
using Flight.Base;
using Privotec.Core;
using Privotec.Interface.Rpc;
using Privotec.Util;
using Jalsavan.Sdk.FuturePro;

namespace Jalsavan.Sdk;

public class MainContractClass
{
	/// <summary>
	/// 主力合约加载状态
	/// </summary>
	private volatile bool _isLoadedMaincontract = false;
	/// <summary>
	/// 主力合约详细信息加载状态
	/// </summary>
	private volatile bool _isLoadedMaincontractDetatil = false;
	/// <summary>
	/// 主力合约名称是否已加载
	/// </summary>
	private volatile bool _isLoadedKind = false;
	/// <summary>
	/// 主力合约数据
	/// </summary>
	private List<Security> _mainContractSecutiry = new List<Security>();
	/// <summary>
	/// 主力合约详细信息
	/// </summary>
	private List<MainContractDetail> _mainContractDetail = new List<MainContractDetail>();
	/// <summary>
	/// 主力合约名称
	/// </summary>
	private Dictionary<string, Security> _maincontractNameDic = new();
	/// <summary>
	/// 主力合约名称加载线程锁
	/// </summary>
	private object _loadKindLock = new object();
	/// <summary>
	/// 异步线程锁
	/// </summary>
	private readonly AsyncLock _threadAsyncLock = new AsyncLock();
	/// <summary>
	/// 上次服务器时间
	/// </summary>
	private DateTime _lastDateTime = DateTime.MinValue;

	/// <summary>
	/// Maps a variety code to its main contract. GetMainSecurity fills it and GetMainContractInfo
	/// clears it when the list is replaced, so entries never point into a stale list.
	/// </summary>
	private ConcurrentDictionary<string, Security> _dicVarietyMainSecurity = new ConcurrentDictionary<string, Security>();

	/// <summary>
	/// Created eagerly, so the constructor's subscription to DateTimeService is made once, when the
	/// type is first used.
	/// </summary>
	private static MainContractClass _instance = new MainContractClass();

	private MainContractClass()
	{
		DateTimeService.DataTimeChange += DateTimeService_DataTimeChange;
	}

	/// <summary>
	/// 获取单例对象
	/// </summary>
	/// <returns></returns>
	public static MainContractClass Getinstance()
	{
		return _instance;
	}

	private void DateTimeService_DataTimeChange(DateTime dateTime)
	{
		// The first event only records a baseline. Later events reload when server time is more
		// than one hour past it. With a baseline of 09:00, an event at 10:00 is exactly one hour
		// and does nothing; 10:00:01 reloads and becomes the new baseline.
		if (_lastDateTime == DateTime.MinValue)
		{
			_lastDateTime = dateTime;
		}

		if (dateTime - _lastDateTime > new TimeSpan(1, 0, 0))
		{
			_lastDateTime = dateTime;
			UpdateMainContractSecutiry();
		}
	}

	/// <summary>
	/// 更新主力合约
	/// </summary>
	private async Task UpdateMainContractSecutiry()
	{
		// Clearing both flags makes both loaders skip their early return. The detail flag is not
		// cleared, so details are not reloaded here.
		_isLoadedMaincontract = false;
		_isLoadedKind = false;
		await GetMainContractAndName();
	}

	/// <summary>
	/// 获取主力合约名称
	/// </summary>
	private async Task GetKindInfo()
	{
		// Fast path without the lock. It is checked again inside the lock, because two callers can
		// both pass here and both fetch.
		if (_isLoadedKind) return;

		try
		{
			var kindInfos = await RequestFutureVarietyV2();
			// Null means variety init failed or threw, and empty means there are no futures
			// varieties. Both leave the flag false, so the next call retries.
			if (kindInfos == null || !kindInfos.Any())
				return;

			lock (_loadKindLock)
			{
				//资源已保存  退出
				if (_isLoadedKind) return;
				InitMainContractName(kindInfos);
				// The flag is set only when at least one name entry was built, so an empty main
				// contract list leaves names to be retried.
				if (_maincontractNameDic.Any()) _isLoadedKind = true;
			}
		}
		catch (Exception ex)
		{
			lock (_loadKindLock)
			{
				_isLoadedKind = false;
			}

			LogHelper.Quote.LogError($"Main contract name loading failed：{ex.Message}");
		}
	}

	/// <summary>
	/// Only type and name are filled. Type is upper-cased for CZCE and CFFEX and lower-cased
	/// otherwise. For example, "Ap" on CZCE becomes "AP", and the same type elsewhere becomes "ap".
	/// </summary>
	private async Task<List<kindInfo>> RequestFutureVarietyV2()
	{
		try
		{
			var kindInfos = new List<kindInfo>();
			var isInit = await VarietyManager.InitVariety();
			if (isInit)
			{
				foreach (var varietyInfoV2 in VarietyManager.VarietyInfos.Values)
				{
					// Only futures varieties are collected as kind names, as the main contracts
					// are futures.
					if (varietyInfoV2.ProductClass == ProductClass.Futures)
					{
						//品种的标识也就是市场
						var marketCode = varietyInfoV2.Market;
						var type = varietyInfoV2.Type;
						string kindLower =
							marketCode == Exchange_F.CZCE || marketCode == Exchange_F.CFFEX
								? type.ToUpper()
								: type.ToLower();

						var name = varietyInfoV2.Name;
						var model = new kindInfo() { type = $"{kindLower}", name = name };
						kindInfos.Add(model);
					}
				}

				return kindInfos;
			}

			// Null when InitVariety reports false. The caller treats this the same as an empty
			// list.
			return null;
		}
		catch (Exception e)
		{
			LogHelper.Trade.LogError($"Request varietyV2 Exception: {e}");
			return null;
		}
	}

	/// <summary>
	/// 结果判断 本地判断是否异常从服务器通过errorcode判断全放在这里
	/// </summary>
	/// <param name="responseStr">请求后获取的Json </param>
	/// <param name="dataType"></param>
	/// <returns></returns>
	private bool LocalValidResponse(string responseStr, FuturesDataType dataType)
	{
		// Returns true only when the text parses as a JSON object and the string form of its
		// errorcode is "0".
		if (string.IsNullOrEmpty(responseStr))
		{
			return false;
		}

		JsonObject jo = JsonHelper.GetJObjectByString(responseStr);
		if (jo == null)
		{
			return false;
		}

		if (jo["errorcode"].ToString() != "0")
			return false;

		return true;
	}

	/// <summary>
	/// Reads data.result and builds a Security from each element's market and contractCode. A
	/// market of "-127" is rewritten to "129" before the Security is built.
	/// </summary>
	private List<Security> ParseInfoObjToSecurities(string rsp)
	{
		List<Security> securityList = new List<Security>();
		JsonObject jo_total = JsonHelper.GetJObjectByString(rsp);
		if (jo_total != null)
		{
			// A non-zero code is only logged. Parsing of data.result continues either way.
			if (jo_total["code"]?.ToJsonString() != "0")
			{
				LogHelper.Trade.LogError($"parse maincontract error:{jo_total["msg"]}");
			}

			var jArray = jo_total["data"]["result"];
			foreach (var jo in jArray.AsArray())
			{
				var code = jo["contractCode"].ToString();
				var market = (jo["market"].ToString());
				if (market == "-127")
					market = "129";
				var item = new Security(market, code);
				securityList.Add(item);
			}
		}

		return securityList;
	}

	private List<MainContractDetail> ParseInfoObjToContractDetatil(string rsp)
	{
		List<MainContractDetail> securityList = new List<MainContractDetail>();
		JsonObject jo_total = JsonHelper.GetJObjectByString(rsp);
		if (jo_total != null)
		{
			if (jo_total["code"]?.ToJsonString() != "0")
			{
				LogHelper.Trade.LogError($"parse maincontractdetail error:{jo_total["msg"]}");
			}

			var jArray = jo_total["data"]["result"];
			foreach (var _ in jArray.AsArray())
			{
				// Each array element is deserialized whole into a MainContractDetail.
				var item = JsonHelper.DeserializeObjectByString<MainContractDetail>(_.ToJsonString());
				securityList.Add(item);
			}
		}

		return securityList;
	}

	/// <summary>
	/// Runs under _loadKindLock and rebuilds the map from scratch. For each main contract it finds
	/// the kindInfo whose type equals the code model's VarietyCode exactly, with case counting. It
	/// then replaces that code inside the contract code with the name, so a contract "ab2405" with
	/// name N becomes "N2405".
	/// </summary>
	private void InitMainContractName(List<kindInfo> kindInfos)
	{
		_maincontractNameDic.Clear();

		var curCodeModelSvc = AppService.GetService<ICodeDBAccessorService>();
		foreach (var security in _mainContractSecutiry)
		{
			var actualCode = security.Code.ToString();
			var codeModel = curCodeModelSvc.GetCodeModel(actualCode);
			var kind = codeModel?.VarietyCode;
			//maincontractName内还填写了品种名字，预定义与服务器下载并不同步，如热卷HC，服务器下载中为卷板
			kindInfo kindInfo = kindInfos?.FirstOrDefault(x =>
			{
				return x.type.Equals(kind);
			});
			// Replace swaps every occurrence of the variety code. With no match or a blank name,
			// the raw code is the key. On duplicate keys the first contract wins.
			actualCode = kindInfo == null || string.IsNullOrWhiteSpace(kindInfo.name) ? security.Code.ToString() : security.Code.ToString().Replace(kind, kindInfo.name);

			if (_maincontractNameDic.ContainsKey(actualCode) == false)
			{
				_maincontractNameDic.Add(actualCode, security);
			}
		}
	}

	/// <summary>
	/// 获取主力合约信息
	/// </summary>
	private async Task GetMainContractAndName()
	{
		// Order matters: names are derived from _mainContractSecutiry, which GetMainContractInfo
		// fills.
		await GetMainContractInfo();
		await GetKindInfo();
	}

	private async Task GetMainContractDetatil()
	{
		// Nothing in this class clears this flag, so details load at most once after a fetch that
		// succeeds.
		if (_isLoadedMaincontractDetatil)
		{
			return;
		}

		// Shares the lock with the contract list loader, so the detail fetch and the list fetch
		// never overlap.
		using (await _threadAsyncLock.LockAsync())
		{
			if (_isLoadedMaincontractDetatil) return;
			try
			{
				var responseStr = await FuturesWebDataHelper.GetFuturesDataAsStringAsync(
					HttpManager.GetReplaceUrl(UrlType.CP_VOP_MAINCONTRACT_DETAIL),
					FuturesDataType.MAINCONTRACTDETAIL);
				// An empty response returns without setting the flag, so the next call tries
				// again.
				if (string.IsNullOrEmpty(responseStr))
				{
					return;
				}

				LogHelper.Quote.LogInfo("Loading main contract detail！");
				var maincontractdetail = ParseInfoObjToContractDetatil(responseStr);
				// An empty parse keeps the previous detail list but still marks details as loaded.
				if (maincontractdetail.Any())
				{
					_mainContractDetail.Clear();
					_mainContractDetail.AddRange(maincontractdetail);
				}

				_isLoadedMaincontractDetatil = true;
			}
			catch (Exception ex)
			{
				_isLoadedMaincontract = false;
				APMLogger.AddQuoteExceptionAndLocal(ex, "MainContractClass.GetMainContractDetatil", "");
			}
		}
	}

	private async Task GetMainContractInfo()
	{
		if (_isLoadedMaincontract)
		{
			return;
		}

		using (await _threadAsyncLock.LockAsync())
		{
			if (_isLoadedMaincontract) return;
			try
			{
				var responseStr = await FuturesWebDataHelper.GetFuturesDataAsStringAsync(
					HttpManager.GetReplaceUrl(UrlType.CP_VOP_MAINCONTRACT),
					FuturesDataType.MAINCONTRACT);
				if (string.IsNullOrEmpty(responseStr))
				{
					return;
				}

				LogHelper.Quote.LogInfo("Loading main contract！");
				var maincontract = ParseInfoObjToSecurities(responseStr);
				// The list is replaced in place, so references handed out earlier see the new
				// contents. The variety cache is cleared only when a replacement happens.
				if (maincontract.Any())
				{
					_mainContractSecutiry.Clear();
					_mainContractSecutiry.AddRange(maincontract);
					_dicVarietyMainSecurity.Clear();
				}

				// Set even when the parsed list is empty, so no refetch happens until the flags
				// are cleared.
				_isLoadedMaincontract = true;
			}
			catch (Exception ex)
			{
				_isLoadedMaincontract = false;
				APMLogger.AddQuoteExceptionAndLocal(ex, "MainContractClass.GetMainContractInfo", "");
			}
		}

		// Reached only when this call did the load itself and it succeeded. The notice goes to the
		// UI dispatcher and is not awaited.
		if (_isLoadedMaincontract)
		{
			_ = Application.Current.Dispatcher.InvokeAsync(() =>
			{
				AppService.ConsoleEvent.InvokeMainCodeLoaded();
			});
		}
	}

	/// <summary>
	/// 获取主力合约
	/// </summary>
	/// <returns></returns>
	public async Task<List<Security>> GetLastestMainContractSecutiry()
	{
		// Forces a refetch. Setting _lastDateTime to the current server time restarts the one-hour
		// window, so the time handler does not reload again straight away. Names are rebuilt the
		// next time GetKindInfo runs.
		_isLoadedMaincontract = false;
		_isLoadedKind = false;
		//相同的时间可能返回了多次主力合约
		_lastDateTime = DateTimeService.ServerTime;
		await GetMainContractInfo();
		// Returns the live list, which later refreshes clear and refill.
		return _mainContractSecutiry;
	}

	/// <summary>
	/// 获取缓存的主力合约
	/// </summary>
	/// <returns></returns>
	public async Task<List<Security>> GetCacheMainContractSecutiry()
	{
		// Loads only when the list is empty. A list that is already filled is returned no matter
		// how old it is.
		if (_mainContractSecutiry.Count == 0)
		{
			await GetMainContractInfo();
		}

		return _mainContractSecutiry;
	}


	/// <summary>
	/// 获取主合约详细信息
	/// </summary>
	/// <returns></returns>
	public async Task InitMainContractDetail()
	{
		await GetMainContractDetatil();
	}

	/// <summary>
	/// 获取主力合约详情
	/// </summary>
	/// <returns></returns>
	public List<MainContractDetail> GetCacheMainContractDetail()
	{
		// Holds data only after InitMainContractDetail has loaded it; it is empty until then.
		return _mainContractDetail;
	}

	/// <summary>
	/// 同一个品种，多月，分时，K线，请求的数据来源应相同，即为数据来源品种代码。
	/// 期指，价差品种，主力，次主力，次次主力（26日）不生效。
	/// </summary>
	/// <param name="code"></param>
	/// <returns></returns>
	public string GetQuoteVarietyCode(string code)
	{
		// When a detail entry's Variety matches the code model's OriVarietyCode, its VarietyCode
		// is returned. Otherwise the first run of letters is used, so "IF2406" gives "IF". With no
		// letters, the digits are stripped instead.
		string quoteCode = code;

		var codeModelSvc = AppService.GetService<ICodeDBAccessorService>();
		CodeModel codeModel = codeModelSvc.GetCodeModel(code);
		if (codeModel != null)
		{
			var ret = this._mainContractDetail?.Find(o => o.Variety == codeModel.OriVarietyCode);
			if (ret != null)
			{
				return ret.VarietyCode;
			}
			else
			{
				MatchCollection matches = Regex.Matches(code, @"[a-zA-Z]+");
				if (matches.Count > 0)
				{
					quoteCode = matches[0].Value;
				}
				else
				{
					quoteCode = Regex.Replace(code, "[0-9]", "", RegexOptions.IgnoreCase);
				}
			}
		}
		else
		{
			MatchCollection matches = Regex.Matches(code, @"[a-zA-Z]+");
			if (matches.Count > 0)
			{
				quoteCode = matches[0].Value;
			}
			else
			{
				quoteCode = Regex.Replace(code, "[0-9]", "", RegexOptions.IgnoreCase);
			}
		}

		return quoteCode;
	}

	/// <summary>
	/// 根据主力合约名称获取字典
	/// </summary>
	/// <returns></returns>
	public async Task<Dictionary<string, Security>> GetMainContractNameDic()
	{
		// Loads only when the map is empty. The lock covers only reading the reference; the caller
		// gets the live dictionary.
		if (_maincontractNameDic.Count == 0)
		{
			await GetMainContractAndName();
		}

		lock (_loadKindLock)
		{
			return _maincontractNameDic;
		}
	}
	public bool IsMainContract(Security security)
	{
		return _mainContractSecutiry.Contains(security);
	}

	/// <summary>
	/// Resolves the variety through the code model. It returns BadSecurity when there is no code
	/// model or no main contract shares the variety.
	/// </summary>
	public Security GetMainSecurity(Security security)
	{
		var codeModelSvc = AppService.GetService<ICodeDBAccessorService>();
		CodeModel codeModel = codeModelSvc.GetCodeModel(security.Code.ToString());
		if (codeModel != null)
		{
			var variesty = codeModel.VarietyCode;
			if (_dicVarietyMainSecurity.TryGetValue(variesty, out var ret))
			{
				return ret;
			}
			else
			{
				// On a cache miss, the variety cache is filled from the main contract list up to
				// the first match. The cache is cleared whenever the main contract list is refreshed.
				foreach (var mainSecurity in _mainContractSecutiry)
				{
					CodeModel codeMainModel = codeModelSvc.GetCodeModel(mainSecurity.Code.ToString());
					if (codeMainModel != null)
					{
						var variestyMain = codeMainModel.VarietyCode;
						// Every main contract visited is cached under its own variety, not just
						// the match, so later lookups for those varieties hit the cache.
						_dicVarietyMainSecurity[variestyMain] = mainSecurity;
						if (variestyMain.Equals(variesty))
						{
							return mainSecurity;
						}
					}
				}
			}
		}

		return Security.BadSecurity;
	}

	/// <summary>
	/// The cache lookup uses the exact key. The scan compares in upper case and does not fill the
	/// cache.
	/// </summary>
	public Security GetMainSecurityByKind(string kind)
	{
		if (_dicVarietyMainSecurity.TryGetValue(kind, out var ret))
		{
			return ret;
		}

		var codeModelSvc = AppService.GetService<ICodeDBAccessorService>();
		foreach (var mainSecurity in _mainContractSecutiry)
		{
			CodeModel codeMainModel = codeModelSvc.GetCodeModel(mainSecurity.Code.ToString());
			if (codeMainModel != null)
			{
				var mainKind = codeMainModel?.VarietyCode;
				if (mainKind.ToUpper().Equals(kind.ToUpper()))
				{
					return mainSecurity;
				}
			}
		}

		return Security.BadSecurity;
	}
}

// 定义数组中对象的结构
public class kindInfo
{
	public int id { get; set; }
	public string market { get; set; }
	/// <summary>
	/// Compared with the code model's VarietyCode in InitMainContractName, so its casing decides
	/// whether a name is found.
	/// </summary>
	public string type { get; set; }
	public string name { get; set; }
	public int tradeunit { get; set; }
	public int bidunit { get; set; }
	public string priceunit { get; set; }
	public string unitname { get; set; }
	public double pricestep { get; set; }
}

/// <summary>
/// Built from each element of the detail response. GetQuoteVarietyCode matches on Variety and
/// returns VarietyCode.
/// </summary>
public class MainContractDetail
{
	/// <summary>
	/// 市场
	/// </summary>
	public string Market { get; set; }
	/// <summary>
	/// 产品代码
	/// </summary>
	public string Variety { get; set; }
	/// <summary>
	/// 品名
	/// </summary>
	public string VarietyShortName { get; set; }
	/// <summary>
	/// 品种代码
	/// </summary>
	public string VarietyCode { get; set; }
	/// <summary>
	/// 品种名称
	/// </summary>
	public string VarietyName { get; set; }
	/// <summary>
	/// 合约代码
	/// </summary>
	public string ContractCode { get; set; }
	/// <summary>
	/// 合约编码
	/// </summary>
	public string IfindCode { get; set; }
	/// <summary>
	/// 报价单位
	/// </summary>
	public string UnitNum { get; set; }
	/// <summary>
	/// 交易单位
	/// </summary>
	public string DealUnit { get; set; }
	/// <summary>
	/// 最小变动价位
	/// </summary>
	public string MinChange { get; set; }
	/// <summary>
	/// 保证金比率
	/// </summary>
	public string MarginRate { get; set; }
	/// <summary>
	/// 合约乘数
	/// </summary>
	public string ContractMultiple { get; set; }
	/// <summary>
	/// 升贴
	/// </summary>
	public string PlaceCode { get; set; }
	/// <summary>
	/// 交易所
	/// </summary>
	public string MarketCode { get; set; }
	/// <summary>
	/// 开始时间
	/// </summary>
	public string StartDate { get; set; }
	/// <summary>
	/// 结束时间
	/// </summary>
	public string EndDate { get; set; }
	/// <summary>
	/// 市场id
	/// </summary>
	public string NewMarketId { get; set; }
	/// <summary>
	/// 合约名称
	/// </summary>
	public string ContractName { get; set; }
}
