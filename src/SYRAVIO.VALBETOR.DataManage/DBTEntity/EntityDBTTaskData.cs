/*
 * Gives table-level access to TaskData, or to a numbered copy of it, for toggling read flags,
 * fetching rows by an ID list and saving page-extraction results in up to two updates.
 */
using System;
using System.Data;

using SYRAVIO.GeneralBase.DBAccess;

namespace SYRAVIO.VALBETOR.DataManage.DBTEntity {
    public class EntityDBTTaskData : DBTWrapper2 {

        public EntityDBTTaskData(DBOperator DBO)
            : base(DBO, "TaskData") {
        }
        /// <summary>
        /// The table name gets the ID appended, so ID 5 targets TaskData5.
        /// </summary>
        internal EntityDBTTaskData(DBOperator DBO, int ID)
            : base(DBO, "TaskData" + ID.ToString()) {
        }

        public void ChangeDataReadSign(string ID) {
            // The expression 1-[ReadSign] flips a 0 to 1 and a 1 to 0.
            DBTable.UpdateData("[ReadSign]=1-[ReadSign]", "[ID]=" + ID);
        }
        public DataTable GetDatas(string IDs) {
            // IDs is inserted as written, so it must be a comma-separated list such as "3,7,9".
            return DBTable.QueryData("ID in (" + IDs + ")");
        }

        /// <summary>
        /// 网页内容抽取完成之后调用
        /// </summary>
        /// <param name="ID"></param>
        /// <param name="Keywords"></param>
        /// <param name="Content"></param>
        public void SaveExtractResult(int ID,
                                      string Keywords,
                                      string Abstract,
                                      string Content,
                                      string PubDate,
                                      string SourceFile) {
            string moreFieldSql = "";
            System.Diagnostics.Trace.WriteLine(DBTable.GetSqlString("SourceReleaseTime", "ID=" + ID.ToString()));
            // The publish date is only written when the stored SourceReleaseTime is empty, so a
            // date already on the row is kept.
            if (PubDate.Length > 0 && DBTable.GetSqlString("SourceReleaseTime", "ID=" + ID.ToString()).Length == 0)
                moreFieldSql = moreFieldSql + "SourceReleaseTime='" + PubDate.Replace("'", "''") + "'";
            if (Abstract.Length > 0) moreFieldSql = moreFieldSql + (moreFieldSql.Length > 0 ? "," : "") + "[Desc]='" + Abstract.Replace("'", "''") + "'";
            // Fixed fields go in as values; the optional date and description follow in a second
            // update only when at least one of them applies.
            DBTable.UpdateData(new string[] { "DisposeStatus", "Status", "SourceFile", "Content", "Keywords" },
                               new object[] { 1, 2, SourceFile, Content, Keywords },
                               "ID=" + ID.ToString());
            if(moreFieldSql.Length>0)DBTable.UpdateData(moreFieldSql,"ID=" + ID.ToString());
        }

    }
}
