/*
 * Keeps a local SQLite backup of futures data as one row in table FuturesData, stored in a data
 * folder under the application directory, with one text column per data kind. The single instance
 * opens its connection in the constructor. The first time, that also creates the folder, the file,
 * the table and a seeded row; after that, writes update that row and reads take its first row.
 * Every use of the connection, and creating the instance, goes through one static lock. That lock
 * is reentrant, so nested helpers such as InsertColumn calling IsColumnExist do not deadlock. The
 * async methods only move the same synchronous work onto the thread pool.
 */
using Privotec.Util;
using System;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Threading.Tasks;
using System.IO;
namespace Jalsavan.Sdk.FuturePro
{
    public class FuturesDataBackupManager
    {
        /// <summary>
        /// Full path of the database file, set once in the constructor and read only by
        /// OpenConnection.
        /// </summary>
        private string _configPath;
        /// <summary>
        /// The one connection every method shares. It is null when OpenConnection failed:
        /// IsColumnExist then reports true, reads come back null, and UpdateData throws from
        /// BeginTransaction outside its try block.
        /// </summary>
        private SQLiteConnection _connection;
        private string _configDirectory;
        /// <summary>
        /// Interpolated into SQL without quoting, while column names always pass through
        /// QuoteIdentifier.
        /// </summary>
        private readonly string _tableName = "FuturesData";

        /// <summary>
        /// Guards instance creation and every statement on _connection, so reads, updates and
        /// schema changes run one at a time.
        /// </summary>
        private static object _objLock = new object();
        /// <summary>
        /// 要求单例实现.采用双check lock 机制.
        /// </summary>
        private static volatile FuturesDataBackupManager _instance = null;

        public static FuturesDataBackupManager Instance
        {
            get
            {
                // Once the instance is published, this test skips the lock; volatile makes the
                // constructed instance visible to other threads.
                if (_instance == null)
                {
                    lock (_objLock)
                    {
                        // Tested again under the lock because another thread may have built the
                        // instance while this one waited.
                        if (_instance == null)
                        {
                            _instance = new FuturesDataBackupManager();
                        }
                    }
                }
                return _instance;
            }
        }
        private FuturesDataBackupManager()
        {
            _configDirectory = Path.Combine( AppDomain.CurrentDomain.BaseDirectory,"data");
            _configPath =  Path.Combine( AppDomain.CurrentDomain.BaseDirectory,"data\\FuturesDataBackup.db");
            // Its result is ignored, so a failed open still produces an instance, with a null
            // connection.
            this.OpenConnection();
        }
        
        
        /// <summary>
        /// 查询数据
        /// </summary>
        /// <param name="columnName"></param>
        /// <returns></returns>
        public async Task<string> QueryAsync(string columnName)
        {
            // This check runs on the caller's thread before the thread-pool hop, and a missing
            // column returns null without a query. A schema lookup error makes IsColumnExist
            // answer true, so such errors fall through to the query.
            if (!IsColumnExist(columnName))
            {
                LogHelper.Quote.LogError("futuresdatabackup does not exist column :" + columnName);
                return null;
            }
            return await Task.Run(() =>
            {
                string columnContent = null;
                try
                {
                    var res = QueryColumn(columnName);
                    // GetData returns an empty table on any failure, and the table is also empty
                    // if the seeded row was never written; either way the result stays null.
                    if (res != null && res.Rows.Count > 0)
                    {
                        // A NULL cell holds DBNull, whose ToString is the empty string, so a
                        // column added later by ALTER TABLE reads as "" here rather than null.
                        columnContent = res.Rows[0][columnName].ToString();
                    }
                }
                catch (Exception e)
                {
                    LogHelper.Trade.LogError(e.ToString());
                }
                return columnContent;
            });
        }
        
        public async Task InsertDataAsync(string columnName, string content)
        {
            await Task.Run(()=>{
                
                // This changes the existing row rather than adding one, because QueryAsync only
                // ever reads the first row.
                this.UpdateData(columnName, content);
            });
        }
        
        public async Task UpdateDataAsync(string columnName, string content)
        {
            await Task.Run(() => {
                this.UpdateData(columnName, content);
            });
        }
        
        /// <summary>
        /// 连接SQLite数据库，使用ADO.NET之前请引用 system.data.sqlite.dll
        /// </summary>
        /// <returns></returns>
        private bool OpenConnection()
        {
            // Called from the constructor while Instance already holds this lock; reentry on the
            // same thread does not block.
            lock (_objLock)
            {
                try
                {
                    if (!Directory.Exists(_configDirectory))
                    {
                        Directory.CreateDirectory(_configDirectory);
                    }
                    //如果不存在文件就创建
                    if (!File.Exists(_configPath))
                    {
                       // Only a missing file leads to table creation and seeding; an existing file
                       // is opened as it is, with no schema step.
                       SQLiteConnection.CreateFile(_configPath);
                            SQLiteConnectionStringBuilder sQLiteConnectionStringBuilder = new SQLiteConnectionStringBuilder() { DataSource = _configPath };
                            _connection = new SQLiteConnection(sQLiteConnectionStringBuilder.ToString());
                            _connection.Open();
                        // Must follow Open, since CreateTable runs its statements on _connection.
                        this.CreateTable();
                    }
                    else
                    {
                            SQLiteConnectionStringBuilder sQLiteConnectionStringBuilder = new SQLiteConnectionStringBuilder() { DataSource = _configPath };

                            _connection = new SQLiteConnection(sQLiteConnectionStringBuilder.ToString());
                            _connection.Open();
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    // Closes a connection that opened before a later step such as table creation
                    // threw, and nulls it so other members see no connection.
                    if (_connection != null)
                    {
                        _connection.Close();
                        _connection = null;
                    }
                    LogHelper.Quote.LogInfo($"{ex}");
                    return false;
                }
            }
        }
        /// <summary>
        /// 创建数据表
        /// </summary>
        private void CreateTable()
        {

            // ID plus nine text columns named after the FuturesDataType values; IF NOT EXISTS
            // turns this into no change when the table is already there.
            string sql = $"CREATE TABLE IF NOT EXISTS {_tableName} (ID INTEGER PRIMARY KEY AUTOINCREMENT," +
                $"{FuturesDataType.COMPANIESDETAIL} TEXT," +
                $"{FuturesDataType.MAINCONTRACT} TEXT," +
                $"{FuturesDataType.CONDITION} TEXT ," +
                $"{FuturesDataType.OPTION} TEXT ," +
                $"{FuturesDataType.ARBITRAGEQUOTECODEDIC} TEXT," +
                $"{FuturesDataType.INDUSTRY} TEXT, " +
                $"{FuturesDataType.COMPANYVERSION} TEXT, " +
                $"{FuturesDataType.AllVarietyInfo} TEXT, " +
                $"{FuturesDataType.MAINCONTRACTDETAIL} TEXT)";
            // Runs the DDL through the raw-SQL overload, which takes no lock and relies on
            // OpenConnection holding it. The seeding call that follows writes the one row that
            // later reads and UPDATEs target. Names and values pair by index, so index 5 puts "0"
            // in COMPANYVERSION and empty strings go everywhere else.
            this.UpdateData(sql);
            //添加默认数据
            this.InsertData(new string[]
            {
                FuturesDataType.COMPANIESDETAIL.ToString(),
                FuturesDataType.MAINCONTRACT.ToString(),
                FuturesDataType.CONDITION.ToString(),
                FuturesDataType.OPTION.ToString(),
                FuturesDataType.ARBITRAGEQUOTECODEDIC.ToString(),
                FuturesDataType.COMPANYVERSION.ToString(),
                FuturesDataType.INDUSTRY.ToString(),
                FuturesDataType.AllVarietyInfo.ToString(),
                FuturesDataType.MAINCONTRACTDETAIL.ToString()
            }, new string[] { "","","","","","0","","",""});
        }
        #region 增删改查方法
        /// <summary>
        /// 更新数据
        /// </summary>
        /// <param name="sql"></param>
        private void UpdateData(string sql)
        {
            // No parameters and no lock of its own; its only caller, CreateTable, runs inside
            // OpenConnection's lock.
            SQLiteCommand cmd = new SQLiteCommand();
            cmd.Connection = _connection;
            cmd.CommandText = sql;
            cmd.ExecuteNonQuery();
            cmd.Dispose();
        }
        /// <summary>
        /// 查询列数据
        /// </summary>
        /// <param name="columnName"></param>
        /// <returns></returns>
        private DataTable QueryColumn(string columnName)
        {
            lock (_objLock)
            {
                // LIMIT 1 fits the single-row layout.
                string sql = $"SELECT {QuoteIdentifier(columnName)} FROM {_tableName} LIMIT 1";
                return GetData(sql);
            }
        }
        /// <summary>
        /// 从数据库中获取DataTable数据
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        private DataTable GetData(string sql)
        {
            // Any failure, including an unknown column or a null connection, is logged and turned
            // into an empty table instead of an exception, so QueryAsync just sees no rows.
            try
            {
                // 创建命令对象
                using (SQLiteCommand cmd = new SQLiteCommand { Connection = _connection, CommandText = sql })
                {
                    using (SQLiteDataAdapter sda = new SQLiteDataAdapter())
                    {
                        sda.SelectCommand = cmd;
                        using (DataTable dt = new DataTable())
                        {
                            sda.Fill(dt);
                            return dt;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogInfo($"{ex}");
                return new DataTable();
            }
        }
        /// <summary>
        /// 数据库插入数据
        /// </summary>
        private void InsertData(string[] columnNames, string[] columnContents)
        {
            lock (_objLock)
            {
                // A failure rolls back and is only logged; the caller gets no signal that the row
                // was not written.
                using (SQLiteTransaction transaction = _connection.BeginTransaction())
                {
                    try
                    {
                        using (SQLiteCommand cmd = new SQLiteCommand())
                        {
                            // Both lists are built in the same loop order, so column i gets @p i.
                            // For names [A, B] and values [x, null] the statement is INSERT INTO
                            // FuturesData ("A","B") VALUES (@p0,@p1), with @p1 bound to "".
                            string columnNameStr = null;
                            for (int i = 0; i < columnNames.Count(); i++)
                            {
                                columnNameStr += QuoteIdentifier(columnNames[i]);
                                if (i != columnNames.Count() - 1)
                                {
                                    columnNameStr += ",";
                                }
                            }

                            string contentStr = null;
                            for (int i = 0; i < columnContents.Count(); i++)
                            {
                                contentStr += "@p" + i;
                                // Values are bound as parameters rather than spliced into the SQL
                                // text; null is stored as an empty string.
                                cmd.Parameters.AddWithValue("@p" + i, columnContents[i] ?? string.Empty);
                                if (i != columnContents.Count() - 1)
                                {
                                    contentStr += ",";
                                }
                            }

                            // If the two arrays differ in length, SQLite rejects the statement and
                            // the catch below rolls it back.
                            var sql = $"INSERT INTO {_tableName} ({columnNameStr}) VALUES ({contentStr})";
                            cmd.Connection = _connection;
                            cmd.CommandText = sql;
                            cmd.ExecuteNonQuery();
                            transaction.Commit();
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Quote.LogInfo($"{ex}");
                        if (transaction != null)
                        {
                            transaction.Rollback();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 更新数据
        /// </summary>
        private void UpdateData(string columnName, string columnContent)
        {
            // This check takes the lock on its own; InsertColumn checks again under the lock, so two
            // threads can't both add the column.
            if (!IsColumnExist(columnName))
            {
                this.InsertColumn(columnName);
            }
            lock (_objLock)
            {
                using (SQLiteTransaction transaction = _connection.BeginTransaction())
                {
                    try
                    {
                        using (SQLiteCommand cmd = new SQLiteCommand())
                        {
                            // No WHERE clause, so every row gets the value; in the seeded layout
                            // that is the single row. On an empty table nothing is stored and no
                            // error is raised.
                            var sql = $"UPDATE {_tableName} SET {QuoteIdentifier(columnName)} = @content";
                            // Null content is stored as "", which later reads back as "" too.
                            cmd.Parameters.AddWithValue("@content", columnContent ?? string.Empty);
                            cmd.Connection = _connection;
                            cmd.CommandText = sql;
                            cmd.ExecuteNonQuery();
                            transaction.Commit();
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Quote.LogInfo($"{ex}");
                        if (transaction != null)
                        {
                            transaction.Rollback();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 往表中插入列
        /// </summary>
        /// <param name="columnName">列名</param>
        private void InsertColumn(string columnName)
        {
            lock (_objLock)
            {
                try
                {
                    // IsColumnExist answers true on a schema error, so a failed lookup also skips
                    // the ALTER.
                    if (IsColumnExist(columnName))
                    {
                        return;
                    }

                    using (SQLiteTransaction transaction = _connection.BeginTransaction())
                    {
                        try
                        {
                            using (SQLiteCommand cmd = new SQLiteCommand())
                            {
                                // Existing rows get NULL in the new column; the UPDATE that
                                // UpdateData runs next fills it.
                                var sql = $"ALTER TABLE {_tableName} ADD COLUMN {QuoteIdentifier(columnName)} Text";
                                cmd.Connection = _connection;
                                cmd.CommandText = sql;
                                cmd.ExecuteNonQuery();
                                transaction.Commit();
                            }
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Quote.LogInfo($"{ex}");
                            if (transaction != null)
                            {
                                transaction.Rollback();
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Catches failures outside the inner transaction block, such as
                    // BeginTransaction on a null connection.
                    LogHelper.Quote.LogInfo(ex.ToString());
                }
            }
        }
        /// <summary>
        /// 判断是否存在某列
        /// </summary>
        /// <param name="columnName">列名</param>
        /// <returns>是否存在</returns>
        private bool IsColumnExist(string columnName)
        {
            // Starts as true, so any failure reports the column as present: QueryAsync then
            // queries anyway, UpdateData skips the ALTER, and the statement that follows fails and
            // is logged.
            bool isExist = true;
            try
            {
                lock (_objLock)
                {
                    using (DataTable dt = _connection.GetSchema("Columns"))
                    {
                        // Filters the Columns schema with a DataTable expression limited to this
                        // table. Single quotes in the name are doubled so the literal stays
                        // closed, turning a'b into COLUMN_NAME='a''b'.
                        isExist = dt.Select($"COLUMN_NAME='{columnName?.Replace("'", "''")}' AND TABLE_NAME='{_tableName}'").Length != 0;
                    }
                }
            }
            catch (Exception e)
            {
                LogHelper.Quote.LogInfo(e.ToString());
            }
            return isExist;
        }
        /// <summary>
        /// 转义列名
        /// </summary>
        private static string QuoteIdentifier(string name)
        {
            // Wraps the name in double quotes and doubles any inside it: my"col becomes "my""col",
            // and null becomes an empty quoted identifier "".
            return "\"" + (name ?? string.Empty).Replace("\"", "\"\"") + "\"";
        }
        #endregion
    }
}
