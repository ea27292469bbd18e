/*
 * Represents a site group, a record with a parent ID from EntityBaseIDParent, extended with a
 * description and an integer charge loaded from a DataRow in SetEntity. Instance and static
 * helpers query related tables by group ID: child groups in SiteGroup, rules in Rule and member
 * sites in WebSite.
 */
using System;
using System.Data;

namespace SYRAVIO.VALBETOR.DataManage.Entity
{
    /// <summary>
    /// 站点组实体类
    /// </summary>
    public class EntitySiteGroup : SYRAVIO.GeneralBase.EntityBaseIDParent
    {
        protected string m_Desc;
        /// <summary>
        /// Set only by SetEntity; TBcharge exposes it read-only.
        /// </summary>
        protected int m_charge;

        /// <summary>
        /// 默认构造函数
        /// </summary>
        public EntitySiteGroup()
        {
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="ID"></param>
        public EntitySiteGroup(int ID)
            : base(ID)
        {
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="TableName"></param>
        public EntitySiteGroup(string TableName)
            : base(TableName)
        {
        }

        /// <summary>
        /// 设置实体类的值
        /// </summary>
        /// <param name="dr"></param>
        /// <returns></returns>
        protected override bool SetEntity(DataRow dr)
        {
            if (base.SetEntity(dr))
            {
                m_Desc = dr["Desc"].ToString();
                // Convert.ToInt32 throws on a DBNull charge, so a row without one fails here.
                m_charge=Convert.ToInt32(dr["charge"]);
                return true;
            }
            return false;
        }


        /// <summary>
        /// 创建实体类
        /// </summary>
        protected override GeneralBase.EntityBaseID NewObject
        {
            // Returns an empty EntitySiteGroup bound to the same table name as this instance.
            get { return new EntitySiteGroup(base.TableName); }
        }

        /// <summary>
        /// 描述
        /// </summary>
        public string TBDesc
        {
            get { return m_Desc; }
            set { this.m_Desc = value; }
        }

        /// <summary>
        /// charge
        /// </summary>
        public int TBcharge
        {
            get { return m_charge; }
        }


        /// <summary>
        /// 取得站点组下的所有子站点组
        /// </summary>
        /// <param name="IDs">站点组ID</param>
        /// <param name="Names">站点组名称</param>
        public void GetSubIDNames(out int[] IDs, out string[] Names)
        {
            // The ordering clause travels inside the filter text. Child groups whose ParentID
            // equals this group's ID come back with the highest ID first.
            GetIDsAndNames("SiteGroup", "ParentID=" + m_ID.ToString() + " Order by ID Desc", out IDs, out Names);
        }

        /// <summary>
        /// 取得站点组设置
        /// </summary>
        /// <param name="sitegroupid">站点组ID</param>
        /// <returns>站点组设置</returns>
        public static DataTable GetSiteGroupRule(int sitegroupid)
        {
            // The ID is written into the SQL text and no parameters are passed, hence the two
            // nulls for parameter names and values.
            return GetTable("select * from Rule where GroupID = " + sitegroupid, null, null);
        }

        /// <summary>
        /// 取得站点组下的所有站点
        /// </summary>
        /// <param name="sitegroupid">站点组ID</param>
        /// <returns>该站点组下所有站点</returns>
        public static DataTable GetSiteGroup(int sitegroupid)
        {
            return GetTable("select * from WebSite where ParentID = " + sitegroupid, null, null);
        }


    }
}
