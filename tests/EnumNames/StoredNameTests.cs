using System;
using System.Data.SQLite;
using System.IO;
using System.Threading.Tasks;
using Jalsavan.Sdk;
using Jalsavan.Sdk.FuturePro;
using Tests.Jalsavan;
using Xunit;

namespace Tests.EnumNames
{
    /// <summary>
    /// Databases the client keeps on disk name their tables and columns by an enum value's name
    /// (ToString). A value with a second name gives either, so data kept under the value's own
    /// name would no longer be found. In the collection that runs alone: the condition-switch
    /// tests write the same backup column.
    /// </summary>
    [Collection(AppServiceStart.Name)]
    public class StoredNameTests
    {
        private static readonly string Dir = AppDomain.CurrentDomain.BaseDirectory;

        private static object Scalar(string dbPath, string sql, string key = null)
        {
            using (var con = new SQLiteConnection(new SQLiteConnectionStringBuilder { DataSource = dbPath }.ToString()))
            {
                con.Open();
                using (var cmd = new SQLiteCommand(sql, con))
                {
                    cmd.Parameters.AddWithValue("@k", key);
                    return cmd.ExecuteScalar();
                }
            }
        }

        [Fact]
        public void StatementsAreKeptInTheTableOfTheirSettlementType()
        {
            var db = AccountAnalyzeDbManager.Instance;
            var key = db.GetAccountKey("8800902", "qs902", "6675");
            db.Delete(SettlementType.BankFuturesSerial, key);
            Assert.Equal(1, db.Insert(SettlementType.BankFuturesSerial, new SettlementDBModel { AccountKey = key, Date = "20261214", Content = "[]" }));
            // The account-analysis database keeps the bank-futures serials in a table of that name.
            Assert.Equal(1L, Scalar(Path.Combine(Dir, "users", "AccountAnalyze", "Settlement.db"), "select count(*) from BankFuturesSerial where AccountKey=@k", key));
        }

        [Fact]
        public async Task TheConditionListCachedInItsColumnIsReadBack()
        {
            var backup = FuturesDataBackupManager.Instance;
            // The condition-support list a session cached in the backup database's CONDITION column.
            Scalar(Path.Combine(Dir, "data\\FuturesDataBackup.db"), "update FuturesData set CONDITION = @k", "[{\"cached\":1}]");
            Assert.Equal("[{\"cached\":1}]", await backup.QueryAsync(FuturesDataType.CONDITION.ToString()));
        }
    }
}
