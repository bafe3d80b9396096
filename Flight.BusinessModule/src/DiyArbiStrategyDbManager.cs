/*
 * Stores arbitrage strategies in a local SQLite file and converts them to and from a flat row
 * model. A lazily created singleton sets up the connection string, folder, file and table once.
 * After that, each call opens its own short-lived connection. Insert, Update, Delete and Clear run
 * under the same static lock that guards singleton creation; the two Query methods do not lock.
 * Strategies go in through the row model's constructor, which flattens enums, flags and times into
 * ints and strings, and come back through ConvertToStrategy, which resolves the contract again and
 * returns null if that fails. Failures are logged and returned as -1, null, an empty list or
 * DateTime.MinValue rather than thrown.
 */
using Flight.Base;
using Privotec.Interface;
using Privotec.Util;
using Privotec.Util.Database;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Globalization;
using System.IO;
using System.Linq;
using Jalsavan.Sdk;
using Jalsavan.Sdk.DiyArbitrage;

namespace Flight.BusinessModule
{
    /// <summary>
    /// 套利自建策略数据库管理
    /// </summary>
    public class DiyArbiStrategyDbManager
    {
        /// <summary>
        /// 配置db地址
        /// </summary>
        private readonly string _configPath;
        /// <summary>
        /// Folder that holds the database file. InitDB creates it when it is missing, before the
        /// file itself is created.
        /// </summary>
        private readonly string _configDirectory;
        /// <summary>
        /// _connection 连接字符串
        /// </summary>
        private string _connectString = "Data Source=.;";
        /// <summary>
        /// 数据库表名
        /// </summary>
        private readonly string _tableName = "Strategy";
        /// <summary>
        /// 加锁使用
        /// </summary>
        private static object _objLock = new object();

        /// <summary>
        /// 构造方法
        /// </summary>
        private DiyArbiStrategyDbManager()
        {
            _configDirectory = DiyArbitrageHelper.GetConfigDir();
            // The file name is fixed inside that folder. CreateDbTable creates the file when it is
            // not there.
            _configPath = Path.Combine(_configDirectory, "Strategy.db");
            //初始化数据库
            InitDB();
        }

        /// <summary>
        /// 单例实体
        /// </summary>
        private static volatile DiyArbiStrategyDbManager _instance;

        /// <summary>
        /// 获取实体
        /// </summary>
        public static DiyArbiStrategyDbManager Instance
        {
            get
            {
                // Outer check: once the instance exists, callers skip the lock entirely.
                if (_instance == null)
                {
                    lock (_objLock)
                    {
                        // Inner check: a thread that waited on the lock while another thread built
                        // the instance must not build a second one.
                        if (_instance == null)
                        {
                            // The constructor runs InitDB while the lock is held, so the folder,
                            // file and table setup happens only once.
                            _instance = new DiyArbiStrategyDbManager();
                        }
                    }
                }

                return _instance;
            }
        }

        /// <summary>
        /// 策略数据插入
        /// </summary>
        public int Insert(DiyArbiStrategy strategy)
        {
            // Works as an upsert. When a row with the same ID already exists, it returns Update's
            // result instead of inserting, so inserting one strategy twice still leaves one row.
            try
            {
                // Building the model reads strategy.Contract.Code and strategy.BrokerAccount, so a
                // strategy missing either one throws here and ends in the catch below with -1.
                var model = new DiyArbitrageStrategyDbModel(strategy);
                // The existence check and the insert share one lock, so two locked writers cannot
                // both see no row and both insert the same ID. Update takes the same lock again,
                // which is allowed because a C# lock is reentrant for the thread that already
                // holds it.
                lock (_objLock)
                {
                    if (Query(model.ID) != null)
                    {
                        return Update(model);
                    }
                    using (IDbConnection insertConn = new SQLiteConnection(_connectString))
                    {
                        // The parameter names match the model's property names one for one. Adding
                        // a column means changing this statement, the update statement, the CREATE
                        // TABLE text and the model together.
                        var sql = "Insert into " + _tableName + "(ID,ContractCode,Offset,OrderSide,PriceDiff,Parts,IsTakeParts,IsRiskAttach,InitiativeCode,BrokerAccountID,CreateTime,OrderTime)" +
                            " values(@ID,@ContractCode,@Offset,@OrderSide,@PriceDiff,@Parts,@IsTakeParts,@IsRiskAttach,@InitiativeCode,@BrokerAccountID,@CreateTime,@OrderTime)";
                        return insertConn.Execute(sql, model);
                    }
                }
            }
            catch (Exception ex)
            {
                APMLogger.AddTradeExceptionAndLocal(ex, "DiyArbiStrategyDbManager.Insert");
                // -1 is the failure value shared by every write method in this class.
                return -1;
            }
        }

        /// <summary>
        /// 根据ID删除
        /// </summary>
        /// <param name="id">策略ID</param>
        public int Delete(string id)
        {
            try
            {
                using (IDbConnection deleteConn = new SQLiteConnection(_connectString))
                {
                    // An ID with no row is not treated as an error; the statement simply matches
                    // nothing.
                    lock (_objLock)
                    {
                        var sql = "delete from " + _tableName + " where ID=@ID";
                        return deleteConn.Execute(sql, new { ID = id });
                    }
                }
            }
            catch (Exception ex)
            {
                APMLogger.AddTradeExceptionAndLocal(ex, "DiyArbiStrategyDbManager.Delete");
                return -1;
            }
        }

        /// <summary>
        /// 根据ID查询
        /// </summary>
        /// <param name="id">策略ID</param>
        public DiyArbitrageStrategyDbModel Query(string id)
        {
            try
            {
                // Reads without the lock. ID is the table's primary key, so at most one row can
                // match.
                using (IDbConnection queryConn = new SQLiteConnection(_connectString))
                {
                    var sql = "select * from " + _tableName + " where ID=@ID";
                    var querySignalDb = queryConn.Query<DiyArbitrageStrategyDbModel>(sql, new { ID = id });

                    if (querySignalDb == null || !querySignalDb.Any())
                    {
                        // Null is returned both when no row matches and when the read throws (see
                        // the catch), so a null result does not tell the two cases apart.
                        return null;
                    }
                    return querySignalDb.First();
                }
            }
            catch (Exception ex)
            {
                APMLogger.AddTradeExceptionAndLocal(ex, "DiyArbiStrategyDbManager.Query");
                return null;
            }
        }

        /// <summary>
        /// 查询
        /// </summary>
        public List<DiyArbitrageStrategyDbModel> Query()
        {
            try
            {
                using (IDbConnection queryConn = new SQLiteConnection(_connectString))
                {
                    // CreateTime is stored as zero-padded "yyyy-MM-dd HH:mm:ss" text, so
                    // descending text order gives newest first, provided every row uses that
                    // format.
                    var sql = "select * from " + _tableName + " order by CreateTime desc";
                    var querySignalDb = queryConn.Query<DiyArbitrageStrategyDbModel>(sql);

                    if (querySignalDb == null || !querySignalDb.Any())
                    {
                        // Returns an empty list rather than null, so callers can call Any or
                        // iterate without a null check.
                        return new List<DiyArbitrageStrategyDbModel>();
                    }
                    return querySignalDb.ToList();
                }
            }
            catch (Exception ex)
            {
                APMLogger.AddTradeExceptionAndLocal(ex, "DiyArbiStrategyDbManager.Query");
                return new List<DiyArbitrageStrategyDbModel>();
            }
        }

        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="model">策略数据</param>
        public int Update(DiyArbitrageStrategyDbModel model)
        {
            try
            {
                // Overwrites every column except ID with the model's values. A caller that wants
                // to change one field must start from a full row, as UpdateOrderTime does through
                // Query. If no row has the ID, nothing changes.
                using (IDbConnection updateConn = new SQLiteConnection(_connectString))
                {
                    lock (_objLock)
                    {
                        var sql = "update " + _tableName + " set ContractCode=@ContractCode,Offset=@Offset,OrderSide=@OrderSide,PriceDiff=@PriceDiff,Parts=@Parts,IsTakeParts=@IsTakeParts" +
                            ",IsRiskAttach=@IsRiskAttach,InitiativeCode=@InitiativeCode,BrokerAccountID=@BrokerAccountID,CreateTime=@CreateTime,OrderTime=@OrderTime where ID=@ID";
                        return updateConn.Execute(sql, model);
                    }
                }
            }
            catch (Exception ex)
            {
                APMLogger.AddTradeExceptionAndLocal(ex, "DiyArbiStrategyDbManager.Update");
                return -1;
            }
        }

        /// <summary>
        /// 更新下单时间
        /// </summary>
        /// <param name="strategyId"></param>
        /// <param name="orderTime"></param>
        /// <returns></returns>
        public int UpdateOrderTime(string strategyId, DateTime orderTime)
        {
            try
            {
                // Read-modify-write: the row is read without the lock and written back under it
                // through Update. A missing row gives -1.
                var strategyDb = Query(strategyId);
                if (strategyDb == null)
                {
                    return -1;
                }
                // Uses the same text format as the model constructor, so GetOrderTime and
                // ConvertToStrategy can parse the value back.
                strategyDb.OrderTime = orderTime.ToString("yyyy-MM-dd HH:mm:ss");
                return Update(strategyDb);
            }
            catch (Exception ex)
            {
                APMLogger.AddTradeExceptionAndLocal(ex, "DiyArbiStrategyDbManager.UpdateOrderTime");
                return -1;
            }
        }

        /// <summary>
        /// 获取策略下单时间
        /// </summary>
        /// <param name="strategyId"></param>
        /// <returns></returns>
        public DateTime GetOrderTime(string strategyId)
        {
            try
            {
                // DateTime.MinValue is the answer for a missing row, an empty OrderTime and a
                // value that fails to parse.
                DateTime datetime = DateTime.MinValue;
                var strategyDb = Query(strategyId);
                if (strategyDb == null)
                {
                    return datetime;
                }
                if (!string.IsNullOrEmpty(strategyDb.OrderTime))
                {
                    // ParseExact needs the exact pattern used for writing. Both writing and
                    // reading use the current culture, so the ":" time separator read here matches
                    // the one written under the same culture.
                    datetime = DateTime.ParseExact(strategyDb.OrderTime, "yyyy-MM-dd HH:mm:ss", CultureInfo.CurrentCulture);
                }
                return datetime;
            }
            catch (Exception ex)
            {
                APMLogger.AddTradeExceptionAndLocal(ex, "DiyArbiStrategyDbManager.GetOrderTime");
                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// 发布策略删除无效的(避免后台发布和用户自建规则重复)
        /// </summary>
        /// <returns></returns>
        internal int Clear(List<string> validStrategyList)
        {
            // With a null or empty list the statement deletes every row. Otherwise only listed IDs
            // survive; for example, rows A, B and C with the list [A, B] lose only C.
            var sql = "delete from " + _tableName;
            object param = null;
            if (validStrategyList != null && validStrategyList.Any())
            {
                sql = "delete from " + _tableName + " where ID not in @ValidIds";
                param = new { ValidIds = validStrategyList };
            }

            try
            {
                using (IDbConnection clearConn = new SQLiteConnection(_connectString))
                {
                    lock (_objLock)
                    {
                        return clearConn.Execute(sql, param);
                    }
                }
            }
            catch (Exception ex)
            {
                APMLogger.AddTradeExceptionAndLocal(ex, "DiyArbiStrategyDbManager.Clear");
                return -1;
            }
        }

        /// <summary>
        /// 初始化数据库
        /// </summary>
        private void InitDB()
        {
            SQLiteConnectionStringBuilder csb = new SQLiteConnectionStringBuilder() { DataSource = _configPath, };
            // Replaces the initial "Data Source=.;" value with a string that points at the
            // database file. This must run before CreateDbTable, which opens a connection with it.
            _connectString = csb.ToString();
            // The folder must exist before CreateDbTable creates the file inside it.
            if (!Directory.Exists(_configDirectory))
            {
                Directory.CreateDirectory(_configDirectory);
            }
            CreateDbTable();
        }

        /// <summary>
        /// 建立数据库文件没表结构时建表
        /// </summary>
        private void CreateDbTable()
        {
            try
            {
                // Creates an empty file only when none exists, so data already in the file is
                // kept.
                if (!File.Exists(_configPath))
                {
                    SQLiteConnection.CreateFile(_configPath);
                }

                using (IDbConnection createTableConn = new SQLiteConnection(_connectString))
                {
                    // IF NOT EXISTS makes this statement safe to repeat on every start without
                    // touching existing rows. The ID primary key is what limits Insert's existence
                    // check and Update's where clause to a single row.
                    var sql = "CREATE TABLE IF NOT EXISTS " + _tableName + " (ID             VARCHAR (64)        PRIMARY KEY,ContractCode  VARCHAR (64)  NOT NULL,Offset        INTEGER,OrderSide        INTEGER,PriceDiff REAL," +
                        "Parts        INTEGER,IsTakeParts INTEGER,IsRiskAttach INTEGER,InitiativeCode VARCHAR (64),BrokerAccountID VARCHAR (64),CreateTime VARCHAR (64),OrderTime VARCHAR (64))";
                    createTableConn.Execute(sql);
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed so the constructor still finishes. Later
                // calls then fail one by one and return their own failure values.
                APMLogger.AddTradeExceptionAndLocal(ex, "DiyArbiStrategyDbManager.CreateDbTable");
            }
        }
    }

    /// <summary>
    /// 对应策略model db
    /// </summary>
    public class DiyArbitrageStrategyDbModel
    {
        public DiyArbitrageStrategyDbModel()
        {

        }

        /// <summary>
        /// Flattens a strategy into column values. Enums are cast to int, bools become 1 or 0, and
        /// times become "yyyy-MM-dd HH:mm:ss" text. The contract is reduced to its code and the
        /// account to its unique ID. Contract and BrokerAccount must be non-null; a missing
        /// InitiativeCode is stored as null.
        /// </summary>
        public DiyArbitrageStrategyDbModel(DiyArbiStrategy strategy)
        {
            this.ID = strategy.ID;
            this.ContractCode = strategy.Contract.Code;
            this.Offset = (int)strategy.Offset;
            this.OrderSide = (int)strategy.OrderSide;
            this.PriceDiff = strategy.PriceDiff;
            this.Parts = strategy.Parts;
            // true is stored as 1 and false as 0. ConvertToStrategy treats only 1 as true.
            this.IsTakeParts = strategy.IsTakeParts ? 1 : 0;
            this.IsRiskAttach = strategy.IsRiskAttach ? 1 : 0;
            this.InitiativeCode = strategy.InitiativeCode?.InstrumentId;
            this.BrokerAccountID = strategy.BrokerAccount.GetUniqueAccountID();
            this.CreateTime = strategy.CreateTime.ToString("yyyy-MM-dd HH:mm:ss");
            this.OrderTime = strategy.OrderTime.ToString("yyyy-MM-dd HH:mm:ss");
        }

        /// <summary>
        /// 转化为策略类
        /// </summary>
        /// <returns></returns>
        public DiyArbiStrategy ConvertToStrategy()
        {
            // Rebuilds a strategy from a row. Status and Context are not set here. CreateTime is
            // parsed without a guard, so a row whose CreateTime is not in the stored format
            // throws.
            var strategy = new DiyArbiStrategy();
            strategy.ID = this.ID;
            var arbitrageContract = DiyArbitrageContractManager.TryGetDiyArbitrageContract(DiyArbitrageHelper.GetSecurity(ContractCode));
            // When the stored contract code no longer resolves to a usable arbitrage contract, the
            // whole row yields null. InitData uses this null to skip such rows.
            if (arbitrageContract.IsBad())
            {
                return null;
            }
            strategy.Contract = arbitrageContract;
            strategy.Offset = (DiyArbitrageOffset)Offset;
            strategy.OrderSide = (OrderSide)OrderSide;
            strategy.PriceDiff = PriceDiff;
            strategy.Parts = Parts;
            // Any stored value other than 1, including 0, becomes false.
            strategy.IsTakeParts = this.IsTakeParts == 1;
            strategy.IsRiskAttach = IsRiskAttach == 1;
            // A null column leaves InitiativeCode at whatever a new strategy holds by default.
            if (this.InitiativeCode != null)
            {
                strategy.InitiativeCode = new Code_F(InitiativeCode);
            }
            // The account object is rebuilt from the stored unique-ID string, not looked up.
            strategy.BrokerAccount = new BrokerAccount(BrokerAccountID);
            strategy.CreateTime = DateTime.ParseExact(CreateTime, "yyyy-MM-dd HH:mm:ss", CultureInfo.CurrentCulture);

            // A null or empty OrderTime leaves the new strategy's default value in place.
            if (!string.IsNullOrEmpty(OrderTime))
            {
                strategy.OrderTime = DateTime.ParseExact(OrderTime, "yyyy-MM-dd HH:mm:ss", CultureInfo.CurrentCulture);
            }

            return strategy;
        }

        /// <summary>
        /// 主键唯一
        /// </summary>
        public string ID { get; set; }

        /// <summary>
        /// 合约代码
        /// </summary>
        public string ContractCode { get; set; }

        /// <summary>
        /// 开平
        /// </summary>
        public int Offset { get; set; }

        /// <summary>
        /// 方向
        /// </summary>
        public int OrderSide { get; set; }

        /// <summary>
        /// 下单份数
        /// </summary>
        public int Parts { get; set; }

        /// <summary>
        /// 基础价差
        /// </summary>
        public double PriceDiff { get; set; }

        /// <summary>
        /// 是否持有请求下单量
        /// </summary>
        public int IsTakeParts { get; set; }

        /// <summary>
        /// 是否风险挂靠
        /// </summary>
        public int IsRiskAttach { get; set; }

        /// <summary>
        /// 主动侧腿代码
        /// </summary>
        public string InitiativeCode { get; set; }

        /// <summary>
        /// 策略关联账户
        /// </summary>
        public string BrokerAccountID { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public string CreateTime { get; set; }

        /// <summary>
        /// 下单时间
        /// </summary>
        public string OrderTime { get; set; }
    }
}
