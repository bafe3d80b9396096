/*
 * Keeps one cookie string for the signed-in user, fetched from a URL built from the user token and
 * reused for up to 24 hours of server time. GetCookie runs under one async lock, so concurrent
 * callers wait and then reuse whatever the first refresh stored. A successful refresh updates the
 * string cache, the Cookie list and the refresh time, passes each cookie to InternetSetCookie
 * through SetIECookie, and raises CookieUpdated. A null response or an unparsable signvalid
 * returns an empty string and leaves the cache and refresh time as they were, so the next call
 * tries again.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Privotec.Core;
using Privotec.Util;
using static Privotec.UI.Theming.WinApi;
using Privotec.Core.Auth.V1;


namespace Jalsavan.Sdk
{
    public static class CookieManager
    {
        /// <summary>
        /// Cached "name=value;" string; empty means no successful fetch yet, which forces a
        /// refresh.
        /// </summary>
        private static String _currentCookies = String.Empty;
        /// <summary>
        /// Cookies from the last successful response, scoped to the cookie URL host with path "/",
        /// replayed by SetIECookie.
        /// </summary>
        private static List<Cookie> _listCookie = new List<Cookie>();

        /// <summary>
        /// Maximum cache age, compared against DateTimeService.ServerTime rather than the local
        /// clock.
        /// </summary>
        private static TimeSpan COOKIEUPDATEINTERVAL = new TimeSpan(24, 0, 0);
        private static DateTime _dtCookieUpdate = DateTime.MinValue;

        /// <summary>
        /// Serialises GetCookie so only one refresh request is in flight at a time.
        /// </summary>
        private static AsyncLock _asyncLock = new AsyncLock();

        /// <summary>
        /// Raised inside the lock after each successful refresh, so handlers run before any waiting
        /// caller gets the new cookie.
        /// </summary>
        public static event Action? CookieUpdated;

        /// <summary>
        /// Adds only an error log on top of GetCookie; an empty result is still returned to the
        /// caller.
        /// </summary>
        public static async Task<String> ForceGetCookie()
        {
            var cookie = await GetCookie();
            if (String.IsNullOrEmpty(cookie))
            {
                LogHelper.Quote.LogError("GetCookie failed, cookie is empty");
            }
            return cookie;
        }
        private static async Task<string> GetCookie()
        {
            try
            {
                using (await _asyncLock.LockAsync())
                {
                    var needRefresh = false;
                    var userToken = NewProtocol.DataCenter.UserToken;
                    // Without a user token no cookie can be requested, so empty is returned and
                    // the cache is left alone.
                    if (userToken == null)
                    {
                        return String.Empty;
                    }


                    // Refresh when nothing is cached or when at least 24 hours of server time have
                    // passed; cached at 09:00 and asked at 09:00 the next day gives exactly 24
                    // hours and refreshes.
                    if (String.IsNullOrEmpty(_currentCookies))
                    {
                        needRefresh = true;
                    }
                    else if (DateTimeService.ServerTime - _dtCookieUpdate >= COOKIEUPDATEINTERVAL)
                    {
                        LogHelper.Quote.LogError("It has been more than one day since last update cookie, need update");
                        needRefresh = true;
                        // The user is authenticated again, and the new token is used for this
                        // request only if its public key, info and passport are all valid.
                        var authToken = await AuthCenter.AuthAsync(NewProtocol.UserName, NewProtocol.Password);
                        if (authToken != null && !authToken.AuthPublicKey.IsBad && !authToken.Info.IsBad && !authToken.AuthPassport.IsBad)
                        {
                            userToken = authToken;
                        }
                    }

                    if (!needRefresh)
                    {
                        return _currentCookies;
                    }


                    var curCookie = new System.Text.StringBuilder();
                    // signvalid must be ten digits of year, month, day and hour; if it is missing
                    // or fails to parse, no request is made and an empty string is returned.
                    if (DateTime.TryParseExact(userToken.AuthPassport.GetValue("signvalid", ""), "yyyyMMddHH", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime signvalid))
                    {
                        // The user id follows the base URL directly, so that base must end where
                        // the user id value begins.
                        var url = HttpManager.GetReplaceUrl(UrlType.Cookie) + $"{userToken.Info.UserID}&sessionid={userToken.Info.SessionID}&signvalid={signvalid.ToString("yyyyMMddHH")}";
                        // Only scheme, host and path are logged, which keeps the session id in the
                        // query out of the log.
                        LogHelper.Quote.LogInfo($"cookie get url: {new Uri(url).GetLeftPart(UriPartial.Path)}");


                        var uri = new Uri( url );

                        var cookieResponse = await HttpHelper.HttpGetWithCookiesAsync(url, 4000);

                        if (cookieResponse is null)
                        {
                            return string.Empty;
                        }

                        // This list replaces the previous one before SetIECookie reads it.
                        _listCookie = cookieResponse.Value.Item2.Select(kvp => new Cookie(kvp.Key, kvp.Value)
                        {
                            Domain = uri.Host,
                            Path = "/"
                        }).ToList();


                        // One "name=value;" per pair in response order; pairs a=1 and b=2 give
                        // "a=1;b=2;".
                        foreach (var cookie in cookieResponse.Value.Item2)
                        {

                            curCookie.Append(cookie.Key);
                            curCookie.Append('=');
                            curCookie.Append(cookie.Value);
                            curCookie.Append(';');
                        }
                        // Guest status is taken from the current token, not from userToken.
                        if (NewProtocol.CurrentToken.IsGuest)
                        {
                            curCookie.Append("@#!rsa_version!#@=default_4;");
                            curCookie.Append($"@#!sessionid!#@={userToken.Info.SessionID};");
                            curCookie.Append($"@#!userid!#@={userToken.Info.UserID};");
                        }

                        var cookies = curCookie.ToString();
                        _currentCookies = cookies;
                        SetIECookie();

                        // The cache age is counted from this moment in server time.
                        _dtCookieUpdate = DateTimeService.ServerTime;

                        CookieUpdated?.Invoke();

                        LogHelper.Quote.LogInfo($"cookie updated, count: {_listCookie.Count}");

                        return cookies;

                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged and yields an empty string; the using block has already
                // released the lock.
                APMLogger.AddQuoteExceptionAndLocal(ex, "CookieManager.ForceGetCookie", "CookieManager.ForceGetCookie");
            }
            return String.Empty;
        }

        /// <summary>
        /// Does nothing before the first successful refresh, because the list is still empty.
        /// </summary>
        public static void SetIECookie()
        {
            if (_listCookie.Count == 0)
            {
                return;
            }

            foreach (var cookie in _listCookie)
            {
                var stringBuilder = new StringBuilder();
                // The cookie data is "value;expires=…;path=…;domain=host"; the name is passed
                // separately.
                stringBuilder.Append(cookie.Value).Append(";");

                // Expiry is ten days after this call on the local clock, formatted with the "R"
                // pattern.
                stringBuilder.Append("expires=").Append(DateTime.Now.AddDays(10).ToString("R")).Append(";");

                stringBuilder.Append("path=").Append(cookie.Path).Append(";");

                stringBuilder.Append("domain=").Append(cookie.Domain);

                InternetSetCookie("https://tradeportal.example", cookie.Name, stringBuilder.ToString());
            }

        }

    }
}
