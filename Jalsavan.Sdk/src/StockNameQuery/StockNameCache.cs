/*
 * Keeps a local SQLite index of security codes, names and pinyin spellings, plus a second table of
 * per-market version strings, behind one shared instance. OpenConnection creates the folder,
 * database file and tables as needed. Callers set DataCache and call InsertAllData for a full
 * load, or set DiffDataCache and call InsertDiffData to apply changes, after which ReWriteDBCrc
 * sets each touched market's version to a date plus a CRC of its rows. Searches by keyword, market
 * or code read only rows tagged CommonData, with SQL built by string interpolation. The static
 * _sync lock guards instance creation, queries and writes; C# locks are reentrant, so a locked
 * query can reopen the connection through OpenConnection, which takes the same lock.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Data;
using Privotec.Core;
using Privotec.Core.Protocols;
using Privotec.Util;
using Privotec.Util.PinYin;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Data.Common;
using System.Linq;
using System.Reflection;

namespace Jalsavan.Sdk.StockNameQuery
{
    /// <summary>
    /// 股票索引缓存
    /// </summary>
    public class StockNameCache
    {
        #region Private members

        /// <summary>
        /// volatile so the unlocked null test in Instance sees a fully constructed object written
        /// by another thread.
        /// </summary>
        private static volatile StockNameCache _stockNameCache = null;
        /// <summary>
        /// One static lock serves both singleton creation and every locked query and write, so
        /// these never run concurrently.
        /// </summary>
        private static object _sync = new object();
        /// <summary>
        /// Null until OpenConnection succeeds, and set back to null when opening fails, which makes
        /// GetData try again on its next call.
        /// </summary>
        private SQLiteConnection _connection = null;
        /// <summary>
        /// Empty until DirPath is first read; the computed folder is cached here after that.
        /// </summary>
        private string _dirpath = string.Empty;
        /// <summary>
        /// Used by ReWriteDBCrc to hash a market's rows into its version string.
        /// </summary>
        private CommonCRC32 _commonCRC32 = new CommonCRC32();
        #endregion Private members

        /// <summary>
        /// Double-checked creation of the single instance under _sync.
        /// </summary>
        public static StockNameCache Instance
        {
            get
            {
                if (_stockNameCache == null)
                {
                    lock (_sync)
                    {
                        if (_stockNameCache == null)
                            _stockNameCache = new StockNameCache();
                    }
                }
                return _stockNameCache;
            }
        }

        #region Properties

        /// <summary>
        /// 数据存放目录
        /// </summary>
        private string DirPath
        {
            get
            {
                // An empty cache means the path has not been computed yet. Example: an entry
                // assembly at C:\app\x.exe gives C:\app\stockname.
                if (_dirpath.Length == 0)
                {
                    var directory = System.IO.Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
                    _dirpath = System.IO.Path.Combine(directory, "stockname");
                    return _dirpath;
                }
                else
                    return _dirpath;
            }
        }

        /// <summary>
        /// 数据库路径
        /// </summary>
        private string DatabasePath
        {
            get
            {
                // The database file is stockname.db inside DirPath.
                return Path.Combine(DirPath, "stockname.db");
            }
        }

        /// <summary>
        /// 数据缓存
        /// </summary>
        public List<StockNameData[]> DataCache { private get; set; }

        /// <summary>
        /// 差异数据缓存
        /// </summary>
        public List<StockNameData[]> DiffDataCache { private get; set; }
        #endregion Properties

        #region Consts

        /// <summary>
        /// 索引表名
        /// </summary>
        public readonly string TABLENAME = "tablestock";

        /// <summary>
        /// Version table keyed by MARKET and DATATAG; inserts put the full section key in
        /// MARKETNAME and its first two underscore parts in MARKETGROUP.
        /// </summary>
        public readonly string TABLEVERNAME = "tablestockver";

        #endregion Consts

        #region Constructors

        /// <summary>
        /// 构造函数
        /// </summary>
        private StockNameCache()
        {
            //made private.
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Doubles each single quote so the value stays inside its '...' literal; for example
        /// O'Neil becomes O''Neil. A null input stays null, and a null interpolates as an empty
        /// string.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// The connection string holds only the file path. The new, already opened connection
        /// replaces _connection.
        /// </summary>
        private void BuildSQLiteConnection()
        {
            //打开数据库连接
            var strConn = new SQLiteConnectionStringBuilder
            {
                DataSource = DatabasePath            
            };
            _connection = new SQLiteConnection(strConn.ToString());
            _connection.Open();
        }

        /// <summary>
        /// 建表
        /// </summary>
        private void CreateTable()
        {
            // The composite primary keys, (CODE, MARKET, DATATAG) and (MARKET, DATATAG), are what
            // INSERT OR REPLACE uses to overwrite rows and what makes a plain INSERT of an
            // existing key fail.
            string sql = $@"CREATE TABLE IF NOT EXISTS {TABLENAME} ( CODE TEXT,NAME TEXT,MARKET TEXT,FIRSTPY TEXT,ALLPY TEXT ,DATATAG TEXT ,MARKETNAME TEXT,PRIMARY KEY('CODE','MARKET','DATATAG'),CONSTRAINT A UNIQUE (CODE ASC, MARKET ASC,DATATAG ASC));
                            CREATE TABLE IF NOT EXISTS {TABLEVERNAME} (MARKET TEXT,DATATAG TEXT ,CONFIGVER TEXT ,MARKETNAME TEXT ,MARKETGROUP TEXT,PRIMARY KEY('MARKET','DATATAG'),CONSTRAINT B UNIQUE (MARKET ASC, MARKETNAME ASC,DATATAG ASC));";
            // Both CREATE statements run as one command text; IF NOT EXISTS leaves existing tables
            // untouched.
            UpdateData(sql);
        }

        /// <summary>
        /// 执行Sql语句
        /// </summary>
        /// <param name="sql">Sql语句</param>
        private void UpdateData(string sql)
        {
            // Runs outside any transaction of its own and needs _connection to be open already.
            SQLiteCommand command = new SQLiteCommand();
            command.Connection = _connection;
            command.CommandText = sql;
            command.ExecuteNonQuery();
            command.Dispose();
        }

        /// <summary>
        /// 通过市场查询
        /// </summary>
        private DataTable QueryByMarkets(List<Market> markets)
        {
            // Markets are OR-ed inside one parenthesis. For example, [X, Y] gives "WHERE
            // (MARKET='X' OR MARKET='Y' ) AND DATATAG = 'CommonData text'".
            lock (_sync)
            {
                string whereStr = string.Empty;
                foreach (var item in markets)
                {
                    if (string.IsNullOrEmpty(whereStr))
                    {
                        whereStr = $"WHERE (MARKET='{item}' ";
                        continue;
                    }

                    whereStr += $"OR MARKET='{item}' ";
                }

                // An empty list leaves whereStr empty, so only the tag filter applies and every
                // common row is returned, sorted by market.
                var sql =
                  $@"SELECT CODE,NAME,MARKET,FIRSTPY FROM {TABLENAME} {(string.IsNullOrEmpty(whereStr) ? $" WHERE DATATAG = '{StockNameDataTag.CommonData}'" : $"{whereStr}) AND DATATAG = '{StockNameDataTag.CommonData}'")} ORDER BY MARKET";

                return GetData(sql);
            }
        }

        /// <summary>
        /// 通过关键字进行查询
        /// </summary>
        private DataTable QueryByKey(string query)
        {
            lock (_sync)
            {
                // The escaped value is used in all eleven places it appears below. A null query
                // becomes empty, so '%%' matches every common row.
                query = EscapeSql(query);
                // Ranks matches from 1 to 8: an exact code match first, then exact name,
                // first-letter pinyin and full pinyin, then prefix matches on code, name and
                // first-letter pinyin, and any other substring match last; only the top 30 rows
                // are returned.
                string sql =
                    $@"SELECT CODE,NAME,MARKET FROM {TABLENAME} 
                WHERE (CODE LIKE '%{query}%' 
                OR NAME LIKE '%{query}%'  
                OR FIRSTPY LIKE '%{query}%'  
                OR ALLPY LIKE '%{query}%' )
                AND DATATAG='{StockNameDataTag.CommonData}'
                ORDER BY 
                (CASE
                WHEN CODE='{query}' THEN 1 
                WHEN NAME='{query}' THEN 2 
                WHEN FIRSTPY ='{query}' THEN 3 
                WHEN ALLPY ='{query}' THEN 4  
                WHEN CODE LIKE '{query}%' THEN 5 
                WHEN NAME LIKE '{query}%' THEN 6 
                WHEN FIRSTPY LIKE '{query}%' THEN 7 
                ELSE 8 END
              ) LIMIT 30";

                return GetData(sql);
            }
        }

        /// <summary>
        /// 获取数据，先判断是否连接，若连接被关闭则重连；获取数据失败则返回空数据
        /// </summary>
        /// <param name="sql">语句</param>
        /// <returns>返回的数据</returns>
        private DataTable GetData(string sql)
        {
            try
            {
                // The connection is opened lazily on the first query.
                if (_connection == null)
                {
                    LogHelper.Quote.LogInfo("stockname connection is fail and open now");
                    OpenConnection();
                }
                return GetValueFromDB(sql);
            }
            catch (Exception e)
            {
                // Any failure is logged together with the SQL text and becomes an empty table, so
                // callers cannot tell an error from a lookup that found nothing.
                LogHelper.Quote.LogError($"stockname catchGetData{e.Message}，SQL:“{sql}”");
                return new DataTable();

            }
        }

        private DataTable GetValueFromDB(string sql)
        {
            // Reopens unless the connection is open, connecting or executing. If _connection is
            // null, reading State throws, and GetData turns that into an empty table.
            if (_connection.State != ConnectionState.Open && _connection.State != ConnectionState.Connecting && _connection.State != ConnectionState.Executing)
            {
                OpenConnection();
                LogHelper.Quote.LogInfo("Connection is close and open now,SQL:“" + sql + "”");
            }
            SQLiteCommand command = new SQLiteCommand();
            command.Connection = _connection;
            command.CommandText = sql;
            SQLiteDataAdapter sda = new SQLiteDataAdapter();
            sda.SelectCommand = command;
            DataTable dt = new DataTable();
            // Fill loads every row of the result into memory before the adapter and command are
            // disposed.
            sda.Fill(dt);
            sda.Dispose();
            command.Dispose();
            return dt;
        }

        /// <summary>
        /// 打开数据库连接
        /// </summary>
        public void OpenConnection()
        {
            lock (_sync)
            {
                try
                {
                    // The folder is created first, because SQLite cannot create a file in a folder
                    // that does not exist.
                    if (!Directory.Exists(DirPath))
                    {
                        Directory.CreateDirectory(DirPath);
                    }

                    // Only a newly created file gets its tables here; an existing file is opened
                    // as it is, so missing tables show up later as query errors.
                    if (!System.IO.File.Exists(DatabasePath))
                    {
                        SQLiteConnection.CreateFile(DatabasePath);
                        BuildSQLiteConnection();
                        CreateTable();
                    }
                    else
                    {
                        BuildSQLiteConnection();
                    }
                }
                catch (Exception ex)
                {
                    // Drops a half-opened connection so the next GetData sees null and tries to
                    // open again.
                    if (_connection != null)
                    {
                        _connection.Close();
                        _connection = null;
                    }
                    LogHelper.Quote.LogError("stockname " + ex.Message);
                }
            }
        }

        public async Task<DataTable> AsyncQueryByKey(string query)
        {
            // Moves the query onto a thread-pool thread; locking happens inside QueryByKey.
            return await Task.Run(() =>
            {
                return QueryByKey(query);
            });
        }

        public async Task<DataTable> AsyncQueryByMarkets(List<Market> markets)
        {
            return await Task.Run(() =>
            {
                return QueryByMarkets(markets);
            });
        }

        public async Task<Security> AsyncGetSecurityByCode(string codeStr)
        {
            return await Task.Run(() => { 
                // GetData returns an empty table rather than null when it fails.
                DataTable dt = GetStockByCode(codeStr);
                if (dt != null)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        string code = row["CODE"].ToString();
                        // Returns at the first row, so when a code exists in several markets the
                        // row SQLite returns first decides the security.
                        return new Security(row["MARKET"].ToString(), code);
                    }
                }
                    // No matching row, or a failed query, gives Security.BadSecurity.
                    return Security.BadSecurity;
            });
        }

        /// <summary>
        /// 用简缩代码查询数据
        /// </summary>
        /// <param name="codeStr">简缩代码</param>
        /// <returns>数据表</returns>
        public DataTable GetStockByCode(string codeStr)
        {
            lock (_sync)
            {
                // Matches the code exactly across all markets, so the table may hold several rows.
                codeStr = EscapeSql(codeStr);
                string sql =
                    $@"SELECT CODE,NAME,MARKET FROM {TABLENAME} 
                WHERE CODE = '{codeStr}' AND DATATAG = '{StockNameDataTag.CommonData}' ";

                return GetData(sql);
            }
        }

        /// <summary>
        /// 通过代码获取名字
        /// </summary>
        public string GetSecurityName(string code)
        {
            var dt = GetStockByCode(code);
            // Empty when the code is not found or the query failed; otherwise the name from the
            // first row.
            string ss = "";
            if (dt != null && dt.Rows.Count > 0)
            {
                ss = dt.Rows[0]["NAME"].ToString();
            }

            return ss;
        }

        /// <summary>
        /// 通过证券获取实际的代码
        /// </summary>
        /// <param name="security"></param>
        /// <returns></returns>
        public async Task<string> AsyncGetOptionCodeByKey(Security security)
        {
            return await Task.Run(() =>
            {
                return GetOptionCodeByKey(security);
            });
        }

        /// <summary>
        /// 通过证券获取实际的代码
        /// </summary>
        /// <param name="security"></param>
        /// <returns></returns>
        public string GetOptionCodeByKey(Security security)
        {
            lock (_sync)
            {
                // A null or bad security gives an empty string.
                if (security.IsNullOrBad())
                {
                    return "";
                }

                // Only option markets and OTC funds are looked up; any other security returns its
                // own code.
                if (!security.Market.IsOption() && !security.IsOtcFund())
                {
                    return security.Code.ToString();
                }

                string code = string.Empty;
                var stkcodeStr = security.Code.ToString();
                string sql =
                            $@"SELECT CODE,NAME FROM {TABLENAME} 
                WHERE CODE = '{EscapeSql(stkcodeStr)}' AND DATATAG = '{StockNameDataTag.CommonData}' ";

                var dt = GetData(sql);
                if (dt != null && dt.Rows.Count > 0)
                {
                    for (int index = 0; index < dt.Rows.Count; index++)
                    {
                        string tempStr = dt.Rows[index]["NAME"].ToString();
                        // Rows are checked again against the unescaped code, so only an exact
                        // match is parsed.
                        if (dt.Rows[index]["CODE"].ToString().Equals(security.Code.ToString()))
                        {
                            // The name must split into exactly two non-empty parts on '|'.
                            // Example: NAME "X|Y@Z" splits into "X" and "Y@Z", and the text before
                            // '@' gives "Y".
                            string[] noSpace = tempStr.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                            if (noSpace == null || noSpace.Length != 2)
                            {
                                // The first matching row whose name lacks the two-part form ends
                                // the search and returns the plain code.
                                return stkcodeStr;
                            }
                            else
                            {
                                var temp = noSpace[noSpace.Length - 1];
                                int pos = temp.IndexOf('@');
                                // pos > 0 needs at least one character before '@'; with no '@', or
                                // '@' as the first character, code stays empty.
                                if (pos > 0)
                                {
                                    code = temp.Substring(0, pos);
                                }
                            }
                        }
                    }
                    // Holds the value from the last matching row, which may be empty.
                    return code;
                }

                // No stored row means the code is already the one to use.
                return stkcodeStr;
            }
        }

        /// <summary>
        /// 将差异信息写入数据库
        /// </summary>
        /// <param name="listMarkets">market列表 </param>
        public void InsertDiffData(List<Market> listMarkets)
        {
            lock (_sync)
            {
                SQLiteTransaction transaction = null;
                try
                {
                    // Collects the (market, tag) pairs touched below so ReWriteDBCrc can recompute
                    // their version strings after the commit.
                    List<Tuple<Market, StockNameDataTag>> tuples = new List<Tuple<Market, StockNameDataTag>>();
                    //判断是否插入单行
                    List<string> listSql = new List<string>(); 
                    //判断 需删除相同market前缀 差异增加取消
                    List<string> listDeleteSql = new List<string>(); 
                    List<string> rmList = new List<string>(); //判断是否 已删除相同market前缀 差异增加

                    // One transaction covers the statements run right away and the queued lists
                    // run at the end; all of them are committed at once or rolled back together.
                    transaction = _connection.BeginTransaction();
                    // Previous DiffDataAdd rows are cleared first, so the copy statements below
                    // see only rows added in this pass.
                    ExecSqlManageTransaction($"DELETE FROM tablestock WHERE DATATAG = '{StockNameDataTag.DiffDataAdd}' ; ", false);
                    foreach (StockNameData[] stockNameDataArr in DiffDataCache)
                    {
                        // The market is taken from the same position in listMarkets, so
                        // listMarkets must have at least as many entries as DiffDataCache and in
                        // the same order.
                        Market market = listMarkets[DiffDataCache.IndexOf(stockNameDataArr)];
                        if (stockNameDataArr == null || stockNameDataArr.Length == 0) { continue; }
                        foreach (StockNameData stockNameData in stockNameDataArr)
                        {
                            if (stockNameData == null) { continue; }
                            // Entries marked IncrDataClear write nothing.
                            if (stockNameData.DataSize == StockNameSize.IncrDataClear) { continue; }

                            // For incremental common data, the statement queued here deletes every
                            // CommonData row whose MARKET starts with the first three characters
                            // of this market's text, then copies the DiffDataAdd rows with that
                            // prefix back in as CommonData. For example, the text "ABCD" gives the
                            // prefix "ABC"; text shorter than three characters makes Substring
                            // throw and rolls everything back.
                            if (stockNameData.DataTag == StockNameDataTag.CommonData && stockNameData.DataSize == StockNameSize.IncrData)
                            {
                                var marketStr = market.ToString().Substring(0, 3);
                                if (!rmList.Contains(marketStr))
                                {
                                    listDeleteSql.Add(
                                       $@"DELETE FROM tablestock WHERE DATATAG = '{StockNameDataTag.CommonData}' AND MARKET like '{marketStr}%'; 
                                                    INSERT INTO tablestock SELECT  CODE ,NAME ,MARKET ,FIRSTPY ,ALLPY  , '{StockNameDataTag.CommonData}' AS DATATAG  ,MARKETNAME FROM tablestock WHERE DATATAG = '{StockNameDataTag.DiffDataAdd}' AND MARKET like '{marketStr}%';");
                                }
                            }

                            IniDictionary current_dictionary = stockNameData.ini_dictionary;
                            Market[] markets = stockNameData.Markets.ToArray();
                            int index = 0;
                            foreach (KeyValuePair<string, IniSection> kv in current_dictionary)
                            {
                                // KeyValuePair.ToString gives "[key, value]", which is then split
                                // on '_', '[' and ']'. For example, a key "a_b_c" yields "a", "b"
                                // and "c, …", so marketName is "a_b". Sections yielding fewer than
                                // three parts are skipped without advancing index.
                                string[] tempStr = kv.ToString().Split(new char[] { '_', '[', ']' }, StringSplitOptions.RemoveEmptyEntries);
                                if (tempStr.Length < 3) { continue; }
                                string marketName = tempStr[0] +"_" + tempStr[1];
                                foreach (KeyValuePair<string, string> kv1 in kv.Value)
                                {
                                    // A ConfigVer entry writes the section's version row,
                                    // replacing any existing row for the same market and tag.
                                    if (kv1.Key.Equals("ConfigVer"))
                                    {
                                         ExecSqlManageTransaction($"INSERT OR REPLACE INTO {TABLEVERNAME} VALUES('{markets[index]}' ,'{stockNameData.DataTag}' ,'{EscapeSql(kv1.Value)}','{EscapeSql(kv.Key)}','{EscapeSql(marketName)}'); ", false);
                                    }
                                    else if (kv1.Value.Length == 0)
                                    {
                                        // An empty value means the code was removed, so its row
                                        // for this market and tag is deleted.
                                        ExecSqlManageTransaction($"DELETE FROM {TABLENAME} WHERE CODE='{EscapeSql(kv1.Key)}' AND MARKET='{markets[index]}' AND DATATAG = '{stockNameData.DataTag}';",false);
                                    }
                                    else
                                    {
                                        string name = kv1.Value;
                                        string code = kv1.Key;
                                        // For this one section key, the name stored is the text
                                        // before the first '|'; for example "A|B" gives "A". When
                                        // that part is empty, the whole value is kept.
                                        if (kv.Key.Equals("name_64_67"))
                                        {
                                            string keyFirst = kv1.Value.Split('|').FirstOrDefault();
                                            if (!string.IsNullOrEmpty(keyFirst))
                                            {
                                                name = keyFirst;
                                            }
                                        }

                                        // Pinyin is computed from the final name, so keyword
                                        // search matches the stored name's spelling.
                                        string firstPy = Privotec.Util.PinYin.PinYinClass.GetFirstSpell(name);
                                        string allPy = Privotec.Util.PinYin.PinYinClass.GetAllSpell(name);
                                        // Incremental common rows are queued until after the
                                        // prefix delete-and-copy statements; inserted now, they
                                        // would be wiped by that delete.
                                        if (stockNameData.DataTag == StockNameDataTag.CommonData && stockNameData.DataSize == StockNameSize.IncrData)
                                        {
                                            listSql.Add($"INSERT OR REPLACE INTO {TABLENAME}  VALUES ('{EscapeSql(code)}','{EscapeSql(name)}' ,'{markets[index]}' ,'{EscapeSql(firstPy)}' ,'{EscapeSql(allPy)}' ,'{stockNameData.DataTag}' ,'{EscapeSql(kv.Key)}');");
                                        }
                                        else
                                        {
                                             ExecSqlManageTransaction($"INSERT OR REPLACE INTO {TABLENAME}  VALUES ('{EscapeSql(code)}','{EscapeSql(name)}' ,'{markets[index]}' ,'{EscapeSql(firstPy)}' ,'{EscapeSql(allPy)}' ,'{stockNameData.DataTag}' ,'{EscapeSql(kv.Key)}');", false);
                                        }
                                    }                             
                                }

                                // index counts the sections that passed the three-part check and
                                // picks the market at that position in Markets.
                                tuples.Add(new Tuple<Market, StockNameDataTag>(markets[index], stockNameData.DataTag));
                                index++;
                            }
                        }
                    }

                    // Order matters: first the prefix delete-and-copy statements, then the queued
                    // common rows, which then overwrite the copied rows on the same keys.
                    ExecListSqlManageTransaction(listDeleteSql,false);
                    ExecListSqlManageTransaction(listSql,false);
                    transaction.Commit();
                    transaction.Dispose();
                    // Runs after the commit and overwrites the CONFIGVER values written above with
                    // a date-and-CRC string computed from the current rows.
                    ReWriteDBCrc(tuples);
                }
                catch (Exception ex)
                {
                    LogHelper.Quote.LogError("stockname catchInsertDiffData" + ex.Message);
                    if (transaction != null)
                    {
                        // The transaction is rolled back and the exception rethrown, so a partial
                        // diff is never kept and the caller sees the failure.
                        transaction.Rollback();
                    }
                    transaction.Dispose();
                    throw ex;
                }
            }
        }


        /// <summary>
        /// With ifIndependentTransaction false, the statements run on whatever transaction is
        /// already open on _connection. In either mode, the first failing statement stops the list
        /// and the exception is rethrown.
        /// </summary>
        public void ExecListSqlManageTransaction(List<string> listSql,bool ifIndependentTransaction) 
        {
            SQLiteTransaction transaction = null;
            try
            {
                if(ifIndependentTransaction)
                {
                    transaction = _connection.BeginTransaction();
                }    
            
                foreach(var item in listSql)
                {
                     ExecSqlManageTransaction(item,false);
                }

                if (ifIndependentTransaction)
                {
                    transaction.Commit();
                    transaction.Dispose();
                }

            }
            catch (Exception ex)
            {
                if (ifIndependentTransaction)
                {
                    if (transaction != null)
                    {
                        transaction.Rollback();
                    }
                    transaction.Dispose();
                }
                throw ex;
            }
        }

        /// <summary>
        /// With false, the statement joins any transaction already begun on the connection; with
        /// true, it is committed on its own. The text may hold several semicolon-separated
        /// statements, as ReWriteDBCrc and the queued delete-and-copy statements pass.
        /// </summary>
        public void ExecSqlManageTransaction(string sql,bool ifIndependentTransaction)
        {
            SQLiteCommand sqlite_cmd = new SQLiteCommand();
            SQLiteTransaction transaction = null;
            try
            {
                if (ifIndependentTransaction)
                {
                    transaction = _connection.BeginTransaction();
                }
                // Null or empty SQL runs nothing, but a transaction of its own is still begun and
                // committed.
                if (!string.IsNullOrEmpty(sql))
                {
                    sqlite_cmd.Connection = _connection;
                    sqlite_cmd.CommandText = sql;
                    sqlite_cmd.ExecuteNonQuery();
                }

                if (ifIndependentTransaction)
                {
                    transaction.Commit();
                    transaction.Dispose();
                }

                sqlite_cmd.Dispose();
            }
            catch (Exception ex)
            {
                if (ifIndependentTransaction)
                {
                    if (transaction != null)
                    {
                        transaction.Rollback();
                    }
                    transaction.Dispose();
                }

                sqlite_cmd.Dispose();
                throw ex;
            }
        }

        /// <summary>
        /// 将全量数据写入数据库
        /// </summary>
        public void InsertAllData()
        {
            // Writes every cached section in one transaction; any exception rolls all of it back
            // and is rethrown to the caller.
            lock (_sync)
            {
                SQLiteTransaction transaction = null;
                try
                {
                    transaction = _connection.BeginTransaction();
                    foreach (StockNameData[] stockNameDataArr in DataCache)
                    {
                        if (stockNameDataArr == null || stockNameDataArr.Length == 0) { continue; }
                        foreach (StockNameData stockNameData in stockNameDataArr)
                        {
                            // Sections with no entries are skipped.
                            if (stockNameData == null || stockNameData.ini_dictionary.Count <= 0) { continue; }
                            IniDictionary current_dictionary = stockNameData.ini_dictionary;
                            Market[] markets = stockNameData.Markets.ToArray();
                            int index = 0;
                            foreach (KeyValuePair<string, IniSection> kv in current_dictionary)
                            {
                                string[] tempStr = kv.ToString().Split(new char[] { '_', '[', ']' }, StringSplitOptions.RemoveEmptyEntries);
                                if (tempStr.Length < 3) { continue; }
                                string marketName = tempStr[0] +"_" + tempStr[1];
                                foreach (KeyValuePair<string, string> kv1 in kv.Value)
                                {
                                    if (kv1.Key.Equals("ConfigVer"))
                                    {
                                        // A plain INSERT, unlike the diff path, fails on a market
                                        // and tag that already have a version row, which rolls
                                        // back the whole load.
                                        ExecSqlManageTransaction($"INSERT INTO {TABLEVERNAME} VALUES ('{markets[index]}' ,'{stockNameData.DataTag}' ,'{EscapeSql(kv1.Value)}' ,'{EscapeSql(kv.Key)}','{EscapeSql(marketName)}');",false);
                                    }
                                    else
                                    {
                                        string name = kv1.Value;
                                        string code = kv1.Key;
                                        if (kv.Key.Equals("name_64_67"))
                                        {
                                            var keyFirst = kv1.Value.Split('|').FirstOrDefault();
                                            if (!string.IsNullOrEmpty(keyFirst))
                                            {
                                                name = keyFirst;
                                            }
                                        }

                                        string firstPy = Privotec.Util.PinYin.PinYinClass.GetFirstSpell(name);
                                        string allPy = Privotec.Util.PinYin.PinYinClass.GetAllSpell(name);
                                        // Also a plain INSERT, so a code already stored for the
                                        // same market and tag aborts the load.
                                        ExecSqlManageTransaction($"INSERT INTO {TABLENAME}  VALUES ( '{EscapeSql(code)}' ,'{EscapeSql(name)}' ,'{markets[index]}' ,'{EscapeSql(firstPy)}' ,'{EscapeSql(allPy)}' ,'{stockNameData.DataTag}' ,'{EscapeSql(kv.Key)}'); ", false);
                                    }
                                }
                                index++;
                            }
                        }
                    }

                    transaction.Commit();
                    transaction.Dispose();
                }
                catch (Exception ex)
                {
                    LogHelper.Quote.LogError("stockname catchInsertAllData" + ex.ToString());
                    if (transaction != null)
                    {
                        transaction.Rollback();
                    }
                    transaction.Dispose();
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Returns false only when the version table has a non-empty CONFIGVER for the market
        /// "UZOI" and the CommonData tag. A missing row, an empty value or any exception gives
        /// true.
        /// </summary>
        public bool CheckIfNeedAllData()
        {
            try
            {
                DataTable marketConfigVer = GetMarketConfigVer("UZOI",StockNameDataTag.CommonData.ToString());
                if (marketConfigVer != null && marketConfigVer.Rows.Count > 0)
                {
                    if (marketConfigVer.Rows.Count > 0 && marketConfigVer.Rows[0]["CONFIGVER"] != null && marketConfigVer.Rows[0]["CONFIGVER"].ToString().Length > 0)
                    {
                        return false;
                    }
                }
            }
            catch (Exception)
            { 
            }

            return true;
        }

        /// <summary>
        /// 通过市场和元数据名称查询配置版本
        /// </summary>
        /// <param name="market"></param>
        /// <param name="dataTag"></param>
        /// <returns></returns>
        public DataTable GetMarketConfigVer(string market, string dataTag)
        {
           // An empty or null dataTag drops the tag filter, returning every tag's version row for
           // the market.
           string sql = $"SELECT CONFIGVER,DATATAG,MARKETNAME FROM {TABLEVERNAME} WHERE MARKET = '{EscapeSql(market)}' {(string.IsNullOrEmpty(dataTag)?"":"AND DATATAG = '"+EscapeSql(dataTag)+"'")}";
           return GetData(sql);
        }

        /// <summary>
        ///  通过市场和元数据名称查询根据MARKETGROUP分组后的数据
        /// </summary>
        /// <param name="market"></param>
        /// <param name="dataTag"></param>
        /// <returns></returns>
        public DataTable GetMarketGroupConfigVer(string market, string dataTag)
        {
            // The self-join finds the MARKETGROUP values of the given market's rows and returns
            // every version row in those groups, without duplicates and sorted by MARKETNAME.
            string sql = $"SELECT DISTINCT B.* FROM {TABLEVERNAME} A INNER JOIN {TABLEVERNAME} B ON A.MARKETGROUP = B.MARKETGROUP WHERE A.MARKET = '{EscapeSql(market)}' {(string.IsNullOrEmpty(dataTag) ? "" : "AND A.DATATAG = '" + EscapeSql(dataTag) + "'")}  ORDER BY MARKETNAME ASC";
            return GetData(sql);
        }

        /// <summary>
        /// Takes no lock itself and is called from InsertDiffData while _sync is held.
        /// </summary>
        public void ReWriteDBCrc(List<Tuple<Market, StockNameDataTag>> tuples)
        {
            // Tuple equality compares items by value, so repeated (market, tag) pairs collapse to
            // one UPDATE.
            tuples = tuples.Distinct().ToList();
            StringBuilder sql = new StringBuilder();
            foreach (Tuple<Market, StockNameDataTag> item in tuples)
            {
                var market = item.Item1.ToString();
                string sqlQuery = $"SELECT * FROM {TABLENAME} WHERE MARKET = '{market}' AND DATATAG = '{item.Item2}'";
                // Calls GetValueFromDB directly, so a query error propagates instead of becoming
                // an empty table.
                DataTable dt = GetValueFromDB(sqlQuery);
                StringBuilder stringBuilder = new StringBuilder();
                StringBuilder stringBulder = new StringBuilder();
                // The version starts with the current date formatted as yyyyMMdd.
                stringBulder.Append(DateTime.Now.ToString("yyyyMMdd"));
                foreach (DataRow row in dt.Rows)
                {
                    stringBuilder.Append(row["CODE"]);
                    stringBuilder.Append("=");
                    stringBuilder.Append(row["NAME"]);
                    stringBuilder.Append("\r\n");
                }

                if (stringBuilder.Length == 0)
                {
                    // A market with no rows gets the suffix "_0" instead of a CRC.
                    stringBulder.Append("_0");
                }
                else
                {
                    // The CRC covers one "CODE=NAME\r\n" line per row, in the order the query
                    // returned them; for example, rows A/N1 and B/N2 hash "A=N1\r\nB=N2\r\n".
                    var crcValue = _commonCRC32.GetCRC32Str(stringBuilder.ToString());
                    stringBulder.Append("_").Append(crcValue);
                }

                sql.Append($"UPDATE {TABLEVERNAME} SET CONFIGVER = '{stringBulder}' WHERE  MARKET = '{market}' AND DATATAG= '{item.Item2}';");
            }

            // All UPDATE statements run as one command inside a transaction of their own.
            ExecSqlManageTransaction(sql.ToString(), true);
        }
        /// <summary>
        /// 重建数据库
        /// </summary>
        public void RebuildDBData()
        {
            // Drops both tables and recreates them empty; the connection must already be open.
            var sql = $@"DROP TABLE IF EXISTS {TABLENAME} ;
                         DROP TABLE IF EXISTS {TABLEVERNAME};";
            UpdateData(sql);
            CreateTable();
        }

        #endregion Methods
    }
}
