/*
 * Stores multi-condition parent orders for the logged-in account in a SQLite file under the
 * application's users folder, in one table, CondiOrder, keyed by the unique ParentOrderID. The
 * connection string is resolved lazily through _connectString, which, under _objLock, re-runs
 * InitDB whenever the current account's file path differs from the one last initialised. InitDB
 * creates the folder, file and table, or, for an existing file, checks the table and purges rows
 * last modified over six months ago. Writers insert, update, soft-remove (Available=0) or
 * hard-delete rows and return the affected row count, or -1 on any exception. Query rebuilds
 * CondiParentOrder objects from the rows still available, turning the JSON and pipe-separated
 * columns back into objects.
 */
using Flight.Base;
using Privotec.Util;
using Privotec.Util.Database;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;

namespace Flight.TradeCenter
{
    public static class MultiCondiOrderDB
    {
        /// <summary>
        /// Guards the account-switch check in _connectString and each write. Monitor locks are
        /// re-entrant, so when InitDB's table setup reads _connectString again while the getter
        /// already holds this lock, the thread does not block itself.
        /// </summary>
        private static readonly object _objLock = new object();
        private static string FilePath
        {
            get
            {
                // Read on every access, so FilePath, and with it FileName, follows the current
                // token's account as soon as that account changes.
                string account = Jalsavan.Sdk.NewProtocol.CurrentToken.Info.Account;
                string filePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", account, "multi", "condi");
                return filePath;
            }
        }
        private static readonly string _dbFile = "condition.db";
        private static string FileName
        {
            get
            {
                return Path.Combine(FilePath, _dbFile);
            }
        }
        /// <summary>
        /// Placeholder until InitDB builds the real string from FileName; if InitDB throws before
        /// assigning it, every later call for that file uses this value.
        /// </summary>
        private static string _connectFileString = "Data Source=.;";
        /// <summary>
        /// The FileName that _connectFileString was last built for. It stays null until InitDB
        /// reaches its assignment, so the first comparison in _connectString differs.
        /// </summary>
        private static string _connectFile;

        /// <summary>
        /// The connection string of the current account's file; the first use after a change of
        /// account runs InitDB for the new account's file.
        /// </summary>
        private static string _connectString
        {
            get
            {
                lock (_objLock)
                {
                    // This comparison detects an account switch. Example: after the token moves to
                    // another account, FileName points into that account's folder and no longer
                    // equals _connectFile, so InitDB prepares the new file before its connection
                    // string is returned.
                    if (_connectFile != FileName)
                    {
                        InitDB();
                    }
                    return _connectFileString;
                }
            }
        }

 
        /// <summary>
        /// Runs on first use of the class, for whichever account is current at that moment; a
        /// later account gets its own file through _connectString.
        /// </summary>
        static MultiCondiOrderDB()
        {
            // Static field initialisers, including _objLock and _dbFile, run before this body, so
            // the lock that InitDB takes through _connectString already exists.
            InitDB();
        }

        private static void InitDB()
        {
            try
            {
                var connectionStringBuilder = new SQLiteConnectionStringBuilder { DataSource = FileName };
                // Both fields are set before any database work. CreateDBTable and CheckDBTable
                // read _connectString, and if _connectFile did not already equal FileName, that
                // getter would call InitDB again and recurse.
                _connectFile = FileName;
                _connectFileString = connectionStringBuilder.ToString();
                if (!Directory.Exists(MultiCondiOrderDB.FilePath))
                {
                    Directory.CreateDirectory(MultiCondiOrderDB.FilePath);
                }

                // A new file gets its table straight away. An existing file gets the table check
                // plus a purge of rows whose ModifyTime is older than six months before now.
                if (!File.Exists(FileName))
                {
                    SQLiteConnection.CreateFile(FileName);
                    CreateDBTable();
                }
                else
                {
                    CheckDBTable();
                    Delete(DateTime.Now.AddMonths(-6));
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged. Because this also runs from the static constructor, a
                // thrown exception would otherwise turn every later use of the class into a
                // TypeInitializationException.
                APMLogger.AddTradeExceptionAndLocal(ex, "MultiCondiOrderDB.InitDB", "");
            }
        }

        private static void CreateDBTable()
        {
            try
            {
                using (IDbConnection cnn = new SQLiteConnection(_connectString))
                {
                    // Available, ModifyTime and AddTime default to 1 and the local current time,
                    // and Insert relies on those defaults because it supplies only four columns.
                    // The UNIQUE constraint makes a second Insert with the same ParentOrderID
                    // fail.
                    const string sql = "CREATE TABLE CondiOrder (" +
                                    "ID             INTEGER        PRIMARY KEY AUTOINCREMENT," +
                                    "ParentOrderID  VARCHAR (128)  NOT NULL" +
                                     "                             UNIQUE," +
                                    "GroupID        VARCHAR (128)," +
                                    "ConditionOrder VARCHAR (4096)," +
                                    "ChildOrderIDs  VARCHAR (1024)," +
                                    "Available      INTEGER        DEFAULT (1)," +
                                    "ModifyTime DATETIME DEFAULT (datetime('now', 'localtime') )," +
                                    "AddTime DATETIME DEFAULT (datetime('now', 'localtime') ));";

                    cnn.Execute(sql);
                }
            }
            catch (Exception ex)
            {
                APMLogger.AddTradeExceptionAndLocal(ex, "MultiCondiOrderDB.CreateDBTable", "");
            }
        }

        private static void CheckDBTable()
        {
            using (IDbConnection cnn = new SQLiteConnection(_connectString))
            {
                // Anything other than exactly one CondiOrder table entry leads to creating the
                // table. This method has no catch of its own, so failures reach InitDB's handler.
                const string sql = "select count(*) from sqlite_master where type='table' and name='CondiOrder'";
                var result = Convert.ToInt32(cnn.ExecuteScalar(sql));
                if (result != 1)
                {
                    CreateDBTable();
                }
            }
        }

        public static int Insert(CondiParentOrder order)
        {
            try
            {
                var dbModel = ToDBModel(order);
                // The connection string is read before the lock is taken, and that read itself
                // locks _objLock briefly for the account check.
                using (IDbConnection cnn = new SQLiteConnection(_connectString))
                {
                    lock (_objLock)
                    {
                        // A duplicate or null ParentOrderID breaks the UNIQUE or NOT NULL
                        // constraint, and the resulting exception is logged and turned into -1.
                        // ToDBModel's ModifyTime and Available are not used by this statement.
                        const string sql = "Insert into CondiOrder(ParentOrderID,GroupID,ConditionOrder,ChildOrderIDs) values(@ParentOrderID,@GroupID,@ConditionOrder,@ChildOrderIDs)";
                        var result = cnn.Execute(sql, dbModel);
                        return result;
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Trade.LogError(ex.ToString());
                return -1;
            }

        }

        public static int Delete(string parentOrderID)
        {
            try
            {
                using (IDbConnection cnn = new SQLiteConnection(_connectString))
                {
                    lock (_objLock)
                    {
                        // Hard delete, whatever the row's Available value. Returns 0 when no row
                        // matches.
                        const string sql = "DELETE FROM CondiOrder where ParentOrderID=@ParentOrderID";
                        var result = cnn.Execute(sql, new { ParentOrderID = parentOrderID });
                        return result;
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Trade.LogError(ex.ToString());
                return -1;
            }
        }

        public static int Delete(DateTime time)
        {
            try
            {
                using (IDbConnection cnn = new SQLiteConnection(_connectString))
                {
                    lock (_objLock)
                    {
                        // The cutoff is only the date part, compared as text with values in the
                        // 'yyyy-MM-dd HH:mm:ss' form that the column default and Remove write. A
                        // row stamped on the cutoff day starts with the cutoff and is longer, so
                        // it compares greater and is kept. Any earlier day compares smaller and is
                        // deleted.
                        const string sql = "DELETE FROM CondiOrder where ModifyTime <@Time";
                        var result = cnn.Execute(sql, new { Time = time.ToString("yyyy-MM-dd") });
                        return result;
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Trade.LogError(ex.ToString());
                return -1;
            }
        }

        public static int Remove(string parentOrderID)
        {
            try
            {
                using (IDbConnection cnn = new SQLiteConnection(_connectString))
                {
                    lock (_objLock)
                    {
                        // Soft removal: the row stays in the table but Query skips it. Refreshing
                        // ModifyTime makes the six-month purge count from the moment of removal.
                        const string sql = "update CondiOrder set Available=0,ModifyTime=@ModifyTime where ParentOrderID=@ParentOrderID";
                        var result = cnn.Execute(sql, new { ModifyTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), ParentOrderID = parentOrderID });
                        return result;
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Trade.LogError(ex.ToString());
                return -1;
            }
        }

        public static int Remove(List<string> parentOrderIDs)
        {
            // Null or empty input returns 0 before any database access, so the IN clause is never
            // bound to an empty set.
            if (parentOrderIDs == null || parentOrderIDs.Count == 0)
            {
                return 0;
            }
            try
            {
                const string sql = "update CondiOrder set Available=0,ModifyTime=@ModifyTime where ParentOrderID in @ParentOrderIDs";
                var param = new { ModifyTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), ParentOrderIDs = parentOrderIDs };
                using (IDbConnection cnn = new SQLiteConnection(_connectString))
                {
                    lock (_objLock)
                    {
                        var result = cnn.Execute(sql, param);
                        return result;
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Trade.LogError(ex.ToString());
                return -1;
            }
        }

        public static int Update(CondiParentOrder order)
        {
            try
            {
                var dbModel = ToDBModel(order);
                using (IDbConnection cnn = new SQLiteConnection(_connectString))
                {
                    lock (_objLock)
                    {
                        // Available is not touched, so a row hidden by Remove stays hidden from
                        // Query after an Update. An unknown ParentOrderID changes nothing and
                        // yields 0.
                        const string sql = "update CondiOrder set GroupID=@GroupID,ConditionOrder=@ConditionOrder,ChildOrderIDs=@ChildOrderIDs,ModifyTime=@ModifyTime " +
                                           "where ParentOrderID=@ParentOrderID";
                        var result = cnn.Execute(sql, dbModel);
                        return result;
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Trade.LogError(ex.ToString());
                return -1;
            }
        }

        public static int Update(List<CondiParentOrder> orders)
        {
            try
            {
                // All orders are converted before the connection opens. A null list, or a null
                // entry (which fails inside ToDBModel), therefore makes the whole call return -1
                // before any row is written.
                var models = new List<CondiOrderDBModel>();
                foreach (var order in orders)
                {
                    var model = ToDBModel(order);
                    models.Add(model);
                }

                using (IDbConnection cnn = new SQLiteConnection(_connectString))
                {
                    lock (_objLock)
                    {
                        const string sql = "update CondiOrder set GroupID=@GroupID,ConditionOrder=@ConditionOrder,ChildOrderIDs=@ChildOrderIDs,ModifyTime=@ModifyTime " +
                                           "where ParentOrderID=@ParentOrderID";
                        var result = cnn.Execute(sql, models);
                        return result;
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Trade.LogError(ex.ToString());
                return -1;
            }
        }

        public static List<CondiParentOrder> Query()
        {
            try
            {
                using (IDbConnection cnn = new SQLiteConnection(_connectString))
                {
                    // Only ID through Available are selected, so ModifyTime and AddTime on the
                    // loaded models keep their default values.
                    const string sql = "select ID,ParentOrderID,GroupID,ConditionOrder,ChildOrderIDs,Available from CondiOrder where Available=1";
                    var result = cnn.Query<CondiOrderDBModel>(sql);
                    var list = new List<CondiParentOrder>();
                    // No rows gives an empty list. Null is returned only from the catch, so
                    // callers can tell "nothing stored" from "read failed".
                    if (result == null || result.Count() == 0)
                    {
                        return list;
                    }
                    foreach (var item in result)
                    {
                        var order = new CondiParentOrder
                        {
                            ParentOrderID = item.ParentOrderID,
                            GroupID = item.GroupID,
                            ChildOrderIDs = item.ChildOrderIDs.SQLStringToDict()
                        };
                        // ConditionOrder holds the JSON that ToDBModel serialized, and it is
                        // turned back into a CondiRespOrder here.
                        order.ConditionOrder = JsonParser.Instanse.DeserializeToStr<CondiRespOrder>(item.ConditionOrder);
                        list.Add(order);
                    }
                    return list;
                }
            }
            catch (Exception ex)
            {
                // The connection string is logged along with the exception, which shows which
                // account's file could not be read.
                APMLogger.AddTradeExceptionAndLocal(ex, "MultiCondiOrderDB.Query", $"{_connectFileString},{ex}");
                return null;
            }
        }

        private static CondiOrderDBModel ToDBModel(CondiParentOrder order)
        {
            // ModifyTime is consumed by Update's statement. Insert binds only ParentOrderID,
            // GroupID, ConditionOrder and ChildOrderIDs.
            var dbModel = new CondiOrderDBModel
            {
                GroupID = order.GroupID,
                ParentOrderID = order.ParentOrderID,
                Available = 1,
                ModifyTime = DateTime.Now,
                ConditionOrder = JsonParser.Instanse.Serialize(order.ConditionOrder),
                ChildOrderIDs = order.ChildOrderIDs.ToSQLString()
            };
            return dbModel;
        }

        private static string ToSQLString(this Dictionary<string, string> pairs)
        {

            // Example: {"a":"1","b":"2"} makes the loop build ",a|1,b|2", and Remove(0,1) drops
            // the leading comma to give "a|1,b|2". Null or empty input gives "". Keys and values
            // must not contain ',' or '|' if SQLStringToDict is to read them back.
            string txt = string.Empty;
            if (pairs == null || pairs.Count == 0)
            {
                return txt;
            }
            foreach (var pair in pairs)
            {
                txt += $",{pair.Key}|{pair.Value}";
            }
            return txt.Remove(0, 1);
        }

        private static Dictionary<string, string> SQLStringToDict(this string txt)
        {
            var pairs = new Dictionary<string, string>();
            if (string.IsNullOrWhiteSpace(txt))
            {
                return pairs;
            };

            // Example: "a|1,b|2" splits into "a|1" and "b|2", giving {a:1, b:2}. A piece without
            // '|' makes index [1] throw IndexOutOfRangeException, a repeated key makes Add throw,
            // and text after a second '|' is dropped. Inside Query, either exception turns the
            // whole result into null.
            var keyValues = txt.Split(',');
            foreach (var keyValue in keyValues)
            {
                pairs.Add(keyValue.Split('|')[0], keyValue.Split('|')[1]);
            }
            return pairs;
        }

    }

    /// <summary>
    /// Mirrors the CondiOrder columns by property name, the shape used both for binding @
    /// parameters on writes and for mapping rows in Query.
    /// </summary>
    class CondiOrderDBModel
    {
        public int ID { get; set; }
        public string ParentOrderID { get; set; }
        public string GroupID { get; set; }
        public string ConditionOrder { get; set; }
        public string ChildOrderIDs { get; set; }
        public int Available { get; set; }
        public DateTime ModifyTime { get; set; }
        public DateTime AddTime { get; set; }
    }
}
