/*
 * Handles a pushed log-collection task. LogHandleAsync reads the task from JSON, makes a random
 * numeric password, RSA-encrypts it with the key the task supplies, sends a reply GET and then
 * uploads. CompressFile builds a password-protected zip in the temp log folder, switching the
 * process current directory so files can be added by bare name. CheckZipStatus turns the result
 * into a status text that decides whether a file is attached and is also posted as the msg field.
 * The local archive is deleted after a completed post.
 */
using Privotec.MqApi;
using Ionic.Zip;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace Privotec.WelnoLio
{
    public static class LogNotification
    {
        /// <summary>
        /// Path.GetTempPath ends with a separator, so plain concatenation gives a valid path, one
        /// subfolder per HappVersion; it is fixed once, at type initialization.
        /// </summary>
        private static string _logFilePath = Path.GetTempPath() + @"Privotec\PrivotecFuturePro\" + HappData.HappVersion;

        public static string FutureLogFileName = "同花顺期货通";
        public static string HelperLogFileName = "期货通Helper";

        private static string _ksTradePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "KingStarLog");
        private static string _ksTradeLogName = "KSTradeAPI";

        /// <summary>
        /// Expects pushEntryId, url and a taskInfo object with rsaExp, rsaMod, uploadUrl and a
        /// targetFile array. A missing key throws inside the try and is logged; like success, it
        /// yields true, so the return value does not show the outcome.
        /// </summary>
        public static async Task<bool> LogHandleAsync(JToken jToken, string userId)
        {
            try
            {
                byte[] randomBytes = new byte[4];
                using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider())
                {
                    rng.GetBytes(randomBytes);
                }
                // Masking with int.MaxValue clears the sign bit, so the password is the decimal
                // text of 0 to 2147483647; for example, bytes reading as -5 (0xFFFFFFFB) give
                // "2147483643".
                string password = (BitConverter.ToInt32(randomBytes, 0) & int.MaxValue).ToString();

                LogNotificationModel model = new LogNotificationModel();
                model.PushEntryId = jToken["pushEntryId"].ToString();
                model.Url = jToken["url"].ToString();
                model.RsaExp = jToken["taskInfo"]["rsaExp"].ToString();
                model.RsaMod = jToken["taskInfo"]["rsaMod"].ToString();
                model.UploadUrl = jToken["taskInfo"]["uploadUrl"].ToString();

                // FilePath is set only when targetFile has exactly one entry; otherwise it stays
                // null and CompressFile packs the temp log folder.
                var targetFileArray = jToken["taskInfo"]["targetFile"];
                if (targetFileArray.Count() == 1)
                {
                    model.FilePath = targetFileArray.First["filePath"].ToString();
                }

                // Only the encrypted form goes to the server; the plain password stays local as
                // the zip password.
                model.Password = EncryptPassword(model, password);

                // If the reply GET throws, the catch ends the method and no upload is attempted.
                await ReplyNotifyAsync(model);

                await UploadLogsAsync(model, password, userId);
            }
            catch (Exception ex)
            {
                Logger.LogError("LogNotification Error" + ex.Message);
                return true;
            }
            
            return true;
        }

        private static async Task ReplyNotifyAsync(LogNotificationModel model)
        {
            var url = model.Url + "?pushEntryId=" + model.PushEntryId;
            await HttpHelper.HttpGetStringAsync(url, 10000);

        }

        private static async Task UploadLogsAsync(LogNotificationModel model, string password, string userId)
        {
            // The name gets a random five-digit suffix; for example, user "42" may give
            // LogFile_42_12345.zip inside _logFilePath.
            string filePathName = _logFilePath + "\\LogFile_" + userId + string.Format("_{0}.zip", new Random().Next(10000, 99999));  //压缩文件

            using (HttpClientHandler myHttpClientHandler = new HttpClientHandler())//创建一个http
            {
                myHttpClientHandler.UseCookies = false;

                using (HttpClient client = new HttpClient(myHttpClientHandler))//创建一个http客户端
                {
                    string boundary = "---Boundary" + DateTime.Now.Ticks.ToString("x");
                    using (MultipartFormDataContent content = new MultipartFormDataContent(boundary))
                    {
                        // The default Content-Type is replaced by a hand-built one that writes the
                        // boundary as a bare, unquoted parameter.
                        content.Headers.Remove("Content-Type");
                        content.Headers.TryAddWithoutValidation("Content-Type", "multipart/form-data;boundary=" + boundary);
                        content.Headers.TryAddWithoutValidation("Cookie", "secretKey=" + model.Password);

                        CompressFile(model, password, filePathName);

                        // The branches below compare this text exactly, so they must match the
                        // literals returned by CheckZipStatus.
                        string result = CheckZipStatus(filePathName);

                        // No archive exists, so only pushEntryId and the failure text are posted,
                        // and no file is opened.
                        if(result == "Fail:Compress File Fail!")
                        {
                            content.Add(new StringContent(model.PushEntryId), "pushEntryId");
                            content.Add(new StringContent(result), "msg");

                            await client.PostAsync(model.UploadUrl, content);
                            return;
                        }

                        // In the over-30 MB case the file is opened but not attached, so the form
                        // carries only pushEntryId and the size message, and the archive is still
                        // deleted afterwards.
                        FileStream fStream = System.IO.File.Open(filePathName, System.IO.FileMode.Open, System.IO.FileAccess.Read);

                        if (result == "Success!")
                        {
                            // The field name contains literal quotes, and the file name reported
                            // to the server draws its own random suffix rather than reusing the
                            // local one.
                            content.Add(new StreamContent(fStream, (int)fStream.Length), "\"file\"", "LogFile_" + userId + string.Format("_{0}.zip", new Random().Next(10000, 99999)));
                        }
                        
                        content.Add(new StringContent(model.PushEntryId), "pushEntryId");
                        content.Add(new StringContent(result), "msg");

                        HttpResponseMessage response = await client.PostAsync(model.UploadUrl, content);

                        string read = await response.Content.ReadAsStringAsync();

                        // The handle is closed before File.Delete so the open stream does not
                        // block the delete.
                        fStream.Close();

                        if (System.IO.File.Exists(filePathName))
                        {
                            System.IO.File.Delete(filePathName);
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Returns false for a missing file or one larger than 50 MB (52,428,800 bytes).
        /// </summary>
        private static bool AllowFileUpload(string filePathName)
        {
            if (!File.Exists(filePathName))
            {
                return false;
            }

            FileInfo fileInfo = new FileInfo(filePathName);

            if (fileInfo.Length > 50 * 1024 * 1024)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// A file of exactly 31,457,280 bytes (30 MB) still counts as success; only larger ones
        /// fail.
        /// </summary>
        private static string CheckZipStatus(string filePathName)
        {
            if (!File.Exists(filePathName))
            {
                return "Fail:Compress File Fail!";
            }

            FileInfo fileInfo = new FileInfo(filePathName);

            if (fileInfo.Length > 30 * 1024 * 1024)
            {
                return "Fail:Compress File Larger Than 30MB!";
            }

            return "Success!";
        }

        /// <summary>
        /// An archive already present under this name is reused as it is, not rebuilt.
        /// </summary>
        private static void CompressFile(LogNotificationModel model, string password, string filePathName)
        {
            if (File.Exists(filePathName))
            {
                return;
            }

            try
            {
                using (ZipFile zipEntries = new ZipFile(filePathName, Encoding.Default))
                {
                    // DotNetZip encrypts the entries added after Password is set with that
                    // password.
                    zipEntries.Password = password;

                    string currentDirectory = System.IO.Directory.GetCurrentDirectory();

                    // Entries are added by bare file name, which resolves against the current
                    // directory, so it points at _logFilePath until both add paths finish; the
                    // setting is process-wide.
                    Directory.SetCurrentDirectory(_logFilePath);

                    // A FilePath containing the KSTradeAPI text selects the second source folder;
                    // any other value, including null, packs the temp log folder.
                    if (!string.IsNullOrEmpty(model.FilePath) && model.FilePath.Contains("KSTradeAPI"))
                    {
                        AddKingStarlog(zipEntries);
                    }
                    else
                    {
                        AddFutureLog(zipEntries);
                    }

                    Directory.SetCurrentDirectory(currentDirectory);

                    // Nothing reaches disk until Save; if a file with this name appeared
                    // meanwhile, the built entries are not written.
                    if (!File.Exists(filePathName))
                    {
                        zipEntries.Save();
                    }

                }

                // Removes the copies AddKingStarlog placed in the temp folder.
                DelTempFile();

            }
            catch(Exception ex)
            {
                // An archive that was never saved is then reported by CheckZipStatus as a
                // compression failure.
                Logger.LogFatal("压缩日志失败：" + ex.ToString());
            }
        }

        /// <summary>
        /// Every file in the temp folder is added, but names containing FutureLogFileName or
        /// HelperLogFileName are limited to three per group; a name matching both counts only in
        /// the first group.
        /// </summary>
        private static void AddFutureLog(ZipFile zipEntries)
        {
            DirectoryInfo info = new DirectoryInfo(_logFilePath);

            List<string> LogFiles = new List<string>();
            List<string> HelperFiles = new List<string>();

            foreach (FileInfo fInfo in info.GetFiles())
            {
                if (fInfo.Name.Contains(FutureLogFileName))
                {
                    LogFiles.Add(fInfo.Name);
                }
                else if (fInfo.Name.Contains(HelperLogFileName))
                {
                    HelperFiles.Add(fInfo.Name);
                }
                else
                {
                    zipEntries.AddFile(fInfo.Name);
                }
            }

            LogFiles = GetLastThreeFiles(LogFiles);
            HelperFiles = GetLastThreeFiles(HelperFiles);

            zipEntries.AddFiles(LogFiles);
            zipEntries.AddFiles(HelperFiles);
        }

        /// <summary>
        /// Up to three matching files are copied into _logFilePath, overwriting earlier copies, so
        /// their bare names resolve against the current directory set by CompressFile.
        /// </summary>
        private static void AddKingStarlog(ZipFile zipEntries)
        {
            DirectoryInfo info = new DirectoryInfo(_ksTradePath);

            List<string> Files = new List<string>();

            foreach (FileInfo fInfo in info.GetFiles())
            {
                if (fInfo.Name.Contains(_ksTradeLogName))
                {
                    Files.Add(fInfo.Name);
                }
            }


            Files = GetLastThreeFiles(Files);

            //KStrade路径较长
            foreach (string fileName in Files)
            {
                string ksFilePath = Path.Combine(_ksTradePath, fileName);

                string desFilePath = Path.Combine(_logFilePath, fileName);

                File.Copy(ksFilePath, desFilePath, true);
            }

            zipEntries.AddFiles(Files);
        }

        private static void DelTempFile()
        {
            DirectoryInfo info = new DirectoryInfo(_logFilePath);

            List<string> HelperFiles = new List<string>();

            foreach (FileInfo fInfo in info.GetFiles())
            {
                if (fInfo.Name.Contains(_ksTradeLogName))
                {
                    File.Delete(Path.Combine(_logFilePath, fInfo.Name));
                }
            }
        }

        /// <summary>
        /// Lists of three or fewer come back unchanged and unsorted; longer ones are sorted
        /// descending by default string comparison and cut to three, so a1, a4, a2, a3 gives a4,
        /// a3, a2.
        /// </summary>
        private static List<string> GetLastThreeFiles(List<string> files)
        {
            if (files.Count < 4)
            {
                return files;
            }

            files = files.OrderByDescending(x => x).ToList();

            return new List<string> { files[0], files[1], files[2] };
        }

        /// <summary>
        /// Encrypts the UTF-8 password with PKCS#1 v1.5 padding (the false argument) under the key
        /// built from the hex exponent and modulus, and returns Base64.
        /// </summary>
        private static string EncryptPassword(LogNotificationModel model, string password)
        {
            RSAParameters rSAParameter = new RSAParameters
            {
                Exponent = FromHex(model.RsaExp),
                Modulus = FromHex(model.RsaMod)
            };
            RSACryptoServiceProvider rSACryptoServiceProvider = new RSACryptoServiceProvider();
            rSACryptoServiceProvider.ImportParameters(rSAParameter);
            return Convert.ToBase64String(rSACryptoServiceProvider.Encrypt(Encoding.UTF8.GetBytes(password), false));

        }

        /// <summary>
        /// Null or empty input yields null. Odd-length input gets a leading zero, so "10001"
        /// becomes "010001" and then bytes 01 00 01. A non-hex pair makes Convert.ToByte throw.
        /// </summary>
        private static byte[] FromHex(string hex)
        {
            if (string.IsNullOrEmpty(hex))
            {
                return null;
            }

            if (hex.Length % 2 != 0)
            {
                hex = hex.Insert(0, "0");
            }

            List<byte> bytearray = new List<byte>();

            for (int i = 0; i < hex.Length; i += 2)
            {
                bytearray.Add(Convert.ToByte(hex.Substring(i, 2), 16));
            }

            return bytearray.ToArray();
        }

    }

    public class LogNotificationModel
    {
        public string PushEntryId { get; set; }

        public string Url { get; set; }

        public string RsaExp { get; set; }

        public string RsaMod { get; set; }

        public string UploadUrl { get; set; }

        public string FilePath { get; set; }

        public string Password { get; set; }
    }
}
