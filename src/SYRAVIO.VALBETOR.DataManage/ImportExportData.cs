using System;
using System.Data;
using System.Text;
using System.Xml;
using System.IO;
using SYRAVIO.VALBETOR.UI;
using SYRAVIO.VALBETOR.DataManage.Entity;
using SYRAVIO.VALBETOR.DataManage.Comm;
using SYRAVIO.GeneralBase;

namespace SYRAVIO.VALBETOR.DataManage
{
	public class ImportExportData : IProgressWorking
	{
		/// <summary>
		/// Picks the branch in Work: 0 export, 1 import, 2 to 4 data-file transfers; any other
		/// value makes Work do nothing and return 0.
		/// </summary>
		private int m_WorkType=0;
		/// <summary>
		/// Converted with Convert.ToInt32 for kinds 0 to 3, so it must be numeric there; kind 4
		/// passes it through as text.
		/// </summary>
		private string m_OtherInfo="";
		/// <summary>
		/// Set by Cancel and read only by the top-level loop in ImportResourceBagToDir, so a cancel
		/// takes effect between top-level directories and export ignores it.
		/// </summary>
		private bool m_bCancel=false;
		/// <summary>
		/// ImportExportData construction
		/// </summary>
		/// <param name="WorkType">0-ExportResourceBag-doing 1-ImportResourceBag-doing</param>
		public ImportExportData(int WorkType,string OtherInfo)
		{
			m_WorkType=WorkType;
			m_OtherInfo=OtherInfo;
		}
		//IProgressWorking 实现接口
		public int Work(string Info,IShowProgress ShowProgress,IGetMessage GetMessage)
		{
			// Stays 0 for kinds 0 and 1; only the data-file kinds report a result.
			int retValue=0;
			switch(this.m_WorkType)
			{
				case 0://ExportResourceBag
					// Info is the target file name; a directory id of 0 exports every top-level
					// directory.
					ExportResourceBag(System.Convert.ToInt32(this.m_OtherInfo),Info,ShowProgress);
					break;
				case 1://ImportResourceBag
					ImportResourceBagToDir(System.Convert.ToInt32(this.m_OtherInfo),Info,ShowProgress,GetMessage);
					break;
				case 2://OutDataToFile by directory
					// The directory id is first turned into the ids of its data, then written out
					// the same way as kind 4.
					retValue=EntityDataTable.OutDataToFile(Info,EntityDirectory.GetDataIDByDirId(System.Convert.ToInt32(this.m_OtherInfo)),ShowProgress);
					break;
				case 3://AddNewDataByFile
					retValue=EntityDataTable.AddNewDataByFile(Info, 0, System.Convert.ToInt32(this.m_OtherInfo),ShowProgress,GetMessage);
					break;
				case 4://OutDataToFile
					retValue=EntityDataTable.OutDataToFile(Info,this.m_OtherInfo,ShowProgress);
					break;
			}
			return retValue;
		}

		public void Cancel()
		{
			this.m_bCancel=true;
		}

		public int WorkType
		{
			get{return this.m_WorkType;}
		}
		/// <summary>
		/// The file is overwritten, not appended; pubDate uses DateTime.Now formatted with the
		/// current culture.
		/// </summary>
		public static bool ExportResourceBag(int dirid,string filename,IShowProgress ShowProgress)
		{
			using StreamWriter sw=new StreamWriter(filename,false,System.Text.Encoding.GetEncoding("GB2312"));
			sw.WriteLine("<?xml version=\"1.0\" encoding=\"GB2312\" ?>");
			sw.WriteLine("<copyright>");
			//信号通道的信息-Start
			sw.WriteLine("<pubDate>"+System.DateTime.Now+"</pubDate>");
			sw.WriteLine("<docs>"+ReadWriteConfig.ReadConfig("WriteResourceBag","Copyright")+"</docs>");
			sw.WriteLine("<title>"+ReadWriteConfig.ReadConfig("WriteResourceBag","CopyrightTitle")+"</title>");
			sw.WriteLine("<link>"+ReadWriteConfig.ReadConfig("WriteResourceBag","CopyrightUrl")+"</link>");
			sw.WriteLine("<language>zh-cn</language>");
			//信号通道的信息-End
			if(dirid==0)
			{
				int Count=0;
				EntityDirectory EntityDirecotry=new EntityDirectory();
				DataTable DataTable=EntityDirecotry.GetAllEntityByValues(new object[]{dirid},new string[]{"TBParentID"},"TBID",new string[]{""},new string[]{""},0,0,out Count);
				for(int i=0;i<Count;i++){GetDirBag(System.Convert.ToInt32(DataTable.Rows[i]["ID"]),sw,ShowProgress);}
			}
			else
			{
				GetDirBag(dirid,sw,ShowProgress);
			}
			sw.WriteLine("</copyright>");
			sw.Close();
			return true;
		}
		/// <summary>
		/// Writes the opening dir tag, then the directory's own data, then recurses into
		/// subdirectories before closing, so the XML nesting mirrors the directory tree.
		/// </summary>
		private static void GetDirBag(int dirid,StreamWriter sw,IShowProgress ShowProgress)
		{
			EntityDirectory EntityDirecotry=new EntityDirectory(dirid);
			//写此目录信息
			sw.WriteLine("<dir "+ReadWriteConfig.ReadConfig("WriteResourceBag","DirName")+"='"+EntityBase.TransferrStr(EntityDirecotry.TBName)+"' "+ReadWriteConfig.ReadConfig("WriteResourceBag","DirDesc")+"='"+EntityBase.TransferrStr(EntityDirecotry.TBDesc)+"' "+ReadWriteConfig.ReadConfig("WriteResourceBag","DirTagType")+"='"+EntityBase.TransferrStr(EntityDirecotry.TBTagType.ToString())+"' >");
			int Count=0;
			EntityDataTable DirData=new EntityDataTable();
			DataTable DataTable=DirData.GetAllEntityByValues(new object[]{EntityDirecotry.TBID},new string[]{"TBDirectoryID"},"TBID",new string[]{"TBCreateTime"},new string[]{"1"},0,0,out Count);
			for(int i=0;i<Count;i++)
			{
				//把所有数据写到XML文件中
				EntityDataTable EntityData=new EntityDataTable(System.Convert.ToInt32(DataTable.Rows[i]["ID"]));
				// Every public property is tried: its name with each "TB" removed becomes a config
				// key, and an empty config value drops the property. For example, TBTitle looks up
				// key "Title"; if that key maps to "t", the output gains t='...'.
				System.Type t = EntityData.GetType();//使用缺省的Binding.
				System.Reflection.PropertyInfo[] pi=t.GetProperties();
				string Context="";
				Context+="<data";
				for(int j=0;j<pi.Length;j++)
				{
					string strN=pi[j].Name.Replace("TB","");
					string cfgv=ReadWriteConfig.ReadConfig("WriteResourceBag",strN);//cfgv为空时不加入
					if(cfgv!=""){Context+=" "+cfgv+"='"+EntityBase.TransferrStr(pi[j].GetValue(EntityData,null).ToString())+"'";}
				}
				// Tags are not a property and are added separately, under the configured Tags
				// name.
				Context+=" "+ReadWriteConfig.ReadConfig("WriteResourceBag","Tags")+"='"+EntityBase.TransferrStr(EntityData.GetAllTagsByDataId())+"'";
				Context+=" />";
				sw.WriteLine(Context);
			}
			//进行递归
			int SubCount=0;
			DataTable DirTable=EntityDirecotry.GetAllEntityByValues(new object[]{EntityDirecotry.TBID},new string[]{"TBParentID"},"TBID,TBName",new string[]{""},new string[]{""},0,0,out SubCount);
			for(int i=0;i<SubCount;i++)
			{
				// ProgressMax is reset to the sibling count on every call, so the bar shows the
				// position among the current level's subdirectories.
				setbar(SubCount,i+1,ReadWriteConfig.ReadConfig("SystemWindowName","Just")+ReadWriteConfig.ReadConfig("SystemWindowName","Expor")+":"+DirTable.Rows[i]["Name"].ToString(),ShowProgress);
				GetDirBag(System.Convert.ToInt32(DirTable.Rows[i]["ID"]),sw,ShowProgress);
			}
			sw.WriteLine("</dir>");
		}
		/// <summary>
		/// Neither the reader nor the document resolves external resources, because both
		/// XmlResolver values are null.
		/// </summary>
		private void ImportResourceBagToDir(int dirid,string filename,IShowProgress ShowProgress,IGetMessage GetMessage)
		{
			using XmlTextReader xmlReader=new XmlTextReader(filename);
			xmlReader.XmlResolver=null;
			xmlReader.Read();
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver=null;
			doc.Load(xmlReader);
			// The root is expected to be the second top-level node of the loaded document.
			XmlNode xn=doc.FirstChild;
			xn=xn.NextSibling;
			// These three flags are passed by ref through every recursive call, so one answer or
			// failure affects the rest of the import.
			bool importtag=true;
			int replace=0,dirreplace=0;
			string tmpname="";
			// Only dir children are imported; the header elements such as pubDate and title are
			// skipped.
			for(int i=0;(!m_bCancel)&&i<xn.ChildNodes.Count;i++){if(xn.ChildNodes[i].Name=="dir"){tmpname=xn.ChildNodes[i].Attributes[ReadWriteConfig.ReadConfig("WriteResourceBag","DirName")].Value;ReadeNodeData(xn.ChildNodes[i],dirid,ref importtag,ref replace,ref dirreplace,ShowProgress,GetMessage);}}
			xmlReader.Close();
		}
		/// <summary>
		/// Sets the maximum and then advances the bar on each call, so callers pass the total every
		/// time.
		/// </summary>
		public static void setbar(int count, int rate, string str,IShowProgress ShowProgress)
		{
			ShowProgress.ProgressMax=count;
			ShowProgress.AddProgress(str,rate);
		}

		/// <summary>
		/// Once improttag is false this call and every later one return at once, which ends the
		/// import.
		/// </summary>
		private void ReadeNodeData(XmlNode xn,int pid,ref bool improttag,ref int replace,ref int dirreplace,IShowProgress ShowProgress,IGetMessage GetMessage)
		{
			if(improttag==false){return;}
			//处理目录信息---Start
			string tmpname=xn.Attributes[ReadWriteConfig.ReadConfig("WriteResourceBag","DirName")].Value;
			// 0 means no directory with this name exists under pid; otherwise it is the existing
			// id.
			int newid=EntityDirectory.IsRepeat(tmpname,pid);
			if(newid==0)
			{
				EntityDirectory newEntityDirectory=new EntityDirectory();
				newEntityDirectory.TBName=tmpname;
				newEntityDirectory.TBDesc=xn.Attributes[ReadWriteConfig.ReadConfig("WriteResourceBag","DirDesc")].Value;
				newEntityDirectory.TBTagType=System.Convert.ToInt32(xn.Attributes[ReadWriteConfig.ReadConfig("WriteResourceBag","DirTagType")].Value);
				newEntityDirectory.TBParentID=pid;
				int iTB=newEntityDirectory.AddEntity("TBName,TBDesc,TBTagType,TBParentID");
				// A failed insert stores the user's yes/no answer; no ends the whole import.
				if(iTB<0){improttag=GetMessage.GetMessageYes(-1209);return;}//失败处理
				// The lookup is repeated to get the id the insert assigned.
				newid=EntityDirectory.IsRepeat(tmpname,pid);
			}
			else
			{
				// A duplicate directory is reused as the parent for its children whether or not it
				// is overwritten.
				bool twice=false;//twice==true不问了
				// Bit 1 set means the answer is remembered and the user is not asked again; bit 2
				// set means overwrite. For example, an answer of 3 silently overwrites every later
				// duplicate, 2 overwrites this one and asks again, and 0 keeps it and asks again.
				if((dirreplace&1)==0){dirreplace=GetMessage.GetMessageMore(-1210);}
				if((dirreplace&2)!=0||twice==true)
				{
					EntityDirectory newEntityDirectory=new EntityDirectory(newid);
					newEntityDirectory.TBName=tmpname;
					newEntityDirectory.TBDesc=xn.Attributes[ReadWriteConfig.ReadConfig("WriteResourceBag","DirDesc")].Value;
					newEntityDirectory.TBTagType=System.Convert.ToInt32(xn.Attributes[ReadWriteConfig.ReadConfig("WriteResourceBag","DirTagType")].Value);
					newEntityDirectory.TBParentID=pid;
					int iTB=newEntityDirectory.ModifyEntity("TBID","TBName,TBDesc,TBTagType,TBParentID");
					if(iTB<0){improttag=GetMessage.GetMessageYes(-1209);return;}//失败处理
				}
			}
			//处理目录信息---End
			for(int i=0;i<xn.ChildNodes.Count;i++)
			{
				if(xn.ChildNodes[i].Name=="data")
				{
					EntityDataTable newEntityDataTable=new EntityDataTable();
					// Each configured attribute must be present on the data element. The date and
					// integer conversions use the current culture, so the export and import
					// cultures must agree.
					newEntityDataTable.TBTitle=xn.ChildNodes[i].Attributes[ReadWriteConfig.ReadConfig("WriteResourceBag","Title")].Value;
					newEntityDataTable.TBURL=xn.ChildNodes[i].Attributes[ReadWriteConfig.ReadConfig("WriteResourceBag","URL")].Value;
					newEntityDataTable.TBCreateTime=System.Convert.ToDateTime(xn.ChildNodes[i].Attributes[ReadWriteConfig.ReadConfig("WriteResourceBag","CreateTime")].Value);
					newEntityDataTable.TBAuthor=xn.ChildNodes[i].Attributes[ReadWriteConfig.ReadConfig("WriteResourceBag","Author")].Value;
					newEntityDataTable.TBSource=xn.ChildNodes[i].Attributes[ReadWriteConfig.ReadConfig("WriteResourceBag","Source")].Value;
					newEntityDataTable.TBSourceReleaseTime=xn.ChildNodes[i].Attributes[ReadWriteConfig.ReadConfig("WriteResourceBag","SourceReleaseTime")].Value;
					newEntityDataTable.TBBrowseTimes=System.Convert.ToInt32(xn.ChildNodes[i].Attributes[ReadWriteConfig.ReadConfig("WriteResourceBag","BrowseTimes")].Value);
					newEntityDataTable.TBTagType=System.Convert.ToInt32(xn.ChildNodes[i].Attributes[ReadWriteConfig.ReadConfig("WriteResourceBag","TagType")].Value);
					newEntityDataTable.TBImage=xn.ChildNodes[i].Attributes[ReadWriteConfig.ReadConfig("WriteResourceBag","Image")].Value;
					newEntityDataTable.TBSourceFile=xn.ChildNodes[i].Attributes[ReadWriteConfig.ReadConfig("WriteResourceBag","SourceFile")].Value;
					newEntityDataTable.TBUpload=System.Convert.ToInt32(xn.ChildNodes[i].Attributes[ReadWriteConfig.ReadConfig("WriteResourceBag","Upload")].Value);
					newEntityDataTable.TBDesc=xn.ChildNodes[i].Attributes[ReadWriteConfig.ReadConfig("WriteResourceBag","Desc")].Value;
					newEntityDataTable.TBContent=xn.ChildNodes[i].Attributes[ReadWriteConfig.ReadConfig("WriteResourceBag","Content")].Value;
					string Tags=xn.ChildNodes[i].Attributes[ReadWriteConfig.ReadConfig("WriteResourceBag","Tags")].Value;
					newEntityDataTable.TBResourceID=-18;
					newEntityDataTable.TBDirectoryID=newid;

					int iTB=0;
					// For data, -1 means no record with this URL exists in the directory.
					int tmpid=EntityDataTable.IsRepeat(newEntityDataTable.TBURL,newEntityDataTable.TBDirectoryID);
					if(tmpid==-1){iTB=EntityDataTable.AddDataByNewEntityData(newEntityDataTable,Tags);}
					else
					{
						bool twice=false;//twice==true不问了
						if((replace&1)==0){replace=GetMessage.GetMessageMore(-1109);}
						if((replace&2)!=0||twice==true)
						{
							// A replace deletes the existing record and inserts the new one, so
							// the record does not keep its old id.
							EntityDataTable TmpED=new EntityDataTable(tmpid);
							TmpED.DeleteEntity("TBID");
							iTB=EntityDataTable.AddDataByNewEntityData(newEntityDataTable,Tags);
						}
					}
					// The total counts every child node, dir nodes included, so the bar tracks
					// position within this directory's children.
					setbar(xn.ChildNodes.Count,i+1,ReadWriteConfig.ReadConfig("SystemWindowName","Just")+ReadWriteConfig.ReadConfig("SystemWindowName","Impro")+":"+xn.ChildNodes[i].Attributes[ReadWriteConfig.ReadConfig("WriteResourceBag","Title")].Value,ShowProgress);
				}
				else if(xn.ChildNodes[i].Name=="dir")
				{
					// The subdirectory is imported under newid, which is either the existing
					// directory or the one just inserted.
					ReadeNodeData(xn.ChildNodes[i],newid,ref improttag,ref replace,ref dirreplace,ShowProgress,GetMessage);
					setbar(xn.ChildNodes.Count,i+1,ReadWriteConfig.ReadConfig("SystemWindowName","Just")+ReadWriteConfig.ReadConfig("SystemWindowName","Impro")+":"+xn.ChildNodes[i].Attributes[ReadWriteConfig.ReadConfig("WriteResourceBag","DirName")].Value,ShowProgress);
				}
			}
		}
	}
}
