/*
 * Stores directory records (name, description, parent and tag type) and offers static helpers over
 * the directory tree. These build an HTML option list for choosing a directory, look up children
 * and items, merge one directory's items into another, and export a subtree as XML. The option
 * list and the export both walk the tree recursively through ParentID: the first over a table
 * loaded once, the second by querying each directory. Merging compares items by URL and asks the
 * caller through IGetMessage what to do with duplicates. Export attribute names come from the
 * WriteResourceBag configuration section.
 */
using System;
using SYRAVIO.GeneralBase;
using SYRAVIO.VALBETOR.DataManage.Comm;
using System.Data;

namespace SYRAVIO.VALBETOR.DataManage.Entity
{
	/// <summary>
	/// 目录实体类
	/// </summary>
	public class EntityDirectory : SYRAVIO.GeneralBase.EntityBaseIDParent
	{
		#region 属性

		private int m_TagType;
		/// <summary>
		/// 表示资源包的大分类, 1:普通资源包,0:为图片包
		/// </summary>
		public int TBTagType {get{return m_TagType;} set{m_TagType=value;}}

		/// <summary>
		/// 表示目录描述
		/// </summary>
		protected string m_Desc;
		/// <summary>
		/// 表示目录描述
		/// </summary>
		public string TBDesc {get{return m_Desc;} set{m_Desc=value;}}
		public override string ToolTipText
		{
			get
			{
				return m_Desc;
			}
		}

		#endregion

		#region 构造函数

		/// <summary>
		/// 初始化一个新的<see cref="EntityDirectory"/>类的新实例。
		/// </summary>
		public EntityDirectory() : base()
		{}

		/// <summary>
		/// 初始化一个新的<see cref="EntityDirectory"/>类的新实例。
		/// </summary>
		/// <param name="ID">此目录实体的编号</param>
		public EntityDirectory(int ID) : base(ID)
		{}
		
		/// <summary>
		/// 使用表名初始化目录对象
		/// </summary>
		/// <param name="TableName">要初始化的表名</param>
		public EntityDirectory(string TableName) : base(TableName)
		{}

		#endregion
		
		#region 公有方法
		
		/// <summary>
		///  修改此实体类对应的信息
		/// </summary>
		public void Update()
		{
			// A new entity is inserted and takes the ID that CheckSaveInfo returns; otherwise its
			// row is updated. Column names and values must stay in the same order.
			if(this.IsNew)
			{
				this.m_ID = CheckSaveInfo(this.TableName,new string[]{"Name","Desc","ParentID","TagType"},
					new object[]{this.m_Name,this.m_Desc,this.m_ParentID,this.m_TagType});
			}
			else UpdateInfo(new string[]{"Name","Desc","ParentID","TagType"},
				new object[]{this.m_Name,this.m_Desc,this.m_ParentID,this.m_TagType});
		}
		
		#region 静态方法
		/// <summary>
		/// 修改指定数据源的Select UI
		/// </summary>
		/// <param name="id">数据源的名称</param>
		/// <param name="selectid">已选目录ID</param>
		/// <returns>返回select的以及目录</returns>
		public static string GetClassSelect(string id,string selectid)
		{
			//找所有节点
			string sql = "select id as ClassID,ParentID as ParentID,name as ClassName from directory";
			// All directories are read once, and the tree is built in memory starting from the
			// rows whose ParentID equals id.
			DataTable dt = EntityBaseID.GetTable(sql,null,null);
			string content = "";
			getClassStruct(id,ref content,dt,selectid,"&nbsp;&nbsp;|","");
			return content;
		}
		
		public static string GetDataIDByDirId(int dirid)
		{
			//找所有节点
			string sql = "select ID from DataTable where DirectoryID=@dirid";
			
			DataTable dt = EntityBaseID.GetTable(sql,new string[]{"@dirid"},new object[]{dirid});
			string str="";
			for(int i=0;i<dt.Rows.Count;i++)
			{
				str += dt.Rows[i]["ID"].ToString() + ",";
			}
			if(str != "")
				str = str.Remove(str.LastIndexOf(","),1);
			return str;
		}
		
		/// <summary>
		/// 返回指定dirid的子节点数
		/// </summary>
		public static int GetChildCount(int dirid)
		{
			return Convert.ToInt32(ExecuteSqlScalar("select count(*) from directory where ParentID=" + dirid.ToString(),null,null));
		}
		
		/// <summary>
		/// 检查目录名称是否重复
		/// </summary>
		/// <param name="name">要检查的目录名称</param>
		/// <param name="pid">要检查的目录的上一级目录编号</param>
		/// <returns>已经存在时返回其编号;0:没有存在</returns>
		public static int IsRepeat(string name,int pid)
		{
			string sql = "select ID from [directory] where [name]=@name and ParentID=@pid";
			DataTable dt = EntityBaseID.GetTable(sql,new string[]{"@name","@pid"},new object[]{name,pid});

			if(dt.Rows.Count == 0)
			{
				return 0;
			}

			return Convert.ToInt32(dt.Rows[0]["ID"].ToString());
		}

		/// <summary>
		/// 合并目录
		/// </summary>
		/// <param name="olddirid">原目录编号</param>
		/// <param name="newdirid">目标目录编号</param>
		/// <param name="GetMessage">询问遇到相同数据时的处理选项</param>
		/// <returns>成功返回大于0</returns>
		public static int UniteDir(int olddirid,int newdirid,SYRAVIO.VALBETOR.UI.IGetMessage GetMessage)
		{
			//把老目录下的数据取出来 循环：
			//   把数据填到新目录中，如果遇到相同的数据时，处理
			
			string oldstr = GetDataIDByDirId(olddirid);
			// An empty source directory counts as success, and nothing is asked.
			if(oldstr == "")
				return 1205;//空目录，认为操作成功

			string[] str = oldstr.Split(new char[]{','});
			
			int sameoption=0;
			// For each source item the target's IDs are read again, because earlier moves and
			// deletions change them.
			for(int i=0;i<str.Length;i++)
			{
				//在新目录中检查是否有相同的资料
				string newstr = GetDataIDByDirId(newdirid);
				string[] newstrarray = newstr.Split(new char[]{','});

				bool ishas=false;

				SYRAVIO.VALBETOR.DataManage.Entity.EntityDataTable olddataentity
					=new SYRAVIO.VALBETOR.DataManage.Entity.EntityDataTable(Convert.ToInt32(str[i]));
				for(int j=0;j<newstrarray.Length;j++)
				{
					// An empty target splits into one empty string, which ends the search with no
					// match.
					if(newstrarray[j] == "")
					{
						break;
					}
					SYRAVIO.VALBETOR.DataManage.Entity.EntityDataTable newdataentity
						=new SYRAVIO.VALBETOR.DataManage.Entity.EntityDataTable(Convert.ToInt32(newstrarray[j]));
					
					// Items count as the same when their URLs are equal.
					if(olddataentity.TBURL == newdataentity.TBURL)
					{
						ishas=true;
						// When bit 1 of the answer is set, the answer is kept for later
						// duplicates, so the caller is asked only once; bit 2 means overwrite,
						// which deletes the target's item.
						if((sameoption & 1) == 0)
							sameoption=GetMessage.GetMessageMore(-1109);
						
						if((sameoption & 2) != 0)//覆盖
						{
							newdataentity.DeleteEntity("TBID");
						}
					
						break;
					}
				}

				// The source item moves when it has no duplicate or when overwrite is chosen;
				// otherwise it stays in the old directory.
				if( ((sameoption & 2) != 0) || (!ishas))
				{
					olddataentity.TBDirectoryID=newdirid;
					if(olddataentity.ModifyEntity("TBID","TBDirectoryID")<0)
					{
						// Stops at the first failed move; items moved before it stay in the new
						// directory.
						return -1205;
					}
				}
			}

			
			return 1205;
		}

		/// <summary>
		/// 导出资源包
		/// </summary>
		/// <param name="dirid">要导出的目录编号</param>
		/// <param name="filename">要导出的文件路径地址</param>
		/// <returns>总是返回true</returns>
		public static bool ExportResourceBag(int dirid,string filename)
		{
			using System.IO.StreamWriter sw=new System.IO.StreamWriter(filename,false,System.Text.Encoding.GetEncoding("GB2312"));

			sw.WriteLine("<?xml version=\"1.0\" encoding=\"GB2312\" ?>");
			sw.WriteLine("<copyright>");
			sw.WriteLine("<pubDate>"+DateTime.Now+"</pubDate>");
			sw.WriteLine("<docs>"+ReadWriteConfig.ReadConfig("WriteResourceBag","Copyright")+"</docs>");
			sw.WriteLine("<title>"+ReadWriteConfig.ReadConfig("WriteResourceBag","CopyrightTitle")+"</title>");
			sw.WriteLine("<link>"+ReadWriteConfig.ReadConfig("WriteResourceBag","CopyrightUrl")+"</link>");
			sw.WriteLine("<language>zh-cn</language>");

			//如果是0的话
			if(dirid == 0)
			{
				//取顶级目录
				int count=0;
				// Directory 0 exports the directories whose ParentID is 0, each as its own
				// top-level dir element.
				DataTable dt=new EntityDirectory().GetAllEntityByValues(new object[]{dirid},new string[]{"TBParentID"},"TBID",new string[]{""},new string[]{""},0,0,out count);
				for(int i=0;i<count;i++)
				{
					GetDirBag(Convert.ToInt32(dt.Rows[i]["ID"]),sw);
				}

			}
			else
			{
				//如果不是0的话，直接操作，写出一条数据后调用自己
				GetDirBag(dirid,sw);
			}


			sw.WriteLine("</copyright>");
			sw.Close();

			return true;
		}


		private static void getClassStruct(string id,ref string content,DataTable dt,string selectid,string str,string line)
		{
			// A non-empty prefix sets the marker to a dash, so each option reads prefix, dash,
			// then name.
			if(str != "")
			{
				line="—";
			}
			bool x=true;
			// addstr keeps this level's prefix for all siblings. str gains one more
			// '&nbsp;&nbsp;|' after the first matching child and is what deeper levels receive,
			// e.g. a top-level name is indented once and its child twice.
			string addstr = str;
			for(int i=0;i<dt.Rows.Count;i++)
			{
				if(dt.Rows[i]["ParentID"].ToString() == id.ToString())
				{
					// Only the option whose ClassID equals selectid is marked selected.
					if(dt.Rows[i]["ClassID"].ToString() == selectid.ToString())
					{
                        content +="<option selected value=" +dt.Rows[i]["ClassID"].ToString()+ ">" + addstr + line + dt.Rows[i]["ClassName"].ToString() + "</option>";
					}
					else
					{
						content+="<option value=" +dt.Rows[i]["ClassID"].ToString()+ ">"+ addstr + line + dt.Rows[i]["ClassName"].ToString() + "</option>";
					}
					if(x)
					{
						x=false;
						str+="&nbsp;&nbsp;|";
					}
                    // Children are emitted right after their parent, which gives a depth-first
                    // list.
                    getClassStruct(dt.Rows[i]["ClassID"].ToString(),ref content,dt,selectid,str,line);
				}
			}
		}
		
		#endregion
		
		#endregion
		
		#region 保护成员
		
		/// <summary>
		/// 依据DataRow设置目录
		/// </summary>
		/// <param name="dr">包含目录信息的DataRow</param>
		protected override bool SetEntity(DataRow dr)
		{
			if(base.SetEntity(dr))
			{
				// Desc and TagType are read only when the base class accepted the row.
				this.TBDesc=dr["Desc"].ToString();
				this.TBTagType=Convert.ToInt32(dr["TagType"].ToString());
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// 表示一个新的空的实体
		/// </summary>
		protected override EntityBaseID NewObject
		{
			get
			{
				// Keeps the table name, so new objects work on the same table.
				return new EntityDirectory(TableName);
			}
		}
		#endregion

		//获取所有子目录ID
		static public System.Collections.ArrayList GetChildDirID(int dirid)
		{
			System.Collections.ArrayList ids=new System.Collections.ArrayList();

			// Only direct children are returned, ordered by ID.
			foreach(DataRow dr in SYRAVIO.GeneralBase.EntityBase.DBO.ExecuteSqlToDataTable("select ID from directory where ParentID="+dirid+" Order by ID").Rows)
			{
				ids.Add(dr[0]);
			}

			return ids;
		}

		//添加该目录记下的所有记录到xml中
		static private void GetDirBag(int dirid,System.IO.StreamWriter sw)
		{
			EntityDirectory dire=new EntityDirectory(dirid);
			// Attribute names for the dir element come from configuration, and the values pass
			// through EntityBase.TransferrStr.
			sw.WriteLine("<dir "+ReadWriteConfig.ReadConfig("WriteResourceBag","DirName")+"='"+SYRAVIO.GeneralBase.EntityBase.TransferrStr(dire.TBName)+"' "+ReadWriteConfig.ReadConfig("WriteResourceBag","DirDesc")+"='"+SYRAVIO.GeneralBase.EntityBase.TransferrStr(dire.TBDesc)+"' "+ReadWriteConfig.ReadConfig("WriteResourceBag","DirTagType")+"='"+SYRAVIO.GeneralBase.EntityBase.TransferrStr(dire.TBTagType.ToString())+"' >");
			
			//找出该目录下的所有数据
			EntityDataTable data=new EntityDataTable();
			int count=0;
			DataTable dt=data.GetAllEntityByValues(new object[]{dire.TBID},new string[]{"TBDirectoryID"},"TBID",
				new string[]{"TBCreateTime"},new string[]{"1"},0,0,out count);
			for(int j=0;j<count;j++)
			{
				EntityDataTable edt=new EntityDataTable(Convert.ToInt32(dt.Rows[j]["ID"]));

				Type aType=edt.GetType();
				System.Reflection.PropertyInfo[] properties=aType.GetProperties();

				//逐个获取对象的属性名、属性类型信息
				string datastr="";
				datastr = datastr+"<data";
				for(int i=0;i<properties.Length;i++)
				{
					//data表的title等
					string varxml=properties[i].Name.Replace("TB","");
					string type = ReadWriteConfig.ReadConfig("WriteResourceBag",varxml);
					if(type!="")
					{
						datastr = datastr+" "+type+"='"+SYRAVIO.GeneralBase.EntityBase.TransferrStr(properties[i].GetValue(edt,null).ToString())+"'";
					}
				}

				//标签
				datastr = datastr+" "+ReadWriteConfig.ReadConfig("WriteResourceBag","Tags")+"='"+SYRAVIO.GeneralBase.EntityBase.TransferrStr(edt.GetAllTagsByDataId())+"'";

				datastr+=" />";

				sw.WriteLine(datastr);
			}

			//子目录
			int subcount=0;
			// Subdirectories are written inside this dir element before it is closed, so the XML
			// nests like the tree.
			DataTable dtt=dire.GetAllEntityByValues(new object[]{dire.TBID},new string[]{"TBParentID"},"TBID,TBName",
				new string[]{""},new string[]{""},0,0,out subcount);
			for(int i=0;i<subcount;i++)
			{
				//记录ID;name  调用自己
				GetDirBag(Convert.ToInt32(dtt.Rows[i]["ID"]),sw);
			}
			
			
			sw.WriteLine("</dir>");
		}
	}
}
