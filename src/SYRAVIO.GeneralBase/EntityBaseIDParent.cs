/*
 * Adds a ParentID column on top of ID and Name. SetEntity reads ParentID only after the base has
 * filled ID and Name, and Convert.ToInt32 throws if ParentID is NULL. ToolTipText is virtual and
 * returns the name unless a derived class overrides it.
 */
using System;
using System.Data;

namespace SYRAVIO.GeneralBase
{
    /// <summary>
    /// 带编号、名称和上级编号(ParentID)的实体类
    /// </summary>
    public class EntityBaseIDParent : EntityBaseIDName
    {
        /// <summary>
        /// This value is 0 until a row is loaded or the value is set.
        /// </summary>
        protected int m_ParentID;

        public EntityBaseIDParent()
        {
        }

        public EntityBaseIDParent(int ID)
            : base(ID)
        {
        }

        public EntityBaseIDParent(string TableName)
            : base(TableName)
        {
        }

        /// <summary>
        /// 上级编号
        /// </summary>
        public int TBParentID
        {
            get { return m_ParentID; }
            set { m_ParentID = value; }
        }

        /// <summary>
        /// 提示文字
        /// </summary>
        public virtual string ToolTipText
        {
            get { return m_Name; }
        }

        protected override bool SetEntity(DataRow dr)
        {
            if (base.SetEntity(dr))
            {
                m_ParentID = Convert.ToInt32(dr["ParentID"]);
                return true;
            }
            return false;
        }
    }
}
