/*
 * Converts between CloudFile and the protobuf EntityFile used by cloud storage, and parses a
 * stored watchlist file into a typed list. Normal files carry GBK text in FileContent, while
 * drawline files carry raw bytes in FileByteContent wrapped in GarviTiaBase64 text. The converters
 * log and return null or an empty list instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Runtime.InteropServices.ComTypes;
using System.Text;
using System.Text.Json;
using Privotec.Api.Web.JalsavanCloud;
using Privotec.Core;
using Privotec.Core.Protocols;
using Privotec.UI;
using Privotec.Util;
using Google.Protobuf;
using JsonParser = Privotec.Util.JsonParser;
using Jalsavan.Sdk;
using Binding = System.Windows.Data.Binding;

namespace Jalsavan.Sdk
{
    /// <summary>
    /// Holds one file by name; FileContent is filled for Normal storage and FileByteContent for
    /// Drawline storage.
    /// </summary>
    public class CloudFile
    {
        public string FileName { get; set; }
        
        public string FileContent { get; set; }

        public byte[] FileByteContent { get; set; }
    }

    public class CloudStorageUtil
    {
        public enum StorageType
        {
            Normal,//普通用途
            Drawline//画线管理
        }

        public static CloudFile GetDrawlineDownloadFile(EntityFile file)
        {
            try
            {
                // Drawline files are stored as GBK text holding GarviTiaBase64 of the raw bytes,
                // so decoding is the exact reverse of GetDralineUploadFile.
                var fileContent = PrivotecHelper.GbkEncoding.GetString(file.Value.ToByteArray());
                var fileName = PrivotecHelper.GbkEncoding.GetString(file.Id.ToByteArray());
                var fileBytes = GarvitiaCloud.GarviTiaBase64Decode(fileContent);
                return new CloudFile
                {
                    FileName = fileName,
                    FileByteContent = fileBytes
                };
            }
            catch (Exception e)
            {
                LogHelper.Quote.LogError("解析云端返回画线管理文件出错，错误： " + e);
                return null;
            }
        }

        /// <summary>
        /// Encodes the name as GBK for Id, and the bytes as GarviTiaBase64 text stored as GBK for
        /// Value. Any exception is logged and null is returned, which GetUploadRequest skips.
        /// </summary>
        public static EntityFile GetDralineUploadFile(CloudFile cloudFile)
        {
            try
            {
                var file = new EntityFile();
                file.Id = ByteString.CopyFrom(cloudFile.FileName, PrivotecHelper.GbkEncoding);
                var fileContent = GarvitiaCloud.GarviTiaBase64Encode(cloudFile.FileByteContent);
                ByteString byteString = ByteString.CopyFrom(fileContent, PrivotecHelper.GbkEncoding);
                file.Value = byteString;
                return file;
            }
            catch (Exception e)
            {
                LogHelper.Quote.LogError("画线文件上传到云端转码出错，错误： " + e);
                return null;
            }
        }

        /// <summary>
        /// 根据自选股的文件获得自选列表
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        public static List<T> GetSecurityList<T>(EntityFile file)
        {
            try
            {
                var fileContent = PrivotecHelper.GbkEncoding.GetString(file.Value.ToByteArray());
                var fileName = PrivotecHelper.GbkEncoding.GetString(file.Id.ToByteArray());
                var fileVerison = file.Version;

                // The Value holds GarviTiaBase64 text of UTF-8 JSON, so it is unwrapped in two
                // steps.
                var fileBytes = GarvitiaCloud.GarviTiaBase64Decode(fileContent);
                var fileValue = Encoding.UTF8.GetString(fileBytes);
                // Anything after the last ']' is cut off. If there is no ']', LastIndexOf gives
                // -1, the string becomes empty, IsValidJson rejects it and an empty list is
                // returned.
                var endIdx = fileValue.LastIndexOf(']');
                fileValue = fileValue.Substring(0, endIdx + 1);
                fileValue = fileValue.Trim();
                if (IsValidJson(fileValue))
                {
                    // An empty array is still valid and is deserialized, but it is logged with the
                    // raw text and version for tracing.
                    if (fileValue == "[]")
                    {
                        APMBussinessLog.CollectFuturesSelfCodeLog
                            ($"[FuturesSelfStock]: 云端返回的自选为空。Base64 {fileContent}, version {fileVerison}");
                    }

                    return JsonParser.Instanse.DeserializeToStr<List<T>>(fileValue);//json转成对象List
                }
                else
                {
                    APMBussinessLog.CollectFuturesSelfCodeLog($"[FuturesSelfStock]: 非法的Json{fileValue}，返回空的 List<>");
                    
                }
            }
            catch (Exception e)
            {
                APMBussinessLog.CollectFuturesSelfCodeLog($"[FuturesSelfStock]: 自选股云存储返回的文件JSON转换失败，返回空的 List<>。 {e}");
            }

            // Reached after invalid JSON or any exception, so callers get an empty list rather
            // than an exception.
            return new List<T>();
        }
        
        public static bool IsValidJson(string str)
        {
            str = str.Trim();
            // A cheap bracket check runs first. For example, "[1,2" is rejected here without
            // parsing, while "[1,2]" goes on to JsonNode.Parse, whose exceptions mean invalid
            // input.
            if ((str.StartsWith("{") && str.EndsWith("}")) || (str.StartsWith("[") && str.EndsWith("]")))
            {
                try
                {
                    System.Text.Json.Nodes.JsonNode.Parse(str);
                    return true;
                }
                catch (Exception e)
                {
                    LogHelper.Quote.LogError("IsValidJson Exception " + e);
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

    }
}
