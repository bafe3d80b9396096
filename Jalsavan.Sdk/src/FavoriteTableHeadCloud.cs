/*
 * Keeps a set of table column layouts (schemes) in step with a cloud store. DownloadRequest pulls
 * the stored string, handle_download_tables parses it and merges or replaces each local scheme,
 * and UploadRequest rebuilds the string from the local schemes and pushes it back. Start pushes
 * only when the pull merged local edits, while CloundUpdate pulls and then tries a push
 * regardless. The schemes, extend info, Version and change counter are shared under the Sync lock,
 * which is re-entrant, so helpers such as Get_Scheme can run while it is held. Position 0 of the
 * scheme list is encoded in a different form from the rest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.Threading.Tasks;
using Privotec.Api.Web;
using Privotec.Api.Web.JalsavanCloud;
using System.Threading;
using Privotec.Util;
using Google.Protobuf;
using Newtonsoft.Json.Linq;
using Privotec.Core;

namespace Jalsavan.Sdk
{

    public class FavoriteTableHeadCloud
    {
        /// <summary>
        /// Index of the scheme that was last moved to the front; it stays -1 until a download or
        /// SetSelectedIndex sets it.
        /// </summary>
        private int selectedIndex = -1;
        /// <summary>
        /// Set after a failed download other than NotFound. While set, upload returns
        /// immediately; the next download still runs and clears it on success.
        /// </summary>
        private bool isNetError = false;
        /// <summary>
        /// Version last returned by the cloud, sent with every pull and push. A value of 0 means no
        /// pull has succeeded yet, and on the next download that makes every existing scheme merge
        /// rather than be replaced.
        /// </summary>
        private long Version = 0;
        /// <summary>
        /// Bumped on each local edit and on each download that merges. UploadRequest compares it
        /// before and after the push to tell whether schemes changed while the push was waiting.
        /// </summary>
        private int changeCount = 0;

        private Timer timer;
        /// <summary>
        /// Stop sets Stopped, and DownloadRequest sets Running only after checking that the state
        /// is not Stopped.
        /// </summary>
        private ClounState state;

        /// <summary>
        /// In this class it is used only by GetGBKString, to turn text into GBK bytes.
        /// </summary>
        public System.Text.Encoding GbkEncod = System.Text.Encoding.GetEncoding("gbk");

        private object Sync = new object();
        private string bizName = "pc_head";
        /// <summary>
        /// Names the same entry as the file id "hq,392,0"; the download parses only the file whose
        /// id matches that string.
        /// </summary>
        private string StorePath = "/hq,392,0";
        /// <summary>
        /// Order matters here: the scheme at position 0 is the selected one, and UploadRequest
        /// writes it in the colon form.
        /// </summary>
        private List<TableScheme> schemes = new List<TableScheme>();
        /// <summary>
        /// Extra info for columns listed in the extend block, keyed by column id.
        /// </summary>
        private Dictionary<int, IwencaiFieldInfo> iwecai_infos = new Dictionary<int, IwencaiFieldInfo>();

        //向服务器上传市场表头的数据
        public async Task UploadRequest()
        {
            UploadRequest request = new UploadRequest();
            int sentChangeCount = 0;
            // The payload is built under Sync from the current schemes, but the network push runs
            // outside the lock, so other calls are not blocked while it waits.
            lock (Sync)
            {
                try//防止表头为null
                {
                    if (isNetError || state == ClounState.Stopped)
                    {   //网络出错了 |暂停了 就直接退出
                        return;
                    }

                    // Example of the built string, for selected scheme 0 named A with columns 10
                    // (width 80) and 55 (width 60), plus scheme 1 named B with columns 10 and 20:
                    // "10:0:80.0000|3902222:1:60.0000|0A!10,20!80,60!1B!|extend:{...}|". The first
                    // scheme gives id:position:width fields joined by '|'. Every other scheme
                    // gives its ids, its widths, then its index and name, each part ended by '!'.
                    int index = 0;
                    string actionContent = string.Empty;
                    List<int> tableIdList = new List<int>();
                    foreach (TableScheme s in schemes)
                    {
                        if (index == 0)
                        {
                            string col_string = string.Empty;
                            int col_index = 0;
                            foreach (var item in s._items)
                            {
                                int id = (int)item.id;
                                if (id >= 33619968 && id <= 2147418112)
                                {
                                    tableIdList.Add(id);
                                }
                                // An item with no id falls back to real_id, and an item with
                                // neither is left out of the string.
                                if (id == 0)
                                {
                                    id = (int)item.real_id;
                                    if (id == 0)
                                    {
                                        continue;
                                    }
                                }
                                // Two real ids are written under other ids: 55 becomes 3902222 and
                                // 15 becomes 2820564. The download maps 3902222 back to real_id
                                // 55.
                                if (id == 55)
                                    id = 3902222;
                                else if (id == 15)
                                    id = 2820564;

                                double tempWidth = item.Width * 1.0;
                                // The width is written with four decimals, e.g. 80 becomes
                                // "80.0000". The download side parses it as a decimal number and
                                // keeps the whole part.
                                string columnString = string.Format("{0}:{1}:{2}", id, col_index++, tempWidth.ToString("F4"));
                                if (col_string.Length > 0)
                                    col_string += "|";
                                col_string += columnString;
                            }
                            actionContent += col_string;
                            actionContent += "|";
                            // Index and name are written back to back with no separator. The
                            // download takes the index from the first character only, so "1B"
                            // gives index 1 and name "B".
                            actionContent += s._index.ToString();
                            actionContent += s._name;
                            actionContent += "!";
                        }
                        else
                        {
                            string idstring = string.Empty;
                            string widthstring = string.Empty;
                            foreach (var item in s._items)
                            {
                                // The comma is added after the skip check, so idstring and
                                // widthstring keep the same number of entries.
                                int id = (int)item.id;
                                if (id >= 33619968 && id <= 2147418112)
                                {
                                    tableIdList.Add(id);
                                }
                                if (id == 0)
                                {
                                    id = (int)item.real_id;
                                    if (id == 0)
                                    {
                                        continue;
                                    }
                                }
                                if (id == 55)
                                    id = 3902222;
                                else if (id == 15)
                                    id = 2820564;
                                if (idstring.Length > 0)
                                    idstring += ",";
                                idstring += id.ToString();

                                if (widthstring.Length > 0)
                                    widthstring += ",";
                                // Widths of the other schemes are written as plain integers and
                                // read back with int.TryParse, unlike the decimal form used for
                                // the first scheme.
                                widthstring += item.Width.ToString();
                            }
                            actionContent += idstring;
                            actionContent += "!";
                            actionContent += widthstring;
                            actionContent += "!";
                            actionContent += s._index.ToString();
                            actionContent += s._name;
                            actionContent += "!";
                        }
                        index++;
                    }
                    actionContent += "|";
                    actionContent += "extend:";
                    string iwendataString = string.Empty;
                    // With no extend entries the block is still written, with IwcData set to null.
                    if (iwecai_infos.Count == 0)
                    {
                        iwendataString = "{\"IwcData\":null}";
                    }
                    else
                    {
                        // Entries are keyed by column id. The download reads back Chunk,
                        // ChunkIndex, Name, Option, Scheme, ShowName, IndexShowName and TimeStamp
                        // under those names.
                        iwendataString = JsonHelper.SerializeObjectByModel(new { IwcData = iwecai_infos });
                    }
                    actionContent += iwendataString;
                    actionContent += "|";

                    EntityFile ef = new EntityFile();
                    // This id must match the string that HandleDownLoadCloundRespondData looks
                    // for, or the stored layout is never parsed back.
                    ef.Id = Google.Protobuf.ByteString.CopyFrom("hq,392,0", Encoding.UTF8);
                    ef.Value = Google.Protobuf.ByteString.CopyFrom(actionContent, Encoding.UTF8);
                    request.File.Add(ef);
                    // Snapshot of changeCount taken together with the payload. It is compared
                    // after the push to decide whether the isChanged flags may be cleared.
                    sentChangeCount = changeCount;
                }
                catch
                {
                    // Any exception while building returns before the push, so nothing is sent and
                    // Version stays unchanged.
                    return ;
                }
            }
            //线程外
            CloudRespondData respond = await Privotec.Api.Web.JalsavanCloud.AccountStorage.PushCloundData(NewProtocol.CurrentToken.Info,//token
                                bizName,
                                StorePath,
                                Version,
                                "testFileList",
                                request.ToByteArray(),//序列化后的二进制文件内容
                                AccountStorage.QueryEncoding.Gbk);
            // Only a positive version counts as success. It clears every isChanged flag, unless
            // schemes changed after the payload was built, and becomes the base for the next
            // pull. This part runs inside Sync.
            lock (Sync)
            {
                if (respond.Version > 0)
                {
                    if (changeCount == sentChangeCount)
                    {
                        foreach (var item in schemes)
                        {
                            item.isChanged = false;
                        }
                    }
                    Version = respond.Version;
                }
            }
        }
        /// <summary>
        /// Applies a pull response under Sync. It returns true only when parsing merged local edits
        /// into a scheme, which is how Start knows that a push is needed.
        /// </summary>
        private bool HandleDownLoadCloundRespondData(Privotec.Api.Web.JalsavanCloud.CloudRespondData data)
        {
            bool ret = false;
            lock (Sync)
            {
                if (data.Code != HttpStatusCode.OK)
                {//响应失败
                    // NotFound clears isNetError, so a later upload still runs and can create the
                    // entry. Any other failure sets the flag and blocks uploads until a pull
                    // succeeds.
                    if (data.Code == HttpStatusCode.NotFound)
                    {//表头不存在|未登陆
                        isNetError = false;//不算是网络异常
                        return false;
                    }
                    isNetError = true;
                    return false;
                }
                isNetError = false;
                // Version moves to the server's value before parsing. PreVersion keeps the old
                // value, so a 0 there marks the first pull and forces merges.
                long PreVersion = Version;

                Version = data.Version;
                // An OK response with no files leaves every scheme as it is and returns false.
                if (data.files.Count > 0)
                {
                    foreach (Privotec.Api.Web.JalsavanCloud.EntityFile item in data.files)
                    {
                        // Only a file with this id is parsed; if several match, the result of the
                        // last one is returned.
                        if (item.Id.ToStringUtf8() == "hq,392,0")
                        {
                            ret = handle_download_tables(item, PreVersion);
                        }
                    }
                }
            }
            return ret;
        }
        //向服务器拉取一次市场表头的数据
        public async Task<bool> DownloadRequest()
        {
            // Once Stop has run, every later call returns false here, and Running is set only past
            // this check, so syncing stays off for this instance.
            lock (Sync)
            {
                if (state == ClounState.Stopped)
                {   //暂停了 就直接退出
                    return false;
                }
            }
            this.state = ClounState.Running;
            // The current Version goes with the pull; the Version in the response then replaces it
            // in HandleDownLoadCloundRespondData.
            Privotec.Api.Web.JalsavanCloud.CloudRespondData respond = await Privotec.Api.Web.JalsavanCloud.AccountStorage.PullCloundData(
                NewProtocol.CurrentToken.Info,
                bizName,
                StorePath,
                Version,
                Privotec.Api.Web.JalsavanCloud.AccountStorage.QueryEncoding.Gbk);
            // Parsing errors are logged and reported as false, so Start skips the upload. Network
            // failures are recorded in isNetError instead.
            try
            {
                return HandleDownLoadCloundRespondData(respond);
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "FavoriteTableHeadCloud.DownloadRequest", "云存储异常:" + ex.ToString());
                return false;
            }
        }
        public async Task Start()    //开始执行
        {
           // The upload follows only a download that merged local edits. A plain replace,
           // NotFound, a failure or Stop ends the run here.
           if( await DownloadRequest())
           {
               await UploadRequest();
           }
        }
        /// <summary>
        /// Stop only sets the flag. A push or pull already waiting on the network still completes
        /// and applies its result.
        /// </summary>
        public virtual void Stop()     //停止执行
        {
            state = ClounState.Stopped;
        }
        public virtual long GetVersion()
        {
            return Version;
        }
        public virtual string GetStorePath()
        {
            return StorePath;
        }
        public virtual string GetBizName()
        {
            return bizName;
        }
        /// <summary>
        /// Keeps the low 32 bits except bits 12 to 14. For example, 0x5037 becomes 0x0037 (55),
        /// because bits 12 and 14 are cleared.
        /// </summary>
        private long GetRealId(long realId)
        {
            return realId & 0x00000000ffff8fff;
        }
        //处理下载的表头数据
        public bool handle_download_tables(EntityFile item,long PreVersion)
        {
            lock (Sync)
            {
                bool modifyed = false;
                List<int> schemeIdList = new List<int>();
                string[] sc_arry = item.Value.ToStringUtf8().Split('|');
                List<TableSchemeItem> list_item = new List<TableSchemeItem>();
                bool find_scheme = false;
                Dictionary<int, int> tableIdMap = new Dictionary<int, int>();
                // Only the first segment that starts with "extend" is read as the extend block.
                string extendString = sc_arry.FirstOrDefault(sp => sp.StartsWith("extend"));
                if (extendString != null)
                {
                    string[] items = extendString.Split(':');
                    if (items.Length > 1 && items[0] == "extend")
                    {
                        try
                        {
                            // Substring(7) drops the "extend:" prefix, leaving the JSON object
                            // whose IwcData maps each column id to its field values.
                            JObject jModel = JsonHelper.DeserializeObjectByString<JObject>(extendString.Substring(7, extendString.Length - 7));
                            JToken models = jModel["IwcData"];
                            foreach (var array in models.Children())
                            {
                                int id = 0;
                                // An id that fails to parse stays 0.
                                int.TryParse((array as JProperty).Name, out id);
                                try
                                {
                                    IwencaiFieldInfo info = new IwencaiFieldInfo(
                                        array.First["Chunk"].ToString(),
                                        Convert.ToInt32(array.First["ChunkIndex"].ToString()),
                                         array.First["Name"].ToString(),
                                          Convert.ToInt32(array.First["Option"].ToString()),
                                          array.First["Scheme"].ToString(),
                                          array.First["ShowName"].ToString(),
                                          array.First["IndexShowName"] == null ? string.Empty : array.First["IndexShowName"].ToString(),
                                          array.First["TimeStamp"] == null ? string.Empty : array.First["TimeStamp"].ToString()
                                        );
                                    // When the cloud entry for an id differs from the local one in
                                    // Chunk, ChunkIndex, Name, IndexShowName or TimeStamp, the
                                    // cloud info is stored under a new id from IwencaiIdManager,
                                    // and tableIdMap redirects the columns that used the old id.
                                    // Option, Scheme and ShowName are not compared.
                                    if (iwecai_infos.ContainsKey(id))
                                    {
                                        IwencaiFieldInfo sinfo = iwecai_infos[id];
                                        if (sinfo.Chunk != info.Chunk || sinfo.ChunkIndex != info.ChunkIndex
                                            || sinfo.Name != info.Name || sinfo.IndexShowName != info.IndexShowName
                                            || sinfo.TimeStamp != info.TimeStamp)
                                        {
                                            int newId = IwencaiIdManager.CreateId(id);
                                            tableIdMap[id] = newId;
                                            id = newId;
                                        }
                                    }
                                    // A new id, or a matching one, is overwritten with the cloud
                                    // info. An entry that fails to build is skipped by the catch,
                                    // and the other entries are kept.
                                    iwecai_infos[id] = info;
                                }
                                catch (Exception ex)
                                {
                                }
                            }
                        }
                        catch (Exception ex)
                        {

                        }
                    }
                }
                foreach (string col_info in sc_arry)
                {
                    // A segment with a colon is a column of the first scheme, or the extend block,
                    // which is skipped here. A segment without a colon holds the '!'-separated
                    // schemes.
                    string[] cols = col_info.Split(':');
                    if (cols.Length > 1)
                    {
                        if (cols[0] == "extend")
                        {

                        }
                        else if (cols.Length >= 3)
                        {
                            string col_ids_string = cols[0];
                            try
                            {
                                long col_id = 0x00000;
                                long.TryParse(col_ids_string, out col_id);
                                // Ids that were given a new id by the extend block are remapped
                                // before the column is built.
                                if (tableIdMap.ContainsKey((int)col_id))
                                {
                                    col_id = tableIdMap[(int)col_id];
                                }
                                long id = GetRealId(col_id);
                                TableSchemeItem item_f = new TableSchemeItem();
                                item_f.id = col_id;
                                // 3902222 reads back as real_id 55, which reverses the upload
                                // mapping. Other ids go through GetRealId, and a result of zero
                                // drops the column.
                                if (col_id == 3902222)
                                {
                                    item_f.real_id = 55;
                                }
                                else
                                {
                                    item_f.real_id = GetRealId(col_id);
                                }
                                if (item_f.real_id == 0)
                                {
                                    continue;
                                }
                                double col_width_value = 0;
                                // Widths written as "80.0000" are parsed as decimals and keep the
                                // whole part.
                                double.TryParse(cols[2], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out col_width_value);
                                // A width that fails to parse stays 0, and the column is still
                                // added with that width.
                                int col_width = (int)col_width_value;
                                item_f.Width = col_width;
                                // These items collect across all column segments and become the
                                // first scheme's list below.
                                list_item.Add(item_f);
                            }
                            catch
                            {
                                continue;
                            }
                        }
                    }
                    else if (cols.Length == 0)
                    {
                        continue;
                    }
                    else
                    {
                        find_scheme = true;
                        // A segment without a colon is taken as the scheme segment. For example,
                        // "0A!10,20!80,60!1B!" gives scheme 0 named A with the column items above,
                        // then scheme 1 named B with ids 10,20 and widths 80,60.
                        if (!string.IsNullOrEmpty(cols[0]))
                        {
                            string[] schemeName = cols[0].Split('!');
                            int schemeIndex = 0;
                            if (schemeName.Length > 0)
                            {
                                // The index is the first character alone; the rest of the field,
                                // from the second character on, is the name.
                                int.TryParse(schemeName[0].Substring(0, 1), out schemeIndex);    //表头序号
                            }

                            schemeIdList.Add(schemeIndex);
                            TableScheme scheme = Get_Scheme(schemeIndex);
                            if (scheme == null)
                            {
                                if (schemeName.Length > 0)
                                {
                                    TableScheme new_scheme = new TableScheme(schemeName[0].Substring(1, schemeName[0].Length - 1), schemeIndex);  //表头名称
                                    // A scheme that is new to this instance takes the cloud items
                                    // as they are, without a merge, and does not count as a
                                    // modification.
                                    new_scheme._items = list_item;
                                    schemes.Add(new_scheme);
                                }
                                else
                                {
                                    schemes.Add(new TableScheme("", 0));
                                }
                            }
                            else
                            {
                                // Merge keeps local edits when the scheme has unsent changes or
                                // this is the first pull (PreVersion 0), and the result is marked
                                // for upload. Otherwise Update makes the cloud layout replace the
                                // local one, keeping only PrivotecWidth.
                                if (scheme.isChanged || PreVersion == 0)
                                {
                                    scheme.Merge(list_item);
                                    modifyed = true;
                                }
                                else
                                {
                                    scheme.Update(list_item);
                                }
                                if (schemeName.Length > 0)
                                {
                                    scheme._name = schemeName[0].Substring(1, schemeName[0].Length - 1);
                                }
                            }
                            // The first scheme in the string becomes the selected one and moves to
                            // the front, so the next upload writes it in the colon form again.
                            selectedIndex = schemeIndex;
                            Set_top(selectedIndex);
                            // The remaining fields come in groups of three: ids, widths, then
                            // index plus name. The loop advances i twice inside each pass, and an
                            // incomplete trailing group, such as the empty field after the last
                            // '!', is skipped.
                            for (int i = 1; i < schemeName.Length; i++)
                            {
                                string[] left = schemeName[i].Split(',');
                                if (left.Length == 0) continue;
                                if ((++i) < schemeName.Length)
                                {
                                    string[] width = schemeName[i].Split(',');
                                    if (width.Length == 0) continue;
                                    if ((++i) < schemeName.Length)
                                    {
                                        // The third field of a group holds the index and then the
                                        // name, as in "1B"; the name is taken here and the index
                                        // below.
                                        string name = schemeName[i].Substring(1, schemeName[i].Length - 1);
                                        list_item = new List<TableSchemeItem>();
                                        // Columns are built only when the id and width counts
                                        // match. Otherwise the scheme is still created or updated,
                                        // with an empty list.
                                        if (left.Length == width.Length)
                                        {
                                            for (int j = 0; j < left.Length; j++)
                                            {

                                                long col_id = 0;
                                                long.TryParse(left[j], out col_id);
                                                if (tableIdMap.ContainsKey((int)col_id))
                                                {
                                                    col_id = tableIdMap[(int)col_id];
                                                }
                                                int col_width = 0;
                                                int.TryParse(width[j], out col_width);
                                                TableSchemeItem item_f = new TableSchemeItem();
                                                item_f.id = col_id;
                                                if (col_id == 3902222)
                                                {
                                                    item_f.real_id = 55;
                                                }
                                                else
                                                {
                                                    item_f.real_id = GetRealId(col_id);
                                                }
                                                // Entries whose real id comes out as zero, including
                                                // ids that failed to parse, are left out.
                                                if (item_f.real_id != 0)
                                                {
                                                    item_f.Width = col_width;
                                                    list_item.Add(item_f);
                                                }
                                            }
                                        }
                                        int.TryParse(schemeName[i].Substring(0, 1), out schemeIndex);    //表头序号
                                        scheme = Get_Scheme(schemeIndex);
                                        schemeIdList.Add(schemeIndex);
                                        if (scheme == null)
                                        {
                                            TableScheme new_scheme = new TableScheme(name, schemeIndex);
                                            new_scheme._items = list_item;
                                            schemes.Add(new_scheme);
                                        }
                                        else
                                        {
                                            if (scheme.isChanged || PreVersion == 0)
                                            {
                                                scheme.Merge(list_item);
                                                modifyed = true;
                                            }
                                            else
                                            {
                                                scheme.Update(list_item);
                                            }
                                            scheme._name = name;
                                        }
                                    }
                                }
                            }
                        }

                    }
                }
                // With no scheme segment, all parsed columns go to scheme 0. That scheme is
                // selected, and it is created as "我的表头1" if it is missing.
                if (!find_scheme)
                {
                    TableScheme s = Get_Scheme(0);
                    schemeIdList.Add(0);
                    selectedIndex = 0;
                    Set_top(selectedIndex);
                    if (s == null)
                    {
                        TableScheme new_scheme = new TableScheme("我的表头1", 0);
                        new_scheme._items = list_item;
                        schemes.Add(new_scheme);
                    }
                    else if (s.isChanged || PreVersion == 0)
                    {
                        s.Merge(list_item);
                        modifyed = true;
                    }
                    else
                    {
                        s.Update(list_item);
                    }
                }
                // Local schemes whose index did not appear in the cloud string are dropped unless
                // they have unsent edits.
                StaySchemesByIds(schemeIdList);
                // A merge means local edits still need pushing. Bumping changeCount also stops an
                // upload already in flight from clearing the isChanged flags.
                if (modifyed)
                    changeCount++;
                return modifyed;
            }
        }

        public bool isStop()
        {
            return state == ClounState.Stopped;
        }
        /// <summary>
        /// Takes over the caller's list and version, then syncs unless stopped, and returns the
        /// Version left after the sync. After a stored file is parsed, schemes points to a new
        /// list, so the caller's list is no longer the live one.
        /// </summary>
        public async Task<long> SetStart(int version,List<TableScheme> source)
        {
            Version = version;
            schemes = source;
            if (state != ClounState.Stopped)
            {
                await Start();
            }
            return Version;
        }

        /// <summary>
        /// Stores the entry for this id, or overwrites it, under Sync. The next upload writes it
        /// into the extend block.
        /// </summary>
        public void AddIwencaiInfo(int id, string Chunk, int ChunkIndex, string Name, int Option, string Scheme, string ShowName, string IndexShowName, string TimeStamp)
        {
            lock (Sync)
            {
                iwecai_infos[id] = new IwencaiFieldInfo(Chunk, ChunkIndex, Name, Option, Scheme, ShowName, IndexShowName, TimeStamp);
            }
        }
        /// <summary>
        /// Unlike Start, this tries the upload after every pull; UploadRequest itself returns early
        /// after a network error or Stop. Because the method is async void, an exception from
        /// either call is not passed back to a caller.
        /// </summary>
        public async void CloundUpdate(object obj)
        {
            await DownloadRequest();
            await UploadRequest();
        }
        /// <summary>
        /// Returns the first scheme with this index, or null if there is none.
        /// </summary>
        public TableScheme Get_Scheme(int index)
        {
            lock (Sync)
            {
                foreach (var item in schemes)
                {
                    if (item._index == index)
                    {
                        return item;
                    }
                }
                return null;
            }
        }
        /// <summary>
        /// Moves the scheme to the front, so UploadRequest writes it in the first-scheme form.
        /// Nothing moves when the scheme is missing or when there is only one scheme.
        /// </summary>
        public void Set_top(int index)
        {
            TableScheme select = Get_Scheme(index);
            lock (Sync)
            {
                if (schemes.Count > 1 && select != null)
                {
                    schemes.Remove(select);
                    schemes.Insert(0, select);
                }
            }
        }
        public int GetSelectedIndex()
        {
            return selectedIndex;
        }
        /// <summary>
        /// Set_top runs before the field changes. An index that matches no scheme still becomes
        /// selectedIndex, but nothing is reordered.
        /// </summary>
        public void SetSelectedIndex(int value)
        {
            Set_top(value);
            selectedIndex = value;
        }
        /// <summary>
        /// Reads without taking Sync and returns null for an unknown id.
        /// </summary>
        public IwencaiFieldInfo GetWencaiInfo(int id)
        {
            IwencaiFieldInfo info = null;
            iwecai_infos.TryGetValue(id, out info);
            return info;
        }
        /// <summary>
        /// Marks a scheme for upload. The changeCount bump stops an upload already in flight from
        /// clearing this flag. An unknown index does nothing.
        /// </summary>
        public void SetSchemeModifyed(int index)
        {
            lock (Sync)
            {
                TableScheme select = Get_Scheme(index);
                if (select != null)
                {
                    select.isChanged = true;
                    changeCount++;
                }
            }
        }
        /// <summary>
        /// An unknown index does nothing, because List.Remove(null) finds no match.
        /// </summary>
        public void RemoveScheme(int index)
        {
            lock (Sync)
            {
                TableScheme select = Get_Scheme(index);
                schemes.Remove(select);
            }
        }
        /// <summary>
        /// A null or empty name is ignored. A new scheme is flagged as changed, so StaySchemesByIds
        /// keeps it and it gets uploaded. An existing scheme is only renamed and is not flagged.
        /// </summary>
        public void AddScheme(int index, string name)
        {
            lock (Sync)
            {
                if (string.IsNullOrEmpty(name))
                {
                    return;
                }
                TableScheme select = Get_Scheme(index);
                if (select == null)
                {
                    select = new TableScheme(name, index);
                    select.isChanged = true;
                    changeCount++;
                    schemes.Add(select);
                }
                else
                {
                    select._name = name;
                }
            }
        }
        //获得gbk编码的字符串
        public string GetGBKString(string data)
        {
            // Converts the text to GBK bytes and decodes them with PrivotecHelper.GbkEncoding.
            // Characters that GBK cannot encode come back as the encoder's replacement character.
            byte[] bs1 = System.Text.Encoding.Unicode.GetBytes(data);
            byte[] bs2 = System.Text.Encoding.Convert(System.Text.Encoding.Unicode, GbkEncod, bs1);
            List<byte> list = new List<byte>();
            foreach (byte b in bs2)
            {
                list.Add(b);
            }
            return Privotec.Core.Protocols.PrivotecHelper.GbkEncoding.GetString(list.ToArray());
        }
        /// <summary>
        /// Rebuilds schemes in the same order, keeping each scheme whose index is in ids or that
        /// has unsent edits. Afterwards the field points to a new list.
        /// </summary>
        public void StaySchemesByIds(List<int> ids)
        {
            lock (Sync)
            {
                List<TableScheme> temp = new List<TableScheme>();
                foreach (TableScheme scheme in schemes)
                {
                    if (ids.IndexOf(scheme._index) >= 0 || scheme.isChanged)
                    {
                        temp.Add(scheme);
                    }
                }
                schemes = temp;
            }
        }
    }
}
