/*
 * Runs SQL against SQLite through a connection string kept for the object's life. Each call opens
 * a fresh connection in CreateCommand and disposes the command and its connection before
 * returning, so no connection is shared between calls. Parameter names and values are parallel
 * arrays. ParameterNames and SetList build matching @p placeholders, which the table and entity
 * classes use for update and insert text.
 */
using System;
using System.Data;
using System.Data.SQLite;

namespace SYRAVIO.GeneralBase.DBAccess
{
    /// <summary>
    /// 数据库操作类（SQLite）。参数名可带或不带 @，SQL 中没有用到的参数被忽略
    /// </summary>
    public class DBOperator
    {
        private string m_ConnectionString;

        /// <param name="ConnectionString">ADO.NET 连接字符串，如"Data Source=Data.db"</param>
        public DBOperator(string ConnectionString)
        {
            m_ConnectionString = ConnectionString;
        }

        //打开连接并创建带参数的命令
        private SQLiteCommand CreateCommand(string Sql, string[] Names, object[] Values)
        {
            SQLiteConnection Connection = new SQLiteConnection(m_ConnectionString);
            Connection.Open();
            SQLiteCommand Command = new SQLiteCommand(Sql, Connection);
            // Null Names means no parameters. Values is indexed in step with Names, so it needs at
            // least as many items. A missing "@" is added, so "p0" and "@p0" bind the same, and a
            // null value is sent as DBNull so it binds as SQL NULL.
            for (int i = 0; Names != null && i < Names.Length; i++)
                Command.Parameters.AddWithValue(Names[i].StartsWith("@") ? Names[i] : "@" + Names[i], Values[i] ?? DBNull.Value);
            return Command;
        }

        public int ExecuteSql(string Sql)
        {
            return ExecuteSql(Sql, null, null);
        }

        /// <returns>影响的记录数</returns>
        public int ExecuteSql(string Sql, string[] Names, object[] Values)
        {
            // The connection was opened inside CreateCommand and belongs to this call alone, so it
            // is disposed here together with the command.
            using (SQLiteCommand Command = CreateCommand(Sql, Names, Values))
            using (Command.Connection)
                return Command.ExecuteNonQuery();
        }

        public object ExecuteSqlScalar(string Sql)
        {
            return ExecuteSqlScalar(Sql, null, null);
        }

        /// <returns>第一行第一列；没有记录时为 null</returns>
        public object ExecuteSqlScalar(string Sql, string[] Names, object[] Values)
        {
            // ExecuteScalar gives null when there is no row, but a SQL NULL in the first cell
            // comes back as DBNull.
            using (SQLiteCommand Command = CreateCommand(Sql, Names, Values))
            using (Command.Connection)
                return Command.ExecuteScalar();
        }

        public DataTable ExecuteSqlToDataTable(string Sql)
        {
            return ExecuteSqlToDataTable(Sql, null, null);
        }

        /// <returns>查询结果，属于一个 DataSet</returns>
        public DataTable ExecuteSqlToDataTable(string Sql, string[] Names, object[] Values)
        {
            using (SQLiteCommand Command = CreateCommand(Sql, Names, Values))
            using (Command.Connection)
            {
                // Fill puts each result set into its own table, and only the first is returned.
                DataSet ds = new DataSet();
                new SQLiteDataAdapter(Command).Fill(ds);
                return ds.Tables[0];
            }
        }

        /// <summary>
        /// 符合条件的记录数
        /// </summary>
        public int SelectCount(string TableName, string Where)
        {
            // Where follows "where" directly, so it must be a non-empty condition. TableName is
            // inserted as given, without brackets.
            return Convert.ToInt32(ExecuteSqlScalar("select count(*) from " + TableName + " where " + Where));
        }

        //参数名 @p0,@p1...
        internal static string[] ParameterNames(int Count)
        {
            string[] Names = new string[Count];
            // For example, Count 3 gives @p0, @p1, @p2.
            for (int i = 0; i < Count; i++) Names[i] = "@p" + i.ToString();
            return Names;
        }

        //"[字段]=@p参数"，从 Start 到 End 之前
        internal static string SetList(string[] Fields, string[] Names, int Start, int End)
        {
            string Sql = "";
            // Each name keeps the index of its field. Fields {Name,Desc,ID} with Start 1 and End 3
            // give "[Desc]=@p1,[ID]=@p2", which matches the positions in the full Values array.
            for (int i = Start; i < End; i++) Sql += (i > Start ? "," : "") + "[" + Fields[i] + "]=" + Names[i];
            return Sql;
        }
    }
}
