/*
 * Runs cloud uploads and downloads for CloudFileTask jobs in the background through one
 * process-wide instance. AddTask drops a job into a concurrent bag, and a timer fires DoTask,
 * which takes one job and awaits HandleTask. DoTask then reschedules itself at 200 ms after a job
 * or 2000 ms when idle. Downloads hand newer cloud data to the task's ResultHandler; uploads first
 * try a download so a newer cloud copy wins, then push the files and report the new version. The
 * immediate methods run the same paths without the queue.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Timers;
using Google.Protobuf;
using Privotec.Api.Web.JalsavanCloud;
using Privotec.Core;
using Privotec.Core.Protocols;
using Privotec.UI;
using Privotec.Util;


namespace Jalsavan.Sdk
{
    public class FileCloudStorage
    {
        /// <summary>
        /// Created lazily by GetInstance with double-checked locking on _lock.
        /// </summary>
        private static FileCloudStorage _fileCloudStorage = null;
        private static object _lock = new object();
        private System.Timers.Timer _timer;
        private bool _isStart;
        /// <summary>
        /// ConcurrentBag gives no ordering, so queued jobs are not guaranteed to run in the order
        /// they were added.
        /// </summary>
        private ConcurrentBag<CloudFileTask> _tasks = new ConcurrentBag<CloudFileTask>();

        private FileCloudStorage()
        {
            _timer = new System.Timers.Timer();
            _timer.Interval = 200;
            _timer.Elapsed += DoTask;
            // The constructor starts the timer, so the first GetInstance call begins polling.
            Start();
        }

        public static FileCloudStorage GetInstance()
        {
            if (_fileCloudStorage == null)
            {
                lock (_lock)
                {
                    if (_fileCloudStorage == null)
                    {
                        _fileCloudStorage = new FileCloudStorage();
                    }
                }
            }

            return _fileCloudStorage;
        }

        private async void DoTask(object obj, System.EventArgs e)
        {
            try
            {
                // The timer is stopped while a job runs so a slow network call cannot cause
                // overlapping ticks; it is restarted below only while _isStart is set.
                _timer.Stop();
                CloudFileTask task = null;
                if (_tasks.TryTake(out task))
                {
                    try
                    {
                        // Exceptions from a single job are swallowed so one failure does not stop
                        // the polling loop.
                        await HandleTask(task);
                    }
                    catch
                    {
                    }

                    _timer.Interval = 200;
                }
                else
                {
                    // No job was pending, so polling slows to 2000 ms.
                    _timer.Interval = 2000;
                }


                if (_isStart)
                {
                    _timer.Start();
                }
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "FileCloudStorage.DoTask", "");
            }
        }

        public void Start()
        {
            _isStart = true;

            if (_timer == null)
            {
                _timer = new System.Timers.Timer();
                _timer.Interval = 200;
                _timer.Elapsed += DoTask;
            }

            _timer.Start();
        }

        public void Stop()
        {
            if (_timer != null)
            {
                // Clearing _isStart keeps a tick that is already running from restarting the
                // timer; a later Start builds a new timer.
                _isStart = false;
                _timer.Dispose();
                _timer = null;
            }
        }

        private async Task HandleTask(CloudFileTask task)
        {
            if (task.IsUpload == false)
            {
                bool downloadResult = await DownloadFilesAsync(task);
                if (!downloadResult)
                {
                    // Together with the success path in DownloadFilesAsync, this gives a download
                    // job a callback whether or not newer data arrived, here with null files and
                    // the task's own version.
                    task.ResultHandler(null, false, false, task.Version, task.StorePath);
                    task.ResultHandler = null;
                }
            }
            else
            {
                await UploadFileAsync(task, false);
            }
        }

        /// <summary>
        /// Returns true only when the cloud answered OK with a version above both task.Version and
        /// zero, after the files were passed to ResultHandler. Every other outcome, including
        /// exceptions, returns false without calling it.
        /// </summary>
        private async Task<bool> DownloadFilesAsync(CloudFileTask task)
        {
            try
            {
                
                // Normal files go to the "privotec_customize" space as GBK. Drawline files use their
                // own space, UTF-8 and a base64-encoded path, and PushCloundData must use the same
                // mapping.
                var dataSpace = "";
                var storePath = task.StorePath;
                var encoding = AccountStorage.QueryEncoding.GBK;
                switch (task.StorageType)
                {
                    case CloudStorageUtil.StorageType.Normal:
                        dataSpace = "privotec_customize";
                        break;
                    case CloudStorageUtil.StorageType.Drawline:
                        dataSpace = "futuresDrawline";
                        encoding = AccountStorage.QueryEncoding.UFTF8;
                        storePath = GarvitiaCloud.GarviTiaBase64Encode(PrivotecHelper.GbkEncoding.GetBytes(task.StorePath));

                        break;
                    default:
                        dataSpace = "privotec_customize";
                        break;
                }


                // task.Version is sent as the local version, and only a strictly newer cloud
                // version is applied below.
                CloudRespondData repsondData =
                    await AccountStorage.PullCloundData(NewProtocol.CurrentToken.Info, dataSpace,
                        storePath, task.Version, encoding); //清算数据的文件，存储在自定义的空间
                if (repsondData.Code != HttpStatusCode.OK)
                {
                    //如果返回的Code不是OK，直接本地存储，否则会覆盖你当前的本地自选！
                    return false;
                }

                if (repsondData.Version > task.Version && repsondData.Version > 0)
                {
                    switch (task.StorageType)
                    {
                        case CloudStorageUtil.StorageType.Normal:
                            HandleLocalSyncFiles(task, repsondData.files, (int)repsondData.Version);
                            break;
                        case CloudStorageUtil.StorageType.Drawline:
                            //处理画线管理的缓存文件
                            HandleDrawlineSyncFiles(task, repsondData.files, (int)repsondData.Version);
                            break;
                    }

                    // Cleared so the handler is not invoked a second time for the same task.
                    task.ResultHandler = null;
                    return true;
                }

                return false;
            }
            catch
            {
                return false;
            }
        }

        private async Task UploadFileAsync(CloudFileTask task, bool jumpDownloadStep)
        {
            try
            {
                if (jumpDownloadStep)
                {
                    //保证不下载文件.下载文件会使文件冲突
                    task.Version = -1;
                }
                else
                {
                    // True means the cloud held a newer version that has already been handed to
                    // ResultHandler, so the local files are not pushed over it.
                    if (await DownloadFilesAsync(task) == true)
                    {
                        //需要先下载，因为上传文件发生了冲突
                        return;
                    }
                }

                

                // Applies the same space, encoding and path mapping as DownloadFilesAsync, so pull
                // and push address the same cloud file.
                UploadRequest request = GetUploadRequest(task);
                int fileVersion = task.Version; //云端文件存储的版本号。
                var dataSpace = "";
                var storePath = task.StorePath;
                var encoding = AccountStorage.QueryEncoding.GBK;
                switch (task.StorageType)
                {
                    case CloudStorageUtil.StorageType.Normal:
                        dataSpace = "privotec_customize";
                        break;
                    case CloudStorageUtil.StorageType.Drawline:
                        dataSpace = "futuresDrawline";
                        encoding = AccountStorage.QueryEncoding.UFTF8;
                        storePath = GarvitiaCloud.GarviTiaBase64Encode(PrivotecHelper.GbkEncoding.GetBytes(task.StorePath));
                        break;
                    default:
                        dataSpace = "privotec_customize";
                        break;
                }

                
                // fileVersion is the version the local copy is based on, or -1 when the download
                // step was skipped.
                CloudRespondData repsondData =
                    await AccountStorage.PushCloundData(NewProtocol.CurrentToken.Info, dataSpace,
                        storePath, fileVersion, "testFileList", request.ToByteArray(), encoding); //清算数据的文件，存储在自定义的空间

                // A version of zero or less is treated as a rejected push, so the cloud copy is
                // downloaded instead. If that download also returns false, the method ends without
                // a callback.
                if (repsondData.Version <= 0)
                {
                    var downloadResult = await DownloadFilesAsync(task);
                    if (downloadResult)
                    {
                        return ;
                    }
                }
                else
                {
                    fileVersion = (int)repsondData.Version;
                    // On success the handler receives the uploaded files themselves, with isUpload
                    // true and the cloud's new version.
                    task.ResultHandler(task.CloudFiles, false, true, fileVersion, task.StorePath);
                    task.ResultHandler = null;
                    return;
                }

            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError("上传文件到云端出错：" + ex.ToString());
            }
           
        }

        /// <summary>
        /// Normal files are sent as GBK text from FileContent. Drawline files go through
        /// GetDralineUploadFile, and any that fail to encode are left out. Other storage types
        /// produce an empty request.
        /// </summary>
        private UploadRequest GetUploadRequest(CloudFileTask task)
        {
            UploadRequest request = new UploadRequest();

            switch (task.StorageType)
            {
                case CloudStorageUtil.StorageType.Normal:
                    foreach (var item in task.CloudFiles)
                    {
                        EntityFile file = new EntityFile();
                        file.Id = ByteString.CopyFrom(item.FileName, PrivotecHelper.GbkEncoding);
                        file.Value = ByteString.CopyFrom(item.FileContent, PrivotecHelper.GbkEncoding);
                        request.File.Add(file);
                    }

                    break;
                case CloudStorageUtil.StorageType.Drawline:
                    foreach (var item in task.CloudFiles)
                    {
                        var file = CloudStorageUtil.GetDralineUploadFile(item);
                        if (file != null) request.File.Add(file);
                    }

                    break;
                default:
                    break;
            }


            return request;
        }

        /// <summary>
        /// Decodes each cloud file's Id and Value as GBK into FileName and FileContent, then passes
        /// the whole set with the cloud version to ResultHandler.
        /// </summary>
        private void HandleLocalSyncFiles(CloudFileTask task, List<EntityFile> cloudFiles, int verison)
        {
            List<CloudFile> files = new List<CloudFile>();
            //把云端覆盖本地
            foreach (EntityFile entityFile in cloudFiles)
            {
                CloudFile cloudFile = new CloudFile();
                cloudFile.FileName = PrivotecHelper.GbkEncoding.GetString(entityFile.Id.ToByteArray());
                cloudFile.FileContent =
                    PrivotecHelper.GbkEncoding.GetString(entityFile.Value.ToByteArray());
                files.Add(cloudFile);
            }

            

            task.ResultHandler(files, false, false, verison, task.StorePath);
        }

        private void HandleDrawlineSyncFiles(CloudFileTask task, List<EntityFile> cloudFiles, int verison)
        {

            List<CloudFile> files = new List<CloudFile>();
            //把云端覆盖本地
            foreach (EntityFile entityFile in cloudFiles)
            {
                // GetDrawlineDownloadFile returns null on a decode error, so such files are
                // skipped here.
                var file = CloudStorageUtil.GetDrawlineDownloadFile(entityFile);
                // Files with an empty name are also dropped.
                if (file != null && !string.IsNullOrEmpty(file.FileName))
                {
                    files.Add(file);
                }
            }

            task.ResultHandler(files, false, false, verison, task.StorePath);
        }

        /// <summary>
        /// 同步执行下载文件的请求（会阻塞调用者），发现下载后，不会执行周期性的任务
        /// </summary>
        /// <param name="task"></param>
        public async Task DownloadFilesImmediatelyAsync(CloudFileTask task)
        {
            // Same download path as HandleTask, but awaited by the caller instead of queued;
            // upload tasks are ignored.
            if (task.IsUpload == false)
            {
                bool downloadResult = await DownloadFilesAsync(task);
                if (!downloadResult)
                {
                    task.ResultHandler(null, false, false, task.Version, task.StorePath);
                    task.ResultHandler = null;
                }
            }
        }

        public void UploadFilesImmediately(CloudFileTask task, bool jumpDownloadStep)
        {
            if (task.IsUpload)
            {
                // The upload is started but not awaited, so this returns before the upload
                // finishes; results arrive through ResultHandler.
                UploadFileAsync(task, jumpDownloadStep);
            }
        }

        public void AddTask(CloudFileTask task)
        {
            // Picked up by a later timer tick in DoTask.
            _tasks.Add(task);
        }
    }
}
