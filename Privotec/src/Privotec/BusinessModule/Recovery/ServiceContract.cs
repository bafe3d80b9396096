/*
 * Stores a DataContract as JSON in a file under the application's base directory, encrypted with
 * Windows DPAPI for the current user, and reads it back. A bad value is never written, and a
 * missing file reads back as DataContract.BadValue.
 */
using Privotec.Sdk;
using Privotec.Util;
using System;
using System.Security.Cryptography;
using System.Text;

namespace Privotec.BusinessModule.Recovery
{
    public class ServiceContract : Singleton<ServiceContract>
    {
        public void EncodeToFile(DataContract data)
        {
            if (data.IsBad)
            {
                return;
            }

            var ser = JsonParser.Instanse.Serialize(data);
            // CurrentUser scope means only the same Windows user can unprotect the file later.
            var bytes = ProtectedData.Protect(Encoding.UTF8.GetBytes(ser), null, DataProtectionScope.CurrentUser);

            // FileMode.Create overwrites any earlier file.
            using (var stream = new System.IO.FileStream(AppDomain.CurrentDomain.BaseDirectory + Contract.FileName, System.IO.FileMode.Create, System.IO.FileAccess.Write))
            {
                stream.Write(bytes, 0, bytes.Length);
            }
        }

        public DataContract DecodeFromFile()
        {
            if (!System.IO.File.Exists(AppDomain.CurrentDomain.BaseDirectory + Contract.FileName))
            {
                return DataContract.BadValue;
            }

            // FileShare.None blocks other opens while the file is being read.
            System.IO.FileStream fileStream = new System.IO.FileStream(AppDomain.CurrentDomain.BaseDirectory + Contract.FileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.None);
            System.IO.MemoryStream buffer = new System.IO.MemoryStream();
            fileStream.CopyTo(buffer);
            var content = buffer.ToArray();
            buffer.Dispose();
            fileStream.Dispose();

            try
            {
                // If unprotecting throws CryptographicException, the bytes are parsed as they are,
                // as plain UTF-8 JSON.
                content = ProtectedData.Unprotect(content, null, DataProtectionScope.CurrentUser);
            }
            catch (CryptographicException)
            {
                // 兼容旧版本写入的未加密内容
            }

            System.IO.StreamReader sr = new System.IO.StreamReader(new System.IO.MemoryStream(content), Encoding.UTF8);
            var target = sr.ReadToEnd();

            var data = JsonParser.Instanse.DeserializeToStr<DataContract>(target);

            sr.Dispose();
            return data;
        }
    }
}
