/*
 * Wraps three native certificate SDKs behind one static API that returns ResultInfo values,
 * choosing the SDK by the first three characters of the configured address ("smk", "smi" or
 * "sms"). Each public operation first calls Init(TradeAdapterCfg), which initialises that SDK type
 * once and then creates one native handle per broker account; the operation then looks the handle
 * up again and calls the matching DLL export. Two static dictionaries hold the per-type init flags
 * and the per-account handles, and every read or change of them happens under a single lock. Close
 * frees an account's handle and cleans the SDK once no handles remain at all, so a later call
 * initialises it again. Non-zero native return codes are turned into messages from a table built
 * in the static constructor.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Flight.Base;

namespace Flight.TradeCore
{
    /// <summary>
    /// 导引方国密SDK 的封装 
    /// </summary>
    internal class ImportSMCertSDK
    {
        /// <summary>
        /// Keyed by SDK type, the three-letter address prefix. An entry is stored only after
        /// SMCertSDK_Init returned 0 and is always true; Close removes it after cleaning, so a
        /// missing key means "not initialised".
        /// </summary>
        private static Dictionary<string, bool> _inited = new Dictionary<string, bool>();
        /// <summary>
        /// Native handle per broker account, created by SMCertSDK_New. One account holds at most
        /// one handle whatever its type, and the handle stays here until Close removes and frees
        /// it.
        /// </summary>
        private static Dictionary<string, IntPtr> _accountHandle = new Dictionary<string, IntPtr>();
        /// <summary>
        /// Guards both dictionaries above and serialises every native call made through this class,
        /// so no two threads call into the SDKs at the same time by way of these methods.
        /// </summary>
        private static readonly object _objLock = new object();
        /// <summary>
        /// Maps native error codes to messages; filled once by the static constructor and only read
        /// afterwards by GetSDKErrorMsg.
        /// </summary>
        private static Dictionary<int, string> _errorMsgs = new Dictionary<int, string>();

        /// <summary>
        /// Runs before any member is used, so GetSDKErrorMsg never sees an empty table.
        /// </summary>
        static ImportSMCertSDK()
        {
            InitSDKErrorMsg();
        }

        /// <summary>
        /// Brings an account to the ready state in two steps: initialise the SDK type named by the
        /// address prefix, then create the account's handle. Both steps return success at once when
        /// already done, so each operation below calls this first and repeated calls cost only a
        /// dictionary lookup.
        /// </summary>
        public static ResultInfo Init(TradeAdapterCfg adapterCfg)
        {
            if (adapterCfg == null)
                return new ResultInfo(-1, "商密SDK初始化失败:配置为空");

            // Stops before CreateHandle when the prefix is unsupported or the native init failed,
            // so no handle is requested from an uninitialised SDK.
            var ret = Init(adapterCfg.Address);
            if (ret.IsError)
                return ret;

            return CreateHandle(adapterCfg);
        }

        /// <summary>
        /// 初始化，logFile可以为空，如果为空则记录到interface.log
        /// </summary>
        /// <param name="address"></param>
        /// <param name="logFile"></param>
        private static ResultInfo Init(string address, string logFile = "")
        {
            // The flag check and the native init run under one lock so that two threads starting
            // together do not both call SMCertSDK_Init for the same type.
            lock (_objLock)
            {
                var type = address.Substring(0, 3);
                if (_inited.TryGetValue(type, out bool result) && result == true)
                    return new ResultInfo();

                Int32 ret = -1;
                if (type == "smk")
                {
                    ret = SMKCertSDK.SMCertSDK_Init(logFile);
                }
                else if (type == "smi")
                {
                    ret = SMICertSDK.SMCertSDK_Init(logFile);
                }
                else if (type == "sms")
                {
                    ret = SMSCertSDK.SMCertSDK_Init(logFile);
                }
                else
                    return new ResultInfo(-1, "不支持国密");


                // A non-zero code becomes its text from the table, or the undefined-error text
                // when the code is not listed; 0 gives an empty string.
                var errorMsg = GetSDKErrorMsg(ret);
                Privotec.Util.LogHelper.Trade.LogInfo(string.Format("SMCertSDK_Init:{0} {1} {2}", type, ret, GetSDKErrorMsg(ret)));
                // On failure no flag is stored, so the next call tries the native init again.
                if (ret != 0)
                    return new ResultInfo(-1, errorMsg);

                // Add cannot meet a duplicate key: a stored key would have returned at the check
                // above, and the lock keeps another thread from adding it in between.
                _inited.Add(type, true);
                return new ResultInfo();
            }
        }

        private static ResultInfo GetCertUserConfig(TradeAdapterCfg adapterCfg, out SMCertUserConfig certUserConfig)
        {
            // Set first because an out parameter must be assigned on every path, including the
            // early error return.
            certUserConfig = new SMCertUserConfig();

            var address = adapterCfg.Address.Split(':');
            if (address.Length != 4)
                return new ResultInfo(-1, "国密地址格式不正确");

            // A non-numeric or out-of-range port makes Convert.ToInt32 throw; the catch logs it
            // and returns an internal error instead of letting the exception reach the caller.
            try
            {
                var certHost = address[1].Trim('/');
                var portStr = address[2].Split('/')[0];

                // TimeoutMs and CertSocket are fixed here, not read from the config. BrokerAccount
                // becomes UserID, which CreateHandle later uses as the dictionary key.
                certUserConfig = new SMCertUserConfig
                {
                    BrokerID = adapterCfg.BrokerID,
                    BrokerName = adapterCfg.CompanyID,
                    UserID = adapterCfg.BrokerAccount,
                    Password = adapterCfg.Password,
                    Pin = adapterCfg.PIN,
                    CertHost = certHost,
                    CertPort = Convert.ToInt32(portStr),
                    CertSocket = -1,
                    TimeoutMs = 10000
                };
            }
            catch (Exception e)
            {
                Privotec.Util.APMLogger.AddTradeExceptionAndLocal(e, "ImportSMCertSDK.GetCertUserConfig", e.ToString());
                return new ResultInfo(-1, "内部错误");
            }

            return new ResultInfo();
        }

        /// <summary>
        /// 创建对象 
        /// </summary>
        /// <param name="adapterCfg"></param>
        public static ResultInfo CreateHandle(TradeAdapterCfg adapterCfg)
        {
            // Held across lookup, native creation and insert, so concurrent calls for one account
            // never create two handles.
            lock (_objLock)
            {
                // An existing handle is reused whatever address the config now carries; an account
                // has to be closed before it can get a handle from another SDK type.
                if (_accountHandle.TryGetValue(adapterCfg.BrokerAccount, out IntPtr hSDK))
                    return new ResultInfo();

                var ret = GetCertUserConfig(adapterCfg, out SMCertUserConfig certUserConfig);
                if (ret.IsError)
                    return ret;

                Int32 result = 0;
                IntPtr intPtr = IntPtr.Zero;
                // An address matching none of the prefixes leaves result 0 and intPtr zero, which
                // falls into the error branch with an empty message. When reached through Init, an
                // unsupported prefix has already been rejected.
                if (adapterCfg.Address.StartsWith("smk"))
                {
                    result = SMKCertSDK.SMCertSDK_New(ref certUserConfig, out intPtr);
                }
                else if (adapterCfg.Address.StartsWith("smi"))
                {
                    result = SMICertSDK.SMCertSDK_New(ref certUserConfig, out intPtr);
                }
                else if (adapterCfg.Address.StartsWith("sms"))
                {
                    result = SMSCertSDK.SMCertSDK_New(ref certUserConfig, out intPtr);
                }

                // Success needs both a zero code and a non-zero handle. The handle is stored under
                // UserID, copied from BrokerAccount, so the lookups by BrokerAccount in the
                // operations below find it.
                if (result == 0 && intPtr != IntPtr.Zero)
                {
                    _accountHandle.Add(certUserConfig.UserID, intPtr);
                    return new ResultInfo();
                }
                else
                {
                    string errorMsg = GetSDKErrorMsg(result);
                    Privotec.Util.LogHelper.Trade.LogError(string.Format("SMCertSDK_New:{0} {1}", result, errorMsg));
                    return new ResultInfo(-1, errorMsg);
                }
            }
        }

        /// <summary>
        /// Requests a certificate for the account through its SDK. The ResultInfo carries the
        /// native code as ErrorNo and its message, which is empty when the code is 0.
        /// </summary>
        public static ResultInfo CertEnroll(TradeAdapterCfg adapterCfg)
        {
            var ret = ImportSMCertSDK.Init(adapterCfg);
            if (ret.IsError)
                return ret;

            // Init above runs outside this lock, so the handle is looked up again here; another
            // thread may have closed the account in between.
            lock (_objLock)
            {
                // An empty account is rejected before the lookup. A missing handle is logged with
                // the account and reported as a generic failure, without calling the SDK.
                if (string.IsNullOrEmpty(adapterCfg.BrokerAccount) || !_accountHandle.TryGetValue(adapterCfg.BrokerAccount, out IntPtr intPtr))
                {
                    Privotec.Util.LogHelper.Trade.LogError("CertEnroll cannot find handle:" + adapterCfg.BrokerAccount);
                    return new ResultInfo(-1, "申请证书失败");
                }

                if (adapterCfg.Address.StartsWith("smk"))
                {
                    var result = SMKCertSDK.SMCertSDK_CertEnroll(intPtr);
                    return new ResultInfo(result, GetSDKErrorMsg(result));
                }
                else if (adapterCfg.Address.StartsWith("smi"))
                {
                    var result = SMICertSDK.SMCertSDK_CertEnroll(intPtr);
                    return new ResultInfo(result, GetSDKErrorMsg(result));
                }
                else if (adapterCfg.Address.StartsWith("sms"))
                {
                    var result = SMSCertSDK.SMCertSDK_CertEnroll(intPtr);
                    return new ResultInfo(result, GetSDKErrorMsg(result));
                }
                else
                    return new ResultInfo(-1, "不支持的商密");
            }
        }

        /// <summary>
        /// 此接口的参数中要求输入目标终端的相关信息，为DLL的使用者获取相关信息目标终端信息的部分帐户信息。
        /// 而目标终端信息的得到需要DLL的使用者与终端服务提供商协商并取得到相关资格
        /// （如目标终端的资质认证、访问IP限制、API接口调用限制或计费等等）
        /// 将分配的到的用户名、密码等认证信息写入到配置文件用于此接口的参数的读取。
        /// </summary>
        public static ResultInfo<List<SMCertInfo>> CertQuery(TradeAdapterCfg adapterCfg)
        {
            // Errors from Init are copied into the generic result with a null list.
            var ret = ImportSMCertSDK.Init(adapterCfg);
            if (ret.IsError)
                return new ResultInfo<List<SMCertInfo>>(ret.ErrorNo, ret.ErrorMsg, null);

            lock (_objLock)
            {
                if (string.IsNullOrEmpty(adapterCfg.BrokerAccount) || !_accountHandle.TryGetValue(adapterCfg.BrokerAccount, out IntPtr intPtr))
                {
                    Privotec.Util.LogHelper.Trade.LogError("CertQuery cannot find handle:" + adapterCfg.BrokerAccount);
                    return new ResultInfo<List<SMCertInfo>>(-1, "查找证书失败", null);
                }

                // cnt and certInfosPtr are filled by the native call; the pointer is then read as
                // cnt consecutive SMCertInfo_s records.
                Int32 result = 0;
                Int32 cnt = 0;
                IntPtr certInfosPtr = IntPtr.Zero;
                if (adapterCfg.Address.StartsWith("smk"))
                {
                    result = SMKCertSDK.SMCertSDK_CertQuery(intPtr, out certInfosPtr, out cnt);
                }
                else if (adapterCfg.Address.StartsWith("smi"))
                {
                    result = SMICertSDK.SMCertSDK_CertQuery(intPtr, out certInfosPtr, out cnt);
                }
                else if (adapterCfg.Address.StartsWith("sms"))
                {
                    result = SMSCertSDK.SMCertSDK_CertQuery(intPtr, out certInfosPtr, out cnt);
                }

                // A non-zero code returns a null list, while success with no records returns an
                // empty list, so callers can tell the two apart.
                if (result != 0)
                    return new ResultInfo<List<SMCertInfo>>(result, GetSDKErrorMsg(result), null);

                var list = new List<SMCertInfo>();
                if (cnt <= 0)
                    return new ResultInfo<List<SMCertInfo>>(0, "OK", list);
                
                try
                {
                    // Record i starts i record sizes past certInfosPtr; for example i = 2 starts
                    // two record sizes in. ToInt64 keeps the pointer sum in 64 bits.
                    for (var i = 0; i < cnt; ++i)
                    {
                        // Records are read as a contiguous native array, each
                        // Marshal.SizeOf(SMCertInfo_s) bytes apart.
                        var curCert = (SMCertInfo_s)Marshal.PtrToStructure(
                            new IntPtr(certInfosPtr.ToInt64() + i * Marshal.SizeOf(typeof(SMCertInfo_s))), typeof(SMCertInfo_s));

                        // IsCurrent is true only when the native field equals 1; any other value
                        // reads as false.
                        var certInfo = new SMCertInfo()
                        {
                            DeviceID = curCert.DeviceID,
                            CertID = curCert.CertID,
                            UserID = curCert.UserID,
                            IsCurrent = curCert.IsCurrent == 1,
                        };

                        // Time parsing has its own try so that a malformed CertInfo string only
                        // leaves this record's times unset; the record is still added below.
                        try
                        {
                            //只保留时间
                            var infos = curCert.CertInfo.Split('/');
                            // Each SDK puts the start and expiry times at different fields of the
                            // '/'-separated CertInfo: 2 and 3 for smk, 3 and 4 for smi, 5 and 6
                            // for sms. Too few fields makes the index throw, which the inner catch
                            // handles.
                            if (adapterCfg.Address.StartsWith("smk"))
                            {
                                //Thu May 20 16:03:25 CST 2021
                                // Read with the same explicit en-us format as the sms SDK; a date
                                // in another form goes through Convert.ToDateTime in the current
                                // culture.
                                var culture = new System.Globalization.CultureInfo("en-us");
                                // "CST" carries no meaning as a format specifier and is matched as
                                // literal text, so no zone offset is applied; "Thu May 20 16:03:25
                                // CST 2021" gives 16:03:25 on that day as written.
                                certInfo.CertStartTime = DateTime.TryParseExact(infos[2], "ddd MMM dd HH:mm:ss CST yyyy", culture, System.Globalization.DateTimeStyles.None, out var start)
                                    ? start : Convert.ToDateTime(infos[2]);
                                certInfo.CertExpireTime = DateTime.TryParseExact(infos[3], "ddd MMM dd HH:mm:ss CST yyyy", culture, System.Globalization.DateTimeStyles.None, out var expire)
                                    ? expire : Convert.ToDateTime(infos[3]);
                            }
                            else if (adapterCfg.Address.StartsWith("smi"))
                            {
                                //2020-02-29 02:01:52 CST
                                certInfo.CertStartTime = DateTime.ParseExact(
                                    infos[3], "yyyy-MM-dd HH:mm:ss CST", new System.Globalization.CultureInfo("en-us"));
                                // The smi expiry follows the start field directly. ParseExact
                                // throws on any other form, and the inner catch then logs it while
                                // the record is still added without times.
                                certInfo.CertExpireTime = DateTime.ParseExact(
                                    infos[4], "yyyy-MM-dd HH:mm:ss CST", new System.Globalization.CultureInfo("en-us"));
                            }
                            else if (adapterCfg.Address.StartsWith("sms"))
                            {
                                //Tue Jun 18 16:17:17 CST 2019
                                certInfo.CertStartTime = DateTime.ParseExact(
                                    infos[5], "ddd MMM dd HH:mm:ss CST yyyy", new System.Globalization.CultureInfo("en-us"));
                                // For sms there is no fallback parse as there is for smk, so a
                                // date in another form ends in the inner catch.
                                certInfo.CertExpireTime = DateTime.ParseExact(
                                    infos[6], "ddd MMM dd HH:mm:ss CST yyyy", new System.Globalization.CultureInfo("en-us"));
                            }
                        }
                        catch (Exception e)
                        {
                            // Logged only; the loop goes on to add this record.
                            Privotec.Util.APMLogger.AddTradeExceptionAndLocal(e, "ImportSMCertSDK.CertQuery", e.ToString());
                        }

                        list.Add(certInfo);
                    }
                }
                catch (Exception e)
                {
                    // A failure outside the date parsing, such as reading a record, discards the
                    // partial list and returns an error with a null list.
                    Privotec.Util.APMLogger.AddTradeExceptionAndLocal(e, "ImportSMCertSDK.CertQuery", e.ToString());
                    return new ResultInfo<List<SMCertInfo>>(-1, "证书查询异常", null);
                }
                
                return new ResultInfo<List<SMCertInfo>>(0, "OK", list);
            }
        }

        /// <summary>
        /// Revokes the certificate with the given ID for the account; certID is passed to the DLL
        /// as an ANSI string. The native code and its message are returned as they are.
        /// </summary>
        public static ResultInfo CertRevoke(TradeAdapterCfg adapterCfg, string certID)
        {
            var ret = ImportSMCertSDK.Init(adapterCfg);
            if (ret.IsError)
                return ret;

            lock (_objLock)
            {
                if (string.IsNullOrEmpty(adapterCfg.BrokerAccount) || !_accountHandle.TryGetValue(adapterCfg.BrokerAccount, out IntPtr intPtr))
                {
                    Privotec.Util.LogHelper.Trade.LogError("CertRevoke cannot find handle:" + adapterCfg.BrokerAccount);
                    return new ResultInfo(-1, "废弃证书失败");
                }

                if (adapterCfg.Address.StartsWith("smk"))
                {
                    var result = SMKCertSDK.SMCertSDK_CertRevoke(intPtr, certID);
                    return new ResultInfo(result, GetSDKErrorMsg(result));
                }
                else if (adapterCfg.Address.StartsWith("smi"))
                {
                    var result = SMICertSDK.SMCertSDK_CertRevoke(intPtr, certID);
                    return new ResultInfo(result, GetSDKErrorMsg(result));
                }
                else if (adapterCfg.Address.StartsWith("sms"))
                {
                    var result = SMSCertSDK.SMCertSDK_CertRevoke(intPtr, certID);
                    return new ResultInfo(result, GetSDKErrorMsg(result));
                }
                else
                    return new ResultInfo(-1, "不支持的商密");
            }
        }

        /// <summary>
        /// Asks the account's SDK to extend its certificate; as in the other operations, the native
        /// code and its message are returned directly.
        /// </summary>
        public static ResultInfo CertDelay(TradeAdapterCfg adapterCfg)
        {
            var ret = ImportSMCertSDK.Init(adapterCfg);
            if (ret.IsError)
                return ret;

            lock (_objLock)
            {
                if (string.IsNullOrEmpty(adapterCfg.BrokerAccount) || !_accountHandle.TryGetValue(adapterCfg.BrokerAccount, out IntPtr intPtr))
                {
                    Privotec.Util.LogHelper.Trade.LogError("CertDelay cannot find handle:" + adapterCfg.BrokerAccount);
                    return new ResultInfo(-1, "延期证书失败");
                }

                if (adapterCfg.Address.StartsWith("smk"))
                {
                    var result = SMKCertSDK.SMCertSDK_CertDelay(intPtr);
                    return new ResultInfo(result, GetSDKErrorMsg(result));
                }
                else if (adapterCfg.Address.StartsWith("smi"))
                {
                    var result = SMICertSDK.SMCertSDK_CertDelay(intPtr);
                    return new ResultInfo(result, GetSDKErrorMsg(result));
                }
                else if (adapterCfg.Address.StartsWith("sms"))
                {
                    var result = SMSCertSDK.SMCertSDK_CertDelay(intPtr);
                    return new ResultInfo(result, GetSDKErrorMsg(result));
                }
                else
                    return new ResultInfo(-1, "不支持的商密");
            }
        }

        /// <summary>
        /// Sets a new PIN through the account's handle. Only the native side changes;
        /// adapterCfg.PIN, which GetCertUserConfig passed in when the handle was created, is left
        /// as it was.
        /// </summary>
        public static ResultInfo ResetPIN(TradeAdapterCfg adapterCfg, string newPIN)
        {
            var ret = ImportSMCertSDK.Init(adapterCfg);
            if (ret.IsError)
                return ret;

            lock (_objLock)
            {
                if (string.IsNullOrEmpty(adapterCfg.BrokerAccount) || !_accountHandle.TryGetValue(adapterCfg.BrokerAccount, out IntPtr intPtr))
                {
                    Privotec.Util.LogHelper.Trade.LogError("ResetPIN cannot find handle:" + adapterCfg.BrokerAccount);
                    return new ResultInfo(-1, "重置PIN码失败");
                }

                if (adapterCfg.Address.StartsWith("smk"))
                {
                    var result = SMKCertSDK.SMCertSDK_ResetPin(intPtr, newPIN);
                    return new ResultInfo(result, GetSDKErrorMsg(result));
                }
                else if (adapterCfg.Address.StartsWith("smi"))
                {
                    var result = SMICertSDK.SMCertSDK_ResetPin(intPtr, newPIN);
                    return new ResultInfo(result, GetSDKErrorMsg(result));
                }
                else if (adapterCfg.Address.StartsWith("sms"))
                {
                    var result = SMSCertSDK.SMCertSDK_ResetPin(intPtr, newPIN);
                    return new ResultInfo(result, GetSDKErrorMsg(result));
                }
                else
                    return new ResultInfo(-1, "不支持的商密");
            }
        }

        #region API

        /// <summary>
        /// Frees the account's handle. The SDK of that type is cleaned and its init flag cleared
        /// only when no other account still holds a handle. Returns 0 when there is nothing to
        /// close.
        /// </summary>
        public static Int32 Close(TradeAdapterCfg adapterCfg)
        {
            if (adapterCfg == null)
                return 0;

            lock (_objLock)
            {
                // An empty account or one without a handle has nothing to free, so no native call
                // is made.
                if (string.IsNullOrEmpty(adapterCfg.BrokerAccount) || !_accountHandle.TryGetValue(adapterCfg.BrokerAccount, out IntPtr intPtr))
                    return 0;

                // The handle is removed before the count is taken, so clean is true exactly when
                // this was the last handle of any type. Handles held under the other two SDK types
                // also keep this SDK from being cleaned.
                _accountHandle.Remove(adapterCfg.BrokerAccount);

                // The finally block runs even on the early returns inside try, so the init flag is
                // cleared on every path that reaches this point when the SDK is cleaned.
                var type = adapterCfg.Address.Substring(0, 3);
                // For example, with handles for two accounts, closing the first frees its handle
                // and returns 0; closing the second frees it and then returns SMCertSDK_Clean's
                // code.
                var clean = _accountHandle.Count == 0;
                try
                {
                    // Close returns the Clean result when cleaning and 0 otherwise; the return
                    // value of SMCertSDK_Free is not passed on.
                    if (adapterCfg.Address.StartsWith("smk"))
                    {
                        SMKCertSDK.SMCertSDK_Free(intPtr);
                        return clean ? SMKCertSDK.SMCertSDK_Clean() : 0;
                    }
                    else if (adapterCfg.Address.StartsWith("smi"))
                    {
                        SMICertSDK.SMCertSDK_Free(intPtr);
                        return clean ? SMICertSDK.SMCertSDK_Clean() : 0;
                    }
                    else if (adapterCfg.Address.StartsWith("sms"))
                    {
                        SMSCertSDK.SMCertSDK_Free(intPtr);
                        return clean ? SMSCertSDK.SMCertSDK_Clean() : 0;
                    }
                }
                finally
                {
                    if (clean && _inited.ContainsKey(type))
                        _inited.Remove(type);
                }
            }
            // Reached only when the address matches none of the three prefixes.
            return 0;
        }
        #endregion
        #region 错误信息

        /// <summary>
        /// Zero maps to an empty string, a listed code to its text after the "国密:" prefix, and any
        /// other code to the undefined-error text. For example 0x0A000401 gives the incorrect-PIN
        /// message.
        /// </summary>
        internal static string GetSDKErrorMsg(Int32 errorCode)
        {
            if (errorCode == 0)
                return "";

            if (_errorMsgs.TryGetValue(errorCode, out string msg))
                return "国密:" + msg;
            return "国密:未定义错误";
        }

        /// <summary>
        /// Codes are a base plus a group offset plus an index within the group: 0x0A000000 + 0x0400
        /// + 0x0001 = 0x0A000401. A fresh dictionary is assigned first, and Add would throw if a
        /// code were listed twice.
        /// </summary>
        private static void InitSDKErrorMsg()
        {
            _errorMsgs = new Dictionary<int, string>();
            var smg_err_base = 0x0A000000;   // 通用
            _errorMsgs.Add(smg_err_base + 0x0001, "失败");
            _errorMsgs.Add(smg_err_base + 0x0002, "本地主动调用异步接口重试");

            var smg_err_crypt = smg_err_base + 0x0100;   // 本地密码服务SDK错误
            _errorMsgs.Add(smg_err_crypt + 0x0000, "内部未知错误");
            _errorMsgs.Add(smg_err_crypt + 0x0001, "产生密钥对失败");
            _errorMsgs.Add(smg_err_crypt + 0x0002, "摘要失败");
            _errorMsgs.Add(smg_err_crypt + 0x0003, "base64编码失败");
            _errorMsgs.Add(smg_err_crypt + 0x0004, "产生随机数失败");
            _errorMsgs.Add(smg_err_crypt + 0x0005, "协同签名失败");

            var smg_err_param = smg_err_base + 0x0200;   // 参数错误
            _errorMsgs.Add(smg_err_param + 0x0000, "空参数");
            // Index 1 of the parameter group is not listed, so code 0x0A000201 yields the
            // undefined-error text.
            _errorMsgs.Add(smg_err_param + 0x0002, "缓冲区太小");

            var smg_err_rpc = smg_err_base + 0x0300;        // RPC通讯错误
            _errorMsgs.Add(smg_err_rpc + 0x0000, "连接出错");
            _errorMsgs.Add(smg_err_rpc + 0x0001, "请求错误");
            _errorMsgs.Add(smg_err_rpc + 0x0002, "响应错误");

            var smg_err_cert = smg_err_base + 0x0400;      // 证书相关错误
            _errorMsgs.Add(smg_err_cert + 0x0000, "存储未知错误");
            _errorMsgs.Add(smg_err_cert + 0x0001, "PIN码不正确，请检查密码和PIN码");
            _errorMsgs.Add(smg_err_cert + 0x0002, "PIN码已锁定，请重置PIN码或联系期商");
            _errorMsgs.Add(smg_err_cert + 0x0003, "本地证书不存在");
            _errorMsgs.Add(smg_err_cert + 0x0004, "证书过期");
            _errorMsgs.Add(smg_err_cert + 0x0005, "证书个数超限");
            _errorMsgs.Add(smg_err_cert + 0x0006, "证书无效，以及其他未定义错误");
            _errorMsgs.Add(smg_err_cert + 0x0007, "错误的用户账号或密码");
            _errorMsgs.Add(smg_err_cert + 0x0008, "PIN码格式不正确");
            _errorMsgs.Add(smg_err_cert + 0x0009, "用户登录错误次数过多，账户已锁定");
        }
        #endregion
        /// <summary>
        /// smk国密sdk
        /// dll要和程序放在文件夹目录下
        /// </summary>
        private class SMKCertSDK
        {
            /// <summary>
            /// Each export uses Cdecl and ANSI strings. The DLL is loaded at the first call into
            /// it, not at startup, so a missing smk DLL fails only once an address starting with
            /// "smk" is used.
            /// </summary>
            [DllImport("smk_certsdk.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
            public static extern Int32 SMCertSDK_Init([MarshalAs(UnmanagedType.LPStr)] string logFile);

            /// <summary>
            /// Takes the user config by reference and returns the new handle through hSDK;
            /// CreateHandle treats a zero handle as failure even when the code is 0.
            /// </summary>
            [DllImport("smk_certsdk.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
            public static extern Int32 SMCertSDK_New(ref SMCertUserConfig config, out IntPtr hSDK);

            [DllImport("smk_certsdk.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
            public static extern Int32 SMCertSDK_CertEnroll(IntPtr hSDK);

            [DllImport("smk_certsdk.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
            public static extern Int32 SMCertSDK_CertDelay(IntPtr hSDK);

            /// <summary>
            /// pCert receives the start of a native record array and total its length, which
            /// CertQuery walks with Marshal.PtrToStructure.
            /// </summary>
            [DllImport("smk_certsdk.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
            public static extern Int32 SMCertSDK_CertQuery(IntPtr hSDK, out IntPtr pCert, out Int32 total);

            [DllImport("smk_certsdk.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
            public static extern Int32 SMCertSDK_CertRevoke(IntPtr hSDK, [MarshalAs(UnmanagedType.LPStr)] string CertID);

            [DllImport("smk_certsdk.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
            public static extern Int32 SMCertSDK_ResetPin(IntPtr hSDK, [MarshalAs(UnmanagedType.LPStr)] string newPIN);

            /// <summary>
            /// Free releases one handle and Clean releases the SDK as a whole; Close calls Clean
            /// only after the last handle has been freed.
            /// </summary>
            [DllImport("smk_certsdk.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
            public static extern Int32 SMCertSDK_Free(IntPtr hSDK);

            [DllImport("smk_certsdk.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
            public static extern Int32 SMCertSDK_Clean();
        }

        /// <summary>
        /// smi国密sdk
        /// dll要和程序放在文件夹目录下
        /// </summary>
        private class SMICertSDK
        {
            /// <summary>
            /// Same exports as the smk class, bound to smi_certsdk.dll. The declaration order
            /// differs, but each name and signature matches.
            /// </summary>
            [DllImport("smi_certsdk.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
            public static extern Int32 SMCertSDK_Init([MarshalAs(UnmanagedType.LPStr)] string logFile);

            [DllImport("smi_certsdk.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
            public static extern Int32 SMCertSDK_New(ref SMCertUserConfig config, out IntPtr hSDK);


            [DllImport("smi_certsdk.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
            public static extern Int32 SMCertSDK_CertDelay(IntPtr hSDK);

            [DllImport("smi_certsdk.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
            public static extern Int32 SMCertSDK_CertEnroll(IntPtr hSDK);

            [DllImport("smi_certsdk.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
            public static extern Int32 SMCertSDK_CertRevoke(IntPtr hSDK, [MarshalAs(UnmanagedType.LPStr)] string CertID);

            [DllImport("smi_certsdk.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
            public static extern Int32 SMCertSDK_CertQuery(IntPtr hSDK, out IntPtr pCert, out Int32 total);

            [DllImport("smi_certsdk.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
            public static extern Int32 SMCertSDK_Free(IntPtr hSDK);

            [DllImport("smi_certsdk.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
            public static extern Int32 SMCertSDK_Clean();


            [DllImport("smi_certsdk.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
            public static extern Int32 SMCertSDK_ResetPin(IntPtr hSDK, [MarshalAs(UnmanagedType.LPStr)] string newPIN);

        }

        /// <summary>
        /// sms国密sdk
        /// dll要和程序放在文件夹目录下
        /// </summary>
        private class SMSCertSDK
        {
            /// <summary>
            /// Bindings for addresses starting with "sms", with the same nine exports and
            /// signatures as the other two classes.
            /// </summary>
            [DllImport("sms_certsdk.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
            public static extern Int32 SMCertSDK_New(ref SMCertUserConfig config, out IntPtr hSDK);

            [DllImport("sms_certsdk.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
            public static extern Int32 SMCertSDK_Init([MarshalAs(UnmanagedType.LPStr)] string logFile);

            [DllImport("sms_certsdk.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
            public static extern Int32 SMCertSDK_CertQuery(IntPtr hSDK, out IntPtr pCert, out Int32 total);

            [DllImport("sms_certsdk.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
            public static extern Int32 SMCertSDK_CertEnroll(IntPtr hSDK);

            [DllImport("sms_certsdk.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
            public static extern Int32 SMCertSDK_ResetPin(IntPtr hSDK, [MarshalAs(UnmanagedType.LPStr)] string newPIN);

            [DllImport("sms_certsdk.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
            public static extern Int32 SMCertSDK_CertRevoke(IntPtr hSDK, [MarshalAs(UnmanagedType.LPStr)] string CertID);

            [DllImport("sms_certsdk.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
            public static extern Int32 SMCertSDK_CertDelay(IntPtr hSDK);

            [DllImport("sms_certsdk.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
            public static extern Int32 SMCertSDK_Clean();

            /// <summary>
            /// Called by Close for sms handles, before Clean when the last handle goes.
            /// </summary>
            [DllImport("sms_certsdk.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
            public static extern Int32 SMCertSDK_Free(IntPtr hSDK);
        }
    }
}
