/*
 * Records which URLs have been downloaded, with their last-modified value and encoding, in
 * DownloadHistory, and links each record to the tasks that used it through TaskDownloadHistory.
 * Every method goes through the static DBO, so InitialDBOperator must be called first; until then
 * each call fails with a NullReferenceException. A caller can use GetSameHistoryID to decide
 * whether a page needs fetching, and SaveHistory to record it afterwards.
 */
using System;
using System.Text;
using SYRAVIO.VALBETOR.DataManage.Comm;
using System.Data;
namespace SYRAVIO.VALBETOR.DataManage.Entity
{
    public class EntityDownloadHistory
    {
        protected static SYRAVIO.GeneralBase.DBAccess.DBOperator DBO = null;
        public static void InitialDBOperator(SYRAVIO.GeneralBase.DBAccess.DBOperator DBOper)
        {

            DBO = DBOper;
        }
        private EntityDownloadHistory()
        {
        }

        public static void DeleteAllHistory()
        {
            // Both tables are emptied together, so no task link is left pointing at a removed
            // history row.
            DBO.ExecuteSql("delete from DownloadHistory");
            DBO.ExecuteSql("delete from TaskDownloadHistory");
        }

        /// <summary>
        /// Returns -1 when no history row matches both Url and LastModify, and 0 when the first
        /// match is already linked to TaskID. Otherwise it returns that match's ID and puts its
        /// stored encoding in Encoding. Only the first matching row is examined, and Encoding stays
        /// null for the -1 and 0 results.
        /// </summary>
        public static int GetSameHistoryID(int TaskID, string Url, string LastModify, out string Encoding)
        {
            Encoding = null;
            DataTable dt = DBO.ExecuteSqlToDataTable("select ID,Encoding from DownloadHistory where Url=@Url and LastModify=@LastModify",
                new string[] { "Url","LastModify"}, new object[] { Url,LastModify});
            if (dt.Rows.Count > 0)
            {
                if (Convert.ToInt32(DBO.ExecuteSqlScalar("select count(*) from TaskDownloadHistory where TaskID="+TaskID+" and DownloadID=" + dt.Rows[0][0])) > 0)
                    return 0; //表示已经采集过；
                else 
                {
                    Encoding = dt.Rows[0][1].ToString();
                    return Convert.ToInt32(dt.Rows[0][0]);
                }
            }
            else
                return -1;
        }

        public static string GetHistoryModifyTime(string Url)
        {
            return DBO.ExecuteSqlScalar("select LastModify from DownloadHistory where Url=@Url"
                , new string[] { "Url" }, new object[] { Url }).ToString();

        }

        /// <summary>
        /// Matches on Url alone, so a changed LastModify updates the existing row rather than
        /// adding a second one. In both branches the task link is inserted only if it is absent,
        /// which keeps the TaskID and DownloadID pairs unique.
        /// </summary>
        public static int SaveHistory(int TaskID, string Url, string LastModify, string Encoding)
        {
            int ID = -1;
            DataTable dt;
            //更新采集时间过滤记录
            try
            {
                dt = DBO.ExecuteSqlToDataTable("select ID from DownloadHistory where Url=@Url"
                    , new string[] { "Url", "LastModify" }, new object[] { Url, LastModify });
                if (dt.Rows.Count > 0)
                {
                    ID = Convert.ToInt32(dt.Rows[0][0]);
                    DBO.ExecuteSql("Update DownloadHistory set LastModify=@LastModify,Encoding=@Encoding where ID=" + ID
                        , new string[] { "LastModify", "Encoding" }, new object[] { LastModify, Encoding });

                    if (Convert.ToInt32(DBO.ExecuteSqlScalar("select count(*) from TaskDownloadHistory where TaskID=" + TaskID + " and DownloadID=" + ID)) == 0)
                        DBO.ExecuteSql("insert into TaskDownloadHistory(TaskID,DownloadID) Values(" + TaskID + "," + ID + ")");

                }
                else
                {
                    DBO.ExecuteSql("insert into DownloadHistory(Url,LastModify,Encoding) Values(@Url,@LastModify,@Encoding)"
                        , new string[] { "Url", "LastModify", "Encoding" }, new object[] { Url, LastModify, Encoding });
                    // The new row's ID is read back by Url, and the task link is written only when
                    // that ID is positive.
                    ID = Convert.ToInt32(DBO.ExecuteSqlScalar("select ID from DownloadHistory where Url=@Url"
                        , new string[] { "Url" }, new object[] { Url }));
                    if (ID > 0 && DBO.SelectCount("TaskDownloadHistory", "TaskID=" + TaskID + " and DownloadID=" + ID) == 0)
                        DBO.ExecuteSql("insert into TaskDownloadHistory(TaskID,DownloadID) Values(" + TaskID + "," + ID + ")");
                }
            }
            catch (Exception ex)
            {
                // Any failure is written to the trace along with the inputs and is not rethrown.
                // The caller then gets -1, or the ID found before the failure.
                System.Diagnostics.Trace.WriteLine("\r\n\r\n&&&&Error In SaveHistory:\r\n" + ex.ToString());
                System.Diagnostics.Trace.WriteLine("TaskID=" + TaskID + ";Url=" + Url + ";LastModify=" + LastModify + ";Encoding=" + Encoding);
            }
            return ID;
        }
    }
}
