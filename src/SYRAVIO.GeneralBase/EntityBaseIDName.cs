/*
 * Adds a Name column to the ID entity. TBName keeps the value in m_Name, and the TB-property
 * methods map it to the Name field. The SetEntity override fills the name only after the base has
 * read ID from the same row, and it returns false for a null row.
 */
using System;
using System.Data;

namespace SYRAVIO.GeneralBase
{
    /// <summary>
    /// 带编号和名称(Name)的实体类
    /// </summary>
    public class EntityBaseIDName : EntityBaseID
    {
        protected string m_Name;

        public EntityBaseIDName()
        {
        }

        public EntityBaseIDName(int ID)
            : base(ID)
        {
        }

        public EntityBaseIDName(string TableName)
            : base(TableName)
        {
        }

        /// <summary>
        /// 名称
        /// </summary>
        public string TBName
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        protected override bool SetEntity(DataRow dr)
        {
            if (base.SetEntity(dr))
            {
                m_Name = dr["Name"].ToString();
                return true;
            }
            return false;
        }
    }
}
