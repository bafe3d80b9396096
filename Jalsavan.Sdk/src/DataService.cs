/*
 * Tracks markets that report a re-initialization and confirms each one with a delayed check before
 * announcing it. OnLoginOK subscribes to the data center's MarketInitial event. Each message is
 * parsed for a market code and time index, stored in time_index_map, queued in MarketChangedList,
 * and a one-shot timer is armed. The timer callback takes one queued market, sends a check, and
 * publishes MarketChangedArg on the UI dispatcher once the check passes or the retries run out.
 */
using Flight.Base;
using Privotec.Core;
using Privotec.Core.Protocols;
using Privotec.Util;
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Windows;

namespace Jalsavan.Sdk
{
	public class MarketChangedEventArgs : EventArgs
	{
		internal MarketChangedEventArgs(string market)
		{
			this.market = market;
		}

		public string market { get; internal set; }
	}

	public static class DataService
	{
		/// <summary>
		/// Markets waiting for a check. ConcurrentBag gives TryTake no fixed order, and the same
		/// market can be queued more than once.
		/// </summary>
		private static ConcurrentBag<string> MarketChangedList = new ConcurrentBag<string>();

		/// <summary>
		/// Consecutive empty replies per market. The count goes back to 0 when the market is
		/// announced.
		/// </summary>
		private static ConcurrentDictionary<string, int> market_retry_times = new ConcurrentDictionary<string, int>();

		public delegate void LoginReplyHandler(bool success, uint code, string message, bool is_cancel_proxy, CancellationToken token);

		public delegate void LoginMonitorHandler(string message);

		/// <summary>
		/// Every Change call passes period -1, so each arming fires the callback once. Calling
		/// Change again before it fires replaces the pending due time.
		/// </summary>
		private static Timer timer { get; } = new Timer(on_market_timer);


		/// <summary>
		/// Latest time index per market code. It is written from MarketInitial messages and read
		/// when the check request is sent.
		/// </summary>
		public static ConcurrentDictionary<string, string> time_index_map = new();

		private static object subscribed_center;

		/// <summary>
		/// 检验市场变换的请求/响应
		/// </summary>
		private static void MarketChecked(string market, bool isRight)
		{
			// A confirmed market clears its retry count and is published. A rejected one is queued
			// again and the timer is rearmed for 3000 ms, which is the only way a retry gets
			// scheduled.
			if (isRight)
			{
				if (market_retry_times.ContainsKey(market))
				{
					market_retry_times[market] = 0;
				}
				RaiseMarketChangedEvent(market);
			}
			else
			{
				MarketChangedList.Add(market);
				timer.Change(3000, -1);
			}
		}

		private static async void on_market_timer(object state)
		{
			string market = null;
			try
			{
				// Only one market is handled per firing. The others wait for the timer to be
				// rearmed, either below or by MarketChecked.
				if (MarketChangedList.TryTake(out market))
				{
					MarketChangeCheck mcc = new(market);
					// A market with no stored time index is taken off the queue and dropped, with
					// no retry.
					if (!time_index_map.ContainsKey(market))
					{
						LogHelper.Quote.LogError("DataService.cs time_index_map中不存在 " + market + " 市场");
						return;
					}
					LogHelper.Quote.LogWhenInnerUser("Send id=260 Request, market:" + market + " timeIndex:" + time_index_map[market]);
					var response = await mcc.DoRequest(market, time_index_map[market]);
					if (string.IsNullOrEmpty(response))
					{
						int retryTimes = 0;
						if (market_retry_times.ContainsKey(market))
						{
							retryTimes = market_retry_times[market];
						}
						// The post-increment compares the old count. Counts 0 through 4 store the
						// new count and requeue, so an empty reply is retried five times; on the
						// sixth empty reply the market is announced without a passing check.
						if (retryTimes++ < 5)
						{
							market_retry_times[market] = retryTimes;
							MarketChecked(market, false);
						}
						else
						{
							MarketChecked(market, true);
							// MarketChecked(true) does not arm the timer, so this rearm is what
							// keeps the remaining queued markets moving.
							if (MarketChangedList.Count > 0)
							{
								timer.Change(3000, -1);
							}
						}
					}
					else
					{
						// A reply counts as rejected only when it splits into timeindexinit and
						// fail, as in "timeindexinit=fail". Any other non-empty text passes. A
						// rejection leaves the retry count alone, so rejections can repeat without
						// limit.
						string[] temp = response.Split('=');
						var isRight = true;
						if (temp.Length > 1)
						{
							if (temp[0] == "timeindexinit" && temp[1] == "fail")
							{
								isRight = false;
							}
						}
						MarketChecked(market, isRight);
						if (MarketChangedList.Count > 0)
						{
							timer.Change(3000, -1);
						}
					}
				}
			}
			catch (Exception ex)
			{
				// An exception requeues the market, if one was taken, without counting a retry.
				APMLogger.AddQuoteExceptionAndLocal(ex, "DataService.on_market_timer");
				if (market != null)
				{
					MarketChecked(market, false);
				}
			}
		}

		/// <summary>
		/// The upper bound of Random.Next is exclusive, so this yields either 4000 or 5000
		/// milliseconds.
		/// </summary>
		private static int GetRandomTime()
		{
			Random random = new Random();
			return random.Next(4, 6) * 1000;
		}

		/// <summary>
		/// Seeds two sample markets with time indexes, queues them, and arms the timer to run the
		/// check path.
		/// </summary>
		public static void RetryTest()
		{
			time_index_map["SH"] = "20190416,20190416,";
			MarketChangedList.Add("SH");
			time_index_map["SZ"] = "20190416,20190416,20190416,";
			MarketChangedList.Add("SZ");
			timer.Change(GetRandomTime(), -1);
		}

		/// <summary>
		/// A login that was cancelled releases the login lock and subscribes nothing. A
		/// MarketInitial handler is added once per DataCenter instance.
		/// </summary>
		public static void OnLoginOK(CancellationToken token)
		{
			if (token.IsCancellationRequested)
			{
				LoginStatus.ResetLocker();
				return;
			}
			if (ReferenceEquals(subscribed_center, NewProtocol.DataCenter))
			{
				return;
			}
			subscribed_center = NewProtocol.DataCenter;
			NewProtocol.DataCenter.MarketInitial += delegate (Privotec.Core.Protocols.DataResponse response)
			{
				string message = string.Empty;
				var isV2 = true;
				// isV2 only changes the log label. A response of neither type leaves message empty
				// and goes to the empty branch.
				if (response is DataResponseV2 v2)
				{
					message = v2.AsString();
					isV2 = true;
				}
				if (response is DataResponseV3 v3)
				{
					message = v3.AsString();
					isV2 = false;
				}
				if (!string.IsNullOrEmpty(message))
				{
					var marketKey = "market";
					var timeindexKey = "timeindexday";
					var market = string.Empty;
					var timeindex = string.Empty;
					// The message is a set of &-separated key=value pairs. Example:
					// "market=SH&timeindexday=X1\0pad" gives market SH and time index X1, because
					// the value is cut at its first NUL character.
					foreach (var item in message.Split('&'))
					{
						var tempItems = item.Split('=');
						if (tempItems[0] == marketKey)
						{
							market = tempItems[1];
						}
						else if (tempItems[0] == timeindexKey)
						{
							timeindex = tempItems[1];
							var index = timeindex.IndexOf('\0');
							if (index >= 0)
							{
								timeindex = timeindex.Remove(index);
							}
						}
					}
					if (!string.IsNullOrEmpty(market) && !string.IsNullOrEmpty(timeindex))
					{
						time_index_map[market] = timeindex;
					}
					else
					{
						LogHelper.Quote.LogError("DataService.cs 市场初始化异常 MarketInfo ：" + message + " ");
						return;
					}
					// The market is queued and the check is set for 4 to 5 seconds later, but
					// DataPool is notified at once, before the check confirms the change.
					MarketChangedList.Add(market);
					var protocolVersion = isV2 ? "V2" : "V3";
					var realString = message.Replace('\0', '@');
					LogHelper.Quote.LogWhenInnerUser($"MarketChanged-{protocolVersion}:{market} realString:{realString} originalString:{message}");
					timer.Change(GetRandomTime(), -1);
					DataPool.MarketChanged(market);
				}
				else
				{
					LogHelper.Quote.LogWhenInnerUser("MarketChanged is Empty");
					return;
				}
			};
		}
		internal static void RaiseMarketChangedEvent(string market)
		{
			// Publishing is posted to the UI dispatcher asynchronously. With no current
			// Application or dispatcher, nothing is published.
			Application.Current?.Dispatcher?.BeginInvoke(() =>
			{
				DistributedEventBus.Instance.Publish(new MarketChangedArg
				{ MarketString = market });
			});
		}
	}
}
