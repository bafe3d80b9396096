/*
 * Handles a pushed request to collect local log files and upload them. LogHandleAsync reads the
 * push JSON into a LogNotificationModel and makes a random numeric password. It RSA-encrypts that
 * password with the pushed exponent and modulus, acknowledges the push with a GET, then zips the
 * logs under the plain password. The zip is posted as multipart form data, with the encrypted
 * password in a Cookie header. The pushed file path decides which logs go in: KSTradeAPI logs are
 * copied into the temp log folder, zipped and then deleted. Otherwise the temp folder's own logs
 * are used. CompressFile changes the process-wide current directory while adding entries, so bare
 * file names resolve against the log folder.
 */
using Ionic.Zip;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace Privotec.WelnoLio
{
    public static class LogNotification
    {
        /// <summary>
        /// Temp folder per app version, joined with backslashes, which is where both zipping and
        /// the zip file itself happen.
        /// </summary>
        private static string _logFilePath = Path.GetTempPath() + $"Privotec\\PrivotecFuturePro\\{HappData.HappVersion}";
        public static string FutureLogFileName = "同花顺期货通";
        public static string HelperLogFileName = "期货通Helper";

        //金仕达日志相关
        private static string _ksTradePath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "KingStarLog");
        private static string _ksTradeLogName = "KSTradeAPI";

        /// <summary>
        /// Any failure in parsing, encryption, the acknowledgement or the upload is logged and
        /// swallowed, so the result is true in every case. A missing JSON key surfaces as an
        /// exception here, not as a false result.
        /// </summary>
        public static async Task<bool> LogHandleAsync(JsonObject jObject, string userId)
        {
            try
            {
                // 生成加密用的pwd
                string pwd = RandomNumberGenerator.GetInt32(int.MaxValue).ToString();
                LogNotificationModel model = new LogNotificationModel();
                model.PushEntryId = jObject["pushEntryId"].ToString();
                model.Url = jObject["url"].ToString();
                model.RsaExp = jObject["taskInfo"]["rsaExp"].ToString();
                model.RsaMod = jObject["taskInfo"]["rsaMod"].ToString();
                model.UploadUrl = jObject["taskInfo"]["uploadUrl"].ToString();
                var files = jObject["taskInfo"]?["targetFile"];
                //默认参数只有1组filepath
                if (files.AsArray().Count == 1)
                {
                    // FilePath is set only when exactly one target is given. With none or several
                    // it stays null, and CompressFile then falls back to the general log set.
                    model.FilePath = files.AsArray().FirstOrDefault()["filePath"].ToString();
                }
                // Password holds the Base64 ciphertext, while the plain pwd goes separately to the
                // upload.
                model.Password = EncryptPassword(model, pwd);
                // The acknowledgement is awaited before zipping starts.
                await ReplyNotifyAsync(model);
                await UploadLogsAsync(model, pwd, userId);
            }
            catch (Exception ex)
            {
                Logger.LogError("LogNotification Error" + ex.Message);
            }

            return true;
        }

        private static async Task ReplyNotifyAsync(LogNotificationModel model)
        {
            // Appends pushEntryId as a query parameter; the response string is not used.
            string url = model.Url + "?pushEntryId=" + model.PushEntryId;
            string res = await HttpHelper.HttpGetStringAsync(url, 10000, null, null, null);
        }

        /// <summary>
        /// Builds the zip, then posts pushEntryId and a status message, attaching the zip only when
        /// CheckZipStatus reports success. The local zip is deleted after the post.
        /// </summary>
        private static async Task UploadLogsAsync(LogNotificationModel model, string password, string userId)
        {
            //压缩文件
            string filePathName = _logFilePath + @"\LogFile_" + userId + $"_{new System.Random().Next(10000, 99999)}.zip";
            // Derives the boundary from the current tick count in hex, so each request gets a
            // different one.
            string boundary = "---Boundary" + DateTime.Now.Ticks.ToString("x");
            // Turning off cookie handling stops the handler's cookie container from managing
            // cookies, leaving the manually added Cookie header as the only source.
            HttpClientHandler httpClientHandler = new HttpClientHandler()
            {
                UseCookies = false
            };
            using HttpClient httpClient = new HttpClient(httpClientHandler);
            using MultipartFormDataContent multipartFormDataContent = new MultipartFormDataContent(boundary);
            // Swaps the default content type for one built by hand, so the header carries the
            // boundary in exactly this form.
            multipartFormDataContent.Headers.Remove("Content-Type");
            //只能设置两个 不设置也会赋默认
            multipartFormDataContent.Headers.TryAddWithoutValidation("Content-Type", "multipart/form-data;boundary=" + boundary);
            multipartFormDataContent.Headers.TryAddWithoutValidation("Cookie", "secretKey=" + model.Password);
            CompressFile(model, password, filePathName);
            string msg = CheckZipStatus(filePathName);
            // If no zip file exists, only the id and failure message are posted and the method
            // returns without opening a file.
            if ("Fail:Compress File Fail!" == msg)
            {
                multipartFormDataContent.Add(new StringContent(model.PushEntryId), "pushEntryId");
                multipartFormDataContent.Add(new StringContent(msg), "msg");
                HttpResponseMessage httpResponseMessage = await httpClient.PostAsync(model.UploadUrl, multipartFormDataContent);
                return;
            }
            // The file is opened for any existing zip, including one over the size limit. It is
            // attached only on "Success!", so an oversized zip sends just the message.
            FileStream fStream = File.Open(filePathName, FileMode.Open, FileAccess.Read);
            if (msg == "Success!")
            {
                // The attachment name gets a fresh random suffix, so it can differ from the local
                // file name.
                multipartFormDataContent.Add(new StreamContent(fStream, Convert.ToInt32(fStream.Length)), "\"file\"", $"LogFile_{userId}_{new System.Random().Next(10000, 99999)}.zip");
            }
            multipartFormDataContent.Add(new StringContent(model.PushEntryId), "pushEntryId");
            multipartFormDataContent.Add(new StringContent(msg), "msg");
            HttpResponseMessage responseMessage = await httpClient.PostAsync(model.UploadUrl, multipartFormDataContent);
            string content = await responseMessage.Content.ReadAsStringAsync();
            // The stream is closed before the delete because an open handle would block
            // File.Delete on Windows.
            fStream.Close();
            if (File.Exists(filePathName))
            {
                File.Delete(filePathName);
            }
        }

        /// <summary>
        /// Returns false for a missing file or one larger than 50 MiB (52,428,800 bytes), and true
        /// otherwise.
        /// </summary>
        private static bool AllowFileUpload(string filePathName)
        {
            if (!File.Exists(filePathName))
                return false;

            FileInfo file = new FileInfo(filePathName);
            long length = file.Length;

            if (length > 50 * 1024 * 1024)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Produces one of three exact strings that UploadLogsAsync compares literally. The limit
        /// is 30 MiB, i.e. 31,457,280 bytes: a zip of 31,457,281 bytes is reported as too large.
        /// </summary>
        private static string CheckZipStatus(string filePathName)
        {
            if (!File.Exists(filePathName))
                return "Fail:Compress File Fail!";

            FileInfo file = new FileInfo(filePathName);
            long length = file.Length;

            if (length > 30 * 1024 * 1024)
            {
                return "Fail:Compress File Larger Than 30MB!";
            }

            return "Success!";
        }

        /// <summary>
        /// Never overwrites an existing zip, and returns at once if the file is there. Errors are
        /// logged and swallowed; the missing file is then reported by CheckZipStatus.
        /// </summary>
        private static void CompressFile(LogNotificationModel model, string password, string filePathName)
        {
            if (File.Exists(filePathName))
                return;
            try
            {
                // 压缩为zip
                using (ZipFile zip = new ZipFile(filePathName, Encoding.Default))
                {
                    // 设置密码，密码为随机数
                    zip.Password = password;
                    string currentDir = Directory.GetCurrentDirectory();
                    // AddFile and AddFiles receive bare file names, which resolve against this
                    // directory; the previous directory is restored after the entries are added.
                    System.IO.Directory.SetCurrentDirectory(_logFilePath);
                    //查看是否期货通Helper的日志下载
                    // 设置压缩文件路径
                    if (!string.IsNullOrEmpty(model.FilePath) && model.FilePath.Contains(_ksTradeLogName))
                    {
                        AddKingStarlog(zip);
                    }
                    else
                    {
                        AddFutureLog(zip);
                    }
                    System.IO.Directory.SetCurrentDirectory(currentDir);
                    if (!File.Exists(filePathName))
                        zip.Save();
                }
                // Removes the KSTradeAPI copies that AddKingStarlog placed in the temp folder,
                // once the zip has been saved.
                DelTempFile();
            }
            catch (Exception ex)
            {
                Logger.LogFatal("压缩日志失败：" + ex.ToString());
            }
        }

        /// <summary>
        /// Files matching neither name are added as they are. Each of the two named groups is cut
        /// to at most three names before being added.
        /// </summary>
        private static void AddFutureLog(ZipFile zipEntries)
        {
            DirectoryInfo dir = new DirectoryInfo(_logFilePath);
            //默认包含两个日志文件
            List<string> futureLogFiles = new List<string>();
            List<string> helperLogFiles = new List<string>();

            foreach (FileInfo file in dir.GetFiles())
            {
                if (file.Name.Contains(FutureLogFileName))
                {
                    futureLogFiles.Add(file.Name);
                }
                else if (file.Name.Contains(HelperLogFileName))
                {
                    helperLogFiles.Add(file.Name);
                }
                else
                {
                    // A bare name, valid only because CompressFile has switched the current
                    // directory to the log folder.
                    zipEntries.AddFile(file.Name);
                }
            }

            futureLogFiles = GetLastThreeFiles(futureLogFiles);
            helperLogFiles = GetLastThreeFiles(helperLogFiles);
            zipEntries.AddFiles(futureLogFiles);
            zipEntries.AddFiles(helperLogFiles);
        }

        /// <summary>
        /// Picks the KSTradeAPI files from the KingStar folder under the app base and trims them to
        /// three. It copies them, overwriting, into the temp log folder so their bare names resolve
        /// there when zipping.
        /// </summary>
        private static void AddKingStarlog(ZipFile zipEntries)
        {
            DirectoryInfo dir = new DirectoryInfo(_ksTradePath);
            List<string> ksLogFiles = new List<string>();
            foreach (FileInfo file in dir.GetFiles())
            {
                if (file.Name.Contains(_ksTradeLogName))
                {
                    ksLogFiles.Add(file.Name);
                }
            }
            ksLogFiles = GetLastThreeFiles(ksLogFiles);

            //从金仕达目录COPY到当前目录用于压缩
            foreach (var item in ksLogFiles)
            {
                var ksFilePath = Path.Combine(_ksTradePath, item);
                string distFile = Path.Combine(_logFilePath, item);
                File.Copy(ksFilePath, distFile, true);
            }

            zipEntries.AddFiles(ksLogFiles);
        }

        /// <summary>
        /// 删除压缩用临时日志文件
        /// </summary>
        private static void DelTempFile()
        {
            // Deletes every file in the temp log folder whose name contains the KSTradeAPI name,
            // including copies left from earlier runs.
            DirectoryInfo dir = new DirectoryInfo(_logFilePath);
            List<string> logFiles1 = new List<string>();
            foreach (FileInfo file in dir.GetFiles())
            {
                if (file.Name.Contains(_ksTradeLogName))
                {
                    File.Delete(Path.Combine(_logFilePath, file.Name));
                }
            }
        }

        /// <summary>
        /// Lists of three or fewer are returned unchanged and in their original order. Longer lists
        /// are sorted by name in descending order and the top three kept. For example, a0101,
        /// a0102, a0103, a0104 yields a0104, a0103, a0102.
        /// </summary>
        private static List<string> GetLastThreeFiles(List<string> files)
        {
            if (files.Count < 4)
                return files;

            files = files.OrderByDescending(x => x).ToList();
            var lastThreeFiles = new List<string>
            {
                files[0],
                files[1],
                files[2]
            };
            return lastThreeFiles;
        }


        /// <summary>
        /// Builds an RSA public key from the pushed hex exponent and modulus, then encrypts the
        /// UTF-8 password. The false argument selects PKCS#1 v1.5 padding rather than OAEP, and the
        /// ciphertext is returned as Base64.
        /// </summary>
        private static string EncryptPassword(LogNotificationModel model, string password)
        {
            RSAParameters rsaAlgorithm = new RSAParameters()
            {
                Exponent = FromHex(model.RsaExp),
                Modulus = FromHex(model.RsaMod),
            };
            using RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();
            rsa.ImportParameters(rsaAlgorithm);
            byte[] encrptPwd = rsa.Encrypt(Encoding.UTF8.GetBytes(password), false);
            return Convert.ToBase64String(encrptPwd);
        }

        /// <summary>
        /// Returns null for a null or empty string. An odd length gets a leading zero, so "10001"
        /// becomes "010001" and then the bytes 01 00 01. A non-hex character makes Convert.ToByte
        /// throw.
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

            var hexAsBytes = new List<byte>();
            for (var index = 0; index < hex.Length; index += 2)
            {
                hexAsBytes.Add(Convert.ToByte(hex.Substring(index, 2), 16));
            }

            return hexAsBytes.ToArray();
        }
    }

    /// <summary>
    /// Values read from the push JSON, plus Password, which holds the encrypted Base64 form rather
    /// than the zip password.
    /// </summary>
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
