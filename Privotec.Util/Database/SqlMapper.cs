using System.Data;

namespace Privotec.Util.Database
{
    /// <summary>
    /// The query calls the SQLite stores make on an open or closed connection; Dapper does the
    /// work: a parameter object's properties bind to the @names in the SQL, and a list runs the
    /// statement once per item.
    /// </summary>
    public static class SqlMapper
    {
        /// <summary>Runs the statement; returns the number of rows affected.</summary>
        public static int Execute(this IDbConnection cnn, string sql, object param = null)
            => global::Dapper.SqlMapper.Execute(cnn, sql, param);

        /// <summary>Runs the query; returns the first column of the first row.</summary>
        public static object ExecuteScalar(this IDbConnection cnn, string sql, object param = null)
            => global::Dapper.SqlMapper.ExecuteScalar(cnn, sql, param);

        /// <summary>Runs the query; maps each row to T by column name (dynamic gives row objects).</summary>
        public static IEnumerable<T> Query<T>(this IDbConnection cnn, string sql, object param = null)
            => global::Dapper.SqlMapper.Query<T>(cnn, sql, param);
    }
}
