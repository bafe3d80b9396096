/*
 * Confirms whether a web order was paid by polling an order-status URL and shows the matching
 * dialog. CheckOrderPaidSuccessedAsync takes user and ticket from the login cookie and formats
 * them with the order id into the status URL. It then starts GetPaidSuccessAsync, which re-invokes
 * itself while the order is pending. Status 1 posts SuccessfulPayment to the UI dispatcher. Any
 * other status, or a missing status field, shows a failure dialog, and exceptions are only logged.
 */
using Jalsavan.Sdk;
using Privotec.CompositeControl;
using Privotec.Sdk;
using Privotec.UI;
using Privotec.UI.StandardWindows;
using Privotec.UI.Theming;
using Privotec.Util;
using System;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace Privotec.BusinessModule
{
    public class CommonPaidResultWindow
    {
        /// <summary>
        /// 查询业务是否支付成功
        /// </summary>
        public static async void CheckOrderPaidSuccessedAsync(string orderId, WebCallBackBusinessKey businessKey)
        {
            var cookie = await Jalsavan.Sdk.CookieManager.ForceGetCookie();
            string user = "";
            string ticket = "";
            // Cookie pairs are split on ';', spaces and line breaks. Each pair keeps only the text
            // up to a second '=', and a later duplicate key overwrites an earlier one. A missing
            // key leaves an empty string in the URL.
            var array = cookie.Split(new char[] { ';', ' ', '\r', '\n' }, System.StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < array.Length; i++)
            {
                var temp = array[i].Split('=');
                if (temp.Length >= 2)
                {
                    var temp_key = temp[0];
                    var temp_value = temp[1];
                    switch (temp_key)
                    {
                        case "user":
                            user = temp_value;
                            break;
                        case "ticket":
                            ticket = temp_value;
                            break;
                        default:
                            break;
                    }
                }
            }

            // The URL format takes the order id, ticket and user in that order.
            GetPaidSuccessAsync(string.Format(HttpManager.GetReplaceUrl(UrlType.CHECK_ORDER_STATUS), orderId, ticket, user), cookie, 0, businessKey);
        }

        /// <summary>
        /// 查询订单状态
        /// </summary>
        private static async void GetPaidSuccessAsync(string url, string cookie, int count, WebCallBackBusinessKey businessKey)
        {
            try
            {
                string result = await HttpHelper.HttpGetStringAsync(url, "application/x-www-form-urlencoded", 4000, null, cookie);
                JsonObject jobj = JsonHelper.GetJObjectByString(result);
                // If data is missing this throws, and the catch logs it without showing a dialog.
                JsonNode jobj1 = jobj["data"]["status"]; //0,待支付 1,已支付

                if (jobj1 != null)
                {
                    // If the value is not an int, state stays 0 and the order is treated as
                    // pending.
                    jobj1.AsValue().TryGetValue<int>(out int state);
                    if (state == 1)//已支付
                    {
                        Application.Current.Dispatcher.BeginInvoke(SuccessfulPayment, businessKey);
                    }
                    else if (state == 0) //待支付
                    {
                        count++;
                        await Task.Delay(1000);
                        if (count <= 5)
                        {
                            GetPaidSuccessAsync(url, cookie, count, businessKey);
                        }
                    }
                    else
                    {
                        DialogWindowShow.OnlyLeftButtonShow("购买失败\r\n您可稍后手动刷新权限，或与我们联系\r\n联系电话：000000");
                    }
                }
                else
                {
                    DialogWindowShow.OnlyLeftButtonShow("购买失败\r\n您可稍后手动刷新权限，或与我们联系\r\n联系电话：000000");
                }
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, $"{businessKey}.GetPaidSuccessAsync", "");
            }
        }

        /// <summary>
        /// Runs on the UI thread through the dispatcher. The left button starts an account change
        /// so the new permission takes effect.
        /// </summary>
        private static void SuccessfulPayment(WebCallBackBusinessKey businessKey)
        {
            try
            {
                DialogWindowViewModel _vm = new DialogWindowViewModel();
                _vm.Title = "购买成功";
                _vm.ContentText = $"恭喜您权限开通成功，请重新登录客户端使用";
                _vm.LeftButtonText = "重新登录";
                _vm.RightButtonText = "稍后再说";
                var result = DialogWindowShow.Show(_vm);
                if (result == StandardDialogResult.Left)
                    Jalsavan.Sdk.AppService.ConsoleEvent.InvokeChangeAccout();
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, businessKey.ToString() + ".SuccessfulPayment", businessKey.ToString() + "支付成功，刷新出错，错误:" + ex.ToString());
            }
        }
    }
}
