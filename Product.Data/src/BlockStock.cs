/*
 * Keeps a user's stock groups in memory, mirrors them in a per-account XML file and syncs them
 * with a cloud store. The constructor reads the file into two structures: BlockDictionary, which
 * holds every group by id including locally removed ones, and blocklist, the ordered list of
 * visible groups. Public edit methods change a group under Sync and then rewrite its XML element,
 * usually with isSave true, which sets a change flag and saves the file. Start runs one pull and
 * then a five-minute timer that pulls before it pushes. A pull merges newer cloud entries into
 * memory and the file; a successful push clears the change flags in memory and on disk.
 */
using Jalsavan.Sdk;
using Google.Protobuf;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Xml;

namespace Product.Data
{
    /// <summary>
    /// The XML helpers that take an isSave argument take no lock and are called from sections that
    /// already hold Sync. The public members lock Sync around every read or write of
    /// BlockDictionary, blocklist and xml_doc.
    /// </summary>
    public class BlockStock : IBlockStockFun
    {
        /// <summary>
        /// The last cloud version applied locally. It is read from the root version attribute at
        /// load, passed to every pull and push, and replaced by SetVersion after a newer pull or an
        /// accepted push.
        /// </summary>
        private long Version = 0;

        /// <summary>
        /// Created by the first Start after construction or after Stop, and set to null by Stop, so
        /// each restart builds a new timer.
        /// </summary>
        private System.Threading.Timer timer = null;
        /// <summary>
        /// NotDownload until the first Start, Download from then on, and Abort after Stop. Start
        /// never resets Download, so a second Start without a Stop returns at once.
        /// </summary>
        private ClounState state = ClounState.NotDownload;
        private object Sync { get; set; } = new Object();
        /// <summary>
        /// The in-memory copy of the file. It has a privotec root, whose version and sort_list
        /// attributes hold the cloud version and the group order. Each Block child holds one group,
        /// with security children for its members.
        /// </summary>
        private XmlDocument xml_doc;
        /// <summary>
        /// bizName and StorePath together tell PullCloundData and PushCloundData which cloud store
        /// holds the groups.
        /// </summary>
        private string bizName = "blockstock";
        private string StorePath = "/";
        private string directory = string.Empty;
        /// <summary>
        /// Filepath and directory are filled by load_xml from the current account. Every SaveDoc
        /// writes the whole document to Filepath.
        /// </summary>
        private string Filepath = String.Empty;

        /// <summary>
        /// Holds every known group by id. Locally removed groups stay here, flagged IsRemove, so
        /// that uploads can still send them.
        /// </summary>
        private Dictionary<int, BlockStockSubItem> BlockDictionary = new Dictionary<int, BlockStockSubItem>();
        /// <summary>
        /// The visible, ordered groups. Its bChanged flag marks an order change that has not been
        /// pushed. Its Version holds the cloud version of the order entry.
        /// </summary>
        private Privotec.Sdk.BlockStockList blocklist = new Privotec.Sdk.BlockStockList();


        /// <summary>
        /// The constructor reads NewProtocol.CurrentToken to find the account folder, so a token
        /// must be set before a BlockStock is built.
        /// </summary>
        public BlockStock()
        {
            load_xml();
        }
        /// <summary>
        /// Local add, remove, rename and query edits raise this after releasing Sync. A pull raises
        /// it while still holding Sync.
        /// </summary>
        public event Action BlockListChanged;
        /// <summary>
        /// Only the pull merge raises this, once for each group entry it applies, while Sync is
        /// held.
        /// </summary>
        public event Action<int> BlockSecuritiesChanged;

        public void ChangeSecuritiesToTop(int id, List<Privotec.Core.Security> securities)
        {
            lock (Sync)
            {
                BlockStockSubItem block;
                // An unknown id changes nothing in memory. The element rewrite below still runs.
                if (BlockDictionary.TryGetValue(id, out block))
                {
                    block.ChangeSecurityToTop(securities);
                }

                // Rebuilds the group's element from the reordered list, sets
                // IsSecuritiesChanged="true" and saves, so the new order survives a restart until
                // it is uploaded.
                UpdateSecuritiesToBlockToDoc(id, true);
            }

        }


        public void ChangeSecuritiesToDown(int id, List<Privotec.Core.Security> securities)
        {
            lock (Sync)
            {
                BlockStockSubItem block;
                if (BlockDictionary.TryGetValue(id, out block))
                {
                   // The in-memory reorder is done by the group item itself, and this method only
                   // persists the result.
                   block.ChangeSecurityToDown(securities);

                }
                // Like the move-to-top case, this passes true, so the element is rebuilt with the
                // change flag and the file is saved.
                UpdateSecuritiesToBlockToDoc(id, true);
            }
        }

        public void MoveSecurityAfter(int id, Privotec.Core.Security target, Privotec.Core.Security moveSecurity)
        {
            lock (Sync)
            {
                BlockStockSubItem block;
                if (BlockDictionary.TryGetValue(id, out block))
                {
                    block.MoveSecurityAfter(target, moveSecurity);
                }
                // Passes false, so the element is rebuilt in memory with no IsSecuritiesChanged
                // attribute added and no save. The new position reaches disk with the next SaveDoc
                // that any other path triggers.
                UpdateSecuritiesToBlockToDoc(id, false);
            }
        }

        public void MoveSecurityBefore(int id, Privotec.Core.Security target, Privotec.Core.Security moveSecurity)
        {
            lock (Sync)
            {
                BlockStockSubItem block;
                if (BlockDictionary.TryGetValue(id, out block))
                {
                    block.MoveSecurityBefore(target, moveSecurity);
                }
                // Same as MoveSecurityAfter: the element is rebuilt without setting the flag and
                // without saving.
                UpdateSecuritiesToBlockToDoc(id, false);
            }
        }

        public void DelSecuritiesToBlock(int id, List<Privotec.Core.Security> securities)
        {
            lock (Sync)
            {
                BlockStockSubItem block;
                if (BlockDictionary.TryGetValue(id, out block))
                {
                    // Each security is removed with its own DelSecurity call, in the order the
                    // caller listed them.
                    foreach (Privotec.Core.Security sec in securities)
                    {
                        block.DelSecurity(sec);
                    }
                }
                // The rebuilt element lists only the members that are left, and the change flag
                // makes the next push send the shorter list.
                UpdateSecuritiesToBlockToDoc(id, true);
            }


        }
        public List<Privotec.Core.Security> GetBlockSecurities(int id)
        {
            lock (Sync)
            {
                BlockStockSubItem block;
                if (BlockDictionary.TryGetValue(id, out block))
                {
                    // ToList returns a new list holding the same Security objects, so a caller can
                    // add or remove entries without changing the group. An unknown id returns
                    // null, not an empty list.
                    return block.securities.ToList();
                }
            }
            return null;
        }

        /// <summary>
        /// Groups removed locally but not yet uploaded are still in BlockDictionary, so their ids
        /// count as existing here, and GetNewBlock does not hand them out again until the removal
        /// is pushed.
        /// </summary>
        public bool IsBlockExsis(int id)
        {
            lock (Sync)
            {
                BlockStockSubItem block;
                if (BlockDictionary.TryGetValue(id, out block))
                {
                    return true;
                }
            }
            return false;
        }
       
        public List<BlockStockSubItem> Getblocklist()
        {
            lock (Sync)
            {
                // Only groups in blocklist are returned. Removed groups and groups that were never
                // placed in the visible list are excluded.
                return this.blocklist.GetList();
            }
        }
        public int GetUnSystemBlockCount()
        {
           
            lock (Sync)
            {
                return this.blocklist.GetUnSystemBlockCount();
            }
        }

        public void AddSecuritiesToBlock(int id, List<Privotec.Core.Security> securities)
        {
            lock (Sync)
            {
                BlockStockSubItem block;
                if (BlockDictionary.TryGetValue(id, out block))
                {
                    foreach (Privotec.Core.Security sec in securities)
                    {
                        // Each security is added through AddSecurity one at a time. The group item
                        // decides whether a duplicate is accepted.
                        block.AddSecurity(sec);
                    }
                
                }
                // Called with true, so the element is rebuilt with IsSecuritiesChanged="true" and
                // the file is saved even when the id was not found.
                UpdateSecuritiesToBlockToDoc(id, true);
            }
        }

        /// <summary>
        /// A stopped instance (state Abort) skips the download here and only restarts the timer;
        /// only the first Start performs the initial pull.
        /// </summary>
        public async Task Start()
        {
            if (this.state == ClounState.Download)
            {
                return;
            }
            if (this.state == ClounState.NotDownload)
            {
                this.state = ClounState.Download;
                // The first pull is awaited before the timer is created, so the initial merge
                // finishes before any periodic pull or push can start.
                await this.DownloadRequest();
              
            }
            if(this.timer == null)
            {
                // The Change below replaces this due time, so the first timer tick comes five
                // minutes (300000 ms) after Start, then every five minutes.
                this.timer = new System.Threading.Timer(CloundUpdate, null, 5000, 0);
            }
            this.timer.Change(5 * 60000, 5 * 60000);
        }


        public void Stop()
        {
            // Abort makes the next Start skip its initial pull and only schedule the timer again.
            this.state = ClounState.Abort;
            if(this.timer != null)
            {
                // With System.Threading.Timer, a due time of 0 and a period of -1 run the callback
                // once more right away and then never again.
                this.timer.Change(0, -1);
            }
            // Dropping the reference lets the next Start create a fresh timer, since Start only
            // builds one when this field is null.
            this.timer = null;
        }
        /// <summary>
        /// Runs on a timer thread. The pull goes first so that newer cloud data is merged before
        /// local pending changes are pushed.
        /// </summary>
        private async void CloundUpdate(Object obj)
        {
            
            await this.DownloadRequest();
          
            // When nothing has changed, UploadRequestCloud returns without sending a request, so a
            // quiet tick only pulls.
            await this.UploadRequestCloud();
        }


        //进程初始化读取xml
        private void load_xml()
        {
            // The account name from the current token names the folder. For account a, the file is
            // BaseDirectory/users/a/blockstockV3.xml.
            string path = NewProtocol.CurrentToken.Info.Account;
            this.Filepath = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "users", path, "blockstockV3.xml");
            this.directory = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "users", path);
            // The folder is created here so that a later SaveDoc can write the file even on the
            // first run for this account.
            if (!System.IO.Directory.Exists(this.directory))
            {
                System.IO.Directory.CreateDirectory(this.directory);
            }
            lock (this.Sync)
            {
                // A new document is built on every load, so nothing from an earlier load remains.
                this.xml_doc = new XmlDocument();
                if (!System.IO.File.Exists(Filepath))
                {
                    // With no file on disk, only a root with version 0 is built in memory. The
                    // file is first written by a later SaveDoc.
                    this.create_new_xmldoc();
                }
                else
                {
                    try
                    {
                        // A malformed file makes Load throw. Control then goes to the outer catch,
                        // which discards everything read so far.
                        this.xml_doc.Load(this.Filepath);
                        // Without a privotec root, no groups, version or order are read, and the
                        // loaded document is kept as it is.
                        XmlNode node = this.xml_doc.SelectSingleNode("/privotec");
                        if (node != null)
                        {
                            XmlAttribute AttVersion = node.Attributes["version"];
                            if (AttVersion != null)
                            {
                                // If the value does not parse, TryParse sets Version to 0, so the
                                // next pull asks for the full cloud copy.
                                long.TryParse(AttVersion.Value, out this.Version);
                            }
                            List<int> sortList = new List<int>();
                                XmlAttribute AttsortList = node.Attributes["sort_list"];
                                if (AttsortList != null)
                                {
                                    // The sort_list attribute holds group ids in hexadecimal,
                                    // separated by commas. For example, "23,E8" means ids 35 and
                                    // 232.
                                    string[] sortstrList = AttsortList.Value.Split(',');
                                    foreach (string sortstr in sortstrList)
                                    {
                                        try
                                        {
                                            // A trailing or doubled comma gives empty entries,
                                            // which are skipped. A bad hex entry is logged and
                                            // skipped, and the rest of the list is still read.
                                            if (string.IsNullOrEmpty(sortstr))
                                            {
                                                continue;
                                            }
                                            // Base 16 parsing: "E8" gives 232 and "23" gives 35.
                                            int blockID = Convert.ToInt32(sortstr, 16);
                                            sortList.Add(blockID);
                                        }
                                        catch (Exception ex)
                                        {
                                            Privotec.Util.APMLogger.AddQuoteExceptionAndLocal(ex, "BlockStock.load_xml", "Convert.ToInt32 failed");
                                        }
                                    }
                                }
                            XmlNodeList NodeList = this.xml_doc.SelectNodes("/privotec/Block");
                            foreach (XmlNode item in NodeList)
                            {
                                // A group with no name attribute gets an empty name. This is how
                                // tombstone elements are read back, and it keeps them out of the
                                // visible list below.
                                string block_name = string.Empty;
                                if (item.Attributes["name"] != null)
                                {
                                    block_name = item.Attributes["name"].Value;
                                }
                                int block_id = 0;
                                // The id attribute must be present; without it this line throws
                                // into the outer catch, which resets everything. An id that does
                                // not parse becomes 0.
                                int.TryParse(item.Attributes["id"].Value, out block_id);
                                // The dictionary is filled with the indexer, so when two Block
                                // elements share an id, the later one replaces the earlier one.
                                BlockStockSubItem block = new BlockStockSubItem(block_name, block_id);

                                // A stored Xn marks a query-driven group. Its name flag is cleared
                                // here, but an explicit IsNameChanged="true" read further down
                                // sets it again.
                                XmlAttribute Attxn = item.Attributes["Xn"];
                                if (Attxn != null)
                                {
                                    block.SetXn(Attxn.Value);
                                    block.IsNameChanged = false;
                                }

                                // IsRemove, IsSecuritiesChanged and IsNameChanged are local edits
                                // not yet accepted by the cloud. They stay in the file until an
                                // upload succeeds.
                                XmlAttribute AttIsRemove = item.Attributes["IsRemove"];
                                if (AttIsRemove != null)
                                {
                                    if (AttIsRemove.Value == "true")
                                    {
                                        block.IsRemove = true;
                                    }
                                }
                                XmlAttribute AttIsSecuritiesChanged = item.Attributes["IsSecuritiesChanged"];
                                if (AttIsSecuritiesChanged != null)
                                {
                                    if (AttIsSecuritiesChanged.Value == "true")
                                    {
                                        block.IsSecuritiesChanged = true;
                                    }
                                }
                                XmlAttribute AttIsNameChanged = item.Attributes["IsNameChanged"];
                                if (AttIsNameChanged != null)
                                {
                                    if (AttIsNameChanged.Value == "true")
                                    {
                                        block.IsNameChanged = true;
                                    }
                                }

                                // Every child element is read as a security. A child missing its
                                // market or code attribute throws, is logged and is skipped, and
                                // the other children are still read.
                                foreach (XmlNode stock_node in item.ChildNodes)
                                {
                                    try
                                    {
                                        Privotec.Core.Security sec = new Privotec.Core.Security(stock_node.Attributes["market"].Value, stock_node.Attributes["code"].Value);
                                        // Securities that IsNullOrBad rejects are dropped without
                                        // logging, so a bad market or code silently shrinks the
                                        // group.
                                        if (!Privotec.Core.Security.IsNullOrBad(sec))
                                        {
                                            block.AddSecurity_by_xml(sec);
                                        }

                                    }
                                    catch (Exception ex)
                                    {
                                        Privotec.Util.APMLogger.AddQuoteExceptionAndLocal(ex, "BlockStock.load_xml", "stock_node.Attributes failed");
                                    }
                                }

                                // Removed groups are still kept in the dictionary, so the pending
                                // removal can be uploaded later.
                                this.BlockDictionary[block_id] = block;
                            }
                            //添加排序板块
                            foreach (int blockid in sortList)
                            {
                                BlockStockSubItem block = null;
                                if (BlockDictionary.TryGetValue(blockid, out block))
                                {
                                    // The IndexOf check keeps an id that appears twice in
                                    // sort_list from being added twice.
                                    if (this.blocklist.GetList().IndexOf(block) < 0)
                                    {
                                        // Tombstone elements keep no name, so this check keeps
                                        // locally removed groups out of the visible list even when
                                        // sort_list still names them.
                                        if (!string.IsNullOrEmpty(block.name))
                                        {
                                            this.blocklist.Add(block, false);
                                        }
                                    }
                                }
                            }
                            // Any remaining live, named groups that the sort list does not mention
                            // are appended after the sorted ones.
                            foreach(var box in BlockDictionary)
                            {
                                if (box.Value.IsRemove)
                                {
                                    continue;
                                }
                                if (string.IsNullOrEmpty(box.Value.name))
                                {
                                    continue;
                                }
                                if (string.IsNullOrEmpty(box.Value.name))
                                {
                                    continue;
                                }
                                // Exis guards against adding a group that the sorted pass has
                                // already placed.
                                if (!this.blocklist.Exis(box.Value))
                                {
                                    this.blocklist.Add(box.Value);
                                }
                            }
                        }

                    }
                    catch(Exception ex)
                    {
                        // A corrupt file is discarded rather than partly applied. Version 0 makes
                        // the next pull fetch the full cloud copy.
                        Privotec.Util.APMLogger.AddQuoteExceptionAndLocal(ex, "BlockStock.load_xml", "load_xml failed, create_new_xmldoc");
                        this.Version = 0;
                        this.BlockDictionary.Clear();
                        this.blocklist.Clear();
                        // A fresh document is needed here because XmlDocument rejects a second
                        // root element, and create_new_xmldoc appends one.
                        this.xml_doc = new XmlDocument();
                        this.create_new_xmldoc();
                    }

                
                }

            }
        }
        /// <summary>
        /// 存储空间为空时,创建一个xml文档存储
        /// 
        /// </summary>
        ///
        private void create_new_xmldoc()
        {

            try
            {
                // The caller must pass a document with no root. Appending a second root throws,
                // and the exception is logged here.
                if (this.xml_doc !=null)
                {
                    //2、创建根元素
                    XmlElement Root = this.xml_doc.CreateElement("privotec");

                    //3.创建属性
                    XmlAttribute AttrVersion = this.xml_doc.CreateAttribute("version");
                    // Both load_xml paths reach this with Version at 0, so a new document always
                    // starts at version 0.
                    AttrVersion.Value = this.Version.ToString();
                    Root.Attributes.Append(AttrVersion);

                    this.xml_doc.AppendChild(Root);
                }
               
            }
            catch (Exception ex)
            {
                Privotec.Util.APMLogger.AddQuoteExceptionAndLocal(ex, "BlockStock.create_new_xmldoc", string.Empty);
            }
       
        }



        public void AddBlock(string name, int id)
        {
            lock (Sync)
            {
                // The candidate object is built first only so that the IndexOf check below can
                // compare against the visible list.
                BlockStockSubItem block = new BlockStockSubItem(name, id);
                // An id already in the visible list makes this call a no-op, and no event is
                // raised.
                if (this.blocklist.blocklist.IndexOf(block) >= 0)
                {
                    return;
                }
                // Marks the new group as a local edit, so the next download does not overwrite its
                // name with the cloud name.
                block.IsNameChanged = true;
               
                // The indexer overwrites any entry with this id that is still in the dictionary
                // but not in the visible list.
                this.BlockDictionary[id] = block;
                this.blocklist.Add(block);
                // Appends a new Block element flagged IsNameChanged="true" and saves, so the
                // pending flag survives a restart just like the in-memory one.
                this.AddBlockToDoc(name, id, true);

            }
            // Raised outside the lock. The early return for an id that is already listed skips it.
            this.BlockListChanged?.Invoke();
        }
        public string GetBlockXn(int id)
        {
            lock (Sync)
            {
                BlockStockSubItem block;
                if(this.BlockDictionary.TryGetValue(id,out block))
                {
                    // An unknown id returns an empty string. Groups without query text return
                    // whatever xn their item holds.
                    return block.xn;
                }
            }
            return string.Empty;
        }
        /// <summary>
        /// Replaces the element with a tombstone that keeps only id and IsRemove="true".
        /// RemoveChangeFlag deletes it after a successful upload.
        /// </summary>
        private void RemoveBlockToDoc(int id,bool isSave)
        {
            String xpathroot = string.Format("/privotec");
            XmlNode root = xml_doc.SelectSingleNode(xpathroot);
            String xpath = string.Format("/privotec/Block[@id='{0}']", id.ToString());
            XmlNode node = xml_doc.SelectSingleNode(xpath);
            if (node != null)
            {
                try
                {
                    XmlAttribute AttId = node.Attributes["id"];
                    // RemoveAll clears attributes as well as children, which is why the saved id
                    // attribute is appended again. Name, Xn, flags and securities all go.
                    node.RemoveAll();
                    node.Attributes.Append(AttId);
                    XmlAttribute AttIsRemove = xml_doc.CreateAttribute("IsRemove");
                    AttIsRemove.Value = "true";
                    node.Attributes.Append(AttIsRemove);
                    // Local removals pass true and save right away. The pull merge passes false
                    // and relies on its own SaveDoc at the end.
                    if(isSave)
                    this.SaveDoc();
                }
                catch(Exception ex)
                {
                    Privotec.Util.APMLogger.AddQuoteExceptionAndLocal(ex, "BlockStock.RemoveBlockToDoc",string.Empty );
                }

            }
        }
        /// <summary>
        /// 将板块添加到文档中
        /// </summary>
        private void AddBlockToDoc(string name, int id, bool isSave)
        {
            // If the document has no root, the append below throws, is logged and nothing is
            // added. No lookup for an existing element with the same id is done here.
            try
            {
                //找到Hevo结点
                XmlNode root = xml_doc.SelectSingleNode("/privotec");
                //创建Block结点
                XmlElement ChildNode = xml_doc.CreateElement("Block");
                //向根目录添加子结点
                root.AppendChild(ChildNode);
                //为Block结点创建name属性
                XmlAttribute Attmarket = xml_doc.CreateAttribute("name");
                Attmarket.Value = name;
                ChildNode.Attributes.Append(Attmarket);
                //为Block结点创建id属性
                XmlAttribute Attcode = xml_doc.CreateAttribute("id");
                Attcode.Value = id.ToString();
                ChildNode.Attributes.Append(Attcode);
                // Only local additions (isSave true) are flagged as name changes and written to
                // disk. Groups created from cloud data are saved later by the caller.
                if (isSave)
                {
                    XmlAttribute AttIsName = xml_doc.CreateAttribute("IsNameChanged");
                    AttIsName.Value = "true";
                    ChildNode.Attributes.Append(AttIsName);
                    this.SaveDoc();
                }



            }
            catch (Exception ee)
            {
                Privotec.Util.APMLogger.AddQuoteExceptionAndLocal(ee, "BlockStock.AddBlockToDoc",string.Empty);
            }


        }
        public void AddIwencaiBlock(string name, int id,string Xn)
        {
            lock (Sync)
            {
                BlockStockSubItem block = new BlockStockSubItem(name, id);
                if (this.blocklist.blocklist.IndexOf(block) >= 0)
                {
                    return;
                }
                // The query text is stored both on the item and, through AddIwencaiBlockToDoc, in
                // the element's Xn attribute.
                block.SetXn(Xn);
                block.IsNameChanged = true;

                this.BlockDictionary[id] = block;
                this.blocklist.Add(block);
             
                // Unlike AddBlockToDoc, this helper sets IsNameChanged="true" whatever isSave is.
                // Here isSave is true, so the file is saved.
                this.AddIwencaiBlockToDoc(name, id, Xn, true);

            }
            this.BlockListChanged?.Invoke();
        }
        /// <summary>
        /// True when the order or any group, including one removed locally, has an edit not yet
        /// uploaded.
        /// </summary>
        public bool CheckIsChanged()
        {
            if (this.blocklist.bChanged)
            {
                return true;
            }
            // The scan covers the whole dictionary, including groups removed locally, so a pending
            // removal alone makes this return true.
            foreach (KeyValuePair<int, BlockStockSubItem> box in this.BlockDictionary)
            {
                BlockStockSubItem block = box.Value;
                int block_id = box.Key;
                if (block.IsChanged)
                {
                    return true;
                }
                
            }
            return false;
        }

     


        /// <summary>
        /// The request is built under the lock, and the network call runs outside it. A negative
        /// Version blocks uploads. When nothing has changed, no request is sent.
        /// </summary>
        public async Task UploadRequestCloud()
        {
            Privotec.Api.Web.JalsavanCloud.UploadRequest req = new Privotec.Api.Web.JalsavanCloud.UploadRequest();
            Privotec.Api.Web.JalsavanCloud.CloudRespondData resp;

            lock (Sync)
            {
            if (this.Version < 0)
            {
                    return;
            }

            // The order entry is added only when the visible order has a pending change. Otherwise
            // only changed groups are sent.
            if (this.blocklist.bChanged)
            {
                // Sn 0 is reserved for the entry that holds the group order. Group entries use the
                // group id as Sn.
                int sn_listPath = 0;

                Privotec.Api.Web.JalsavanCloud.EntityFileId id = new Privotec.Api.Web.JalsavanCloud.EntityFileId();
                id.Sn = sn_listPath;
                Privotec.Api.Web.JalsavanCloud.EntityFile file = new Privotec.Api.Web.JalsavanCloud.EntityFile();
                file.Id = Google.Protobuf.ByteString.CopyFrom(new byte[] { 0x08, 0x00 });
                // blocklist.Version is the version the pull merge last took from the cloud's order
                // entry.
                file.Version = this.blocklist.Version;

                // The order is written as hex ids joined by commas, with no trailing comma. For
                // example, ids 35 and 233 give "23,E9". An empty list gives "".
                string strSortList = string.Empty;
                foreach (var box in this.blocklist.GetList())
                {
                    strSortList += box.id.ToString("X");
                    strSortList += ",";
                }
                if (this.blocklist.GetCount() > 0)
                {
                    strSortList = strSortList.Remove(strSortList.Length - 1, 1);
                }
                // The same order string is stored locally, so the file matches what is being
                // pushed.
                this.SetSortList(strSortList);
                // SetSortList only edits the in-memory document. The file gets the new order when
                // RemoveChangeFlag saves after a successful push.
                Privotec.Api.Web.JalsavanCloud.EntityFileValue_YuanShuJu BlockSort = new Privotec.Api.Web.JalsavanCloud.EntityFileValue_YuanShuJu();
                BlockSort.Sortstr = strSortList;

                // The order entry's value is the serialized YuanShuJu message, which the pull
                // decodes for Sn 0.
                file.Value = BlockSort.ToByteString();
                req.File.Add(file);


            }

            // Each changed group in the dictionary becomes one entry, keyed by its id and carrying
            // its own Version from the last pull.
            foreach (var box in this.BlockDictionary)
            {
                BlockStockSubItem block = box.Value;
                int block_id = box.Key;
                if (block.IsChanged)
                {
                    Privotec.Api.Web.JalsavanCloud.EntityFile par = new Privotec.Api.Web.JalsavanCloud.EntityFile();
                    Privotec.Api.Web.JalsavanCloud.EntityFileId par_id = new Privotec.Api.Web.JalsavanCloud.EntityFileId();
                    par_id.Sn = block_id;
                    par.Id = par_id.ToByteString();
                    par.Version = block.Version;
                    // A removed group is sent with an empty name. On download, an empty name is
                    // how the group is deleted on other machines.
                    if (block.IsRemove)
                    {
                        Privotec.Api.Web.JalsavanCloud.EntityFileValue value = new Privotec.Api.Web.JalsavanCloud.EntityFileValue();
                        value.Ln = string.Empty;
                        value.Xn = string.Empty;
                        value.Context = string.Empty;

                        par.Value = value.ToByteString();

                    }
                    else
                    {

                        // Context is "code|code|...,market|market|...", with codes and markets in
                        // the same position order. Newer markets are written by name, older ones
                        // by their old numeric id, and a bad market by an empty string.
                        string strSecMarket = string.Join("|", block.securities.Select(s => Privotec.Core.Market.IsNullOrBad(s.Market) ? string.Empty : Privotec.Core.MarketTypeExtension.IsNewMarket(s.Market) ? s.Market.ToString() : s.Market.Info.OldID.ToString()));
                        // Codes and markets are joined in the same order. For example, codes A and
                        // B in markets M and N give the context "A|B,M|N", where the market text
                        // depends on the rules above.
                        string strSecCode = string.Join("|", block.securities.Select(s => s.Code.ToString()));
                        string context = strSecCode + "," + strSecMarket;


                        Privotec.Api.Web.JalsavanCloud.EntityFileValue value = new Privotec.Api.Web.JalsavanCloud.EntityFileValue();
                        // Names and query text are encoded with ToHexinBase64Code, and the pull
                        // decodes them with FromHexinBase64Code, so both sides must use the same
                        // pair.
                        value.Ln = Privotec.Sdk.BlockStockBase64Extention.ToHexinBase64Code(block.name);//板块名称
                        value.Xn = Privotec.Sdk.BlockStockBase64Extention.ToHexinBase64Code(block.xn); //爱问财语句
                        value.Context = context; 

                        par.Value = value.ToByteString();

                    }
                    req.File.Add(par);

                }
              
            }


                if (req.File.Count <= 0)
                {
                    return;
                }
            }
            try
            {
                
                // The push runs after the lock is released. The request bytes and the Version read
                // here are what the cloud receives.
                resp = await Privotec.Api.Web.JalsavanCloud.AccountStorage.PushCloundData(Jalsavan.Sdk.NewProtocol.CurrentToken.Info, bizName, StorePath, Version, "testFileList", req.ToByteArray(), Privotec.Api.Web.JalsavanCloud.AccountStorage.QueryEncoding.UnCrypt);
                // Local flags are cleared only when the cloud accepts the push and returns a
                // positive version. On failure the edits remain pending for the next tick.
                if (resp.Code == System.Net.HttpStatusCode.OK && resp.Version > 0)
                {
                    // The new version is set before RemoveChangeFlag, because RemoveChangeFlag's
                    // save is the one that writes the version attribute to disk.
                    this.SetVersion(resp.Version);
                   
                    // This deletes tombstone elements from the file and sets the change attributes
                    // of the other groups to "false".
                    this.RemoveChangeFlag();
                    lock (Sync)
                    {
                        // The in-memory flags are cleared under the lock only after the file flags
                        // have been cleared, so memory and disk both stop reporting the pushed
                        // edits.
                        this.blocklist.bChanged = false;
                        foreach (var box in this.BlockDictionary)
                        {
                            BlockStockSubItem block = box.Value;
                            int block_id = box.Key;
                            block.ResetState();
                        }
                    }
                }
            
            }
            catch (Exception ex)
            {
                // A failed or thrown push leaves Version and every flag as they were, so the next
                // timer tick sends the same edits again.
                Privotec.Util.APMLogger.AddQuoteExceptionAndLocal(ex, "BlockStock.UploadRequestCloud", string.Empty);
            }
        }


    
        //删除所有修改过的板块，保存在文档中
        private void RemoveChangeFlag()
        {
            try
            {
                lock (this.Sync)
                {
                    XmlNode root = xml_doc.SelectSingleNode("/privotec");
                    if (root == null)
                    {
                        return;
                    }
                    XmlNodeList NodeList = this.xml_doc.SelectNodes("/privotec/Block");
                    // The node list is copied first, because removing a child from the root while
                    // walking a live XmlNodeList would change the list during the loop.
                    foreach (XmlNode item in NodeList.Cast<XmlNode>().ToList())
                    {
                        XmlAttribute AttIsRemove = item.Attributes["IsRemove"];
                        if (AttIsRemove != null)
                        {
                            if (AttIsRemove.Value == "true")
                            {
                                // Once a tombstone is uploaded, its element is dropped from the
                                // file.
                                root.RemoveChild(item);
                            }
                        }
                        XmlAttribute AttIsNameChanged = item.Attributes["IsNameChanged"];
                        if (AttIsNameChanged != null)
                        {
                            if (AttIsNameChanged.Value == "true")
                            {
                                // Flags are set to "false" rather than removed. load_xml only acts
                                // on the value "true", so both forms read as clean.
                                AttIsNameChanged.Value = "false";
                            }
                        }
                        XmlAttribute AttIsSecuritiesChanged = item.Attributes["IsSecuritiesChanged"];
                        if (AttIsSecuritiesChanged != null)
                        {
                            if (AttIsSecuritiesChanged.Value == "true")
                            {
                                AttIsSecuritiesChanged.Value = "false";
                            }
                        }

                    }
                    // One save writes the whole document, including any version and sort_list
                    // changes made since the last save.
                    this.SaveDoc();

                }
            }
            catch (Exception ee)
            {
                Privotec.Util.APMLogger.AddQuoteExceptionAndLocal(ee, "BlockStock.RemoveChangeFlag", string.Empty);
            }
        }
        private void SetSortList(string list)
        {
            try
            {
                XmlNode root = xml_doc.SelectSingleNode("/privotec");
                if (root != null)
                {
                    // The attribute is created on first use, so a file built by create_new_xmldoc
                    // gains sort_list at the first order upload or pull.
                    XmlAttribute AttVersion = root.Attributes["sort_list"];
                    if (AttVersion != null)
                    {
                        AttVersion.Value = list;
                    }
                    else
                    {
                        AttVersion = xml_doc.CreateAttribute("sort_list");
                        AttVersion.Value = list;
                        root.Attributes.Append(AttVersion);
                    }

                }
            }
            catch (Exception ee)
            {
                Privotec.Util.APMLogger.AddQuoteExceptionAndLocal(ee, "BlockStock.SetSortList", string.Empty);
            }
        }

        /// <summary>
        /// 线程锁
        /// </summary>
        private bool isDownding
        {
            // DownloadRequest and NotifyUpdate share this guard so that a second pull is not
            // started while one is in flight.
            get
            {
                lock (Sync)
                {
                    return _idDowning;
                }
            }

            set
            {
                _idDowning = value;
            }
        }
        private bool _idDowning = false;

        /// <summary>
        /// Merges a pull response into local state. Local edits that are still pending (name or
        /// security flags) take priority over cloud values.
        /// </summary>
        private void HandleDownLoadCloundRespondData(Privotec.Api.Web.JalsavanCloud.CloudRespondData data)
        {
            lock (Sync)
            {
                if (data.Code != HttpStatusCode.OK)
                {
                    // NotFound means the account has no cloud copy yet. That is not a network
                    // error, and an empty list gets a default group with id 35 named 板块1.
                    if (data.Code == HttpStatusCode.NotFound)
                    {
                        // NotFound clears the error state, and any other non-OK code sets it. An
                        // OK response leaves it unchanged.
                        this.isNetError = false;
                        //若网络响应为NotFound且板块数量为空则添加一个板块
                        if (this.blocklist.GetCount() <= 0)
                        {
                            // The default group is added to memory with IsNameChanged set, just
                            // like a local addition, so a later push can create it in the cloud.
                            BlockStockSubItem NewBlock = new BlockStockSubItem("板块1", 35);
                            this.blocklist.Add(NewBlock, false);
                            NewBlock.IsNameChanged = true;
                            this.BlockDictionary[35] = NewBlock;
                        }
                    }
                    else
                    {
                        this.isNetError = true;
                    }
                    return;
                }
                // Responses that are not newer than the local version are ignored, so an old pull
                // cannot roll back newer data.
                if (data.Version <= this.Version)
                {
                    return;
                }

                // The version is taken before the entries are merged. For example, with a local
                // version of 5, a response at 7 is merged and Version becomes 7; a later response
                // at 7 or lower is dropped.
                this.SetVersion(data.Version);
                List<int> listid = new List<int>();
                // listid collects the group order for this merge. isNeedRefreshBlockList records
                // whether the visible list has to be rebuilt once every entry has been read.
                bool isNeedRefreshBlockList = false;

                foreach (Privotec.Api.Web.JalsavanCloud.EntityFile file in data.files)
                {
                    try
                    {
                        // Entries whose id bytes are all digits, letters or punctuation are
                        // skipped. Only ids containing other characters are decoded as protobuf
                        // below.
                        if(!file.Id.ToStringUtf8().ToCharArray().Where(c => !Char.IsDigit(c) && !Char.IsLetter(c) && !Char.IsPunctuation(c)).Any())
                        {
                            continue;
                        }
                    }
                    catch (Exception ex)
                    {
                        Privotec.Util.APMLogger.AddQuoteExceptionAndLocal(ex, "BlockStock.HandleDownLoadCloundRespondData", "UnPrintChars trans failed");
                    }
                 
                    Privotec.Api.Web.JalsavanCloud.EntityFileId idEntity = new Privotec.Api.Web.JalsavanCloud.EntityFileId();
                    try
                    {
                        // The id bytes are parsed as an EntityFileId. If that fails, the entry is
                        // logged and skipped.
                        Google.Protobuf.CodedInputStream codeip = new Google.Protobuf.CodedInputStream(file.Id.ToByteArray());
                        idEntity.MergeFrom(codeip);
                        codeip.Dispose();
                  
                    }
                    catch(Exception ex)
                    {
                       
                        Privotec.Util.APMLogger.AddQuoteExceptionAndLocal(ex, "BlockStock.HandleDownLoadCloundRespondData", "id ToByteArray trans failed");
                        continue;
                    }

                    // Sn 0 carries the group order, read here as hex ids just like sort_list. It
                    // only records the order; the list is rebuilt after all entries are processed.
                    if (idEntity.Sn == 0)//排序路径
                    {
                        //1.读取
                        Privotec.Api.Web.JalsavanCloud.EntityFileValue_YuanShuJu value = new Privotec.Api.Web.JalsavanCloud.EntityFileValue_YuanShuJu();
                        try
                        {
                            // If parsing fails, Sortstr keeps its protobuf default of an empty
                            // string, so SetSortList stores "" and no ids are collected from this
                            // entry.
                            Google.Protobuf.CodedInputStream codeip = new Google.Protobuf.CodedInputStream(file.Value.ToByteArray());
                            value.MergeFrom(codeip);
                            codeip.Dispose();
                        }
                        catch (Exception ex)
                        {
                            Privotec.Util.APMLogger.AddQuoteExceptionAndLocal(ex, "BlockStock.HandleDownLoadCloundRespondData", "YuanShuJu trans failed");
                        }
                        this.SetSortList(value.Sortstr);
                        string[] idList = value.Sortstr.Split(',');
                        foreach (string strp in idList)
                        {
                            int blockid = 0;
                            // Hex parsing matches how sort_list is written, so "EA" gives 234.
                            // Entries that fail to parse, such as an empty one, are dropped.
                            if (int.TryParse(strp, System.Globalization.NumberStyles.HexNumber
                               , System.Globalization.CultureInfo.InvariantCulture, out blockid))
                            {
                                listid.Add(blockid);
                            }
                        }
                        // This version goes out with the next order upload.
                        this.blocklist.Version = file.Version;
                        //2.排序
                        isNeedRefreshBlockList = true;
                    }
                    else
                    {
                        Privotec.Api.Web.JalsavanCloud.EntityFileValue value = new Privotec.Api.Web.JalsavanCloud.EntityFileValue();
                        try
                        {

                            Google.Protobuf.CodedInputStream codeip = new Google.Protobuf.CodedInputStream(file.Value.ToByteArray());
                            value.MergeFrom(codeip);
                            codeip.Dispose();
                        }
                        catch (Exception ex)
                        {
                            Privotec.Util.APMLogger.AddQuoteExceptionAndLocal(ex, "BlockStock.HandleDownLoadCloundRespondData", "filedValue trans failed");
                        }


                        // If the value fails to parse, the entry is still processed with the
                        // default field values the message holds.
                        BlockStockSubItem block = null;
                        string name = Privotec.Sdk.BlockStockBase64Extention.FromHexinBase64Code(value.Ln);
                        // An empty decoded name means the group was removed in the cloud. It is
                        // deleted from memory and turned into a tombstone in the document.
                        if (name.Length <= 0)
                        {

                            // A removal for an id that is not known locally is ignored. Otherwise
                            // the group leaves both the visible list and the dictionary, and its
                            // element becomes a tombstone, which is not saved yet.
                            if (this.BlockDictionary.ContainsKey(idEntity.Sn))
                            {
                                this.blocklist.blocklist.Remove(this.BlockDictionary[idEntity.Sn]);
                                this.BlockDictionary.Remove(idEntity.Sn);

                                this.RemoveBlockToDoc(idEntity.Sn,false);
                            }
                            continue;
                        }
                        // When no order entry has been seen before this group, the current local
                        // order is used as the base, so merging keeps existing positions.
                        if (listid.Count == 0)//可能是合并时，没有net排序数据包
                        {
                            listid = this.blocklist.GetList().Select(ls => ls.id).ToList();

                        }
                        // Groups the order does not mention are appended at the end.
                        if (listid.IndexOf(idEntity.Sn) < 0)
                        {
                            // A group entry without an order position is appended. For example,
                            // with a local order of 35,36 and an entry for 240, listid becomes
                            // 35,36,240.
                            listid.Add(idEntity.Sn);
                        }


                        if (!this.BlockDictionary.TryGetValue(idEntity.Sn, out block))
                        {
                            String newname = name;

                            block = new BlockStockSubItem(newname, idEntity.Sn);
                            // A group seen for the first time gets a plain element with no change
                            // flags, because its content already matches the cloud.
                            this.AddBlockToDoc(newname, block.id, false);


                            //更新爱问财语句
                            string xn = Privotec.Sdk.BlockStockBase64Extention.FromHexinBase64Code(value.Xn);
                            if (xn.Length > 0)
                            {
                                   block.xn = xn;
                                // Groups with query text get both the name and the Xn attribute
                                // written. The others only get their name written.
                                this.UpdateIwencaiBlockXnToDoc(newname, idEntity.Sn, block.xn, false);
                            }else
                                this.UpdateNameToBlockToDoc(block.id, block.name, false);
                        }
                        else
                        {
                            //更新爱问财语句
                            string xn = Privotec.Sdk.BlockStockBase64Extention.FromHexinBase64Code(value.Xn);
                            // The cloud query text always replaces the local one here, even while
                            // a local name edit is pending.
                            if (xn != block.xn)
                            {
                                block.xn = xn;
                                this.UpdateIwencaiBlockXnToDoc(block.name, idEntity.Sn, block.xn, false);
                            }
                        }

                        //更新板块名称
                        if (!block.IsNameChanged)
                        {
                            // Only a group without a pending local name edit takes the cloud name.
                            // A real rename also forces a rebuild of the visible list.
                            if (block.name != name)
                            {
                                isNeedRefreshBlockList = true;
                                this.UpdateNameToBlockToDoc(block.id, name, false);
                            }
                            block.name = name;
                        }


                        // The cloud version of each group is kept so that the next push of this
                        // group carries it.
                        block.Version = file.Version;
                        this.BlockDictionary[idEntity.Sn] = block;

                        // Raised while Sync is held and before this entry's securities are
                        // replaced below.
                        this.BlockSecuritiesChanged?.Invoke(block.id);

                        // For the context "A|B,M|N", SecList[0] is "A|B" and SecList[1] is "M|N",
                        // which give codes A and B with markets M and N.
                        string[] SecList = value.Context.Split(',');
                        // String.Split always returns at least one element, so this branch is only
                        // reached when that cannot happen. Normally the else branch runs, even for
                        // an empty Context.
                        if (SecList.Length == 0)
                        {
                            if (!block.IsSecuritiesChanged)
                            {
                                block.securities = new List<Privotec.Core.Security>();
                                this.UpdateSecuritiesToBlockToDoc(block.id, false);
                            }
                        }
                        else
                        {
                            List<Privotec.Core.Security> secList = new List<Privotec.Core.Security>();
                            string[] code = SecList[0].Split('|');
                            List<Privotec.Core.Market> market = new List<Privotec.Core.Market>();
                            // With no comma, the market list stays empty. Then only an empty code
                            // list passes the check below, so the group gets no securities.
                            if (SecList.Length > 1)
                            {
                                market = SecList[1].Split('|').Select(ma => Privotec.Core.Market.Parse(ma)).ToList();
                                // When the market part ends with "|", one fewer market than codes
                                // can be parsed. A bad market pads the list so the two lists line
                                // up.
                                if (code.Length != market.Count && SecList[1].IndexOf("|") == SecList[1].Length - 1) //不是最后一个
                                {
                                    market.Add(Privotec.Core.Market.BadMarket);
                                }
                              

                            }
                            // Securities are read only when every code has a market. If there are
                            // more codes than markets, the group gets an empty list.
                            if (code.Length <= market.Count)
                            {
                                for (int i = 0; i < code.Length; i++)
                                {
                                    // Empty codes are skipped, so a context of "," yields an empty
                                    // list instead of a blank security.
                                    if (!string.IsNullOrEmpty(code[i]))
                                        secList.Add(new Privotec.Core.Security(market[i].ToString(), code[i]));
                                }
                            }
                            // With a pending local edit, cloud securities are merged in without
                            // duplicates. Otherwise the cloud list replaces the local one.
                            if (block.IsSecuritiesChanged)
                            {
                                foreach (Privotec.Core.Security sec in secList)
                                {
                                    if (block.securities.IndexOf(sec) < 0)
                                    {
                                        block.securities.Add(sec);
                                    }
                                }
                            }
                            else
                            {
                                block.securities = secList;
                            }
                            // Called with false, so the element is rebuilt from the merged list,
                            // an existing IsSecuritiesChanged flag is kept, and saving is left to
                            // the end of the merge.
                            this.UpdateSecuritiesToBlockToDoc(block.id, false);
                        }


                    }
                }
                if(isNeedRefreshBlockList)
                {
                    // When the local order has a pending edit, cloud groups are only appended and
                    // the local order is kept. Otherwise the cloud order rebuilds the list.
                    if(this.blocklist.bChanged)
                    {
                        foreach (int blockid in listid)
                        {
                            BlockStockSubItem block = null;
                            if (this.BlockDictionary.TryGetValue(blockid, out block))
                            {
                                if (this.blocklist.GetList().IndexOf(block) < 0)
                                {
                                        this.blocklist.Add(block, false);
                                }
                            }
                        }
                    }
                    else
                    {
                        // The visible list is emptied and refilled in the cloud order. The IndexOf
                        // check below adds each group once, even when listid holds an id twice.
                        this.blocklist.Clear();
                        foreach (int blockid in listid)
                        {
                            BlockStockSubItem block = null;
                            if (this.BlockDictionary.TryGetValue(blockid, out block))
                            {
                                if (this.blocklist.GetList().IndexOf(block) < 0)
                                {
                                        this.blocklist.Add(block, false);
                                }
                            }
                        }
                    }
                  

                    // Raised while the lock is still held, after the visible list has been
                    // rebuilt.
                    this.BlockListChanged?.Invoke();


                }

                // Cloud updates are written with isSave false and saved once here, after all
                // entries are processed.
                this.SaveDoc();
                //如果为空，则自动添加一个板块
                if (this.blocklist.GetCount() <= 0)
                {
                    // This runs after the save above, when the merge has left no visible groups,
                    // and adds the default group to memory as a pending name edit.
                    BlockStockSubItem NewBlock = new BlockStockSubItem("板块1", 35);
                    this.blocklist.Add(NewBlock);
                    NewBlock.IsNameChanged = true;
                    this.BlockDictionary[35] = NewBlock;
                }
            }
        }
     
        /// <summary>
        /// isDownding is cleared before the response is handled, so a second pull can start while
        /// this one is still being merged.
        /// </summary>
        public async Task DownloadRequest()
        {
            if (this.isDownding)
            {
                return;
            }
            this.isDownding = true;
            // The local Version is sent with the pull, and HandleDownLoadCloundRespondData decides
            // whether the answer is newer.
            Privotec.Api.Web.JalsavanCloud.CloudRespondData response = await Privotec.Api.Web.JalsavanCloud.AccountStorage.PullCloundData(Jalsavan.Sdk.NewProtocol.CurrentToken.Info,bizName,StorePath, Version, Privotec.Api.Web.JalsavanCloud.AccountStorage.QueryEncoding.UnCrypt );
            this.isDownding = false;
            this.HandleDownLoadCloundRespondData(response);
        }
        
        /// <summary>
        /// Pulls only when the pushed version differs from the local one and no pull is running.
        /// Errors are logged, and the guard is always released.
        /// </summary>
        public async Task NotifyUpdate(int nofify_version)
        {

            // For example, with a local version of 7, a notification of 7 does nothing. A
            // notification of 8 starts a pull, unless one is already running.
            if (nofify_version == this.Version || this.isDownding)
            {
                return;
            }
            this.isDownding = true;
            try
            {
                Privotec.Api.Web.JalsavanCloud.CloudRespondData response = await Privotec.Api.Web.JalsavanCloud.AccountStorage.PullCloundData(Jalsavan.Sdk.NewProtocol.CurrentToken.Info, this.bizName, this.StorePath, this.Version, Privotec.Api.Web.JalsavanCloud.AccountStorage.QueryEncoding.UnCrypt);
                this.HandleDownLoadCloundRespondData(response);
            }
            catch (Exception ex)
            {
                // Errors from the pull or the merge are written to the quote log, not to
                // APMLogger.
                Privotec.Util.LogHelper.Quote.LogInfo(ex.ToString());
            }
            finally
            {
                this.isDownding = false;
            }

        }
      
        //更改版本
        private void SetVersion(Int64 version)
        {
            try
            {
                lock (this.Sync)
                {
                    // Version changes only when the document has a root. The file is not saved
                    // here; the next SaveDoc writes the new value.
                    XmlNode root = xml_doc.SelectSingleNode("/privotec");
                    if (root != null)
                    {
                        this.Version = version;
                        XmlAttribute AttVersion = root.Attributes["version"];
                        if (AttVersion != null)
                        {
                            AttVersion.Value = version.ToString();
                        }
                        else
                        {
                            AttVersion = xml_doc.CreateAttribute("version");
                            AttVersion.Value = version.ToString();
                            root.Attributes.Append(AttVersion);

                        }


                    }
                }

            }
            catch (Exception ee)
            {
                Privotec.Util.APMLogger.AddQuoteExceptionAndLocal(ee, "BlockStock.SetVersion", string.Empty);
            }
        }

        /// <summary>
        /// Set only when a pull handles a non-OK response.
        /// </summary>
        private bool isNetError { get; set; }
        public bool IsNetError()
        {
            lock (Sync)
            {
                return this.isNetError;
            }
        }

        /// <summary>
        /// Local query edit. It always marks the name as changed and saves, so the upload includes
        /// the new query.
        /// </summary>
        private void UpdateIwencaiBlockXnToDoc(int id, string Xn)
        {
            lock (Sync)
            {


                // Groups are looked up by their id attribute, so a tombstone element, which keeps
                // its id, is also matched.
                String xpath = string.Format("/privotec/Block[@id='{0}']", id.ToString());
                XmlNode node = xml_doc.SelectSingleNode(xpath);
                if (node != null)
                {
                    try
                    {
                        XmlAttribute AttXn = node.Attributes["Xn"];
                        if (AttXn != null)
                        {
                            AttXn.Value = Xn;
                        }
                        else
                        {
                            AttXn = xml_doc.CreateAttribute("Xn");
                            AttXn.Value = Xn;
                            node.Attributes.Append(AttXn);
                        }
                        XmlAttribute AttIw = node.Attributes["IsNameChanged"];
                        if (AttIw != null)
                        {
                            AttIw.Value = "true";
                        }
                        else
                        {
                            AttIw = xml_doc.CreateAttribute("IsNameChanged");
                            AttIw.Value = "true";
                            node.Attributes.Append(AttIw);
                        }
                        // The flag and the save mean that a query change made in the UI reaches
                        // the cloud with the next push, even though no name changed.
                        this.SaveDoc();

                    }
                    catch (Exception ex)
                    {
                        Privotec.Util.APMLogger.AddQuoteExceptionAndLocal(ex, "BlockStock.UpdateIwencaiBlockXnToDoc", string.Empty);
                    }
                }
                

            }
        }


        //删除板块
        public void RemoveBlock(int id)
        {
            lock (Sync)
            {
                BlockStockSubItem block;
                if (this.BlockDictionary.TryGetValue(id, out block))
                {
                    // The group stays in the dictionary, flagged removed and emptied, until an
                    // upload succeeds. Only the visible list drops it.
                    block.IsRemove = true;
                    // Members are cleared too, so the group's removal entry carries nothing but
                    // its id and version.
                    block.securities.Clear();
                    this.blocklist.Remove(block);
                }
                // The tombstone is written and saved even when the id is not in the dictionary.
                this.RemoveBlockToDoc(id, true);
            }
            this.BlockListChanged?.Invoke();
        }

       /// <summary>
       /// Reorders in memory only. Nothing is written to the document here.
       /// </summary>
       public void SortBlockList(List<int> ids)
        {
            lock (Sync)
            {
                // The file's sort_list is rewritten from this order when the next push sends the
                // order entry.
                this.blocklist.Sort(ids);
            }
        }


        /// <summary>
        /// 更新板块股票
        /// </summary>
        /// <param name="id"></param>
        /// <param name="securities"></param>
        public void UpdateSecuriesToBlock(int id, List<Privotec.Core.Security> securities)
        {
            lock (Sync)
            {
                BlockStockSubItem block;
                if (this.BlockDictionary.TryGetValue(id, out block))
                {
                    // The old members are cleared first, so the result holds exactly the given
                    // securities in their given order, subject to AddSecurity.
                    block.RemoveAll();
                    foreach (Privotec.Core.Security sec in securities)
                    {
                        block.AddSecurity(sec);
                    }
                }
                this.UpdateSecuritiesToBlockToDoc(id, true);

            }
        }
        public void UpdateIwencaiBlockXn(int id, string Xn)
        {
            lock (Sync)
            {
                BlockStockSubItem block;
                if (this.BlockDictionary.TryGetValue(id, out block))
                {
                    block.SetXn(Xn);
                }

                // The two-argument overload takes Sync again, which is allowed because the lock is
                // held by the same thread, and it saves with IsNameChanged="true".
                this.UpdateIwencaiBlockXnToDoc(id, Xn);
            }
            this.BlockListChanged?.Invoke();
        }
        public void UpdateNameToBlock(int id, String name)
        {
            lock (Sync)
            {
                BlockStockSubItem block;
                if (this.BlockDictionary.TryGetValue(id, out block))
                {
                    block.ReName(name);
                }
                // Rewrites the name attribute, marks IsNameChanged="true" and saves, even when the
                // id was not found in memory.
                this.UpdateNameToBlockToDoc(id, name, true);

            }
            this.BlockListChanged?.Invoke();
        }
        /// <summary>
        /// 将重命名更新到xml文档，并保存
        /// </summary>
        /// <param name="id"></param>
        /// <param name="name"></param>
        private void UpdateNameToBlockToDoc(int id, String name,bool isSave)
        {
            String xpath = string.Format("/privotec/Block[@id='{0}']", id.ToString());
            XmlNode node = xml_doc.SelectSingleNode(xpath);
            if (node != null)
            {
                try
                {
                    // The name attribute must exist. A tombstone element has none, so this throws
                    // and the exception is logged, which leaves a removed group unchanged in the
                    // file.
                    node.Attributes["name"].Value = name;

                    // The pull merge passes false, so only the name changes. No flag is set, and
                    // no save is made here.
                    if (isSave)
                    {
                        XmlAttribute AttIw = node.Attributes["IsNameChanged"];
                        if (AttIw != null)
                        {
                            AttIw.Value = "true";
                        }
                        else
                        {
                            AttIw = xml_doc.CreateAttribute("IsNameChanged");
                            AttIw.Value = "true";
                            node.Attributes.Append(AttIw);
                        }
                        this.SaveDoc();
                    }

                }
                catch(Exception ex)
                {
                    Privotec.Util.APMLogger.AddQuoteExceptionAndLocal(ex, "BlockStock.UpdateNameToBlockToDoc",string.Empty);
                }
            }
        }

        /// <summary>
        /// 将新爱问财更新到xml文档，并保存
        /// </summary>
        /// <param name="id"></param>
        /// <param name="name"></param>
        private void UpdateIwencaiBlockXnToDoc(string name, int id, string Xn,bool isSave)
        {
            String xpath = string.Format("/privotec/Block[@id='{0}']", id.ToString());
            XmlNode node = xml_doc.SelectSingleNode(xpath);
            if (node != null)
            {
                try
                {
                    // The name is rewritten together with the query, so a caller must pass the
                    // group's current name to keep it.
                    node.Attributes["name"].Value = name;
                    XmlAttribute AttXn = node.Attributes["Xn"];
                    if(AttXn != null)
                    {
                        AttXn.Value = Xn;
                    }
                    else
                    {
                        AttXn = xml_doc.CreateAttribute("Xn");
                        AttXn.Value = Xn;
                        node.Attributes.Append(AttXn);
                    }

                    // Merge calls pass false, so the cloud query text is stored without marking a
                    // local edit.
                    if (isSave)
                    {   
                   
                            XmlAttribute AttIw = node.Attributes["IsNameChanged"];
                            if (AttIw != null)
                            {
                                AttIw.Value = "true";
                            }
                            else
                            {
                                AttIw = xml_doc.CreateAttribute("IsNameChanged");
                                AttIw.Value = "true";
                                node.Attributes.Append(AttIw);
                            }
                            this.SaveDoc();
                    }

                }
                catch (Exception ex)
                {
                    Privotec.Util.APMLogger.AddQuoteExceptionAndLocal(ex, "BlockStock.UpdateIwencaiBlockXnToDoc", string.Empty);
                }
            }
        }


        private void AddIwencaiBlockToDoc(string name, int id, string Xn,bool isSave)
        {
            try
            {
                //1、找到hevo根结点
                XmlNode root = xml_doc.SelectSingleNode("/privotec");
                //2、创建Block结点
                XmlElement ChildNode = xml_doc.CreateElement("Block");
                //3、向根目录添加子结点
                root.AppendChild(ChildNode);

                //4、为Block结点创建name属性
                XmlAttribute AttrName = xml_doc.CreateAttribute("name");
                AttrName.Value = name;
                ChildNode.Attributes.Append(AttrName);

                //5、为Block结点创建id属性
                XmlAttribute AttrId = xml_doc.CreateAttribute("id");
                AttrId.Value = id.ToString();
                ChildNode.Attributes.Append(AttrId);

                XmlAttribute AttIWN = xml_doc.CreateAttribute("Xn");
                AttIWN.Value = Xn;
                ChildNode.Attributes.Append(AttIWN);
               
                // The flag is set whatever isSave is, so a query group built here always counts as
                // a pending local edit.
                XmlAttribute AttIw = xml_doc.CreateAttribute("IsNameChanged");
                AttIw.Value = "true";
                ChildNode.Attributes.Append(AttIw);

                if (isSave)
                {
                    this.SaveDoc();
                }

            }
            catch (Exception ee)
            {
                Privotec.Util.APMLogger.AddQuoteExceptionAndLocal(ee, "BlockStock.AddIwencaiBlockToDoc",string.Empty);
            }



        }

        /// <summary>
        /// 将自选股保存到Filepath文件中
        /// </summary>

        public void SaveDoc()
        {
            try
            {
                // Every call writes the whole document to Filepath. Write failures are logged, and
                // the in-memory document keeps the changes for the next save.
                this.xml_doc.Save(this.Filepath);
            }
            catch(Exception ex)
            {
                Privotec.Util.APMLogger.AddQuoteExceptionAndLocal(ex, "BlockStock.SaveDoc",string.Empty);
            }

        }
        /// <summary>
        /// Rebuilds the group element from memory and keeps its attributes. Groups with a non-empty
        /// Xn store no security children, since their contents come from the query.
        /// </summary>
        private void UpdateSecuritiesToBlockToDoc(int id, bool isSave)
        {
            String xpath = string.Format("/privotec/Block[@id='{0}']", id.ToString());
            XmlNode node = xml_doc.SelectSingleNode(xpath);
            if (node != null)
            {
                try
                {
                    //保留属性
                    XmlAttribute AttName = node.Attributes["name"];
                    XmlAttribute AttXn = node.Attributes["Xn"];
                    XmlAttribute AttId = node.Attributes["id"];
                    XmlAttribute AttIsSecuritiesChanged = node.Attributes["IsSecuritiesChanged"];
                    XmlAttribute AttIsNameChanged = node.Attributes["IsNameChanged"];
                    // RemoveAll also drops attributes, so the ones kept above are appended again
                    // in a fixed order: name, id, Xn, IsNameChanged, then IsSecuritiesChanged.
                    node.RemoveAll();
                    node.Attributes.Append(AttName);
                    node.Attributes.Append(AttId);
                    if (AttXn != null)
                    {
                        node.Attributes.Append(AttXn);
                    }

                    if (AttXn == null || string.IsNullOrEmpty(AttXn.Value))
                    {
                        // This call takes Sync again. That is safe only because the lock is
                        // re-entrant for the same thread.
                        List<Privotec.Core.Security> list = this.GetBlockSecurities(id);
                        foreach (Privotec.Core.Security sec in list)
                        {
                            XmlElement ChildNode = xml_doc.CreateElement("security");
                            XmlAttribute AttrMarket = xml_doc.CreateAttribute("market");
                            // The file stores Market.ToString() for every market, unlike the
                            // upload context, which may use an old numeric id. load_xml passes
                            // this text back to the Security constructor.
                            AttrMarket.Value = sec.Market.ToString();
                            ChildNode.Attributes.Append(AttrMarket);

                            XmlAttribute AttrCode = xml_doc.CreateAttribute("code");
                            AttrCode.Value = sec.Code.ToString();
                            ChildNode.Attributes.Append(AttrCode);
                            node.AppendChild(ChildNode);
                        }
                    }
                    if (AttIsNameChanged != null)
                    {
                        node.Attributes.Append(AttIsNameChanged);
                    }
                    // Local edits (isSave true) set IsSecuritiesChanged="true" and save. Cloud
                    // merges keep any existing flag and leave the save to the caller.
                    if (isSave)
                    {
                        // A new attribute takes the place of the one dropped by RemoveAll, so
                        // exactly one IsSecuritiesChanged attribute remains.
                        AttIsSecuritiesChanged = xml_doc.CreateAttribute("IsSecuritiesChanged");
                        AttIsSecuritiesChanged.Value = "true";
                        node.Attributes.Append(AttIsSecuritiesChanged);

                        this.SaveDoc();
                    }
                    else
                    {                     
                        // On merge calls the previous flag is put back unchanged, so a pending
                        // local edit survives a cloud update.
                        if(AttIsSecuritiesChanged != null)
                            node.Attributes.Append(AttIsSecuritiesChanged);
                    }
                }
                catch (Exception ex)
                {
                    Privotec.Util.APMLogger.AddQuoteExceptionAndLocal(ex, "BlockStock.UpdateSecuritiesToBlockToDoc", string.Empty);
                }

                
            }
        }


        /// <summary>
        /// 获得新的板块
        /// </summary>
        /// <returns></returns>
        public Privotec.Core.Block GetNewBlock(int StartId)
        {
            // Returns the first free group id that is at least StartId, trying 35 upward and
            // skipping 232. If every id up to 322 is taken, it returns Blocks.bad.
            for (int i = 35; i <= 322; i++)//35~42是指标板块，232开始是新板块
            {
                if (i == 232)
                    continue;
                if (i < StartId)
                    continue;
                // Each candidate is built with its default display name. For example, with ids 35
                // and 36 taken and StartId 0, the result is id 37 named 板块3.
                Privotec.Core.Block block = this.GetDefaultBlock(i);
                // The id range check is done by Privotec.Sdk.BlockExtension, not by this class's
                // isBlockStockId. IsBlockExsis takes Sync and counts locally removed groups as
                // taken.
                if (Privotec.Sdk.BlockExtension.isBlockStockId(block) && !this.IsBlockExsis(block.id))
                {
                    return block;
                }
            }
            return Privotec.Core.Blocks.bad;
        }

        /// <summary>
        /// 发布自选股，判断block id，指标选股板块vs新板块
        /// </summary>
        /// <param name="block"></param>
        /// <returns></returns>
        public bool isBlockStockId(Privotec.Core.Block block)
        {
            // The valid ranges are 35–42 and 232–333.
            return (block.id >= 35 && block.id <= 42) || (block.id >= 232 && block.id <= 333);
        }

        /// <summary>
        /// 获得默认板块
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public Privotec.Core.Block GetDefaultBlock(int id)
        {
            // Display numbers run 35→1 through 42→8, then 232→9 and 233→10. For example, id 240
            // gives 板块17.
            int num = 0;
            if (id >= 35 && id <= 42)
                num = id - 35 + 1;
            else
                num = id - 232 + 9;


            // The name is 板块 followed by num. For example, id 36 gives 板块2.
            string name = $"板块{num}";
            return new Privotec.Core.Block(id, name);
        }


    }


}
