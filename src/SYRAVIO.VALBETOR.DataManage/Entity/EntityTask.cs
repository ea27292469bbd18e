/*
 * Represents a search task stored in the Task table, tied to a parent resource and carrying its
 * conditions, keywords, auto-save settings and search round. The KeywordsManager is shared with
 * the ConditionManager, so keywords set through KeywordsText, or parsed from TBCondition, stay in
 * step with the condition's KEYWORD entry. Instances come only from the protected constructors,
 * which take the parent resource; SetEntity loads the stored columns and Update writes them back.
 * UpdateSearchInfo advances the search round in m_SearchIndex, and NewDataCount and
 * GetNewResultInfos use it to select the current round's data.
 */
using System;
using SYRAVIO.GeneralBase;
using SYRAVIO.VALBETOR.DataManage.Comm;
using System.Data;
namespace SYRAVIO.VALBETOR.DataManage.Entity
{
    public class EntityTask:EntityBaseIDName 
    {
        protected EntityResource m_ParentResource=null ;
        public ConditionManager m_ConditionManager ;
        private KeywordsManager m_Keywords = new KeywordsManager();
        protected int m_SearchIndex=0;
        protected string m_AutoSearch ="";
        private string m_AutoDispose ="";
        protected DateTime m_LastExecuteTime ;
        private int m_ParentID = 0;
        public AutoSaveSetting m_AutoSave = new AutoSaveSetting();

        /// <summary>
        /// Packs three settings into one pipe-delimited string such as "1|12|news": the keyword
        /// flag, the target directory ID and an extra tag. A directory ID of -1 means auto-save is
        /// off, and Value then returns an empty string.
        /// </summary>
        public class AutoSaveSetting
        {
            private string m_AddKeywords;
            private int m_AutoSaveDirID = -1;
            private string m_AutoSaveOtherTag = "";
            public AutoSaveSetting()
            { }

            public string Value
            {
                get 
                {
                    if (AutoSave)
                        return m_AddKeywords + "|" + m_AutoSaveDirID + "|" + m_AutoSaveOtherTag;
                    else
                        return "";
                }
                set 
                {
                    // Input without exactly two pipes is ignored, and a null value throws. The
                    // middle part must be numeric or Convert.ToInt32 throws. The flag and tag are
                    // taken only when the ID is above 0, so "1|12|news" sets all three values and
                    // reads back unchanged.
                    string[] ss= value.Split('|');
                    if (ss.Length == 3)
                    {
                        m_AutoSaveDirID = Convert.ToInt32(ss[1]);
                        if (m_AutoSaveDirID > 0)
                        {
                            m_AddKeywords = ss[0];
                            m_AutoSaveOtherTag = ss[2];
                        }
                    }
                }
            }

            public bool AddKeywords
            {
                get
                {
                    return (m_AddKeywords == "1");
                }
            }

            public bool AutoSave
            {
                get
                {
                    return (m_AutoSaveDirID != -1);
                }
            }

            public int AutoSaveDirID
            {
                get { return m_AutoSaveDirID; }
            }

            public string AutoSaveOtherTag
            {
                get { return m_AutoSaveOtherTag; }
            }
        }

        protected EntityTask(EntityResource ParentResource):base("Task")
        {
            m_ParentResource = ParentResource;
            // The ConditionManager is given m_Keywords itself, which is what links condition edits
            // and keyword edits.
            m_ConditionManager=new ConditionManager (m_Keywords);
        }
        protected EntityTask(DataRow dr,EntityResource ParentResource)
            :this(ParentResource)
        {
            SetEntity(dr);
        }
        public EntityResource ParentResource
        {
            get
            {
                return m_ParentResource ;
            }
        }

        protected double RecaluateScore(double Score , string Title ,string Abstract)
        {
            // Applies only to resource types 1 and 2 with keywords set: each counted keyword
            // raises the score by 2%. A score of 10 with 3 hits in Title and 2 in Abstract gives
            // 10 × (1 + 5/50) = 11. In every other case Score is returned unchanged.
            if ((ResourceType == 2 || ResourceType == 1) && m_Keywords.IsHaveKeywords)
            {
                int Base = 50;
                int KeywordsCount = m_Keywords.KeywordsInStringCount(Title);
                KeywordsCount += m_Keywords.KeywordsInStringCount(Abstract);
                return Score * (1 + (double)KeywordsCount / Base);
            }
            else
                return Score;
        }
        protected bool KeywordsNotInString(string String)
        {
            return m_Keywords.KeywordsNotInString(String);
        }
        #region 属性

        public string KeywordsText
        {
            get
            {
                return m_Keywords.StringValue;
            }
            set
            {
                m_Keywords.StringValue = value;
                m_ConditionManager.SetTypeValue ("KEYWORD" ,value);
            }
        }

        public string [] AllKeywords
        {
            get
            {
                return m_Keywords.AllKeywords;
            }
        }
        public string TBCondition
        {
            // For resource type -1 the getter returns OldValue. The setter still sets Value but
            // does not copy the KEYWORD entry into KeywordsText.
            get { if (ResourceType == -1) return m_ConditionManager.OldValue ; else return m_ConditionManager.Value; }
            set
            {
                m_ConditionManager.Value = value;
                if (ResourceType != -1)
                    KeywordsText = m_ConditionManager.GetTypeValue("KEYWORD");
            }
        }

        public int TBSearchIndex
        {
            get { return m_SearchIndex; }
            set { m_SearchIndex = value; }
        }

        public string TBAutoSearch
        {
            get { return m_AutoSearch; }
            set { m_AutoSearch = value; }
        }

        public DateTime TBLastExecuteTime
        {
            get { return m_LastExecuteTime; }
            set { m_LastExecuteTime = value; }
        }

        public string TBAutoDispose
        {
            get { return m_AutoDispose; }
            set { m_AutoDispose = value; }
        }

        public int TBParentID
        {
            get { return m_ParentID; }
            set { m_ParentID = value; }
        }

        public bool AutoDispose
        {
            get { return m_AutoDispose=="1"; }
        }

        public string TBAutoSave
        {
            get { return m_AutoSave.Value  ; }
            set { m_AutoSave.Value = value ;}
        }

        public int ResourceID
        {
            get
            {
                // ResourceID and ResourceType read through the parent resource, so both throw
                // NullReferenceException if the task was built without one.
                return ParentResource.TBID;
            }
        }
        public int ResourceType
        {
            get
            {
                return m_ParentResource.Type;
            }
        }
        #endregion
        #region 数据操作
        public void DeleteWebSite(int WebSiteID)
        {
            ExecuteSql("delete from TaskWebSite where TaskID=" + m_ID + " and WebSiteId=" + WebSiteID);
        }

        public void AddWebSites(int[] WebSiteIDs)
        {
            // Replaces the task's whole site list: existing links are deleted first, then each
            // distinct ID is inserted once, so [3, 5, 3] inserts 3 and 5.
            ExecuteSql("delete from TaskWebSite where TaskID=" + m_ID);
            for (int i = 0; i < WebSiteIDs.Length; i++)
            {
                if (!IsRepeatByWebSiteID(WebSiteIDs, i))
                    ExecuteSql("insert into TaskWebSite(TaskID,WebSiteID) values(" + m_ID + "," + WebSiteIDs[i] + ")");
            }
        }

        public void AddNewWebSite(int WebSiteID)
        {
            // Inserts only when the pair is absent, leaving an existing link as it is.
            if (0 == Convert.ToInt32(ExecuteSqlScalar("select count(*) from TaskWebSite where TaskID=" + m_ID + " and WebSiteID=" + WebSiteID)))
                ExecuteSql("insert into TaskWebSite(TaskID,WebSiteID) values(" + m_ID + "," + WebSiteID + ")");
        }

        //ids数组存储站点ID
        public bool IsRepeatByWebSiteID(int [] ids,int index)
        {
            // Reports whether ids[index] already appears at an earlier position, so only the first
            // occurrence of an ID counts as new.
            for(int i=0;i<index;i++)
            {
                if (ids[i] == ids[index])
                    return true;
            }
            return false;
        }
        public void Update()
        {
            // A new task takes the ID returned by CheckSaveInfo. An existing task is rewritten
            // through UpdateInfo with the same columns and values.
            if (IsNew )
                m_ID =CheckSaveInfo(TableName, new string[] { "Name", "ResourceID", "Condition", "AutoSearch", "AutoDispose", "AutoSave", "ParentID" }, new object[] { m_Name, ResourceID, m_ConditionManager.Value, m_AutoSearch, m_AutoDispose, m_AutoSave.Value, m_ParentID });
            else
                UpdateInfo(new string[] { "Name", "ResourceID", "Condition", "AutoSearch", "AutoDispose", "AutoSave", "ParentID" }, new object[] { m_Name, ResourceID, m_ConditionManager.Value, m_AutoSearch, m_AutoDispose, m_AutoSave.Value, m_ParentID  }); 
        }

        public bool IsNameExistInSource(string Name)
        {
            return Convert.ToInt32(ExecuteSqlScalar("select count(*) from Task where ID<>" + m_ID
                + " and Name=@Name and ResourceID=" + ResourceID, new string[] { "Name" }, new object[] { Name })) > 0;
        }
        protected DataTable GetSelectedRule()
        {
            // Positive WebSiteID entries select rules by ID and negative ones select rules by
            // GroupID, so one link table holds both kinds.
            return GetTable("select * from Rule where id in ( Select WebSiteID from TaskWebSite where websiteid>0 and TaskID="
                + m_ID + ") or GroupID in ( Select WebSiteID from TaskWebSite where websiteid<0 and TaskID="
                + m_ID + ")");
        }
        public DataTable GetSelectedWebSite()
        {
            return GetTable("select ID,Name,Url from LWebSite where ID in ( Select WebSiteID from TaskWebSite where TaskID="
                + m_ID + ")");
        }
        protected DataTable GetSelectedServerWebSite()
        {
            // Selects sites whose ParentID is one of the task's linked IDs, unlike
            // GetSelectedWebSite, which matches LWebSite IDs directly.
            return GetTable("select ID,Name,Url from WebSite where ParentID in ( Select WebSiteID from TaskWebSite where TaskID="
                + m_ID + ")");
        }

        public DataTable GetSelectedServerIDs()
        {
            return GetTable("Select WebSiteID from TaskWebSite where TaskID=" + m_ID); 
        }
        #endregion
        protected override bool SetEntity(DataRow dr)
        {
            if (base.SetEntity(dr))
            {
                // A fresh ConditionManager is built over the existing m_Keywords before the stored
                // condition is parsed into it.
                m_ConditionManager = new ConditionManager(m_Keywords);
                m_ConditionManager.Value = dr["Condition"].ToString();
                m_AutoSearch = dr["AutoSearch"].ToString();
                m_AutoDispose=dr["AutoDispose"].ToString();
                m_AutoSave.Value = dr["AutoSave"].ToString() ;
                m_SearchIndex = Convert.ToInt32(dr["SearchIndex"]);
                m_ParentID = Convert.ToInt32(dr["ParentID"]);
                // A missing or unconvertible LastExecuteTime, such as DBNull, falls back to
                // DateTime.MinValue instead of failing the load. SearchIndex and ParentID have no
                // such fallback.
                try
                {
                    m_LastExecuteTime = Convert.ToDateTime(dr["LastExecuteTime"]);
                }
                catch
                {
                    m_LastExecuteTime = DateTime.MinValue ;
                }
                return true;
            }
            else
                return false;
        }
        public int NewDataCount
        {
            get
            {
                // Counts rows of the current search round in the parent resource's data table;
                // AllDataCount counts all rounds.
                return Convert.ToInt32(DBO.ExecuteSqlScalar("select count(*) from "
                    + ParentResource .DataTableName +" where TaskID=" + m_ID + " and SearchIndex="+m_SearchIndex ));
            }
        }
        public int AllDataCount
        {
            get
            {
                return Convert.ToInt32(DBO.ExecuteSqlScalar("select count(*) from "
                    + ParentResource.DataTableName + " where TaskID=" + m_ID));
            }
        }

        public  bool GetNewResultInfos(out int[] IDs, out string[] Names, out string[] Urls)
        {
            // Reads TaskData rows for the current round. When there are none, all three outputs
            // are null and the method returns false; otherwise the arrays hold one entry per row,
            // with title and URL trimmed.
            DataTable dt = GetTable("select ID,Title,Url from TaskData where TaskID=" + m_ID + " and SearchIndex="+m_SearchIndex);
            if (dt.Rows.Count > 0)
            {
                IDs = new int[dt.Rows.Count];
                Names = new string[dt.Rows.Count];
                Urls = new string[dt.Rows.Count];
                for (int i = 0; i < IDs.Length; i++)
                {
                    IDs[i] =Convert.ToInt32(dt.Rows[i][0]);
                    Names[i] = dt.Rows[i][1].ToString().Trim();
                    Urls[i] = dt.Rows[i][2].ToString().Trim();
                }
                return true;
            }
            else
            {
                IDs = null;
                Names = null;
                Urls = null;
                return false;
            }
        }
        public override void Delete()
        {
            // The task's TaskData rows are removed after the base delete.
            base.Delete();
            DeleteTaskData()  ;
        }

        protected DataTable GetRedundanceRecord()
        {
            return DBO.ExecuteSqlToDataTable("select ID,KeywordScore,RedundanceKeys from TaskData where TaskID=" + m_ID + " And KeywordScore>0");
        }

        protected void UpdateSearchInfo()
        {
            // The round advances when it is 0 or when the current round already has data, so a
            // round that found nothing is reused. Past round 8, TaskData rows with LastSearchIndex
            // more than eight rounds back are deleted; going from 9 to 10 removes rows with
            // LastSearchIndex below 2.
            if (m_SearchIndex == 0 || Convert.ToInt32 (DBO.ExecuteSqlScalar ("select count(*) from " + ParentResource.DataTableName + " where TaskID=" + m_ID + " and SearchIndex=" + m_SearchIndex ))>0)
            {
                m_SearchIndex++;
                if (m_SearchIndex > 8)
                    DBO.ExecuteSqlScalar("delete from TaskData where TaskID=" + m_ID + " and LastSearchIndex<" + (m_SearchIndex - 8));
            }
            // The execution time is stored on every call, whether or not the round advanced,
            // together with the search index.
            m_LastExecuteTime = DateTime.Now;
            UpdateInfo(new string[] { "LastExecuteTime", "SearchIndex" }, new object[] { m_LastExecuteTime, m_SearchIndex });
        }

        protected void DeleteTaskData()
        {
            DBO.ExecuteSql("delete from TaskData where TaskID=" + m_ID);
        }
    }
}
