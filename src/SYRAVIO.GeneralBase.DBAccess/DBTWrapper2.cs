/*
 * Wraps one named table. DBTWrapper2 pairs the shared DBOperator with a DBTable bound to the table
 * name, and DBTable builds select, update, scalar and count statements on that table. Every Where
 * argument is raw SQL inserted after "where", so it must be a non-empty condition. Only the
 * field-array UpdateData binds its values as parameters.
 */
using System;
using System.Data;

namespace SYRAVIO.GeneralBase.DBAccess
{
    /// <summary>
    /// 对一个表的数据操作的包装
    /// </summary>
    public class DBTWrapper2
    {
        private DBOperator m_DBOper;
        private DBTable m_DBTable;

        public DBTWrapper2(DBOperator DBO, string TableName)
        {
            m_DBOper = DBO;
            // The table is given the same DBOperator, so both properties reach the same database.
            m_DBTable = new DBTable(DBO, TableName);
        }

        /// <summary>
        /// 数据库操作对象
        /// </summary>
        public DBOperator DBOper
        {
            get { return m_DBOper; }
        }

        /// <summary>
        /// 所包装的表
        /// </summary>
        public DBTable DBTable
        {
            get { return m_DBTable; }
        }
    }

    /// <summary>
    /// 一个表上的查询和修改
    /// </summary>
    public class DBTable
    {
        private DBOperator m_DBO;
        private string m_TableName;

        public DBTable(DBOperator DBO, string TableName)
        {
            m_DBO = DBO;
            m_TableName = TableName;
        }

        public DataTable QueryData(string Where)
        {
            return m_DBO.ExecuteSqlToDataTable("select * from [" + m_TableName + "] where " + Where);
        }

        /// <param name="SetSql">如"Status=1"</param>
        public int UpdateData(string SetSql, string Where)
        {
            return m_DBO.ExecuteSql("update [" + m_TableName + "] set " + SetSql + " where " + Where);
        }

        public int UpdateData(string[] Fields, object[] Values, string Where)
        {
            string[] Names = DBOperator.ParameterNames(Fields.Length);
            // Values pair with Fields by index: Fields {Status,Name} give "set
            // [Status]=@p0,[Name]=@p1".
            return m_DBO.ExecuteSql("update [" + m_TableName + "] set " + DBOperator.SetList(Fields, Names, 0, Fields.Length) + " where " + Where, Names, Values);
        }

        /// <returns>字段的值；没有时为""</returns>
        public string GetSqlString(string Field, string Where)
        {
            object Value = m_DBO.ExecuteSqlScalar("select " + Field + " from [" + m_TableName + "] where " + Where);
            // When there is no row, ExecuteSqlScalar returns null. A NULL field returns DBNull,
            // whose ToString is "", so both cases give "".
            return Value == null ? "" : Value.ToString();
        }

        /// <returns>字段的整数值；没有时为0</returns>
        public int GetSqlScalar(string Field, string Where)
        {
            // Convert.ToInt32(null) is 0, which covers the no-row case. A DBNull value throws
            // InvalidCastException instead.
            return Convert.ToInt32(m_DBO.ExecuteSqlScalar("select " + Field + " from [" + m_TableName + "] where " + Where));
        }

        public bool CheckExist(string Where)
        {
            // The name is bracketed here because SelectCount inserts its table argument as given.
            return m_DBO.SelectCount("[" + m_TableName + "]", Where) > 0;
        }
    }
}
