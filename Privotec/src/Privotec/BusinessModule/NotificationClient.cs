/*
 * Turns raw push strings into client notifications. HandleGmsDataInfoPush parses the JSON and
 * requires non-empty title, alert and protocol fields. It parses protocol a second time, reads its
 * numeric type and hands the message to one of four handlers. Three of those handlers build a
 * NotifyData and raise NotificationManager.NotifyIncomeFirst on the WPF dispatcher with a popup
 * flag, and UI listeners react to that event. The warning handler instead passes a CloudTriggerArg
 * DTO to the IWarnManagerService obtained from AppService. Exceptions thrown while parsing or
 * dispatching are caught and logged together with the raw payload, and the shared instance is
 * reached through Current.
 */
using System;
using System.Runtime.Serialization.Json;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Windows;
using Privotec.Core.Protocols;
using Privotec.Sdk;
using Privotec.Util;
using Privotec.Interface;
using Privotec.Interface.Rpc;
using Jalsavan.Sdk;

namespace Privotec.BusinessModule
{
    public class NotificationClient
    {
        #region properties
        private static NotificationClient _Current;

        /// <summary>
        /// The instance is created on the first read; setting Current to null makes the next read
        /// create a fresh instance.
        /// </summary>
        public static NotificationClient Current
        {
            get
            {
                if (_Current == null)
                {
                    _Current = new NotificationClient();
                }
                return _Current;
            }
            set { _Current = value; }
        }
        #endregion
        #region constructor
        public NotificationClient()
        {

        }
        #endregion
        #region events

        /// <summary>
        /// push事件
        /// </summary>
        public void ConsoleEvents_GmsPushMessageEvent(string data)
        {

            // The raw payload is forwarded unchanged, and all validation happens in
            // HandleGmsDataInfoPush.
            HandleGmsDataInfoPush(data);
        }

        #endregion
        #region method

        /// <summary>
        /// 收到通知
        /// </summary>
        /// <param name="replyData"></param>
        public void HandleGmsDataInfoPush(string replyData)
        {
            try
            {
                // Malformed text makes Parse throw, and the catch below handles it; the literal
                // JSON null yields a null node, which returns quietly.
                JsonNode node = JsonNode.Parse(replyData);
                if (node == null)
                {
                    return;
                }
                // ToString gives a JSON string's contents and gives JSON text for an object, so
                // protocol parses below whether it arrives as an embedded string or as an object.
                string title = node["title"]?.ToString();
                string message = node["alert"]?.ToString();
                string protocol = node["protocol"]?.ToString();
                // A message with any of the three fields missing or empty is dropped without
                // logging.
                if (string.IsNullOrEmpty(title) || string.IsNullOrEmpty(message) || string.IsNullOrEmpty(protocol))
                {
                    return;
                }
                // The "protocol" field is itself a JSON string, so it is parsed a second time to
                // read the type and payload fields.
                JsonNode jProtocol = JsonNode.Parse(protocol);
                if (jProtocol == null)
                {
                    return;
                }
                // A numeric 5 and a string "5" both produce typeStr "5", so either form of the
                // type field dispatches the same way.
                string typeStr = jProtocol["type"]?.ToString();
                int type;
                // Missing or non-numeric types are dropped quietly, as are unknown types in the
                // default branch below.
                if (string.IsNullOrEmpty(typeStr) || !int.TryParse(typeStr, out type))
                {
                    return;
                }
                switch (type)
                {
                    case (int)NotificationType.NotificationOnAuthUpdate:
                        HandleAuthUpdateMsg(title, message, jProtocol);
                        break;
                    case (int)NotificationType.NotificationIdOnWarnTrigger:
                        HandleWarnTriggered(title, message, jProtocol);
                        break;
                    case (int)NotificationType.NotificationIdOnFeedBack:
                        HandleFeedBackMsg(title, message, jProtocol, typeStr);
                        break;
                    case (int)NotificationType.NotifyOnCommunityReply:
                        HandleCommunityMsg(title, message, jProtocol, typeStr);
                        break;
                    default:

                        break;
                }
            }
            catch (Exception ex)
            {
                // The exception is logged together with the full replyData, so the dropped payload
                // is kept with it.
                APMLogger.AddQuoteExceptionAndLocal(ex, "NotificationClient.HandleNotificationReply", replyData);
            }
        }

        private void HandleAuthUpdateMsg(string title, string message, JsonNode jProtocol)
        {
            // This is the server clock rather than the local one, and it is compared with
            // effective_time below.
            var curTime = DateTimeService.ServerTime;
            // Fields read here with a plain indexer throw if they are missing, and the catch in
            // HandleGmsDataInfoPush then logs the message.
            var url = jProtocol["url"].ToString() + "#view_type=desktop_client";
            var imgUrl = jProtocol["image_url"].ToString();
            var posttimestr = jProtocol["time"].ToString();
            var validTimestr = jProtocol["effective_time"].ToString();
            DateTime postTime = NotificationManager.TimeSpanToDateTime(posttimestr);
            long validPostlong = 0;
            DateTime validPostTime= new();
            // If effective_time does not parse, validPostTime stays at DateTime's default value,
            // so curTime is always later and the message does not pop up.
            if (long.TryParse(validTimestr, out validPostlong))
            {
                validPostTime = converter.to_datetime(long.Parse(validTimestr));
            }
            // For example, with a server time of 10:00 and an effective time of 10:05, ispopu
            // stays true; at 10:05 or later it becomes false.
            bool ispopu = true;
            // A popup is shown only while the server time is still before the effective time.
            if(curTime>=validPostTime)
            {
                ispopu = false;
            }
            string validtime = jProtocol["valid_time"].ToString();
            string function = jProtocol["function"].ToString();
            string expand1 = jProtocol["expand1"].ToString();
            string expand2 = jProtocol["expand2"].ToString();

            // The group type is fixed to NotificationOnAuthUpdate no matter which value typeStr
            // held, and ImgUrl is set after construction.
            NotifyData nofidata = new NotifyData(
                  (int)NotificationType.NotificationOnAuthUpdate,
                  title, message, url,
                  postTime, "none",
                  validtime, function, expand1, expand2, false)
            {
                ImgUrl = imgUrl
            };
            // Listeners update WPF controls, so the event is raised on the UI dispatcher.
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                NotificationManager.NotifyIncomeFirst?.Invoke(this, new NotifyIncomeArgs() { data = nofidata, IsPopu = ispopu });
            });
        }

        /// <summary>
        /// 处理预警触发
        /// </summary>
        /// <param name="title"></param>
        /// <param name="message"></param>
        /// <param name="jProtocol"></param>
        private void HandleWarnTriggered(string title, string message, JsonNode jProtocol)
        {
            // The fields here use ?., so missing ones become null instead of throwing as they do
            // in the auth handler.
            if (jProtocol == null)
            {
                return;
            }
            var businessId = jProtocol["business_id"]?.ToString();
            var securityCode = jProtocol["security_code"]?.ToString();
            var marketType = jProtocol["market"]?.ToString();
            var operation = jProtocol["operation"]?.ToString();
            var strTriggerTime = jProtocol["time"]?.ToString();
            var alertType = jProtocol["alert_type"]?.ToString();
            // 时间
            long.TryParse(strTriggerTime, out var unixTime);
            var triggerTime = PrivotecHelper.UnixMilliTimeStampToDateTime(unixTime);

            // Only an alert_type of exactly "INDICATOR" maps to Indicator; any other value,
            // including null, maps to Condition.
            var arg = new Privotec.Interface.CloudTriggerArg()
            {
                Title=title,
                Message=message,
                MarketId=marketType,
                Code=securityCode,
                WarnId=businessId,
                TriggerTime=triggerTime,
                TriggerType= alertType == "INDICATOR" ? CloudTriggerType.Indicator : CloudTriggerType.Condition
            };
            arg.SetStatus(operation);

            // This path does not raise NotifyIncomeFirst: the warning service receives the DTO
            // directly on the calling thread, and not through the dispatcher.
            var service = AppService.GetService<IWarnManagerService>();
            service.HandleCloudWarnDataTriggered(arg.ToDto());
        }

        private void HandleFeedBackMsg(string title, string message, JsonNode jProtocol, string typeStr)
        {
            DateTime postTime = NotificationManager.TimeSpanToDateTime(jProtocol["time"].ToString());
            // The link comes from HttpManager's user-center path and not from the payload, so any
            // url field in a feedback message is ignored.
            var usercenterurl = HttpManager.GetReplaceUrl(UrlType.UserCenterShowPath);
            // int.Parse cannot throw here because typeStr was already checked by int.TryParse
            // before dispatch.
            NotifyData nofidata = new NotifyData(int.Parse(typeStr), title, message, usercenterurl, postTime, "none", "", "", "", "", false);
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                // Feedback and community messages always request a popup, unlike auth updates,
                // whose flag depends on the effective time.
                NotificationManager.NotifyIncomeFirst?.Invoke(this, new NotifyIncomeArgs() { data = nofidata, IsPopu = true });
            });
        }

        private void HandleCommunityMsg(string title, string message, JsonNode jProtocol, string typeStr)
        {

            DateTime postTime = NotificationManager.TimeSpanToDateTime(jProtocol["time"]?.ToString());
            var url = string.Empty;
            // A missing url leaves url null, and a missing time passes null to TimeSpanToDateTime;
            // neither throws here, unlike the indexers in the feedback handler.
            url = jProtocol["url"]?.ToString();
            NotifyData nofidata = new NotifyData(int.Parse(typeStr), title, message, url, postTime, "none", "", "", "", "", false);
            // Unlike the other handlers, this call blocks the push thread until the UI listeners
            // have run.
            Application.Current.Dispatcher.Invoke(() =>
            {
                NotificationManager.NotifyIncomeFirst?.Invoke(this, new NotifyIncomeArgs() { data = nofidata, IsPopu = true });
            });
        }
        #endregion
    }
}
