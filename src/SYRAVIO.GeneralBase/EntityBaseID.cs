/*
 * Maps an entity object to one row of a table keyed by an ID column. The table name comes from the
 * class name or from the constructor. SetEntity fills fields from a row, and derived classes
 * extend it by calling the base first. m_ID both identifies the row and marks the entity as new
 * while it is zero or less. Static helpers run SQL through the shared EntityBase.DBO, so it must
 * be set before use. The TB methods map property names to columns by dropping a "TB" prefix and
 * read the property values by reflection.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Reflection;

namespace SYRAVIO.GeneralBase
{
    /// <summary>
    /// 带编号(ID)的实体类，对应数据库中的一个表；TB 开头的属性对应去掉 TB 的字段
    /// </summary>
    public class EntityBaseID : EntityBase
    {
        /// <summary>
        /// Stays 0 until a row is loaded or AddEntity inserts one, which is why IsNew tests for
        /// &lt;= 0.
        /// </summary>
        protected int m_ID;
        private string m_TableName;

        /// <summary>
        /// 表名为类名去掉 Entity 前缀
        /// </summary>
        public EntityBaseID()
        {
            // For example, EntityResource maps to table "Resource"; a name without the prefix is
            // used whole.
            m_TableName = GetType().Name.StartsWith("Entity") ? GetType().Name.Substring(6) : GetType().Name;
        }

        /// <summary>
        /// 读取编号为 ID 的记录
        /// </summary>
        public EntityBaseID(int ID)
            : this()
        {
            // SetEntity is virtual, so a derived override runs here before the derived constructor
            // body. With no matching row the entity keeps ID 0 and stays new.
            DataTable dt = GetTable("select * from [" + m_TableName + "] where [ID]=" + ID.ToString());
            if (dt.Rows.Count > 0) SetEntity(dt.Rows[0]);
        }

        /// <summary>
        /// 使用表名初始化
        /// </summary>
        public EntityBaseID(string TableName)
        {
            // This constructor does not chain to this(), so the name is taken as given instead of
            // from the class name.
            m_TableName = TableName;
        }

        /// <summary>
        /// 编号
        /// </summary>
        public int TBID
        {
            get { return m_ID; }
        }

        /// <summary>
        /// 对应的表名
        /// </summary>
        public string TableName
        {
            get { return m_TableName; }
        }

        /// <summary>
        /// 是否为尚未保存的新实体
        /// </summary>
        public bool IsNew
        {
            get { return m_ID <= 0; }
        }

        /// <summary>
        /// 依据 DataRow 设置实体
        /// </summary>
        protected virtual bool SetEntity(DataRow dr)
        {
            if (dr == null) return false;
            m_ID = Convert.ToInt32(dr["ID"]);
            return true;
        }

        /// <summary>
        /// 表示一个新的空的实体
        /// </summary>
        protected virtual EntityBaseID NewObject
        {
            // Returns a base-class instance on the same table unless a derived class overrides it.
            get { return new EntityBaseID(m_TableName); }
        }

        /// <summary>
        /// 删除此实体对应的记录
        /// </summary>
        public virtual void Delete()
        {
            // m_ID is left unchanged after the delete.
            ExecuteSql("delete from [" + m_TableName + "] where [ID]=" + m_ID.ToString());
        }

        #region 静态数据操作

        /// <summary>
        /// Every static helper below forwards to the shared DBO, so calling them before DBO is set
        /// throws NullReferenceException.
        /// </summary>
        public static DataTable GetTable(string Sql)
        {
            return DBO.ExecuteSqlToDataTable(Sql);
        }
        public static DataTable GetTable(string Sql, string[] Names, object[] Values)
        {
            return DBO.ExecuteSqlToDataTable(Sql, Names, Values);
        }
        public static int ExecuteSql(string Sql)
        {
            return DBO.ExecuteSql(Sql);
        }
        public static int ExecuteSql(string Sql, string[] Names, object[] Values)
        {
            return DBO.ExecuteSql(Sql, Names, Values);
        }
        public static object ExecuteSqlScalar(string Sql)
        {
            return DBO.ExecuteSqlScalar(Sql);
        }
        public static object ExecuteSqlScalar(string Sql, string[] Names, object[] Values)
        {
            return DBO.ExecuteSqlScalar(Sql, Names, Values);
        }

        /// <summary>
        /// 保存信息：所有字段都相同的记录已存在时使用它，否则插入
        /// </summary>
        /// <returns>记录的编号</returns>
        public static int CheckSaveInfo(string TableName, string[] Fields, object[] Values)
        {
            // With every field used as the check, a fully matching row has nothing left to update,
            // so its ID is returned unchanged.
            return CheckSaveInfo(TableName, Fields, Values, Fields.Length);
        }

        /// <summary>
        /// 保存信息：前 CheckCount 个字段相同的记录已存在时更新它的其余字段，否则插入
        /// </summary>
        /// <returns>记录的编号</returns>
        public static int CheckSaveInfo(string TableName, string[] Fields, object[] Values, int CheckCount)
        {
            string[] Names = DBAccess.DBOperator.ParameterNames(Fields.Length);
            string Where = "";
            // "is" is used in place of "=" so a null value matches a NULL column in SQLite.
            // CheckCount 2 gives "[Name] is @p0 and [Type] is @p1".
            for (int i = 0; i < CheckCount; i++)
                Where += (i > 0 ? " and " : "") + "[" + Fields[i] + "] is " + Names[i];
            // All values are bound although the condition uses only the first CheckCount of them.
            // If several rows match, the ID of the first one returned is used.
            object ID = DBO.ExecuteSqlScalar("select [ID] from [" + TableName + "] where " + Where, Names, Values);
            if (ID == null) return Insert(TableName, Fields, Values);
            if (CheckCount < Fields.Length)
                DBO.ExecuteSql("update [" + TableName + "] set " + DBAccess.DBOperator.SetList(Fields, Names, CheckCount, Fields.Length) + " where [ID]=" + ID.ToString(), Names, Values);
            return Convert.ToInt32(ID);
        }

        //插入记录，返回新记录的编号
        private static int Insert(string TableName, string[] Fields, object[] Values)
        {
            string[] Names = DBAccess.DBOperator.ParameterNames(Fields.Length);
            // The insert and last_insert_rowid run as one command on one connection. This matters
            // because last_insert_rowid is per connection and every DBOperator call opens a new
            // one.
            return Convert.ToInt32(DBO.ExecuteSqlScalar("insert into [" + TableName + "]([" + string.Join("],[", Fields) + "]) values("
                + string.Join(",", Names) + ");select last_insert_rowid()", Names, Values));
        }

        /// <summary>
        /// 取得表中的编号和名称
        /// </summary>
        /// <param name="WhereAndOrder">条件及排序</param>
        public static void GetIDsAndNames(string TableName, string WhereAndOrder, out int[] IDs, out string[] Names)
        {
            // WhereAndOrder comes right after "where", so it must begin with a condition, for
            // example "1=1 order by [Name]".
            DataTable dt = GetTable("select [ID],[Name] from [" + TableName + "] where " + WhereAndOrder);
            IDs = new int[dt.Rows.Count];
            Names = new string[dt.Rows.Count];
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                IDs[i] = Convert.ToInt32(dt.Rows[i]["ID"]);
                Names[i] = dt.Rows[i]["Name"].ToString();
            }
        }

        #endregion

        /// <summary>
        /// 修改此实体对应记录的字段
        /// </summary>
        public int UpdateInfo(string[] Fields, object[] Values)
        {
            string[] Names = DBAccess.DBOperator.ParameterNames(Fields.Length);
            // The row is found by m_ID, so on an entity that is still new the update is expected
            // to touch no row.
            return ExecuteSql("update [" + m_TableName + "] set " + DBAccess.DBOperator.SetList(Fields, Names, 0, Fields.Length) + " where [ID]=" + m_ID.ToString(), Names, Values);
        }

        #region 按 TB 属性操作

        //属性名对应的字段名：去掉 TB
        private static string[] GetFields(string[] Properties)
        {
            string[] Fields = new string[Properties.Length];
            for (int i = 0; i < Properties.Length; i++)
            {
                // Trimming lets "TBName, TBDesc" with spaces work, and then "TBName" maps to
                // "Name" and "TBID" to "ID".
                Fields[i] = Properties[i].Trim();
                if (Fields[i].StartsWith("TB")) Fields[i] = Fields[i].Substring(2);
            }
            return Fields;
        }

        private object[] GetValues(string[] Properties)
        {
            object[] Values = new object[Properties.Length];
            for (int i = 0; i < Properties.Length; i++)
                Values[i] = GetType().GetProperty(Properties[i].Trim()).GetValue(this, null);
            return Values;
        }

        /// <summary>
        /// 按属性插入新记录
        /// </summary>
        /// <param name="Properties">逗号分隔的属性名，如"TBName,TBDesc"</param>
        /// <returns>新记录的编号；小于0为失败</returns>
        public int AddEntity(string Properties)
        {
            string[] Props = Properties.Split(',');
            try
            {
                // Only a successful insert sets m_ID, which makes IsNew false. On failure the
                // error is traced and m_ID keeps its old value.
                m_ID = Insert(m_TableName, GetFields(Props), GetValues(Props));
                return m_ID;
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Error In AddEntity:" + ex.ToString());
                return -1;
            }
        }

        /// <summary>
        /// 按属性修改记录
        /// </summary>
        /// <param name="KeyProperty">作为条件的属性，如"TBID"</param>
        /// <param name="Properties">逗号分隔的要修改的属性名</param>
        /// <returns>修改的记录数；小于0为失败</returns>
        public int ModifyEntity(string KeyProperty, string Properties)
        {
            // The key is appended last, so it takes index Length-1 and SetList covers only the
            // fields before it. Key "TBID" with "TBName,TBDesc" gives "set [Name]=@p0,[Desc]=@p1
            // where [ID]=@p2".
            string[] Props = (Properties + "," + KeyProperty).Split(',');
            string[] Fields = GetFields(Props);
            string[] Names = DBAccess.DBOperator.ParameterNames(Props.Length);
            try
            {
                return ExecuteSql("update [" + m_TableName + "] set " + DBAccess.DBOperator.SetList(Fields, Names, 0, Props.Length - 1)
                    + " where [" + Fields[Props.Length - 1] + "]=" + Names[Props.Length - 1], Names, GetValues(Props));
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Error In ModifyEntity:" + ex.ToString());
                return -1;
            }
        }

        /// <summary>
        /// 按属性删除记录
        /// </summary>
        /// <param name="KeyProperty">作为条件的属性，如"TBID"</param>
        public int DeleteEntity(string KeyProperty)
        {
            // Unlike AddEntity and ModifyEntity, this call has no try, so errors reach the caller.
            // KeyProperty "TBID" gives "where [ID]=@key".
            return ExecuteSql("delete from [" + m_TableName + "] where [" + GetFields(new string[] { KeyProperty })[0] + "]=@key",
                new string[] { "@key" }, GetValues(new string[] { KeyProperty }));
        }

        /// <summary>
        /// 按属性的值查询记录
        /// </summary>
        /// <param name="Values">条件的值</param>
        /// <param name="Properties">条件的属性</param>
        /// <param name="SelectProperties">逗号分隔的要查询的属性，""为所有字段</param>
        /// <param name="OrderProperties">排序的属性，""不排序</param>
        /// <param name="OrderTypes">排序方式，"1"为降序</param>
        /// <param name="PageSize">每页记录数，0为不分页</param>
        /// <param name="PageIndex">页码，从1开始</param>
        /// <param name="Count">符合条件的记录总数</param>
        public DataTable GetAllEntityByValues(object[] Values, string[] Properties, string SelectProperties, string[] OrderProperties,
            string[] OrderTypes, int PageSize, int PageIndex, out int Count)
        {
            string[] Names = DBAccess.DBOperator.ParameterNames(Properties.Length);
            string Where = "", Order = "";
            string[] Fields = GetFields(Properties);
            for (int i = 0; i < Fields.Length; i++)
                Where += (i > 0 ? " and [" : " where [") + Fields[i] + "]=" + Names[i];
            string[] OrderFields = GetFields(OrderProperties);
            for (int i = 0; i < OrderFields.Length; i++)
                if (OrderFields[i] != "") Order += (Order == "" ? " order by [" : ",[") + OrderFields[i] + "]" + (OrderTypes[i] == "1" ? " desc" : "");
            string Select = SelectProperties == "" ? "*" : "[" + string.Join("],[", GetFields(SelectProperties.Split(','))) + "]";
            DataTable dt = GetTable("select " + Select + " from [" + m_TableName + "]" + Where + Order
                + (PageSize > 0 ? " limit " + PageSize.ToString() + " offset " + (PageSize * (PageIndex - 1)).ToString() : ""), Names, Values);
            // With paging, Count comes from a separate count(*) with the same filter, so it is the
            // full total rather than the page length. Without paging, the rows returned are
            // already all the matches.
            Count = PageSize > 0 ? Convert.ToInt32(ExecuteSqlScalar("select count(*) from [" + m_TableName + "]" + Where, Names, Values)) : dt.Rows.Count;
            return dt;
        }

        #endregion
    }
}
