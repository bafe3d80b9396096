/*
 * Stores per-account settlement records in a local SQLite file, Settlement.db in
 * users\AccountAnalyze, created with its tables when the shared instance is first requested. Five
 * tables share one layout (account key, date text, content) and keep content AES-encrypted with
 * the class constant Key. A sixth, AccountNew, holds plain account name and currency rows. Insert
 * upserts by account key and date, and InsertAccount refuses duplicates. Write methods log
 * failures and return -1, while the Query methods let database errors propagate. Empty reads give
 * empty lists, except QueryAccounts, which returns null.
 */
using Privotec.Util;
using Privotec.Util.CryptoUtil;
using Privotec.Util.Database;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Jalsavan.Sdk
{
    public class AccountAnalyzeDbManager
    {
        private readonly string _configPath;
        private readonly string _configDirectory;
        /// <summary>
        /// Marked volatile so that a thread reading _instance outside the lock sees a fully
        /// constructed manager.
        /// </summary>
        private static volatile AccountAnalyzeDbManager _instance;

        /// <summary>
        /// Overwritten by InitDB before any query runs; every connection in the class is opened
        /// from this string.
        /// </summary>
        private string _connectString = "Data Source=.;";

        /// <summary>
        /// Shared by singleton creation and the write methods. Insert holds it while calling
        /// Update, which takes it again; this works because Monitor locks are re-entrant on the
        /// same thread.
        /// </summary>
        private static object _objLock = new object();

        public const string Key = "PLACEHOLDER_KEY_";

        /// <summary>
        /// The five tables with the AccountKey/Date/Content layout, whose enum names are used
        /// directly as table names. AccountNew has different columns and is not listed, so
        /// ExistLocalCache never looks at it.
        /// </summary>
        private readonly List<SettlementType> _tableNameList = new List<SettlementType>()
        { SettlementType.BankFuturesSerial,
          SettlementType.Asset,
          SettlementType.PositionDetail,
          SettlementType.TradeDetail,
          SettlementType.ClosePosition
        };


        private AccountAnalyzeDbManager()
        {
            _configDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", "AccountAnalyze");
            _configPath = Path.Combine(_configDirectory, "Settlement.db");
            InitDB();
        }

        public static AccountAnalyzeDbManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_objLock)
                    {
                        if (_instance == null)
                        {
                            _instance = new AccountAnalyzeDbManager();
                        }
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// The folder is created before CreateDbTables so that the database file has a directory to
        /// be created in.
        /// </summary>
        private void InitDB()
        {
            SQLiteConnectionStringBuilder stringBuilder = new SQLiteConnectionStringBuilder
            {
                DataSource = _configPath
            };
            _connectString = stringBuilder.ToString();
            if (!Directory.Exists(_configDirectory))
            {
                Directory.CreateDirectory(_configDirectory);
            }
            CreateDbTables();
        }

        private void CreateDbTables()
        {
            try
            {
                if (!File.Exists(_configPath))
                {
                    SQLiteConnection.CreateFile(_configPath);
                }
                using (IDbConnection Con = new SQLiteConnection(_connectString))
                {
                    foreach (var item in _tableNameList)
                    {
                        // CREATE TABLE IF NOT EXISTS lets this run on every start: existing tables
                        // and their rows are left as they are.
                        string sql = $"CREATE TABLE IF NOT EXISTS {item} (ID             INTEGER        PRIMARY KEY AUTOINCREMENT,AccountKey  VARCHAR (64)  NOT NULL,Date        VARCHAR (64),Content TEXT)";
                        Con.Execute(sql);
                    }

                    string sqlAccountNewTable = $"CREATE TABLE IF NOT EXISTS {SettlementType.AccountNew} (ID             INTEGER        PRIMARY KEY AUTOINCREMENT,AccountKey  VARCHAR (64)  NOT NULL,Date        VARCHAR (64),AccountName VARCHAR (64),Currency VARCHAR (64),ZhuBi VARCHAR (64))";
                    Con.Execute(sqlAccountNewTable);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Trade.LogError(ex.ToString());
            }
        }

        /// <summary>
        /// Upsert keyed by AccountKey and Date that returns the affected row count, or -1 after
        /// logging. Content is encrypted into the caller's model before the branch, so both paths
        /// store ciphertext and the caller's object keeps the encrypted text.
        /// </summary>
        public int Insert(SettlementType settleType, SettlementDBModel model)
        {
            try
            {
                lock (_objLock)
                {
                    string tableName = settleType.ToString();

                    // The lookup filters on date only when model.Date is non-null; with a null
                    // Date, any row for the account counts as existing and the call goes to
                    // Update.
                    var existList = Query(settleType, model.AccountKey, model.Date);
                    if (!string.IsNullOrEmpty(model.Content))
                    {
                        model.Content = Cryptography.AESEncrypt(Key, model.Content, "0000000000000000", true);
                    }

                    if (existList.Any())
                    {
                        return this.Update(settleType, model);
                    }
                    using (IDbConnection Con = new SQLiteConnection(_connectString))
                    {
                        string sql = $"Insert into {tableName}(AccountKey,Date,Content) values(@AccountKey,@Date,@Content)";
                        return Con.Execute(sql, model);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Trade.LogError(ex.ToString());
                return -1;
            }
        }

        public int Update(SettlementType settleType, SettlementDBModel model)
        {
            string tableName = settleType.ToString();
            try
            {
                using (IDbConnection Con = new SQLiteConnection(_connectString))
                {
                    lock (_objLock)
                    {
                        // Rewrites Content of the rows with this AccountKey and Date; assigning
                        // AccountKey and Date to themselves leaves them unchanged. Content is
                        // expected to be encrypted already, as Insert does.
                        string sql = $"update {tableName} set AccountKey=@AccountKey,Date=@Date,Content=@Content where AccountKey=@AccountKey and Date=@Date";
                        return Con.Execute(sql, model);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Trade.LogError(ex.ToString());
                return -1;
            }
        }

        /// <summary>
        /// Passing null for date drops the Date filter and returns all of the account's rows.
        /// Content comes back as stored, still encrypted, unlike the range overload.
        /// </summary>
        public List<SettlementDBModel> Query(SettlementType settleType, string accountKey, string date = null)
        {
            string tableName = settleType.ToString();
            using (IDbConnection Con = new SQLiteConnection(_connectString))
            {
                string sql = $"select * from {tableName} where AccountKey=@AccountKey";
                if (date != null)
                {
                    sql += " and Date=@Date";
                }
                var models = Con.Query<SettlementDBModel>(sql, new { AccountKey = accountKey, Date = date });
                if (models == null || !models.Any())
                {
                    return new List<SettlementDBModel>();
                }
                return models.ToList();
            }
        }

        public List<SettlementDBModel> Query(SettlementType settleType, string accountKey, string beginDate, string endDate)
        {
            string tableName = settleType.ToString();
            using (IDbConnection Con = new SQLiteConnection(_connectString))
            {
                // Date is VARCHAR and compared as text. The range is right only when stored and
                // passed dates sort the same way as text and as time, such as a fixed-width
                // year-month-day form.
                string sql = $"select * from {tableName} where AccountKey=@AccountKey and Date >= @BeginDate and Date <= @EndDate";
                var models = Con.Query<SettlementDBModel>(sql, new { AccountKey = accountKey, BeginDate = beginDate, EndDate = endDate });
                if (models == null || !models.Any())
                {
                    return new List<SettlementDBModel>();
                }

                // Decrypts each row in place. A row that fails to decrypt is logged and kept with
                // its stored text, so one bad row does not fail the whole range.
                foreach (var item in models)
                {
                    try
                    {
                        if (!string.IsNullOrEmpty(item.Content))
                        {
                            item.Content = Cryptography.AESDecrypt(Key, item.Content, "0000000000000000", true);
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Trade.LogError($"{tableName} {accountKey} {beginDate} {endDate} content:{item.Content} exception:{ex.ToString()}");
                    }
                }

                return models.ToList();
            }
        }

        public int Delete(SettlementType settleType, string accountKey)
        {
            string tableName = settleType.ToString();
            try
            {
                using (IDbConnection Con = new SQLiteConnection(_connectString))
                {
                    lock (_objLock)
                    {
                        string sql = $"delete from {tableName} where AccountKey=@AccountKey";
                        return Con.Execute(sql, new { AccountKey = accountKey });
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Trade.LogError(ex.ToString());
                return -1;
            }
        }


        /// <summary>
        /// Runs the six deletes on a pool thread. Each Delete logs its own failure and returns -1,
        /// which is ignored here, so a failing table does not stop the rest.
        /// </summary>
        public async Task DeleteAllAsync(string accountKey)
        {
            await Task.Run(() =>
            {
                List<SettlementType> settleList = new List<SettlementType>(6)
                {
                    SettlementType.BankFuturesSerial, SettlementType.Asset, SettlementType.PositionDetail, SettlementType.ClosePosition,
                    SettlementType.TradeDetail, SettlementType.AccountNew
                };
                foreach (var item in settleList)
                {
                    this.Delete(item, accountKey);
                }
            });
        }

        /// <summary>
        /// True as soon as any of the five content tables has a row for this account on this date;
        /// AccountNew rows are not checked.
        /// </summary>
        public bool ExistLocalCache(string accountID, string qsid, string wtid, string date)
        {
            string accountKey = GetAccountKey(accountID, qsid, wtid);
            foreach (var item in _tableNameList)
            {
                if (Query(item, accountKey, date).Any())
                {
                    return true;
                }
            }
            return false;
        }

        public string GetAccountKey(string accountID, string qsid, string wtid)
        {
            // For example, accountID 123, qsid 7 and wtid 9 give "123-7-9".
            return $"{accountID}-{qsid}-{wtid}";
        }



        /// <summary>
        /// Rows are ordered by Date as text. When nothing matches, this returns null rather than
        /// the empty list the Query methods give.
        /// </summary>
        public List<SettlementAccount> QueryAccounts(string accountKey, string beginDate, string endDate)
        {
            using (IDbConnection Con = new SQLiteConnection(_connectString))
            {
                string sql = $"select * from {SettlementType.AccountNew} where AccountKey=@AccountKey and Date >= @BeginDate and Date <= @EndDate order by Date";
                var models = Con.Query<SettlementAccount>(sql, new { AccountKey = accountKey, BeginDate = beginDate, EndDate = endDate });
                if (models == null || !models.Any())
                {
                    return null;
                }
                return models.ToList();
            }
        }

        public int InsertAccount(SettlementAccount model)
        {
            try
            {
                if (model == null)
                {
                    LogHelper.Trade.LogError($"");
                    return -1;
                }

                // An existing row for the same key and date counts as a duplicate and returns -1.
                // This is the same value as a failure, so callers cannot tell the two apart.
                var ret = QueryAccounts(model.AccountKey, model.Date, model.Date);
                if (ret != null && ret.Any())
                {
                    return -1;
                }
                using (IDbConnection Con = new SQLiteConnection(_connectString))
                {
                    lock (_objLock)
                    {
                        string sql = $"Insert into {SettlementType.AccountNew}(AccountKey,AccountName,Currency,ZhuBi,Date) values(@AccountKey,@AccountName,@Currency,@ZhuBi,@Date)";
                        return Con.Execute(sql, model);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Trade.LogError(ex.ToString());
                return -1;
            }
        }
    }
}
