/*
 * Maps rows of a web-site table, possibly one named in the constructor, onto an entity with a URL
 * and extra info, and offers ID-list lookups, saving and removal of sites that no task references.
 */
using System.Data;

using SYRAVIO.GeneralBase;

namespace SYRAVIO.VALBETOR.DataManage.Entity {
    /// <summary>
    /// EntityWebSite
    /// </summary>
    public class EntityWebSite : EntityBaseIDName {

        private string m_Url;
        private string m_OtherInfo;

        public EntityWebSite() { }
        public EntityWebSite(int ID) : base(ID) { }
        public EntityWebSite(string TableName) : base(TableName) { }

        public string TBUrl {
            get { return m_Url; }
            set { m_Url = value; }
        }
        public string TBOtherInfo {
            get { return m_OtherInfo; }
            set { m_OtherInfo = value; }
        }

        /// <summary>
        /// IDs is a comma-separated list inserted as written; this overload returns only the
        /// children of those IDs from the named table, while the next one returns the sites
        /// themselves plus their children from website.
        /// </summary>
        public static DataTable GetWebSiteByIDs(string TableName, string IDs) {
            return GetTable("select ID,Name,Url from " + TableName + " where ParentID in (" + IDs + ")");
        }
        public static DataTable GetWebSiteByIDs(string IDs) {
            return GetTable("select ID,Name,Url from website where id in (" + IDs + ") or ParentID in (" + IDs + ")");
        }

        /// <summary>
        /// 务必先删除TaskWebSite表中勾除的记录
        /// </summary>
        public void DeleteValidate() {
            // Removes every site in this table that no TaskWebSite row references, so task links
            // must be updated before calling it.
            ExecuteSql("delete from " + TableName + " where id not in (select distinct WebSiteID from TaskWebSite)");
        }

        public int SaveWebSite(string Name, string Url, string OtherInfo) {
            return CheckSaveInfo(TableName, new string[] { "Name", "Url", "OtherInfo" }, new object[] { Name, Url, OtherInfo }, 2);
        }

        /// <summary>
        /// Objects created through NewObject keep this instance's table name.
        /// </summary>
        protected override EntityBaseID NewObject {
            get { return new EntityWebSite(this.TableName); }
        }

        protected override bool SetEntity(DataRow dr) {
            if (base.SetEntity(dr)) {
                m_Url = dr["Url"].ToString();
                m_OtherInfo = dr["OtherInfo"].ToString();
                return true;
            }
            else return false;
        }




        /// <summary>
        /// 获得二级网站状态
        /// </summary>
        /// <param name="taskid"></param>
        /// <returns></returns>
        public static DataTable GetTraitWebState(int taskid) {
            // Returns every column of WebSite rows whose ParentID equals the given value.
            return EntityBaseID.GetTable("select * from WebSite where ParentID="+taskid);
        }





    }
}
