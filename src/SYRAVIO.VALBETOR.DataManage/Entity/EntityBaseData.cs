/*
 * Holds one article-style record on top of the ID handling of EntityBaseID: title, URL,
 * description, content, creation time, author, source, release time, image, source file and a
 * text-escaping flag. SetEntity copies a DataRow's columns into the protected fields once the base
 * class has accepted the row. The TB properties read and write those fields directly.
 */
using System;



namespace SYRAVIO.VALBETOR.DataManage.Entity
{
    /// <summary>
    /// 基础数据实体类
    /// </summary>
    public class EntityBaseData:SYRAVIO.GeneralBase.EntityBaseID
    {
        protected string m_Title;
        protected string m_URL;
        protected string m_Desc;
        protected string m_Content;
        protected DateTime m_CreateTime;
        protected string m_Author;
        protected string m_Source;
        protected string m_SourceReleaseTime;
        protected string m_Image;
        protected string m_SourceFile;
        /// <summary>
        /// Backs TBIsChangeText; the column it is read from is named IsChangeText.
        /// </summary>
        protected bool m_TBIsChangeText;

        /// <summary>
        /// 默认构造函数
        /// </summary>
        public EntityBaseData()
        {
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="ID"></param>
        public EntityBaseData(int ID)
            : base(ID)
        {
        }

        /// <summary>
        /// 设置实体类的值
        /// </summary>
        /// <param name="dr"></param>
        /// <returns></returns>
        protected override bool SetEntity(System.Data.DataRow dr)
        {
            // Columns are copied only when the base class accepts the row. Otherwise the fields
            // keep their previous values and false is returned.
            if (base.SetEntity(dr))
            {
                m_Title = dr["Title"].ToString();
                m_URL = dr["URL"].ToString();
                m_Desc = dr["Desc"].ToString();
                m_Content = dr["Content"].ToString();
                // The value goes through ToString first, so a DBNull becomes an empty string and
                // Convert.ToDateTime throws a FormatException.
                m_CreateTime = Convert.ToDateTime(dr["CreateTime"].ToString());
                m_Author = dr["Author"].ToString();
                m_Source = dr["Source"].ToString();
                // Kept as raw text with no parsing, so any format stored in the column is accepted
                // here.
                m_SourceReleaseTime = dr["SourceReleaseTime"].ToString();
                m_Image = dr["Image"].ToString();
                m_SourceFile = dr["SourceFile"].ToString();
                // Parsed from text, so only "True" or "False" in any letter case is accepted. An
                // empty or DBNull value throws a FormatException.
                m_TBIsChangeText = Convert.ToBoolean(dr["IsChangeText"].ToString());
                return true;
            }
            return false;
        }

        /// <summary>
        /// 标题
        /// </summary>
        public string TBTitle
        {
            get { return m_Title; }
            set { this.m_Title = value; }
        }

        /// <summary>
        /// URL
        /// </summary>
        public string TBURL
        {
            get { return m_URL; }
            set { this.m_URL = value; }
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
        /// 内容
        /// </summary>
        public string TBContent
        {
            get { return m_Content; }
            set { this.m_Content = value; }
        }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime TBCreateTime
        {
            // Holds a parsed DateTime, unlike TBSourceReleaseTime, which stays a string.
            get { return m_CreateTime; }
            set { this.m_CreateTime = value; }
        }

        /// <summary>
        /// 作者
        /// </summary>
        public string TBAuthor
        {
            get { return m_Author; }
            set { this.m_Author = value; }
        }

        /// <summary>
        /// 稿件来源
        /// </summary>
        public string TBSource
        {
            get { return m_Source; }
            set { this.m_Source = value; }
        }

        /// <summary>
        /// 稿件发布时间
        /// </summary>
        public string TBSourceReleaseTime
        {
            // Returns the column text exactly as SetEntity stored it; nothing checks that it is a
            // valid time.
            get { return m_SourceReleaseTime; }
            set { this.m_SourceReleaseTime = value; }
        }

        /// <summary>
        /// Image
        /// </summary>
        public string TBImage {
            get { return m_Image; }
            set { this.m_Image = value; }
        }

        /// <summary>
        /// SourceFile
        /// </summary>
        public string TBSourceFile {
            get { return m_SourceFile; }
            set { this.m_SourceFile = value; }
        }


        /// <summary>
        /// 是否修改内容的特殊符号，以格式化为Xml数据
        /// </summary>
        public bool TBIsChangeText
        {
            // Loaded from the IsChangeText column by SetEntity. The setter changes only this
            // object, not the row it came from.
            get { return m_TBIsChangeText; }
            set { this.m_TBIsChangeText = value; }
        }
    }
}
