/*
 * Maps rows of TaskData onto an entity and offers static helpers that write to that table.
 * SaveInfos stores one search result: it skips titles containing "ICP", treats a row of the same
 * task with the same URL or the same title-and-description hash as a duplicate and merges its
 * source, and otherwise inserts a row and reads its ID back by URL. The two SaveExtractResult2
 * overloads record extracted page content on an existing row, differing in the Status they set and
 * in whether a description is written.
 */
using System;
using System.Data;
using System.Diagnostics;

using SYRAVIO.GeneralBase;
using SYRAVIO.VALBETOR.DataManage.Comm;



namespace SYRAVIO.VALBETOR.DataManage.Entity {
    public class EntityTaskData : EntityBaseData {
        /// <summary>
        /// m_hashcode mirrors the hashcode column that SaveInfos fills from an MD5 of title and
        /// description.
        /// </summary>
        protected int m_TBTaskID, m_hashcode, m_SearchIndex, m_DisposeStatus;
        protected bool m_TBIsSaved;
        protected int m_TBStatus;
        protected string m_TBKeyWord;
        protected double m_Score;

        public EntityTaskData() {
        }
        public EntityTaskData(int ID)
            : base(ID) {
        }

        /// <summary>
        /// Convert throws on a NULL in any of these columns, so rows must have all of them filled.
        /// </summary>
        protected override bool SetEntity(DataRow dr) {
            if (base.SetEntity(dr)) {
                m_TBKeyWord = dr["KeyWords"].ToString();
                m_TBTaskID = Convert.ToInt32(dr["TaskID"]);
                m_TBStatus = Convert.ToInt32(dr["Status"]);
                m_TBIsSaved = Convert.ToBoolean(dr["IsSaved"]);
                m_Score = Convert.ToDouble(dr["Score"]);
                m_DisposeStatus = Convert.ToInt32(dr["DisposeStatus"]);

                m_hashcode = Convert.ToInt32(dr["hashcode"]);
                m_SearchIndex = Convert.ToInt32(dr["SearchIndex"]);

                return true;
            }
            else return false;
        }

        public int TBTaskID {
            get { return m_TBTaskID; }
            set { m_TBTaskID = value; }
        }
        public int TBHashcode {
            get { return m_hashcode; }
            set { m_hashcode = value; }
        }
        public int TBSearchIndex {
            get { return m_SearchIndex; }
            set { m_SearchIndex = value; }
        }
        public int TBDisposeStatus {
            get { return m_DisposeStatus; }
            set { m_DisposeStatus = value; }
        }

        public bool TBIsSaved {
            get { return m_TBIsSaved; }
            set { m_TBIsSaved = value; }
        }
        public int TBStatus {
            get { return m_TBStatus; }
            set { m_TBStatus = value; }
        }
        public string TBKeyWord {
            get { return m_TBKeyWord; }
            set { m_TBKeyWord = value; }
        }
        public double TBScore {
            get { return m_Score; }
            set { m_Score = value; }
        }

        /// <summary>
        /// Sets Status to 2 and, when given, the description; optional columns are built with a
        /// leading comma so they can follow Keywords in the SET list.
        /// </summary>
        public static void SaveExtractResult2(int ID,
                                              string Keywords,
                                              string Abstract,
                                              string Content,
                                              string PubDate,
                                              string SourceFile) {
            string moreFieldSql = "";
            // A NULL SourceReleaseTime reads as an empty string, so the publish date fills a
            // missing value but never replaces an existing one.
            if (PubDate.Length > 0 && EntityBaseID.ExecuteSqlScalar("select SourceReleaseTime from TaskData where ID=" + ID.ToString()).ToString().Length == 0)
                moreFieldSql = moreFieldSql + ",SourceReleaseTime='" + PubDate.Replace("'", "''") + "'";
            if (Abstract.Length > 0) moreFieldSql = moreFieldSql + ",[Desc]='" + Abstract.Replace("'", "''") + "'";
            EntityBaseID.ExecuteSql("Update TaskData set DisposeStatus=1,Status=2,SourceFile=@SourceFile,"
                                                                                          + "Content=@Content,"
                                                                                          + "Keywords=@Keywords"
                                                                                          + moreFieldSql
                                                                                          + " where ID=" + ID.ToString(),
                                                                           new string[] { "SourceFile", "Content", "Keywords" },
                                                                           new object[] { SourceFile, Content, Keywords });
        }

        /// <summary>
        /// Same as the overload above without a description, but sets Status to 1 instead of 2.
        /// </summary>
        public static void SaveExtractResult2(int ID,
                                              string Keywords,
                                              string Content,
                                              string PubDate,
                                              string SourceFile) {
            string moreFieldSql = "";
            if (PubDate.Length > 0 && EntityBaseID.ExecuteSqlScalar("select SourceReleaseTime from TaskData where ID=" + ID.ToString()).ToString().Length == 0)
                moreFieldSql = moreFieldSql + ",SourceReleaseTime='" + PubDate.Replace("'", "''") + "'";
            EntityBaseID.ExecuteSql("Update TaskData set DisposeStatus=1,Status=1,SourceFile=@SourceFile,"
                                                                                          + "Content=@Content,"
                                                                                          + "Keywords=@Keywords"
                                                                                          + moreFieldSql
                                                                                          + " where ID=" + ID.ToString(),
                                                                           new string[] { "SourceFile", "Content", "Keywords" },
                                                                           new object[] { SourceFile, Content, Keywords });
        }

        /// <summary>
        /// Normalises a date to "yyyy-MM-dd HH:mm:ss"; text Convert cannot parse gives an empty
        /// string.
        /// </summary>
        private static string GetDateTime(string mDate) {
            try { return Convert.ToDateTime(mDate).ToString("yyyy-MM-dd HH:mm:ss"); }
            catch (Exception) { return ""; }
        }

        /// <summary>
        /// 封装的保存Info函数
        ///     1 增加hashcode项
        /// </summary>
        /// <param name="TaskID"></param>
        /// <param name="SearchIndex"></param>
        /// <param name="Score"></param>
        /// <param name="Infos">Title;URL;Desc;Author;Source;SourceReleaseTime - 标题；URL；摘要；作者；来源；发表日期</param>
        /// <param name="IsDelete"></param>
        /// <returns>ID; -1为重复</returns>
        public static int SaveInfos(int TaskID, int SearchIndex, double Score, string[] Infos, bool IsDelete, bool IsChangeText) {
            // -1 is returned for a skipped title, a duplicate, an insert whose ID cannot be found,
            // and any exception.
            int ID = -1;
            try {
                // 错误页面
                if (Infos[0].ToUpper().IndexOf("ICP") != -1) {
                    return ID;
                }

                // The first four bytes of the MD5 of title plus description, read as an Int32,
                // serve as a compact content key for the duplicate check.
                int hashcode = BitConverter.ToInt32(System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes(Infos[0] + Infos[2])), 0);
                // A ';' terminator is added to the source, changing the caller's array, so
                // containment tests match whole entries: source "A" becomes "A;", which is not
                // found in "AB;", so a row holding "AB;" still gets "A;" appended.
                Infos[4] = Infos[4] + ";";
                // 判断是否有相同的。如有相同的则把来源合并
                DataTable dt = DBO.ExecuteSqlToDataTable("select ID,Source from TaskData where TaskID=" + TaskID.ToString() + " and ( URL='"+Infos[1].Replace("'","''")+"' or hashcode="+hashcode+")");
                // A row of the same task with the same URL or the same hash counts as a duplicate;
                // only the first match is examined.
                if (dt.Rows.Count > 0) {
                    // The row is updated only when this source is not yet listed: its score grows
                    // by Score, LastSearchIndex moves to SearchIndex and the source is appended; a
                    // known source leaves the row unchanged.
                    if (dt.Rows[0][1].ToString().IndexOf(Infos[4]) == -1) {
                        DBO.ExecuteSql("update TaskData set LastSearchIndex=" + SearchIndex.ToString()+",Score=Score+" + Score.ToString()
                                                                                      + ",Source=Source||@Source where ID=" + dt.Rows[0][0].ToString(),
                                                                       new string[] { "Source" },
                                                                       new object[] { Infos[4] });
                    }
                    // Duplicates return -1 whether or not the source was merged.
                    ID = -1;
                }
                else {
                    #region 处理保存超长情况
                    // 这里简单处理（12400至13310之间的字符替换为"■"）
                    char[] chars = Infos[0].ToCharArray();
                    // Before inserting, every title character with code 12400 to 13310 becomes
                    // '■', and a date longer than six characters is normalised through
                    // GetDateTime, becoming empty when unparseable; the insert then stores
                    // IsDelete as Status 1 or 0 and sets both SearchIndex and LastSearchIndex to
                    // SearchIndex.
                    for (int i = 0; i < chars.Length; i++) {
                        int c = Convert.ToInt32(chars[i]);
                        if (c >= 12400 && c <= 13310) Infos[0] = Infos[0].Replace(chars[i], '■');
                    }

                    //检查时间
                    if (Infos[5].Length > 6)
                        Infos[5] = GetDateTime(Infos[5]);

                    #endregion

                    // 使用带hashcode的表插入
                    if (1 == DBO.ExecuteSql("insert into TaskData(TaskID,URL,Title,[Desc],Author,Source,SourceReleaseTime,"
                                            + "SearchIndex,LastSearchIndex,Score,Status,IsChangeText,hashcode) Values("
                                                                                    + TaskID.ToString() + ",'"
                                                                                    + Infos[1].Replace("'", "''") + "','"
                                                                                    + Infos[0].Replace("'", "''") + "','"
                                                                                    + Infos[2].Replace("'", "''") + "','"
                                                                                    + Infos[3].Replace("'", "''") + "','"
                                                                                    + Infos[4].Replace("'", "''") + "','"
                                                                                    + Infos[5].Replace("'", "''") + "',"
                                                                                    + SearchIndex.ToString() + ","
                                                                                    + SearchIndex.ToString() + ","
                                                                                    + Score.ToString() + ","
                                                                                    + (IsDelete ? "1" : "0") + ","
                                                                                    + IsChangeText.ToString() + ","
                                                                                    + hashcode.ToString() + ")")) {

                        #region 返回ID
                        // The insert reports only a row count, so the new ID is read back as the
                        // highest ID with this task and URL.
                        object ResultScalar = DBO.ExecuteSqlScalar("select max(id) from TaskData where TaskID=" + TaskID.ToString()
                                                                                              + " and URL='"
                                                                                              + Infos[1].Replace("'", "''") + "'");

                        // If nothing is found yet, one more lookup runs after 200 ms, this time
                        // with parameters.
                        if (ResultScalar == DBNull.Value) { //第一次找不到ID则尝试2次
                            System.Threading.Thread.Sleep(200);
                            ResultScalar = DBO.ExecuteSqlScalar("select max(id) from TaskData where TaskID=@TaskID and URL=@URL",
                                                                new string[]{"TaskID","URL"},
                                                                new object[]{TaskID,Infos[1]});
                        }
                        if (ResultScalar != DBNull.Value) ID = Convert.ToInt32(ResultScalar);
                        else {

                            // When the ID is still missing, an insert statement built from the
                            // same values is written to the trace, and -1 is returned.
                            Trace.WriteLine("*** insert into TaskData(TaskID,URL,Title,[Desc],Author,Source,SourceReleaseTime,"
                                            + "SearchIndex,Score,Status,hashcode) Values("
                                                                                    + TaskID.ToString() + ",'"
                                                                                    + Infos[1].Replace("'", "''") + "','"
                                                                                    + Infos[0].Replace("'", "''") + "','"
                                                                                    + Infos[2].Replace("'", "''") + "','"
                                                                                    + Infos[3].Replace("'", "''") + "','"
                                                                                    + Infos[4].Replace("'", "''") + "','"
                                                                                    + Infos[5].Replace("'", "''") + "',"
                                                                                    + SearchIndex.ToString() + ","
                                                                                    + Score.ToString() + ","
                                                                                    + (IsDelete ? "1" : "0") + ","
                                                                                    + hashcode.ToString() + ")");

                        }

                        #endregion
                    }
                    else throw new Exception(" InsertInfo Error:Url='" + Infos[1] + "'");
                }
            }
            catch (Exception ex) {
                // A failed insert throws and lands here with every other error; it is only traced,
                // so callers see -1.
                Trace.WriteLine("\r\n\r\n&&&&&Error IN SaveInfos:\r\n" + ex.ToString());
            }
            return ID;
        }
    }
}
