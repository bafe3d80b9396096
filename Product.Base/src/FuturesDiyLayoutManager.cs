/*
 * Reads, writes and deletes layout JSON files through one shared instance. GetInstance creates
 * that instance with double-checked locking. On that first call only, it fixes the user layout
 * folder from the current token's account, and WriteJson, ReadJson and DeleteLayoutFile all work
 * inside that folder. ReadSystemLayoutJson instead reads templates shipped under the res folder of
 * the install directory. Read and write errors are logged and swallowed, so callers see an empty
 * string or no change.
 */
using System.IO;
using System;
using Privotec.Util;
using Jalsavan.Sdk;

namespace Product.Base
{
    public class FuturesDiyLayoutManager
    {
        private static FuturesDiyLayoutManager instance;
        private string filePath = string.Empty;
        private static readonly object lockObject = new object();
        private static string directory = string.Empty;

        public FuturesDiyLayoutManager()
        {
        }

        public static FuturesDiyLayoutManager GetInstance()
        {
            if (instance == null)
            {
                lock (lockObject)
                {
                    if (instance == null)
                    {
                        instance = new FuturesDiyLayoutManager();

                        string account = NewProtocol.CurrentToken.Info.Account;
                        directory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, $"users\\{account}" + @"\FuturesDiy\DiyLayout");
                    }
                }

            }
            return instance;
        }

        //写入布局文件
        public void WriteJson(string text, string fileName)
        {
            try
            {
                if (!Directory.Exists(directory))
                    Directory.CreateDirectory(directory);

                // filePath is instance state that every read and write overwrites, so it only
                // reflects the most recent call.
                filePath = Path.Combine(directory, fileName + ".json");

                // FileMode.Create truncates an existing file, so saving under an existing name
                // replaces the old layout completely.
                FileStream fs = new FileStream(filePath, FileMode.Create, FileAccess.Write);
                StreamWriter sw = new StreamWriter(fs);
                sw.WriteLine(text);
                sw.Close();
                fs.Close();
            }
            catch (Exception ex)
            {
                Privotec.Util.APMLogger.AddQuoteExceptionAndLocal(ex, "FuturesDiyLayoutManager.WriteJson", "");
            }
        }

        //读取 user创建的 布局文件
        public string ReadJson(string fileName)
        {
            string result = string.Empty;
            try
            {
                // Reading also creates the user folder if it is missing. A missing file then
                // returns an empty string, the same result as a caught error.
                if (!Directory.Exists(directory))
                    Directory.CreateDirectory(directory);

                filePath = Path.Combine(directory, fileName + ".json");
                if (!File.Exists(filePath))
                {
                    return result;
                }
                FileStream readfile = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                StreamReader sr = new StreamReader(readfile);
                result = sr.ReadToEnd();
                sr.Close();
                readfile.Close();
            }
            catch (Exception ex)
            {
                Privotec.Util.APMLogger.AddQuoteExceptionAndLocal(ex, "FuturesDiyLayoutManager.ReadJson", "");
            }
            return result;
        }
        //读取 系统布局文件
        public string ReadSystemLayoutJson(string fileName)
        {
            string result = string.Empty;
            try
            {
                // This folder is never created here; if it or the file is absent, the method
                // returns an empty string.
                string layoutDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"res\FutureDiy" + @"\SystemTemplate\LayOut");
                if (!Directory.Exists(layoutDir))
                    return result;

                string layoutFilePath = Path.Combine(layoutDir, fileName + ".json");
                if (!File.Exists(layoutFilePath))
                    return result;

                FileStream readfile = new FileStream(layoutFilePath, FileMode.Open, FileAccess.Read);
                StreamReader sr = new StreamReader(readfile);
                result = sr.ReadToEnd();
                sr.Close();
                readfile.Close();
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError(ex.ToString());
            }

            return result;
        }
        public void DeleteLayoutFile(string fileName)
        {
            // Unlike the read and write methods, this one has no try block, so an IO error while
            // deleting reaches the caller.
            if (File.Exists(Path.Combine(directory, fileName + ".json")))
            {
                File.Delete(Path.Combine(directory, fileName + ".json"));
            }
        }
    }
}
