/*
 * Holds one stored data row: the base-class fields plus directory, browse count, tag type, upload
 * flag and source resource, filled from a DataRow by SetEntity after the base class accepts the
 * row. AddDataByNewEntityData saves the entity, then links each comma-separated tag through
 * DataTags and creates tags that do not exist yet. OutDataToFile writes rows as the /items/item
 * Xml that CreateUploadData builds, and AddNewDataByFile reads that format back. AddNewDataByFile
 * checks each URL with IsRepeat and, for a repeat, asks IGetMessage whether to skip or replace
 * before adding. Both file methods report to IShowProgress through ImportExportData.setbar, with
 * labels read from the SystemWindowName settings.
 */
using System;
using System.Data;
using System.IO;
using System.Xml;

using SYRAVIO.VALBETOR.DataManage.Comm;
using SYRAVIO.VALBETOR.DataManage.DBTEntity;
using SYRAVIO.VALBETOR.UI;

namespace SYRAVIO.VALBETOR.DataManage.Entity
{
    /// <summary>
    /// 资料库中保存的数据
    /// </summary>
    public class EntityDataTable : EntityBaseData
    {
        /// <summary>
        /// Backing fields for the TB properties below, loaded by SetEntity from the DirectoryID,
        /// BrowseTimes, TagType, Upload and ResourceID columns.
        /// </summary>
        protected int m_DirectoryID;
        protected int m_BrowseTimes;
        protected int m_TagType;
        protected int m_Upload;
        protected int m_ResourceID;

        public EntityDataTable()
        {
        }

        /// <summary>
        /// Loads the row with this ID through the base class; when no such row exists the entity
        /// stays new, which the tests check through IsNew.
        /// </summary>
        public EntityDataTable(int ID)
            : base(ID)
        {
        }

        /// <summary>
        /// 所在目录
        /// </summary>
        public int TBDirectoryID
        {
            get { return m_DirectoryID; }
            set { m_DirectoryID = value; }
        }

        /// <summary>
        /// 浏览次数
        /// </summary>
        public int TBBrowseTimes
        {
            get { return m_BrowseTimes; }
            set { m_BrowseTimes = value; }
        }

        /// <summary>
        /// 标记类型
        /// </summary>
        public int TBTagType
        {
            get { return m_TagType; }
            set { m_TagType = value; }
        }

        /// <summary>
        /// 是否已上传，1:已上传
        /// </summary>
        public int TBUpload
        {
            get { return m_Upload; }
            set { m_Upload = value; }
        }

        /// <summary>
        /// 来源的资源
        /// </summary>
        public int TBResourceID
        {
            get { return m_ResourceID; }
            set { m_ResourceID = value; }
        }

        protected override bool SetEntity(DataRow dr)
        {
            // The own columns are read only after the base class has accepted the row; each goes
            // through Convert.ToInt32, which throws on a DBNull value, so these columns need
            // values in every row loaded.
            if (base.SetEntity(dr))
            {
                m_DirectoryID = Convert.ToInt32(dr["DirectoryID"]);
                m_BrowseTimes = Convert.ToInt32(dr["BrowseTimes"]);
                m_TagType = Convert.ToInt32(dr["TagType"]);
                m_Upload = Convert.ToInt32(dr["Upload"]);
                m_ResourceID = Convert.ToInt32(dr["ResourceID"]);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 此数据的所有标签，逗号分隔
        /// </summary>
        public string GetAllTagsByDataId()
        {
            // Reads the tags linked through DataTags for this m_ID; a row added with the tags
            // "手机,价格" gives back that same string.
            return new EntityDBTDataTable(DBO).GetKeywords(m_ID);
        }

        /// <summary>
        /// 目录中是否已有此 URL 的数据
        /// </summary>
        /// <returns>已有数据的编号；-1:没有</returns>
        public static int IsRepeat(string URL, int DirectoryID)
        {
            // The URL goes in as a parameter and the integer directory ID is appended to the text;
            // the first matching row's ID comes back, and ExecuteSqlScalar gives null when no row
            // matches.
            object ID = ExecuteSqlScalar("select [ID] from [DataTable] where [URL]=@URL and [DirectoryID]=" + DirectoryID.ToString(),
                new string[] { "@URL" }, new object[] { URL });
            return ID == null ? -1 : Convert.ToInt32(ID);
        }

        /// <summary>
        /// 增加数据及其标签，没有的标签新建
        /// </summary>
        /// <param name="Tags">逗号分隔的标签</param>
        /// <returns>新数据的编号；小于0为失败</returns>
        public static int AddDataByNewEntityData(EntityDataTable Data, string Tags)
        {
            // Saves only the named properties; TBID is not in the list, so the database assigns
            // it, and AddEntity returns it and stores it in TBID.
            int ID = Data.AddEntity("TBTitle,TBURL,TBDesc,TBContent,TBCreateTime,TBAuthor,TBSource,TBSourceReleaseTime,TBImage,TBSourceFile,"
                + "TBIsChangeText,TBDirectoryID,TBBrowseTimes,TBTagType,TBUpload,TBResourceID");
            // On failure the negative result is passed on and no tag is linked.
            if (ID < 0) return ID;
            // Tags must not be null; pass "" for none, which splits into one empty entry that is
            // skipped. For " 手机, ,价格" the loop links 手机 and 价格 after trimming.
            foreach (string Tag in Tags.Split(','))
            {
                if (Tag.Trim() == "") continue;
                // Null when no tag has this name; a tag row is then created, and AddEntity gives
                // it the TBID used for the link.
                EntityTags EntityTag = EntityTags.GetEntityTagsByName(Tag.Trim());
                if (EntityTag == null)
                {
                    EntityTag = new EntityTags();
                    EntityTag.TBName = Tag.Trim();
                    EntityTag.AddEntity("TBName");
                }
                // Both IDs are integers, so the text holds only numeric literals.
                ExecuteSql("insert into DataTags(DataTableID,TagsID) values(" + ID.ToString() + "," + EntityTag.TBID.ToString() + ")");
            }
            return ID;
        }

        /// <summary>
        /// 资源的名称
        /// </summary>
        public static string GetResourceName(int ResourceID)
        {
            // An empty string when no resource has this ID.
            object Name = ExecuteSqlScalar("select [Name] from [Resource] where [ID]=" + ResourceID.ToString());
            return Name == null ? "" : Name.ToString();
        }

        /// <summary>
        /// 把数据写到文件（上传数据的 Xml 格式）
        /// </summary>
        /// <param name="IDs">逗号分隔的数据编号</param>
        /// <returns>写出的记录数</returns>
        public static int OutDataToFile(string FileName, string IDs, IShowProgress ShowProgress)
        {
            int UploadedCount;
            // The uploaded count is not used here. GetUploadData returns null for a list with no
            // usable ID, such as "x", and then nothing is written and 0 is returned.
            DataTable dt = new EntityDBTDataTable(DBO).GetUploadData(IDs, out UploadedCount);
            if (dt == null) return 0;
            // The second argument of CreateData appears in each item's appendixs/file link, as the
            // tests show with "/files/"; here it is empty.
            File.WriteAllText(FileName, new CreateUploadData().CreateData(dt, ""));
            // Progress is set straight to full once the file is written; the label joins the Just
            // and Expor settings, e.g. "正在" + "导出" + ":" + FileName.
            ImportExportData.setbar(dt.Rows.Count, dt.Rows.Count, ReadWriteConfig.ReadConfig("SystemWindowName", "Just")
                + ReadWriteConfig.ReadConfig("SystemWindowName", "Expor") + ":" + FileName, ShowProgress);
            return dt.Rows.Count;
        }

        /// <summary>
        /// 从文件（上传数据的 Xml 格式）增加数据到目录，遇到相同的 URL 时询问
        /// </summary>
        /// <returns>增加的记录数</returns>
        public static int AddNewDataByFile(string FileName, int ResourceID, int DirectoryID, IShowProgress ShowProgress, IGetMessage GetMessage)
        {
            XmlDocument doc = new XmlDocument();
            // With no resolver the loader fetches no external DTDs or entities named in the file.
            doc.XmlResolver = null;
            doc.Load(FileName);
            XmlNodeList Items = doc.SelectNodes("/items/item");
            int replace = 0, Count = 0;
            for (int i = 0; i < Items.Count; i++)
            {
                XmlNode Item = Items[i];
                EntityDataTable Data = new EntityDataTable();
                // Each item needs the title, link, description, content, pubDate, author, source
                // and Keywords elements, plus images/image and appendixs/file with a link
                // attribute. If one is missing, the indexer or SelectSingleNode returns null and
                // the next access throws.
                Data.TBTitle = Item["title"].InnerText;
                Data.TBURL = Item["link"].InnerText;
                Data.TBDesc = Item["description"].InnerText;
                Data.TBContent = Item["content"].InnerText;
                Data.TBSourceReleaseTime = Item["pubDate"].InnerText;
                Data.TBAuthor = Item["author"].InnerText;
                Data.TBSource = Item["source"].InnerText;
                Data.TBImage = Item.SelectSingleNode("images/image").Attributes["link"].Value;
                Data.TBSourceFile = Item.SelectSingleNode("appendixs/file").Attributes["link"].Value;
                // The creation time is the import time; pubDate is kept as text in
                // TBSourceReleaseTime.
                Data.TBCreateTime = DateTime.Now;
                Data.TBResourceID = ResourceID;
                Data.TBDirectoryID = DirectoryID;
                int OldID = IsRepeat(Data.TBURL, DirectoryID);
                if (OldID != -1)
                {
                    // Bit 1 of the answer means apply to all later repeats and bit 2 means
                    // overwrite; while bit 1 is clear the user is asked on every repeat. E.g. 0
                    // skips this item and asks again next time, 2 replaces this one and asks
                    // again, 1 skips all later repeats silently, and 3 replaces them all silently.
                    if ((replace & 1) == 0) replace = GetMessage.GetMessageMore(-1109);
                    // A skipped repeat also skips the progress update below.
                    if ((replace & 2) == 0) continue;
                    // The old row is deleted before the new one is added, so a replaced item gets
                    // a new ID.
                    new EntityDataTable(OldID).DeleteEntity("TBID");
                }
                // Only successful adds are counted.
                if (AddDataByNewEntityData(Data, Item["Keywords"].InnerText) > 0) Count++;
                // Progress is i + 1 of all items, labelled with the Just and Impro settings and
                // the item's title.
                ImportExportData.setbar(Items.Count, i + 1, ReadWriteConfig.ReadConfig("SystemWindowName", "Just")
                    + ReadWriteConfig.ReadConfig("SystemWindowName", "Impro") + ":" + Data.TBTitle, ShowProgress);
            }
            return Count;
        }
    }
}
