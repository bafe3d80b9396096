/*
 * Keeps contract records in a SQLite file under the application's data/code folder and answers
 * lookups and prefix searches on them. The static constructor runs InitDB. InitDB sets the
 * connection string and creates the file, the table and any missing columns through short-lived
 * connections. It then opens one shared connection that inserts, deletes, lookups and searches use
 * under _objLock. Rows arrive as pipe-delimited strings, are keyed by (Code, MarketCode), and are
 * read back through ConvertToCodeModel, which normalizes variety codes by market. QueryByKey runs
 * prefix searches over several columns and two market groups, collects up to 30 distinct codes,
 * and remembers empty searches until the next insert.
 */
using Flight.Base;
using Privotec.Core;
using Privotec.Util;
using Privotec.Util.Database;
using Privotec.Util.PinYin;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;

namespace Jalsavan.Sdk
{

    /// <summary>
    /// 代码数据库类 - 使用SQLite数据库存储合约代码信息
    /// </summary>
    public static class CodeDB
    {
        private static readonly string _dbFile = "code.db";//代码数据库文件名
        /// <summary>
        /// InitDB overwrites this with a string built from FileName before any schema helper runs.
        /// </summary>
        private static string _connectString = "Data Source=.;"; //数据库连接字符串
        /// <summary>
        /// Serializes use of the shared connection, table creation and index creation; GetCodeModel
        /// and the query methods hold it while reading as well.
        /// </summary>
        private static object _objLock = new object();//锁
        /// <summary>
        /// Remembers searches that returned nothing, with their market lists; any later search on
        /// the same lists starting with one of them is answered empty without querying, until
        /// contracts are next inserted.
        /// </summary>
        private static List<string> _noQueryValueList = new List<string>();//存放无结果的搜索字符

        //静态成员变量 - 连接管理
        private static SQLiteConnection _connection; // 静态持久连接

        /// <summary>
        /// 获取存储代码表的完整文件路径
        /// </summary>
        private static string FilePath => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "code");
        private static string FileName => Path.Combine(FilePath, _dbFile);

        /// <summary>
        /// 静态构造函数 - 在类第一次被引用时自动初始化数据库配置
        /// </summary>
        static CodeDB()
        {
            // Runs once before the first use of any member, so every public method sees either the
            // schema set up or the failure already logged.
            InitDB();
        }

        /// <summary>
        /// 初始化数据库
        /// </summary>
        private static void InitDB()
        {
            try
            {
                // Must come first, because CheckAndCreateDB, IsExistContractDBTable and
                // AddMissingColumns all open connections from this string.
                _connectString = new SQLiteConnectionStringBuilder
                {
                    DataSource = FileName,
                }.ToString();

                //确保库存在
                CheckAndCreateDB();

                //确保表存在
                if (!IsExistContractDBTable())
                {
                    // Covers a file that exists without the table; a new file already got the
                    // table from CheckAndCreateDB, and CREATE TABLE IF NOT EXISTS turns a repeat
                    // into a no-op.
                    CreateContractDB();
                }

                //Codemodel存档增加了属性，需做兼容处理
                AddMissingColumns();

                // 初始化持久连接并确保它已打开
                _connection = new SQLiteConnection(_connectString);
                // Columns are added before the shared connection opens, and the indexes need that
                // open connection, so they come last. An exception at any step is logged and
                // swallowed, and the remaining steps are skipped.
                _connection.Open();

                CreateIndexesForContracts();
            }
            catch (Exception ex)
            {
                APMLogger.AddTradeExceptionAndLocal(ex, "CodeDB.InitDB", "");
            }
        }

        /// <summary>
        /// 检查代码表文件，若不存在则创建
        /// </summary>
        public static bool CheckAndCreateDB()
        {
            try
            {
                // Creates the folder and the file when missing, and the table along with a new
                // file; returns false only when one of these steps throws.
                if (!Directory.Exists(FilePath))
                {
                    Directory.CreateDirectory(FilePath);
                }

                if (!File.Exists(FileName))
                {
                    SQLiteConnection.CreateFile(FileName);
                    CreateContractDB();
                }
                return true;
            }
            catch (Exception ex)
            {
                APMLogger.AddTradeExceptionAndLocal(ex, "CodeDB.CheckAndCreateDB", "");
                return false;
            }
        }

        /// <summary>
        /// 创建代码合约数据表
        /// </summary>
        public static void CreateContractDB()
        {
            CreateDBTable();
        }

        /// <summary>
        /// 检查代码数据库表是否存在
        /// </summary>
        public static bool IsExistContractDBTable()
        {
            try
            {
                using (var connection = new SQLiteConnection(_connectString))
                {
                    connection.Open();
                    using (var command = new SQLiteCommand(
                        "SELECT COUNT(*) FROM sqlite_master WHERE type='table' AND name='Contracts';",
                        connection))
                    {
                        // Also gives false when the check itself throws, which InitDB treats as a
                        // missing table.
                        int count = Convert.ToInt32(command.ExecuteScalar());
                        return count > 0;
                    }
                }
            }
            catch (Exception ex)
            {
                APMLogger.AddTradeExceptionAndLocal(ex, "CodeDB.IsEsistContractDBTable", "");
                return false;
            }
        }

        /// <summary>
        /// 创建代码表
        /// </summary>
        private static void CreateDBTable()
        {
            lock (_objLock)
            {
                try
                {
                    using (var connection = new SQLiteConnection(_connectString))
                    {
                        // The composite key (Code, MarketCode) lets one code exist under several
                        // markets, and InsertData's INSERT OR IGNORE keeps the first row for a
                        // repeated pair. ExprieDate is the column name used by both insert and
                        // read.
                        string createTableSql = @"
                        CREATE TABLE IF NOT EXISTS Contracts (
                            Code TEXT,
                            Name TEXT,
                            Pinyin TEXT,
                            MarketNumber INTEGER,
                            MarketCode TEXT,
                            DisplayCode TEXT,
                            ExprieDate TEXT,
                            Subject TEXT,  
                            Limits TEXT,
                            TradeCode TEXT,
                            VarietyCode TEXT,
                            OptionSide TEXT,
                            ExecutePrice TEXT,
                            TradeAmount TEXT,
                            AllPinyin TEXT,
                            PRIMARY KEY(Code,MarketCode)
                        )";
                        connection.Execute(createTableSql);
                    }
                }
                catch (Exception ex)
                {
                    APMLogger.AddTradeExceptionAndLocal(ex, "CodeDB.CreateDBTable", "");
                }
            }
        }

        /// <summary>
        /// 检查缺少的字段 并添加
        /// </summary>
        private static void AddMissingColumns()
        {
            try
            {
                using (var connection = new SQLiteConnection(_connectString))
                {
                    var tableInfoSql = "PRAGMA table_info(Contracts)";

                    var existingColumns = connection
                        .Query<dynamic>(tableInfoSql)
                        .Select(x => x.name)
                        .ToList();

                    // 添加缺失的列
                    var columnsToAdd = new List<string>
                    {
                        "OptionSide",
                        "ExecutePrice",
                        "TradeAmount",
                        "AllPinyin"
                    };

                    // 使用 Except(差集)：找出在 columnsToAdd 中但不在 existingColumns 中的列
                    var missingColumns = columnsToAdd.Except(existingColumns).ToList();

                    // 遍历缺失的列并添加
                    foreach (var column in missingColumns)
                    {
                        var alterTableSql = $"ALTER TABLE Contracts ADD COLUMN {column} TEXT";
                        connection.Execute(alterTableSql);
                    }
                }
            }
            catch (Exception ex)
            {
                APMLogger.AddTradeExceptionAndLocal(ex, "CodeDB.AddMissingColumns", "");
            }
        }

        /// <summary>
        /// 为Contracts表创建索引
        /// </summary>
        public static void CreateIndexesForContracts()
        {
            lock (_objLock)
            {
                try
                {
                    string indexSql = $@"
                         CREATE INDEX IF NOT EXISTS idx_contracts_code ON Contracts (Code);
                         CREATE INDEX IF NOT EXISTS idx_contracts_tradecode ON Contracts (TradeCode);
                         CREATE INDEX IF NOT EXISTS idx_contracts_displaycode ON Contracts (DisplayCode);";
                    // These cover the three columns GetCodeModel matches on, and the statement
                    // runs on the shared connection, so InitDB must have opened it.
                    _connection.Execute(indexSql);
                }
                catch (Exception ex)
                {
                    APMLogger.AddTradeExceptionAndLocal(ex, "CodeDB.CreateIndexesForContracts", "");
                }
            }
        }

        /// <summary>
        /// 插入合约数据到数据库
        /// </summary>
        /// <param name="addItems">要添加的合约数据列表</param>
        /// <param name="isClearData">是否清除现有数据</param>
        public static void InsertData(List<string> addItems, bool isClearData = false)
        {
            // Everything, including the optional DELETE, runs in one transaction, so a failure
            // rolls back the clear as well and the old rows stay.
            lock (_objLock)
            {
                // 使用单个事务处理所有操作
                using (var transaction = _connection.BeginTransaction())
                {
                    try
                    {
                        // 清除现有数据
                        if (isClearData)
                        {
                            using (var cleanCmd = new SQLiteCommand("DELETE FROM Contracts", _connection))
                            {
                                cleanCmd.Transaction = transaction;
                                cleanCmd.ExecuteNonQuery();
                            }
                        }

                        // 预处理命令
                        using (var insertCmd = new SQLiteCommand(@"
                        INSERT OR IGNORE INTO Contracts (
                            Code, Name, Pinyin, MarketNumber, MarketCode, DisplayCode, ExprieDate, Subject, Limits, TradeCode, VarietyCode,ExecutePrice,TradeAmount,OptionSide,AllPinyin
                        ) VALUES (
                            @Code, @Name, @Pinyin, @MarketNumber, @MarketCode, @DisplayCode, @ExprieDate, @Subject, @Limits, @TradeCode, @VarietyCode,@ExecutePrice,@TradeAmount,@OptionSide,@AllPinyin
                        )", _connection))
                        {
                            insertCmd.Transaction = transaction;

                            foreach (var item in addItems)
                            {
                                string[] temp = item.Split('|');
                                // Items with fewer than 15 fields are skipped silently. Field 14
                                // supplies Code, and fields 1 to 13 fill the other columns in the
                                // order bound below.
                                if (temp.Length >= 15)
                                {
                                    // The one prepared command is reused, so its parameters are
                                    // cleared and bound again for each item.
                                    insertCmd.Parameters.Clear();
                                    insertCmd.Parameters.AddWithValue("@Code", temp[14]);
                                    insertCmd.Parameters.AddWithValue("@Name", temp[1]);
                                    insertCmd.Parameters.AddWithValue("@Pinyin", temp[2]);
                                    insertCmd.Parameters.AddWithValue("@MarketNumber", temp[3]);
                                    insertCmd.Parameters.AddWithValue("@MarketCode", temp[4]);
                                    insertCmd.Parameters.AddWithValue("@DisplayCode", temp[5]);
                                    insertCmd.Parameters.AddWithValue("@ExprieDate", temp[6]);
                                    insertCmd.Parameters.AddWithValue("@Subject", temp[7]);
                                    insertCmd.Parameters.AddWithValue("@Limits", temp[8]);
                                    insertCmd.Parameters.AddWithValue("@TradeCode", temp[9]);
                                    insertCmd.Parameters.AddWithValue("@VarietyCode", temp[10]);
                                    insertCmd.Parameters.AddWithValue("@ExecutePrice", temp[11]);
                                    insertCmd.Parameters.AddWithValue("@TradeAmount", temp[12]);
                                    insertCmd.Parameters.AddWithValue("@OptionSide", temp[13]);
                                    // AllPinyin is derived from the Name field through
                                    // PinYinClass.GetAllSpell rather than read from the item.
                                    insertCmd.Parameters.AddWithValue("@AllPinyin", PinYinClass.GetAllSpell(temp[1]));

                                    insertCmd.ExecuteNonQuery();
                                }
                            }
                        }
                        transaction.Commit();
                        // The cache is reset only after a successful commit, because new rows may
                        // now match searches that came back empty before. After a rollback the
                        // cached empty searches stay.
                        _noQueryValueList = new List<string>();
                    }
                    catch (Exception ex)
                    {
                        APMLogger.AddTradeExceptionAndLocal(ex, "CodeDB.InsertData", "");
                        transaction.Rollback();
                    }
                }
            }
        }

        /// <summary>
        /// 从数据库删除合约数据
        /// </summary>
        /// <param name="delItems">要删除的合约标识列表</param>   
        public static void DeleteData(List<string> delItems)
        {
            lock (_objLock)
            {
                // There is no catch: an exception leaves the method, and disposing the uncommitted
                // transaction rolls it back.
                using (var transaction = _connection.BeginTransaction()) //开启事务（Transaction）来批量执行 SQL 查询
                {
                    using (var cmd = new SQLiteCommand(
                        "DELETE FROM Contracts WHERE Code = @Code AND MarketNumber = @MarketNumber",
                        _connection))
                    {
                        cmd.Transaction = transaction;

                        foreach (var item in delItems)
                        {
                            string[] temp = item.Split('|');
                            // Each item must be exactly "Code|MarketNumber"; other shapes are
                            // skipped. The match is on MarketNumber, not on the MarketCode in the
                            // key, so every row with that Code and MarketNumber is removed. The
                            // empty-search cache is left as it is.
                            if (temp.Length == 2)
                            {
                                cmd.Parameters.Clear();
                                cmd.Parameters.AddWithValue("@Code", temp[0]);
                                cmd.Parameters.AddWithValue("@MarketNumber", temp[1]);
                                cmd.ExecuteNonQuery();
                            }
                        }
                    }
                    transaction.Commit();
                }
            }
        }

        /// <summary>
        /// 根据合约代码查询合约信息
        /// </summary>
        /// <param name="code">要查询的合约代码</param>
        /// <returns>合约信息模型，未找到时返回null</returns>
        public static CodeModel GetCodeModel(string code)
        {
            CodeModel codeModel = null;

            // The lock covers the whole using block that follows, command and reader included.
            lock (_objLock)
            using (var cmd = new SQLiteCommand("SELECT * FROM Contracts WHERE Code = @Code or TradeCode = @Code or DisplayCode = @Code ", _connection))
            {
                cmd.Parameters.AddWithValue("@Code", code);

                using (var reader = cmd.ExecuteReader())
                {
                    // Only the first matching row is read. A code may equal one row's Code and
                    // another's TradeCode or DisplayCode, and with no ORDER BY the query does not
                    // fix which comes first. The result is null when nothing matches or conversion
                    // fails.
                    if (reader.Read())
                    {
                        codeModel = ConvertToCodeModel(reader);
                    }
                }
            }
            return codeModel;
        }

        /// <summary>
        /// 将数据库查询结果转换为CodeModel对象
        /// </summary>
        /// <param name="reader">数据库查询结果读取器</param>
        /// <returns>合约信息模型</returns>
        private static CodeModel ConvertToCodeModel(SQLiteDataReader reader)
        {
            try
            {

                // Markets that fail to parse or fit none of the branches below keep
                // ProductClass.All and the stored variety.
                ProductClass productClass = ProductClass.All;
                //varietyCode 再通过ProductClass 判断处理一波，平台保存的CodeModel期权variety 带O，期货和现货是小写，套利是原始
                //处理下保持一致
                string variety = reader["VarietyCode"].ToString();
                string varityCode = variety;

                var market = Market.Parse(reader["MarketCode"].ToString());
                // Stock options are kept out of this branch so they reach the StockOption case
                // further down. Whatever the branches do, the raw variety is still returned in
                // OriVarietyCode.
                if (!market.IsBad && market.IsOption() && !market.IsStockOption())
                {
                    productClass = ProductClass.Options;
                    if (!market.IsOneOf(Privotec.Core.Markets.IndexOption))
                    {
                        if (variety.EndsWith("O"))
                        {
                            variety = variety.Substring(0, variety.Length - 1);
                        }
                    }

                    // Example: "SRO" in a ZZOption market loses its trailing "O", is uppercased
                    // and becomes "-SR"; in any other non-index option market it would become
                    // "-sr". Index options keep a trailing "O" but are still uppercased.
                    variety = market.IsOneOf(Privotec.Core.Markets.IndexOption, Privotec.Core.Markets.ZZOption, Privotec.Core.Markets.ZZSOption) ? variety.ToUpper() : variety.ToLower();
                    varityCode = "-" + variety;
                }
                else if (!market.IsBad && market.IsArbitrageMarket())
                {
                    productClass = ProductClass.Combination;
                    if (market.IsOneOf(Privotec.Core.Markets.UDFM, Privotec.Core.Markets.UGAM))
                    {

                        string[] vArrary = variety.Split(' ');
                        if (vArrary.Count() > 1)
                        {
                            // For these two markets a variety such as "A B" becomes "A b", keeping
                            // only the first two space-separated tokens; other arbitrage markets
                            // keep the stored text.
                            varityCode = vArrary[0] + " " + vArrary[1].ToLower();
                        }

                    }
                }
                else if (!market.IsBad && market.IsOnlyChinaFutures())
                {
                    productClass = ProductClass.Futures;
                    //郑商所与中金期货大写其余小写
                    if (market.IsOneOf(Privotec.Core.Markets.ZhengZhouFutures, Privotec.Core.Markets.IndexFuture))
                    {
                        varityCode = variety.ToUpper();
                    }
                    else
                    {
                        varityCode = variety.ToLower();
                    }
                }
                else if (!market.IsBad && market.IsStockOption())
                {
                    productClass = ProductClass.StockOption;
                }
                else if (!market.IsBad && market.IsStock())
                {
                    productClass = ProductClass.Stock;
                }

                double.TryParse(reader["ExecutePrice"]?.ToString(), out double executePrice);
                // A NULL column reads as DBNull, whose ToString is empty, so any value but "1"
                // maps to P.
                OptionSide optionSide = reader["OptionSide"]?.ToString() == "1" ? OptionSide.C : OptionSide.P;
                // Unparsable or empty prices and amounts become 0.
                double.TryParse(reader["TradeAmount"]?.ToString(), out double tradeAmount);
                string allPinyin = reader["AllPinyin"]?.ToString();

                return new CodeModel
                {
                    Code = reader["Code"]?.ToString(),
                    Name = reader["Name"]?.ToString(),
                    Pinyin = reader["Pinyin"]?.ToString(),
                    MarketNumber = reader["MarketNumber"]?.ToString(),
                    MarketCode = reader["MarketCode"]?.ToString(),
                    DisplayCode = reader["DisplayCode"]?.ToString(),
                    ExpiryDate = reader["ExprieDate"]?.ToString(),
                    Subject = reader["Subject"]?.ToString(),
                    Limits = reader["Limits"]?.ToString(),
                    TradeCode = reader["TradeCode"]?.ToString(),
                    VarietyCode = varityCode,
                    OriVarietyCode = reader["VarietyCode"]?.ToString(),
                    ProductClass = productClass,

                    OptionSide = optionSide,
                    ExecutePrice = executePrice,
                    TradeAmount = tradeAmount,
                    AllPinyin = allPinyin

                };
            }
            catch (Exception e)
            {
                // Conversion errors are logged and give null, which GetCodeModel returns as not
                // found and the list queries skip.
                APMLogger.AddQuoteExceptionAndLocal(e, "CodeDB.ConvertToCodeModel", "");
                return null;
            }
        }

        /// <summary>
        /// 按交易所查询
        /// </summary>
        /// <param name="marketCodes"></param>
        /// <returns></returns>
        public static List<CodeModel> QueryByMarketCodes(List<string> marketCodes)
        {
            var results = new List<CodeModel>();

            // 构建参数化 IN 表达式
            string paramList = string.Join(",", marketCodes.Select((_, i) => $"@p{i}"));

            // Each market code gets its own named parameter, so no code is pasted into the SQL.
            // Rows with an empty TradeCode are left out, and so are rows with a NULL one, since
            // NULL != '' is not true in SQL.
            lock (_objLock)
            using (var cmd = new SQLiteCommand(
                $"SELECT * FROM Contracts WHERE MarketCode IN ({paramList}) AND TradeCode != ''", _connection))
            {
                // 添加参数
                for (int i = 0; i < marketCodes.Count; i++)
                {
                    cmd.Parameters.AddWithValue($"@p{i}", marketCodes[i]);
                }

                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        var symbol = ConvertToCodeModel(reader);
                        if (symbol != null)
                        {
                            results.Add(symbol);
                        }
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// 多字段联合查询
        /// </summary>
        /// <param name="query"></param>
        /// <param name="futuresCodes"></param>
        /// <param name="optionsCodes"></param>
        /// <returns></returns>
        public static List<CodeModel> QueryByKey(string query, List<string> futuresCodes, List<string> optionsCodes)
        {
            // Caps the merged result across both market groups and all four columns.
            int limit = 30;
            var excludeCodes = new HashSet<string>();
            var finalResults = new List<CodeModel>();

            // The "','" separator matters: QueryKeyByColumn splits on it to rebuild each list, and
            // the joined text also forms the cache key.
            string futuresInClause = string.Join("','", futuresCodes);
            string optionsInClause = string.Join("','", optionsCodes);
            // The "\n" ends the market part, so a cached key can only be a prefix of keys with the
            // same market lists.
            string queryKey = futuresInClause + "|" + optionsInClause + "\n" + query;

            //查过无结果的搜索直接略过
            foreach (string item in _noQueryValueList)
            {
                // Searches are prefix matches, so a longer query that starts with an empty one
                // cannot find anything either: if "zzz" found nothing, "zzzx" returns empty at
                // once.
                if (queryKey.StartsWith(item))
                {
                    return finalResults;
                }
            }
            // 定义查询顺序：DisplayCode、Pinyin、Name、AllPinyin
            var searchColumns = new[] { "DisplayCode", "Pinyin", "Name","AllPinyin" };

            // 先在期货中查询，再在期权中查询
            var marketCodes = new List<string> { futuresInClause, optionsInClause };
            // Futures markets are searched before options, and within each group the columns run
            // DisplayCode, Pinyin, Name, AllPinyin, so earlier hits fill the list first.
            foreach (var inClause in marketCodes)
            {
                if (finalResults.Count >= limit) break;

                foreach (var searchColumn in searchColumns)
                {
                    if (finalResults.Count >= limit) break;//多字段搜索 达到limit 即退出

                    // Asks only for the slots still free and passes excludeCodes so codes already
                    // found are not fetched again; with 12 found so far, this call asks for 18.
                    var results = QueryKeyByColumn(query, searchColumn, inClause, limit - finalResults.Count, excludeCodes);
                    AddResults(finalResults, results, excludeCodes);
                }
            }

            // An empty result is cached per market lists until contracts are next inserted.
            if (finalResults.Count < 1 && !_noQueryValueList.Contains(queryKey))
            {
                // Contains keeps one copy per key, and the list grows with each distinct empty
                // search until InsertData resets it.
                _noQueryValueList.Add(queryKey);
            }

            // Each query is capped at the free slots, so Take only bounds the list once more.
            return finalResults.Take(limit).ToList();
        }

        /// <summary>
        /// 按单字段查询
        /// </summary>
        /// <param name="searchKey"></param>
        /// <param name="searchColumn"></param>
        /// <param name="inClause"></param>
        /// <param name="limit"></param>
        /// <param name="excludeCodes"></param>
        /// <returns></returns>
        private static List<CodeModel> QueryKeyByColumn(string searchKey, string searchColumn, string inClause, int limit, HashSet<string> excludeCodes)
        {
            var results = new List<CodeModel>();

            // 市场代码参数化
            string[] marketCodeArray = inClause.Split(new[] { "','" }, StringSplitOptions.None);
            // Rebuilds the market list from the joined string and binds each code as its own
            // parameter. An empty list joins to "", which becomes one parameter matching an empty
            // MarketCode.
            string marketParamList = string.Join(",", marketCodeArray.Select((_, i) => $"@m{i}"));

            // 构建查询SQL
            string sql = $@"SELECT * FROM Contracts 
                                    WHERE MarketCode IN ({marketParamList}) 
                                    AND ({searchColumn} LIKE @querykey) 
                                    AND (TradeCode != '' OR Code Like '%7777' OR Code Like '%8888' OR Code Like '%9999')";

            // 添加排除条件
            List<string> excludeList = excludeCodes.ToList();
            // searchColumn is pasted into the SQL as a column name, so it must be one of the fixed
            // names QueryByKey passes. Codes found by earlier columns or market groups are
            // excluded, so each call adds only new codes.
            if (excludeCodes.Count > 0)
            {
                string excludeClause = string.Join(",", excludeList.Select((_, i) => $"@e{i}"));
                sql += $" AND Code NOT IN ({excludeClause})";
            }

            // No space comes before ORDER BY; the SQL stays valid only because the text before it
            // ends in a closing parenthesis. Rows are ordered by Subject, then Name, before the
            // limit applies.
            sql += "ORDER BY Subject,Name\r\n                             LIMIT @limit ";

            lock (_objLock)
            using (var cmd = new SQLiteCommand(sql, _connection))
            {

                cmd.Parameters.AddWithValue("@limit", limit);
                // The trailing % makes LIKE a prefix match, which SQLite's default LIKE runs
                // without regard to ASCII case. A row needs a TradeCode unless its Code ends in
                // one of the three suffixes in the WHERE clause.
                cmd.Parameters.AddWithValue("@querykey", $"{searchKey}%");
                for (int i = 0; i < marketCodeArray.Length; i++)
                {
                    cmd.Parameters.AddWithValue($"@m{i}", marketCodeArray[i]);
                }
                for (int i = 0; i < excludeList.Count; i++)
                {
                    // Null codes are bound as empty strings.
                    cmd.Parameters.AddWithValue($"@e{i}", excludeList[i] ?? string.Empty);
                }

                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        var symbol = ConvertToCodeModel(reader);
                        if (symbol != null)
                        {
                            results.Add(symbol);
                        }
                    }
                }
            }
            return results;
        }

        /// <summary>
        ///结果合并
        /// </summary>
        /// <param name="finalResults"></param>
        /// <param name="newResults"></param>
        /// <param name="existingCodes"></param>
        private static void AddResults(List<CodeModel> finalResults, List<CodeModel> newResults, HashSet<string> existingCodes)
        {
            foreach (var symbol in newResults)
            {
                // Duplicates are judged by Code alone, so the same code in another market appears
                // once; this set also feeds QueryKeyByColumn's exclusion list.
                if (!existingCodes.Contains(symbol.Code))
                {
                    finalResults.Add(symbol);
                    existingCodes.Add(symbol.Code);
                }
            }
        }

    }
}
