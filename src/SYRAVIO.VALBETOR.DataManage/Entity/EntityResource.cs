/*
 * Loads one row of the Resource table by ID and keeps its Type and DataTableName columns in
 * read-only properties. Only the ID constructor exists, so these values can come only from
 * SetEntity.
 */
using System;
using System.Data;

using SYRAVIO.GeneralBase;

namespace SYRAVIO.VALBETOR.DataManage.Entity
{
    /// <summary>
    /// 资源（任务的种类）：类型及其数据所在的表
    /// </summary>
    public class EntityResource : EntityBaseIDName
    {
        private int m_Type;
        private string m_DataTableName;

        public EntityResource(int ID)
            : base(ID)
        {
        }

        /// <summary>
        /// 资源类型
        /// </summary>
        public int Type
        {
            get { return m_Type; }
        }

        /// <summary>
        /// 采集结果所在的表
        /// </summary>
        public string DataTableName
        {
            get { return m_DataTableName; }
        }

        protected override bool SetEntity(DataRow dr)
        {
            if (base.SetEntity(dr))
            {
                // This runs from the base constructor. If no row matches, Type stays 0 and
                // DataTableName stays null, and a NULL Type column throws in Convert.ToInt32.
                m_Type = Convert.ToInt32(dr["Type"]);
                m_DataTableName = dr["DataTableName"].ToString();
                return true;
            }
            return false;
        }
    }
}
