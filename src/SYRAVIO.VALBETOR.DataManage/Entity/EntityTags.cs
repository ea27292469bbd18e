/*
 * Represents a tag with an ID and name from EntityBaseIDName, plus an initial and an in-memory
 * count of linked data rows. Static helpers look tags up by name, check for duplicate names and
 * list the data rows linked to a tag through datatags. Others list the tags that have at least one
 * link, either overall or within one directory, with that count stored in Sum.
 */
using System;
using System.Data;
using System.Collections.Generic;
namespace SYRAVIO.VALBETOR.DataManage.Entity
{
    /// <summary>
    /// EntityTags
    /// </summary>
    public class EntityTags : SYRAVIO.GeneralBase.EntityBaseIDName
    {
        private string m_Initial;
        /// <summary>
        /// Not loaded by SetEntity; only GetEntityTagsByDirID fills it from the query's sum column.
        /// Other tags report 0 unless a caller sets it.
        /// </summary>
        private int sum = 0;//tag中数据个数，主要用在标签聚合中
        /// <summary>
        /// 默认构造函数
        /// </summary>
        public EntityTags()
        {
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="tagid"></param>
        public EntityTags(int tagid)
            : base(tagid)
        {
        }

        /// <summary>
        /// 该TAG中聚合的数据个数
        /// </summary>
        public int Sum
        {
            get { return sum; }
            set { sum = value; }
        }

        /// <summary>
        /// Initial
        /// </summary>
        public string TBInitial
        {
            get { return m_Initial; }
            set { m_Initial = value; }
        }

        /// <summary>
        /// 按Name取得实体类。如果没有找到，则返回null
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static EntityTags GetEntityTagsByName(string name)
        {
            int Count = 0;
            EntityTags tags = new EntityTags();
            // Searches for rows whose TBName equals name; Count receives the number of matches.
            DataTable dt = tags.GetAllEntityByValues(new object[] { name }, new string[] { "TBName" }, "", new string[] { "" }, new string[] { "" }, 0, 0, out Count);
            // With several matches the first row is used. With none, the method returns null
            // rather than an empty tag.
            if (Count > 0)
                tags.SetEntity(dt.Rows[0]);
            else
                tags = null;
            return tags;            
        }

        /// <summary>
        /// 取得某个标签的所有数据
        /// </summary>
        /// <param name="tagsid">标签ID</param>
        /// <returns></returns>
        public static DataTable GetAllDataByTag(int tagsid)
        {
            string Sql = "select datatable.* from datatable,datatags where datatags.tagsid=@tagsid and datatags.datatableid=datatable.id order by datatable.createtime desc";
            // The tag ID is passed as the @tagsid parameter. The join through datatags returns the
            // linked datatable rows, newest createtime first.
            return GeneralBase.EntityBaseID.GetTable(Sql, new string[] { "@tagsid" }, new object[] { tagsid });
        }


        /// <summary>
        /// 判断是否有重复的Tag
        /// </summary>
        /// <param name="tagname">tag名称</param>
        /// <returns></returns>
        public static bool IsRepeat(string tagname)
        {
            int Count = 0;
            EntityTags tags = new EntityTags();
            // The returned table is discarded; only the match count decides the result.
            tags.GetAllEntityByValues(new object[] { tagname }, new string[] { "TBName" }, "TBID", new string[] { "" }, new string[] { "" }, 0, 0, out Count);
            if (Count > 0)
            {
                return true;
            }
            return false;
        }


        protected override bool SetEntity(DataRow dr)
        {
            // Initial is read only after the base class accepts the row. Otherwise nothing changes
            // and false is returned.
            if (base.SetEntity(dr))
            {
                m_Initial = dr["Initial"].ToString();                
                return true;
            }
            return false;
        }

        /// <summary>
        /// 根据目录ID，获取该栏目中有关的Tags及这些Tags有几篇关联文章
        /// </summary>
        /// <param name="dirid"></param>
        /// <returns></returns>
        public static EntityTags[] GetEntityTagsByDirID(int dirid)
        {
            //排除掉没有关联任何数据的tags

            //防止跨目录频道多新闻
            //根据二级目录获取该目录中与Tags关联的数据条数
            DataTable dt = GetTable("select * from (select temp.*,( select count(*) from datatags where tagsID=temp.ID and datatableID in (select ID from datatable where directoryID=" + dirid + ")) as [sum] from tags as temp) where [sum]>0 order by [sum] desc", null, null);
            // Rows arrive sorted by their link count within the directory, highest first, and the
            // array keeps that order.
            List<EntityTags> result = new List<EntityTags>();
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                // One tag is added per row, so result[i] is the one just created for row i. m_ID
                // is assigned directly through the protected base field.
                result.Add(new EntityTags());
                result[i].m_ID = Convert.ToInt32(dt.Rows[i]["ID"]);
                result[i].TBName = dt.Rows[i]["Name"].ToString();
                result[i].TBInitial = dt.Rows[i]["Initial"].ToString();
                result[i].Sum = Convert.ToInt32(dt.Rows[i]["sum"]);                
            }
            return result.ToArray();
        }

        /// <summary>
        /// 获取关联有至少一篇文章的Tags
        /// </summary>
        /// <returns></returns>
        public static DataTable GetAllTags()
        {
            // Counts links across all directories rather than one, and sorts by ID, highest first.
            const string Sql = "select * from (select temp.*,( select count(*) from datatags where tagsID=temp.ID ) as [sum] from tags as temp) where [sum]>0 order by ID desc";
            return GetTable(Sql, null, null);
        }
    }
}
