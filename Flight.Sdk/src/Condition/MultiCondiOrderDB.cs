/*
 * Keeps parent condition orders in a local SQLite file under the logged-in user's folder, one row
 * per parent order ID. Every query goes through the _connectString property. When the user
 * changes, it reruns setup, which creates the folder, file and table as needed and prunes old
 * rows. There are two kinds of deletion: Remove only marks a row unavailable so that Query stops
 * returning it, while Delete erases rows outright, as the six-month cleanup at setup does. Errors
 * are logged and turned into -1 or null instead of being thrown.
 */
using Flight.Base;
using Privotec.Util;
using Privotec.Util.Database;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using Jalsavan.Sdk;

namespace Flight.Sdk.Condition
{
    /// <summary>
    /// Stores parent condition orders in a per-user SQLite file. The file is the one of the user
    /// logged in at each call, so after a change of user the new user's file is opened.
    /// </summary>
    internal static class MultiCondiOrderDB
    {
        /// <summary>
        /// Guards both the file switch in _connectString and each write. Monitor locks are
        /// reentrant, so InitDB, running inside the getter, can read _connectString again on the
        /// same thread.
        /// </summary>
        private static readonly object _objLock = new();
        private static readonly string _dbFile = $"condition.db";
        /// <summary>
        /// Records the file the connection string was last built for. It stays null until InitDB
        /// gets past FileName, so the next access retries setup.
        /// </summary>
        private static string _connectFile;
        private static string _connectFileString = "Data Source=.;";

        /// <summary>
        /// The connection string of the current user's file; the first use after a change of user
        /// runs InitDB for the new user's file.
        /// </summary>
        private static string _connectString
        {
            get
            {
                lock (_objLock)
                {
                    // FileName is read anew on each access, so a change of logged-in account is
                    // picked up here on the next query.
                    if (_connectFile != FileName)
                    {
                        InitDB();
                    }
                    return _connectFileString;
                }
            }
        }

        private static string FilePath
        {
            get
            {
                // This throws if there is no current token; the caller's try block catches it.
                string account = NewProtocol.CurrentToken.Info.Account;
                return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", account, "multi", "condi");
            }
        }

        private static string FileName => Path.Combine(FilePath, _dbFile);

        static MultiCondiOrderDB()
        {
            // Runs when the class is first used. If no token exists yet, the failure is logged and
            // setup waits for a later access.
            InitDB();
        }

        private static void InitDB()
        {
            try
            {
                SQLiteConnectionStringBuilder connect = new SQLiteConnectionStringBuilder
                {
                    DataSource = FileName
                };
                // Both fields are set before any table work, because CreateDBTable, CheckDBTable
                // and Delete all read _connectString. With _connectFile already equal to FileName,
                // those reads don't call InitDB again.
                _connectFile = FileName;
                _connectFileString = connect.ToString();
                if (!Directory.Exists(FilePath))
                {
                    Directory.CreateDirectory(FilePath);
                }
                if (!File.Exists(FileName))
                {
                    // A new file gets the table at once. An existing file is checked for the table
                    // and then has rows last modified over six months ago deleted.
                    SQLiteConnection.CreateFile(FileName);
                    CreateDBTable();
                }
                else
                {
                    CheckDBTable();
                    // The cleanup deletes rows whether or not Remove marked them, so marked rows
                    // stay on disk until this point.
                    Delete(DateTime.Now.AddMonths(-6));//删除六个月前的条件单
                }
            }
            catch (Exception ex)
            {
                APMLogger.AddTradeExceptionAndLocal(ex, "MultiCondiOrderDB.InitDB", "");
            }
        }

        private static void CreateDBTable()
        {
            try
            {
                using (SQLiteConnection dbConnect = new SQLiteConnection(_connectString))
                {
                    // ParentOrderID is UNIQUE, so inserting an ID already present fails and Insert
                    // returns -1. Available defaults to 1 and both times default to local now, and
                    // Insert relies on these defaults.
                    string createTableSql = $"CREATE TABLE CondiOrder (" +
                        $"ID             INTEGER        PRIMARY KEY AUTOINCREMENT," +
                        $"ParentOrderID  VARCHAR (128)  NOT NULL                              UNIQUE," +
                        $"GroupID        VARCHAR (128)," +
                        $"ConditionOrder VARCHAR (4096)," +
                        $"ChildOrderIDs  VARCHAR (1024)," +
                        $"Available      INTEGER        DEFAULT (1)," +
                        $"ModifyTime DATETIME DEFAULT (datetime('now', 'localtime') )," +
                        $"AddTime DATETIME DEFAULT (datetime('now', 'localtime') ));";
                    dbConnect.Execute(createTableSql);
                }
            }
            catch (Exception ex)
            {
                APMLogger.AddTradeExceptionAndLocal(ex, "MultiCondiOrderDB.CreateDBTable", "");
            }
        }

        private static void CheckDBTable()
        {
            using (SQLiteConnection dbConnect = new SQLiteConnection(_connectString))
            {
                // Checks whether the CondiOrder table exists in a file that is already there, such
                // as an empty file; a count other than 1 creates it. Errors here reach InitDB's
                // catch.
                string checkTableSql = $"select count(*) from sqlite_master where type='table' and name='CondiOrder'";
                var num = Convert.ToInt32(dbConnect.ExecuteScalar(checkTableSql));
                if (num != 1)
                {
                    CreateDBTable();
                }
            }
        }

        /// <summary>
        /// 插入DB
        /// </summary>
        public static int Insert(CondiParentOrder order)
        {
            try
            {
                // ToDBModel also sets ModifyTime and Available, but the insert statement leaves
                // those columns to their defaults.
                var orderModel = ToDBModel(order);
                using (SQLiteConnection dbConnect = new SQLiteConnection(_connectString))
                {
                    lock (_objLock)
                    {
                        string insertDBSql = "Insert into CondiOrder(ParentOrderID,GroupID,ConditionOrder,ChildOrderIDs) values(@ParentOrderID,@GroupID,@ConditionOrder,@ChildOrderIDs)";
                        // Returns what Execute returns, or -1 if anything throws, such as on a
                        // repeated ParentOrderID.
                        return dbConnect.Execute(insertDBSql, orderModel);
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
        /// 删除DB中指定的条件单
        /// </summary>
        public static int Delete(string parentOrderID)
        {
            try
            {
                using (SQLiteConnection dbConnect = new SQLiteConnection(_connectString))
                {
                    lock (_objLock)
                    {
                        string deleteDBSql = "DELETE FROM CondiOrder where ParentOrderID=@ParentOrderID";
                        // Erases the row outright, whatever its Available flag; Remove instead
                        // keeps the row but hides it from Query.
                        return dbConnect.Execute(deleteDBSql, new { ParentOrderID = parentOrderID });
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
        /// 删除DB中修改时间早于指定日期的条件单
        /// </summary>
        public static int Delete(DateTime time)
        {
            try
            {
                using (SQLiteConnection dbConnect = new SQLiteConnection(_connectString))
                {
                    lock (_objLock)
                    {
                        // The cut-off is written as a day with no time, so the text comparison
                        // removes rows whose ModifyTime sorts before the start of that day. The
                        // time of day in the argument plays no part.
                        string deleteDBSql = $"DELETE FROM CondiOrder where ModifyTime <'{time:yyyy-MM-dd}'";
                        return dbConnect.Execute(deleteDBSql);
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
        /// 将条件单状态改为不可用
        /// </summary>
        /// <param name="parentOrderID"></param>
        /// <returns></returns>
        public static int Remove(string parentOrderID)
        {
            try
            {
                using (SQLiteConnection dbConnect = new SQLiteConnection(_connectString))
                {
                    lock (_objLock)
                    {
                        // Marks the row unavailable and stamps the time, so Query drops it at once
                        // and the six-month cleanup in InitDB erases it later.
                        string deleteDBSql = $"update CondiOrder set Available=0,ModifyTime='{DateTime.Now:yyyy-MM-dd HH:mm:ss}' where ParentOrderID=@ParentOrderID";
                        return dbConnect.Execute(deleteDBSql, new { ParentOrderID = parentOrderID });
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
        /// 将条件单状态改为不可用
        /// </summary>
        public static int Remove(List<string> parentOrderIDs)
        {
            if (parentOrderIDs == null || parentOrderIDs.Count == 0)
                return 0;

            try
            {
                var condition = string.Empty;
                // Builds a quoted list with single quotes doubled. For example, [a, o'k] gives
                // ,'a','o''k', which becomes 'a','o''k' once the leading comma is removed.
                parentOrderIDs.ForEach(x => 
                {
                    condition += ",'" + EscapeSql(x) + "'";
                });
                condition = condition.Remove(0,1);
                using (SQLiteConnection dbConnect = new SQLiteConnection(_connectString))
                {
                    lock (_objLock)
                    {
                        // One statement marks every listed ID at once; IDs not in the table are
                        // simply not matched.
                        string deleteDBSql = $"update CondiOrder set Available=0,ModifyTime='{DateTime.Now:yyyy-MM-dd HH:mm:ss}' where ParentOrderID in ({condition})";
                        return dbConnect.Execute(deleteDBSql);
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
        /// 修改DB
        /// </summary>
        public static int Update(CondiParentOrder order)
        {
            try
            {
                var orderModel = ToDBModel(order);
                using (SQLiteConnection dbConnect = new SQLiteConnection(_connectString))
                {
                    lock (_objLock)
                    {
                        // Changes only GroupID, ConditionOrder, ChildOrderIDs and ModifyTime.
                        // Available is untouched, so a row already marked by Remove stays hidden
                        // from Query.
                        string updateDBSql = "update CondiOrder set GroupID=@GroupID,ConditionOrder=@ConditionOrder,ChildOrderIDs=@ChildOrderIDs,ModifyTime=@ModifyTime where ParentOrderID=@ParentOrderID";
                        return dbConnect.Execute(updateDBSql, orderModel);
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
        /// 更新一批到DB
        /// </summary>
        public static int Update(List<CondiParentOrder> orders)
        {
            try
            {
                var sql = string.Empty;
                foreach (var item in orders)
                {
                    var orderModel = ToDBModel(item);
                    // Each order adds its own statement to one script, which runs in a single
                    // Execute call. Values are inlined with quotes doubled, and a null value
                    // becomes '' because interpolating null inserts nothing.
                    sql += $"update CondiOrder set GroupID='{EscapeSql(orderModel.GroupID)}',ConditionOrder='{EscapeSql(orderModel.ConditionOrder)}',ChildOrderIDs='{EscapeSql(orderModel.ChildOrderIDs)}',ModifyTime='{orderModel.ModifyTime:yyyy-MM-dd HH:mm:ss}' where ParentOrderID='{EscapeSql(orderModel.ParentOrderID)}';";
                }

                using SQLiteConnection dbConnect = new SQLiteConnection(_connectString);
                lock (_objLock)
                {
                    return dbConnect.Execute(sql);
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
                using (SQLiteConnection dbConnect = new SQLiteConnection(_connectString))
                {
                    // Reads only the rows that Remove has not marked.
                    string querySql = $"select * from CondiOrder where Available=1";

                    var dbModels = dbConnect.Query<CondiOrderDBModel>(querySql);

                    var result = new List<CondiParentOrder>();
                    // No rows gives an empty list, while any failure below gives null, so callers
                    // can tell the two apart.
                    if (dbModels == null || dbModels.Count() == 0)
                        return result;

                    foreach (var item in dbModels)
                    {
                        // Malformed ChildOrderIDs text or bad JSON throws inside the loop, so one
                        // bad row makes the whole query return null.
                        var order = new CondiParentOrder
                        {
                            ParentOrderID = item.ParentOrderID,
                            GroupID = item.GroupID,
                            ChildOrderIDs = item.ChildOrderIDs.SQLStringToDict()
                        };
                        order.ConditionOrder = JsonParser.Instanse.DeserializeToStr<CondiRespOrder>(item.ConditionOrder);
                        result.Add(order);
                    }
                    return result;
                }
            }
            catch (Exception ex)
            {
                APMLogger.AddTradeExceptionAndLocal(ex, "MultiCondiOrderDB.Query", $"{_connectFileString},{ex}");
                return null;
            }
        }

        private static CondiOrderDBModel ToDBModel(CondiParentOrder order)
        {
            // ModifyTime is the time of conversion, which is the value both Update overloads
            // write.
            return new CondiOrderDBModel
            {
                GroupID = order.GroupID,
                ParentOrderID = order.ParentOrderID,
                Available = 1,
                ModifyTime = DateTime.Now,
                ConditionOrder = JsonParser.Instanse.Serialize(order.ConditionOrder),
                ChildOrderIDs = order.ChildOrderIDs.ToSQLString()
            };
        }

        private static string EscapeSql(string value)
        {
            // Doubles each single quote so the value can sit inside quotes in SQL text; null stays
            // null.
            return value?.Replace("'", "''");
        }

        private static string ToSQLString(this Dictionary<string, string> pairs)
        {
            // Example: {a:1, b:2} becomes a|1,b|2, and a null or empty dictionary becomes an empty
            // string.
            string strPairs = string.Empty;
            if (pairs == null || pairs.Count == 0)
                return strPairs;
            foreach (var pair in pairs)
            {
                strPairs += $",{pair.Key}|{pair.Value}";
            }
            return strPairs.Remove(0, 1);
        }

        private static Dictionary<string, string> SQLStringToDict(this string txt)
        {
            var pairs = new Dictionary<string, string>();
            if (string.IsNullOrWhiteSpace(txt))
                return pairs;

            // Reverses ToSQLString, so a|1,b|2 gives {a:1, b:2}. Keys and values must not contain
            // ',' or '|'. An item without '|', or a repeated key, throws.
            foreach (var item in txt.Split(','))
            {
                pairs.Add(item.Split('|')[0], item.Split('|')[1]);
            }
            return pairs;
        }
    }

    /// <summary>
    /// Mirrors a row of the CondiOrder table. ID and AddTime are set by the database, and Insert
    /// does not write them.
    /// </summary>
    class CondiOrderDBModel
    {
        public int ID { get; set; }
        /// <summary>
        /// 父单单号
        /// </summary>
        public string ParentOrderID { get; set; }
        /// <summary>
        /// 条件单GroupID
        /// </summary>
        public string GroupID { get; set; }
        /// <summary>
        /// 条件单服务器返回的条件单
        /// </summary>
        public string ConditionOrder { get; set; }
        /// <summary>
        /// 子止盈止损单
        /// </summary>
        public string ChildOrderIDs { get; set; }
        /// <summary>
        /// 是否可用
        /// </summary>
        public int Available { get; set; }
        /// <summary>
        /// 修改时间
        /// </summary>
        public DateTime ModifyTime { get; set; }
        /// <summary>
        /// 记录添加时间
        /// </summary>
        public DateTime AddTime { get; set; }
    }
}
