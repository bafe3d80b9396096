/*
 * Provides a debug panel that fetches a settlement archive, unpacks it, and runs account analysis
 * against those local files. It also offers three small tools that decrypt or encrypt pasted text.
 * The confirm handler must run first: it downloads the archive named in the pack field into
 * users/AccountAnalyze under the application folder, extracts it, and keeps the resulting
 * directory in _settleDir. The analyze handler refuses to run until that directory exists. It then
 * builds an analyzer for the main broker account, points its MockArg at the directory, clears
 * stored analysis for the account key and opens the analysis window.
 */
using Flight.Base;
using Flight.Sdk.Business.AccountAnalyze;
using Privotec.Interface;
using Privotec.Util;
using Privotec.Util.CryptoUtil;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Jalsavan.Sdk;
namespace Flight.Product.AccountAnalyze
{
    public partial class AccountAnalyzeBackControl : IDisposable
    {
        /// <summary>
        /// AES key used only by btnDecypt_Click.
        /// </summary>
        const string CapitalKey = "<CAPITAL_KEY>";
        /// <summary>
        /// Format string for the archive download; {0} is filled with the pack name typed into
        /// txtCompressPac.
        /// </summary>
        const string MockSettlementDataUrl = "https://settlement.example/test/{0}.tar.gz";
        /// <summary>
        /// Analyzer built on each analyze click (the field is reassigned every time) and released
        /// by Dispose.
        /// </summary>
        Flight.Sdk.Business.AccountAnalyze.IAccountAnalyze settleHandler;
        private BrokerAccount _account;
        /// <summary>
        /// Directory of extracted settlement files, set only after a successful confirm; the
        /// analyze handler checks it before doing anything else.
        /// </summary>
        private string _settleDir;
        public AccountAnalyzeBackControl()
        {
            InitializeComponent();
        }
        private async void btnConfirm_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Clears the previous message so only this run's result or error shows.
                txtWarning.Text = "";
                var strBeginDate = txtBeginDate.Text;
                var strEndDate = txtEndDate.Text;
                var packName = txtCompressPac.Text;
                var dirName = txtDiretory.Text;
                // Only the account, pack and directory names are required here; the date fields
                // are read but not checked.
                if(string.IsNullOrEmpty(txtAccount.Text) ||string.IsNullOrEmpty(packName) || string.IsNullOrEmpty(dirName))
                {
                    txtWarning.Text = "内容不能为空";
                    return;
                }
                // Requires a logged-in trading session; the returned account is only tested for
                // null in this handler.
                var account = AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount();
                if(account == null)
                {
                    txtWarning.Text = "交易未登录或已退出";
                    return;
                }
                var dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", "AccountAnalyze");
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }

                // An earlier archive with the same name is removed before the new download is
                // written.
                var filePath = Path.Combine(dir, packName + ".tar.gz");
                if(File.Exists(filePath))
                {
                    File.Delete(filePath);
                }
                var url = string.Format(MockSettlementDataUrl, txtCompressPac.Text);
                // A null result is treated as a failed download, and the URL is shown in the
                // warning.
                var content = await HttpHelper.HttpByteArrayAsync(url, 4000);
                if (content == null)
                {
                    txtWarning.Text = "结算单数据下载失败，地址：" + url;
                    return;
                }
                using (FileStream fs = new FileStream(filePath, FileMode.Create))
                {
                    fs.Write(content, 0, content.Length);
                }
                if (!File.Exists(filePath))
                {
                    txtWarning.Text = "文件下载失败";
                    return;
                }




                // Two-step unpack: the gzip layer yields a tar path, which is extracted only if
                // that step returned one. The expected layout is dir/packName/dirName, e.g. pack
                // p1 and directory d1 give users/AccountAnalyze/p1/d1.
                var path = ZipHelper.ExtractGZip(filePath, dir);
                if (path != null)
                {
                    ZipHelper.ExtractTar(path, dir);
                }
                var dirPath = Path.Combine(dir, packName, dirName);
                if (!Directory.Exists(dirPath))
                {
                    txtWarning.Text = "文件夹" + dirName + "不存在或解压失败";
                    return;
                }
                // Only a directory that exists after extraction is remembered for the analyze
                // step.
                _settleDir = dirPath;
                txtWarning.Text = "结算单路径：" + dirPath;
            }
            catch (Exception ex)
            {
                // Any exception, including IO or network failure, is shown in full instead of
                // escaping the async void handler, where it would not reach a caller.
                txtWarning.Text = ex.ToString();
            }
        }


        private async void btnAccountAnalyze_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                // Parse results are ignored: text that does not match yyyyMMdd leaves the value at
                // default(DateTime), and that value goes into MockArg.
                DateTime.TryParseExact(txtBeginDate.Text, "yyyyMMdd", CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime beginTime);
                DateTime.TryParseExact(txtEndDate.Text, "yyyyMMdd", CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime endTime);

                if (string.IsNullOrEmpty(_settleDir) || !Directory.Exists(_settleDir))
                {
                    txtWarning.Text = "先进行解析数据";
                    return;
                }
                if (string.IsNullOrEmpty(txtCounter.Text) || string.IsNullOrEmpty(txtQsid.Text) || string.IsNullOrEmpty(txtWtid.Text))
                {
                    txtWarning.Text = "柜台信息不能为空";
                    return;
                }
                // Enum.TryParse is case-sensitive here and also accepts numeric text, so a number
                // parses even if it matches no named counter type.
                if (!Enum.TryParse(txtCounter.Text, out CounterType counterType))
                {
                    txtWarning.Text = "柜台类型错误(如下选一：CTP JSD UFX Xone FEMAS SDK)";
                    return;
                }
                // Takes the first company whose counter list has this type, then the first
                // matching counter within it; when several companies share a type, the earliest in
                // the collection wins.
                var company = CompanyCollection.Companies.Find(r => r.CounterList.Any(c => c.CounterType == counterType));
                if (company == null)
                {
                    txtWarning.Text = "期商不存在";
                    return;
                }
                var counter = company.CounterList.FirstOrDefault(c => c.CounterType == counterType);
                if (counter == null)
                {
                    txtWarning.Text = "柜台不存在";
                    return;
                }
                // Overwrites the main broker account's IDs. The account ID gets a "test" prefix
                // (input 123 becomes test123), and the company and counter IDs come from the match
                // above.
                _account = AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount();
                _account.AccountID = "test" + txtAccount.Text;
                _account.CompanyID = company.CompanyID;
                _account.CounterID = counter.CounterID;
                // The typed external IDs are written onto the matched counter object, and the same
                // values feed the auth request and the account key below.
                counter.OutCompanyID = txtQsid.Text;
                counter.OutCounterID = txtWtid.Text;
                settleHandler = AccountAnalyzeFactory.MakeAccountAnalyze(_account);
                // MockArg carries the extracted directory and the parsed date range to the
                // analyzer.
                settleHandler.MockArg = new DebugArg
                {
                    SettlementDir = _settleDir,
                    BeginDate = beginTime,
                    EndDate = endTime
                };
                var userId = NewProtocol.CurrentToken.Info.UserID;
                var accountId = _account.AccountID;
                // When auth is returned, its start time becomes the analyzer's default start; a
                // null result leaves the default unchanged.
                var accountAuth = await AccountAnalyzeWebHelper.GetUserAuth(userId, accountId, counter?.OutCompanyID, counter?.OutCounterID);
                if (accountAuth != null)
                {
                    settleHandler.DefaultStartTime = accountAuth.starttime;
                }
                txtParams.Text = "当前userid：" + userId + " account:" + accountId;
                //清空之前的数据库数据
                var accountKey = Jalsavan.Sdk.AccountAnalyzeDbManager.Instance.GetAccountKey(accountId, counter?.OutCompanyID, counter?.OutCounterID);
                await Jalsavan.Sdk.AccountAnalyzeDbManager.Instance.DeleteAllAsync(accountKey);
                // Passes needSwitch false and the state of the recalculate checkbox.
                AccountAnalyzeWindow.ShowAccountAnalyzeWindow(_account, settleHandler, false, cbRecalculate.IsChecked.Value);
            }
            catch (Exception ex)
            {
                txtWarning.Text = ex.ToString();
            }
        }

        private void btnDecypt_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Each step undoes one layer, so the order matters: URL-decode, AES-decrypt to
                // Base64 text, decode to bytes, Snappy-decompress, read as UTF-8, then URL-decode
                // again.
                var urlDecode = Cryptography.UrlDecode(_tbEncryptContent.Text);
                var b = Convert.FromBase64String(Cryptography.AESDecrypt(CapitalKey, urlDecode, "0000000000000000", false));
                var d = Privotec.Core.Globals.PublicSnappyDecompressor.Decompress(b, 0, b.Length);
                var r = Cryptography.UrlDecode(Encoding.UTF8.GetString(d));
                _tbDecryptContent.Text = r;
            }
            catch (Exception ex)
            {
                _tbDecryptContent.Text = ex.ToString();
            }
        }

        private void btnDbDecypt_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Uses its own key and passes true as the last argument, where the capital tool
                // passes false.
                _tbDbDecryptContent.Text = Cryptography.AESDecrypt("<DB_CACHE_KEY>", _tbDbEncryptContent.Text, "0000000000000000", true);
            }
            catch (Exception ex)
            {
                _tbDbDecryptContent.Text = ex.ToString();
            }
        }
        private async void btnSensitiveEncypt_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Same SDK call the analysis window uses to encrypt user and account IDs before
                // sending them to the page.
                _tbSensitiveEncryptContent.Text = await Jalsavan.Sdk.AccountSdkHelper.EncryptParameter(_tbSensitiveContent.Text);
            }
            catch (Exception ex)
            {
                _tbSensitiveEncryptContent.Text = ex.ToString();
            }
        }
        #region IDisposable Support
        /// <summary>
        /// Ensures the analyzer is released at most once.
        /// </summary>
        private bool disposedValue = false; // 要检测冗余调用

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                // Only the explicit Dispose path releases the analyzer; the flag is set either
                // way.
                if (disposing)
                {
                    (settleHandler as IDisposable)?.Dispose();
                }
                disposedValue = true;
            }
        }

        // 添加此代码以正确实现可处置模式。
        public void Dispose()
        {
            // 请勿更改此代码。将清理代码放入以上 Dispose(bool disposing) 中。
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
