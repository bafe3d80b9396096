/*
 * Describes one cloud sync job for FileCloudStorage: the local version, the storage path and type,
 * the files to upload, and the callback that receives the outcome.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text.Json;
using System.Timers;
using Google.Protobuf;
using Privotec.Api.Web.JalsavanCloud;
using Privotec.Core;
using Privotec.Core.Protocols;
using Privotec.Util;

namespace Jalsavan.Sdk
{
    public class CloudFileTask
    {
        public int Version { get; set; }

        //如果不是上传文件，上面调用这个处理函数返回结果
        public delegate void CloudFileDataHandler(List<CloudFile> files, bool isConflict, bool isUpload, int version, string taskStorePath);

        /// <summary>
        /// FileCloudStorage invokes this with the resulting files and version, then sets it to null
        /// so the same task is not reported twice.
        /// </summary>
        public CloudFileDataHandler ResultHandler;

        public List<CloudFile> CloudFiles { get; set; } = new List<CloudFile>();

        public string StorePath { get; set; }

        //是否是需要上传的文件，如果是上传文件，本地版本>=云端版本才可以上传，否则需要先下载文件。
        //如果是下载文件，云端版本>本地版本才可以上传
        public bool IsUpload { get; set; } = true;

        public CloudStorageUtil.StorageType StorageType { get; set; }//预留代码，为了满足以后还会有其他文件云存储使用类型。

        //上传文件时，本地文件产生冲突了。网络文件是正确的
        public bool IsCloudConflict { get; set; }

        public CloudFileTask(int version, CloudStorageUtil.StorageType storageType = CloudStorageUtil.StorageType.Normal)
        {
            Version = version;
            StorageType = storageType;
        }

    }
}
