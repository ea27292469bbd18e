/*
 * Holds one scraped job posting as an entity and provides static helpers that load batches of
 * postings into the Job table and prepare data for mail. SetJobTable is the main path:
 * XmlToDataSet turns the caret-delimited payload into a DataSet, GetJobIDs fetches the JobIDs the
 * task already has, and only rows whose ID is not in that list are inserted. ToSafeIDList reduces
 * comma lists to integers before they reach the GetMailTable and UpdateJobStatus queries.
 * SetEntity fills an instance from a Job row when the base class accepts it.
 */
using System;
using System.Collections.Generic;
using System.Data ;
using System.Diagnostics;
using System.Xml;
using System.IO;
using SYRAVIO.GeneralBase;

namespace SYRAVIO.VALBETOR.DataManage.Entity
{
    public class EntityJob:EntityBaseIDName 
	{
        private int mTaskID;
        private string mEnterpriseName;
        private string mEnterpriseInfo;
        private string mType;
        private string mSalary;
        private string mScale;
        private string mAddress;
        private string mDegree;
        private string mLanguage;
        private string mOtherLanguage;
        private string mDescription;
        private string mPubDate;
        private string mTimeLimit;
        private string mPosition;
        private string mExperience;
        private string mAgeRequest;
        private string mAmount;
        private int mStatus;
        private int mEnterpriseID;
        private int mSearchIndex;
        private int mLastSearchIndex;
        private int mScore;



		public EntityJob()
		{
		}

		public EntityJob( int ID ) : base(ID)
		{
		}

        /// <summary>
        /// 任务ID
        /// </summary>		
        public int TBTaskID 
        {
            get { return mTaskID; }
            set { mTaskID = value; }
        }
        /// <summary>
        /// 企业名称
        /// </summary>		
        public string TBEnterpriseName
        {
            get { return mEnterpriseName; }
            set { mEnterpriseName = value; }
        }
        /// <summary>
        /// 企业信息
        /// </summary>		
        public string TBEnterpriseInfo 
        {
            get { return mEnterpriseInfo; }
            set { mEnterpriseInfo = value; }
        }
        /// <summary>
        /// 职位类型(国标)
        /// </summary>		
        public string TBType
        {
            get { return mType; }
            set { mType = value; }
        }
        /// <summary>
        /// 职位薪资
        /// </summary>		
        public string TBSalary 
        {
            get { return mSalary; }
            set { mSalary = value; }
        }
        /// <summary>
        /// 企业规模
        /// </summary>
        public string TBScale
        {
            get { return mScale; }
            set { mScale = value; }
        }
        /// <summary>
        /// 职位地址
        /// </summary>		
        public string TBAddress
        {
            get { return mAddress; }
            set { mAddress = value; }
        }
        /// <summary>
        /// 职位学历要求
        /// </summary>		
        public string TBDegree 
        {
            get { return mDegree; }
            set { mDegree = value; }
        }
        /// <summary>
        /// 职位语言要求(zh-cn,en-u,else)
        /// </summary>		
        public string TBLanguage 
        {
            get { return mLanguage; }
            set { mLanguage = value; }
        }
        /// <summary>
        /// 其他语言语音
        /// </summary>		
        public string TBOtherLanguage 
        {
            get { return mOtherLanguage; }
            set { mOtherLanguage = value; }
        }
        /// <summary>
        /// 职位描述
        /// </summary>		
        public string TBDescription 
        {
            get { return mDescription; }
            set { mDescription = value; }
        }
        /// <summary>
        /// 发布日期
        /// </summary>		
        public string TBPubDate
        {
            get { return mPubDate; }
            set { mPubDate = value; }
        }
        /// <summary>
        /// 截止日期
        /// </summary>		
        public string TBTimeLimit
        {
            get { return mTimeLimit; }
            set { mTimeLimit = value; }
        }
        /// <summary>
        /// 职位名称
        /// </summary>		
        public string TBPosition
        {
            get { return mPosition; }
            set { mPosition = value; }
        }
        /// <summary>
        /// 职位工作经验
        /// </summary>		
        public string TBExperience 
        {
            get { return mExperience; }
            set { mExperience = value; }
        }
        /// <summary>
        /// 职位年龄要求
        /// </summary>		
        public string TBAgeRequest 
        {
            get { return mAgeRequest; }
            set { mAgeRequest = value; }
        }
        /// <summary>
        /// 职位招聘人数
        /// </summary>		
        public string TBAmount
        {
            get { return mAmount; }
            set { mAmount = value; }
        }
        /// <summary>
        /// 邮件状态 1未发送  2已发送
        /// </summary>		
        public int TBStatus
        {
            get { return mStatus; }
            set { mStatus = value; }
        }
        /// <summary>
        /// 企业ID
        /// </summary>		
        public int TBEnterpriseID 
        {
            get { return mEnterpriseID; }
            set { mEnterpriseID = value; }
        }
        /// <summary>
        /// 采集到第几期
        /// </summary>		
        public int TBSearchIndex 
        {
            get { return mSearchIndex; }
            set { mSearchIndex = value; }
        }
        /// <summary>
        /// 每次采集时的参数
        /// </summary>		
        public int TBLastSearchIndex 
        {
            get { return mLastSearchIndex; }
            set { mLastSearchIndex = value; }
        }
        /// <summary>
        /// 本条记录符合该任务描述程度的记录
        /// </summary>		
        public int TBScore 
        {
            get { return mScore; }
            set { mScore = value; }
        }

        //解析插入数据同时整理数据
        #region 使用活索引职业信息表相关函數
        //解析插入数据同时整理数据
        #region  职位相关函数

        public static void SetJobTable(string JobXml, int TaskID, int SearchIndex)
        {
            
            // Timestamps are traced before and after parsing and insertion to measure how long
            // each stage takes.
            Trace.WriteLine("ds开始时间：" + DateTime.Now.ToString() + "  " + DateTime.Now.Millisecond.ToString());

            DataSet ds =XmlToDataSet(JobXml);

            Trace.WriteLine("ds结束时间：" + DateTime.Now.ToString() + "  " + DateTime.Now.Millisecond.ToString());

            // IDs is a comma-separated list such as "5,9", or empty when the task has no jobs yet.
            // It is read once, before the loop.
            string IDs = GetJobIDs(TaskID); 
            Trace.WriteLine("开始时间：" + DateTime.Now.ToString() + "  " + DateTime.Now.Millisecond.ToString());
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                // Wrapping both the list and the ID in commas makes the match exact. For the list
                // "5,19" and ID 9, ",5,19," does not contain ",9,", so job 9 is inserted, while ID
                // 19 matches and is skipped.
                if (IDs.Trim() == "" || ("," + IDs + ",").IndexOf("," + ds.Tables[0].Rows[i]["ID"].ToString() + ",") == -1)
                {

                    string sqlStr = "INSERT INTO [Job]([TaskID],[JobID],[Name],[EnterpriseName],[EnterpriseID],[EnterpriseInfo],[Type],[Salary],[Scale],[Address],[Degree],[OtherLanguage],[Description],[PubDate],[TimeLimit],[Experience],[AgeRequest],[Amount],[Status]) ";
                    sqlStr += " Values (@TaskID,@JobID,@Name,@EnterpriseName,@EnterpriseID,@EnterpriseInfo,@Type,@Salary,@Scale,@Address,@Degree,@OtherLanguage,@Description,@PubDate,@TimeLimit,@Experience,@AgeRequest,@Amount,@Status)";
                    string[] savePropertyNames = new string[] { "@TaskID","@JobID","@Name", "@EnterpriseName","EnterpriseID", "@EnterpriseInfo","@Type","@Salary","@Scale", "@Address","@Degree","@OtherLanguage","@Description","@PubDate","@TimeLimit","@Experience","@AgeRequest","@Amount","@Status"};
                    // Values line up with the parameter names by position. JobID and Status are
                    // converted to int, so a non-numeric value in either column throws and stops
                    // the remaining rows.
                    object[] savePropertyValues = new object[] {   TaskID, Convert.ToInt32(ds.Tables[0].Rows[i]["ID"]),ds.Tables[0].Rows[i]["Name"].ToString(),ds.Tables[0].Rows[i]["EnterpriseName"].ToString(),
                    ds.Tables[0].Rows[i]["EnterpriseID"].ToString(),ds.Tables[0].Rows[i]["EnterpriseInfo"].ToString(),ds.Tables[0].Rows[i]["Type"].ToString(),ds.Tables[0].Rows[i]["Salary"].ToString(),ds.Tables[0].Rows[i]["Scale"].ToString(),ds.Tables[0].Rows[i]["Address"].ToString(),ds.Tables[0].Rows[i]["Degree"].ToString(),
                    ds.Tables[0].Rows[i]["OtherLanguage"].ToString(),ds.Tables[0].Rows[i]["Description"].ToString(),ds.Tables[0].Rows[i]["PubDate"].ToString(),ds.Tables[0].Rows[i]["TimeLimit"].ToString(),ds.Tables[0].Rows[i]["Experience"].ToString(),ds.Tables[0].Rows[i]["AgeRequest"].ToString(),ds.Tables[0].Rows[i]["Amount"].ToString(),
                    Convert.ToInt32(ds.Tables[0].Rows[i]["Status"])};
                    // Each new row is written with its own insert statement.
                    ExecuteSql(sqlStr, savePropertyNames, savePropertyValues);
                }    
            }
            Trace.WriteLine("结束时间：" + DateTime.Now.ToString() + "  " + DateTime.Now.Millisecond.ToString());
        }
 
        private static DataTable GetMailTable(string ids, string taskid)
        {
            // Both arguments are filtered through ToSafeIDList, so only integer tokens reach the
            // query.
            return DBO.ExecuteSqlToDataTable("SELECT JobID, Name, EnterpriseName,TaskID from Job  WHERE JobID in("+ToSafeIDList(ids)+") and taskid="+ToSafeIDList(taskid));
        }

        public static void UpdateJobStatus(string jobid, string taskid)
        {
            // Sets Status to 2 for the listed job IDs within one task, using the same integer
            // filtering as GetMailTable.
            string sqlstr = "update job set status = 2 where jobid in (" + ToSafeIDList(jobid) + ") and taskid= " + ToSafeIDList(taskid.ToString());
            EntityBase.DBO.ExecuteSql(sqlstr);
        }

        private static string ToSafeIDList(string ids)
        {
            // Splits on commas, trims each token and keeps only those that parse as int, joined
            // again with commas: " 3, x,07" becomes "3,7". Null, or a list with no numbers, gives
            // an empty string.
            if (ids == null)
                return "";
            List<string> list = new List<string>();
            foreach (string s in ids.Split(','))
            {
                int id;
                if (int.TryParse(s.Trim(), out id))
                    list.Add(id.ToString());
            }
            return string.Join(",", list.ToArray());
        }

        /// <summary>
        /// 生成job插入库时查询所需的xml
        /// </summary>
        /// <returns></returns>
        public static string GetMaliXmlTable(string xml, string ids, string sn)
        {
            // Reads Task rows filtered by a fixed ResourceID. The first row returned is not added;
            // every other row becomes a mail element whose id is the task ID and whose address is
            // the task name.
            DataTable dt = EntityBase.DBO.ExecuteSqlToDataTable("SELECT ID,NAME FROM Task WHERE ResourceID=54");
            XmlDocument xmlD = new XmlDocument();
            xmlD.XmlResolver = null;
            // The xml must parse and have at least two top-level nodes, because new elements are
            // appended to ChildNodes[1]. In a document that starts with an XML declaration, that
            // node is the root element.
            xmlD.LoadXml(xml);
            bool bl = true;
            foreach (DataRow dr in dt.Rows)
            {
                if (bl) { bl = false; continue; }
                // Elements are created through xmlD so they can be appended to that same document.
                XmlNode xnmail = xmlD.CreateElement("mail");

                XmlAttribute idAttribute = xmlD.CreateAttribute("id");
                idAttribute.Value = dr["ID"].ToString();
                xnmail.Attributes.Append(idAttribute);

                XmlAttribute addressAttribute = xmlD.CreateAttribute("address");
                addressAttribute.Value = dr["NAME"].ToString();
                xnmail.Attributes.Append(addressAttribute);

                xmlD.ChildNodes[1].AppendChild(xnmail);
            }

            #region  sn序列码
            {
                XmlNode xn = xmlD.CreateElement("sn");
                XmlAttribute field1 = xmlD.CreateAttribute("number");
                // The first three characters of sn are kept as given and the rest are lower-cased,
                // so "ABCDEF" gives "ABCdef". An sn shorter than three characters throws
                // ArgumentOutOfRangeException.
                field1.Value = sn.Substring(0, 3) + sn.Substring(3).ToLower(); 
                xn.Attributes.Append(field1);
                xmlD.ChildNodes[1].AppendChild(xn);
            }
            #endregion

            return xmlD.OuterXml;
        }

        /// <summary>
        /// Removes, rather than decodes, the five predefined XML entity strings, so "a&amp;amp;b"
        /// becomes "ab". It then strips control characters 0–31 except tab (9), line feed (10) and
        /// carriage return (13). Null returns an empty string.
        /// </summary>
        private static string ChangeToXmlString(string str)
        {
            if (str == null)
                return "";
            else
            {
                str = str.Replace("&amp;", "").Replace("&lt;", "").Replace("&gt;", "").Replace("&apos;", "").Replace("&quot;", "");
                for (int i = 0; i < 32; i++)
                {
                    if (i != 9 && i != 10 && i != 13)
                        str = str.Replace(Convert.ToChar(i).ToString(), "");
                }
                return str;
            }
        }

        private static string GetJobIDs(int TaskID)
        {
            // Appends every JobID for the task followed by a comma, then removes the final comma.
            // Rows 5 and 9 give "5," then "5,9,", and finally "5,9".
            string sqlstr =  "SELECT [JobID] FROM [Job] WHERE [TaskID]=" + TaskID ;  
            string Ids = "";
            DataTable dt = EntityBase.DBO.ExecuteSqlToDataTable(sqlstr);
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                Ids = Ids + dt.Rows[i]["JobID"] + ",";
            }
            if (Ids != "")
            {               
                if (Ids.Split(',').Length!=0)
                    Ids = Ids.Remove(Ids.LastIndexOf(","), 1);
                
            }
            return Ids;
        }

        private static DataSet XmlToDataSet(string JobXml)
        {
            // Only input with exactly one '^' is parsed, and only the text after the caret is read
            // as XML; the text before it is not used. For any other input the returned DataSet has
            // no tables.
            string[] ss = JobXml.Split('^');
            DataSet ds = new DataSet();
            if (ss.Length == 2)
            {
                TextReader tr = new StringReader(ss[1]);
                ds.ReadXml(tr);}
            return ds;
        }

        #endregion

        #endregion

        protected override bool SetEntity(DataRow dr)
        {
            // Returns false without touching any field when the base class rejects the row. Status
            // must hold an integer string, otherwise int.Parse throws. The other columns are
            // copied as text, with DBNull becoming an empty string.
            if (base.SetEntity (dr ))
            {
                mEnterpriseInfo = dr["EnterpriseInfo"].ToString();
                mType = dr["Type"].ToString();
                mSalary = dr["Salary"].ToString();
                mDegree = dr["Degree"].ToString();
                mOtherLanguage = dr["OtherLanguage"].ToString();
                mDescription = dr["Description"].ToString();
                mPubDate = dr["PubDate"].ToString();
                mTimeLimit = dr["TimeLimit"].ToString();
                mPosition = dr["Position"].ToString();
                mExperience = dr["Experience"].ToString();
                mAgeRequest =dr["AgeRequest"].ToString();
                mAmount = dr["Amount"].ToString();
                mStatus = int.Parse(dr["Status"].ToString());
                return true;
            }
            else
                return false ;
        }
    }
}
