/*
 * Talks to the quotes service for login, app permissions and logout, as a singleton holding the
 * user's access token. UserLogin posts the gzipped, Base64-encoded passport and stores the reply
 * in AccessToken, whose setter also parses it into _token. MakeAuthRequest turns _token into an
 * Authorization header for each call. GetPermission, UsingPermission and Logout each try at most
 * twice, and after a 401 they call UserLogin before the second try. Stop sets Status to false, and
 * after that these four calls return at once.
 */
using Privotec.Api.Internet;
using Privotec.Core.Auth;
using Privotec.Util;
using Privotec.Sdk;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Privotec.Core.Auth.V1;
using System.Windows.Controls;
using System.Threading;
using System.Net;
using Jalsavan.Sdk;
using Privotec.Core;

namespace Privotec.BusinessModule
{


    public class OperationWeb : Singleton<OperationWeb>
    {
        #region constructor
        public OperationWeb()
        {
        }
        #endregion
        #region public member and definitions

        public static string baseUri = "https://basic.quotes.example/";
        /// <summary>
        /// Joins the token type and the token with a space, so "bearer" and "abc" give "bearer
        /// abc".
        /// </summary>
        private const string auth_format = "{0} {1}";
        #endregion

        /// <summary>
        /// The parsed form of AccessToken, replaced whenever AccessToken is assigned.
        /// MakeAuthRequest and current_is_bad read its token_type and access_token.
        /// </summary>
        public Access _token;
        #region public function

        /// <summary>
        /// The JSON is taken as UTF-8 bytes, gzipped, then Base64-encoded; UserLogin posts the
        /// result as its body.
        /// </summary>
        public string CtorUserPassport(string json_string)
        {
            byte[] content = System.Text.Encoding.UTF8.GetBytes(json_string);
            content = GzipUtil.Compress(content);
            return Convert.ToBase64String(content);
        }

        /// <summary>
        /// Debug mode always reports Default. Otherwise an empty string stands for a missing token,
        /// profile or group.
        /// </summary>
        public string GetCurrentUserGroup()
        {
            if (NewProtocol.IsDebugMode)
            {
                return "Default";
            }

            if (_token != null && _token.profile != null && _token.profile.user_group != null)
            {
                return _token.profile.user_group;
            }
            return string.Empty;
        }

        /// <summary>
        /// Nothing in this class sets Status back to true.
        /// </summary>
        public void Stop()
        {
            Status = false;
        }
        #endregion

        #region private function

        /// <summary>
        /// The {0} slot takes the resource path, so "User" gives baseUri followed by /api/User.
        /// </summary>
        private string web_url_format
        {
            get
            {
                return baseUri + "/api/{0}";
            }
        }

        public string MapToJson(AuthPassportV1 passport)
        {
            return JsonParser.Instanse.Serialize(passport.PassportValueDictionary);
        }


        #endregion

        #region public function

        public async Task UserLogin()
        {
            if (!Status)
            {
                return;
            }
            // In debug mode a fixed JSON token is stored and the server is not contacted.
            if (NewProtocol.IsDebugMode)
            {
                AccessToken = "{\"access_token\":\"bearer\",\"token_type\":\"bearer\",\"profile\":{\"user_group\":\"Default\",\"sum_days\":50,\"name\":\"demo_user\"},\"motto\":{\"content\":\"要在别人贪婪的时候恐惧，而在别人恐惧的时候,而在别人恐惧的时候\",\"person\":\"巴菲特\"}}";

                return;
            }
            var json_string = MapToJson(NewProtocol.CurrentToken.AuthPassport);
            var postData = CtorUserPassport(json_string);
            string responseData = null;
            // Both exception handlers discard errors. If the post throws, responseData stays null,
            // and that null is still assigned to AccessToken.
            try
            {
                responseData = await HttpHelper.HttpPostStringAsync(string.Format(web_url_format, "User"), postData, "application/x-www-form-urlencoded");
            }
            catch
            {
            }
            try
            {
                AccessToken = responseData;
            }
            catch
            {
            }
        }
        /// <summary>
        /// Checks the stored token before returning a client. An empty AccessToken raises
        /// NoAccessToken; a missing _token, or an empty type or token, raises AccessTokenUnvalid.
        /// The callers' OperationException handlers catch these.
        /// </summary>
        public HttpClient MakeAuthRequest()
        {
            var sss = HttpClientCore.getInstance().MakeClient(new Uri(baseUri));
            if (string.IsNullOrEmpty(AccessToken))
            {
                throw new OperationException(OperationExceptionType.NoAccessToken);
            }

            if (_token == null)
            {
                throw new OperationException(OperationExceptionType.AccessTokenUnvalid);
            }

            if (string.IsNullOrEmpty(_token.token_type) || string.IsNullOrEmpty(_token.access_token))
            {

                throw new OperationException(OperationExceptionType.AccessTokenUnvalid);

            }

            string value = string.Format(auth_format, _token.token_type, _token.access_token);
            // Cleared first so that this Authorization value is the only default header left on
            // the client.
            sss.DefaultRequestHeaders.Clear();
            sss.DefaultRequestHeaders.Add("Authorization", value);
            return sss;
        }

        public async Task<UserAppAccess> GetPermission(string appAlias, CancellationToken cancellationToken)
        {
            if (!Status)
            {
                return null;
            }
            // residue_degree starts at 1 and is decremented at the top of each pass, going 1 to 0
            // and then 0 to -1. That allows at most two attempts before null is returned.
            int residue_degree = 1;
            while (residue_degree >= 0)
            {
                residue_degree--;
                try
                {
                    string requestData = string.Format("AppAccess?appAlias={0}", appAlias);
                    string requestUrl = string.Format(web_url_format, requestData);
                    HttpResponseMessage response = await MakeAuthRequest().GetAsync(requestUrl, cancellationToken);
                    if (cancellationToken.IsCancellationRequested)
                    {
                        // Thrown inside the try, so the OperationException handler below catches
                        // it; like other such errors it uses up an attempt instead of ending the
                        // method.
                        throw new OperationException(OperationExceptionType.AbortByUser);
                    }
                    if (response == null)
                    {
                        throw new OperationException(OperationExceptionType.NetWorkError);
                    }

                    // A 401 triggers a fresh login, and the next pass, if one remains, sends the
                    // request again with the new token.
                    if (response.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        await UserLogin();
                        continue;
                    }
                    string content = await response.Content.ReadAsStringAsync();
                    response.Dispose();
                    // A plain text check on the body: any reply that contains "is_success":false
                    // gives null instead of parsed access data.
                    if (content.Contains("\"is_success\":false"))
                    {
                        return null;
                    }
                    return JsonParser.Instanse.DeserializeToStr<UserAppAccess>(content);
                }
                catch (OperationException ex)
                {
                    // Only in debug mode does a missing token end the method at once. Otherwise
                    // every OperationException, including NoAccessToken, moves on to the next
                    // pass.
                    if (NewProtocol.IsDebugMode)
                    {
                        if (ex.Message.Equals(OperationExceptionType.NoAccessToken.ToString()))
                        {
                            return null;
                        }
                    }
                    continue;
                }
                catch
                {
                    // Any other failure, such as an HttpRequestException or a cancellation
                    // exception from GetAsync, returns null without a retry.
                    return null;
                }

            }
            return null;
        }
        /// <summary>
        /// Uses the same retry scheme as GetPermission but sends PATCH to the AppAccess resource.
        /// It does not check cancellation after sending, and NoAccessToken returns null in every
        /// mode.
        /// </summary>
        public async Task<UserAppAccess> UsingPermission(string appAlias, CancellationToken cancellationToken)
        {
            if (!Status)
            {
                return null;
            }
            int residue_degree = 1;
            while (residue_degree >= 0)
            {
                residue_degree--;
                try
                {
                    string requestData = string.Format("AppAccess?appAlias={0}", appAlias);
                    string requestUrl = string.Format(web_url_format, requestData);

                    HttpResponseMessage response = await MakeAuthRequest().SendAsync(new HttpRequestMessage() { Method = new HttpMethod("PATCH"), RequestUri = new Uri(requestUrl) }, cancellationToken);
                    if (response == null)
                    {
                        throw new OperationException(OperationExceptionType.NetWorkError);
                    }

                    if (response.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        await UserLogin();
                        continue;
                    }
                    string content = await response.Content.ReadAsStringAsync();
                    response.Dispose();
                    if (content.Contains("\"is_success\":false"))
                    {
                        return null;
                    }
                    return JsonParser.Instanse.DeserializeToStr<UserAppAccess>(content);
                }
                catch (OperationException ex)
                {
                    if (ex.Message.Equals(OperationExceptionType.NoAccessToken.ToString()))
                    {
                        return null;
                    }
                    continue;
                }
                catch
                {
                    return null;
                }

            }
            return null;
        }

        public async Task Logout()
        {
            if (!Status)
            {
                return;
            }
            int residue_degree = 1;
            while (residue_degree >= 0)
            {
                residue_degree--;
                try
                {
                    // The hours since LoginTime by server time, for example 2.5 after two and a
                    // half hours. The value stays 0 while LoginTime is DateTime.MinValue.
                    double valid_hours = 0.0d;
                    if (LoginTime != DateTime.MinValue)
                    {
                        valid_hours = (NewProtocol.DataCenter.ServerTimeV2 - LoginTime).TotalHours;
                    }
                    // The hours go into the path as User/{hours}, formatted with the current
                    // culture.
                    string requestData = string.Format("User/{0}", valid_hours);
                    string requestUrl = string.Format(web_url_format, requestData);
                    HttpResponseMessage response = await MakeAuthRequest().SendAsync(new HttpRequestMessage() { Method = new HttpMethod("PATCH"), RequestUri = new Uri(requestUrl) });
                    if (response == null)
                    {
                        throw new OperationException(OperationExceptionType.NetWorkError);
                    }

                    if (response.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        await UserLogin();
                        continue;
                    }
                    string content = await response.Content.ReadAsStringAsync();
                    response.Dispose();
                    var UserAppAccess = JsonParser.Instanse.DeserializeToStr<UserAppAccess>(content);//用来判断有没有网络
                }
                catch (OperationException)
                {
                    // Token problems raised by MakeAuthRequest end the logout without a retry.
                    return;
                }
                catch (AggregateException e)
                {
                    // Handle returns quietly when every inner exception is an
                    // OperationCanceledException. Otherwise it throws a new AggregateException
                    // holding the rest, and that exception leaves the method.
                    e.Handle(it => it is OperationCanceledException);
                }
                catch
                {

                }
                // Reached after a normal reply or a swallowed error, so only a 401 leads to a
                // second pass.
                break;
            }
        }


        /// <summary>
        /// Once JudgeToken sets this to true, nothing in this class sets it back to false.
        /// </summary>
        public bool is_bad { get; private set; }

        /// <summary>
        /// Checks the same conditions MakeAuthRequest throws on, but returns true instead of
        /// throwing.
        /// </summary>
        public bool current_is_bad
        {

            get
            {
                if (string.IsNullOrEmpty(AccessToken) || _token == null || string.IsNullOrEmpty(_token.token_type) || string.IsNullOrEmpty(_token.access_token))
                {
                    return true;
                }
                return false;
            }
        }

        public void JudgeToken()
        {
            if (current_is_bad)
            {
                is_bad = true;
            }

        }
        #endregion

        #region Properties

        /// <summary>
        /// Assigning stores the raw reply and re-parses it into _token under _locker. The getter
        /// takes the same lock.
        /// </summary>
        public string AccessToken
        {
            get
            {
                lock (_locker)
                {
                    return accessToken;
                }
            }
            set
            {
                lock (_locker)
                {
                    accessToken = value;
                    _token = JsonParser.Instanse.DeserializeToStr<Access>(accessToken);
                }
            }
        }

        /// <summary>
        /// Starts true, and Stop is the only place that changes it.
        /// </summary>
        public bool Status { get; private set; } = true;
        private DateTime LoginTime { get; set; } = DateTime.MinValue;
        #endregion

        #region private member
        private string accessToken = string.Empty;
        private object _locker = new object();
        #endregion

    }
}
