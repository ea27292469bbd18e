/*
 * Works on the DataTable table: it loads items for upload together with their keywords, marks them
 * as uploaded, and checks for an item by directory, title or URL. ID lists from callers are
 * reduced to integers by GetSafeIDs before they reach an SQL filter.
 */
using System;
using System.Data;
using SYRAVIO.GeneralBase.DBAccess;

namespace SYRAVIO.VALBETOR.DataManage.DBTEntity
{
	public class EntityDBTDataTable : DBTWrapper2
	{
		public EntityDBTDataTable(DBOperator DBO):base(DBO,"DataTable")
		{}
		/// <summary>
		/// 获取要上传的数据
		/// </summary>
		/// <param name="sIDs">ID的数组，用逗号分隔</param>
		/// <param name="UploadedCount">传出已经上传过的记录数</param>
		public DataTable GetUploadData(string sIDs,out int UploadedCount)
		{
			UploadedCount=0;
			DataTable dt=DBTable.QueryData("ID in ("+GetSafeIDs(sIDs)+")");
			// Returns null, not an empty table, when no row matches.
			if(dt.Rows.Count>0)
			{
				// Keywords is an added column that holds each row's comma-joined tag names; rows
				// with Upload=1 are counted in UploadedCount.
				dt.Columns.Add("Keywords");
				foreach(DataRow dr in dt.Rows)
				{
					dr["Keywords"]=GetKeywords(Convert.ToInt32(dr["ID"]));
					if(Convert.ToInt32(dr["Upload"])==1)
						UploadedCount++;
				}
				return dt;
			}
			else
				return null;
		}
		internal string GetKeywords(int ID)
		{
			string ssql="select tags.name from tags,datatags where datatags.datatableid="+ID.ToString()+" and datatags.tagsid=tags.id ";
			DataTable dt=DBOper.ExecuteSqlToDataTable(ssql);
			string sKeyWords="";
			for(int i=0;i<dt.Rows.Count;i++)
				sKeyWords+=","+dt.Rows[i]["Name"].ToString();
			// Drops the leading comma, e.g. tags a and b give ',a,b' and then 'a,b'.
			if(sKeyWords!="")
				sKeyWords=sKeyWords.Substring(1);
			return sKeyWords;
		}
		/// <summary>
		/// 更新已经上传的状态
		/// </summary>
		public void UpdateUploadStatus(string sIDs)
		{
			DBTable.UpdateData("Upload=1", "ID in ("+GetSafeIDs(sIDs)+")");
		}

		//只保留逗号分隔的整数编号
		private static string GetSafeIDs(string sIDs)
		{
			string result="";
			if(sIDs==null) return result;
			// Pieces that are not integers are dropped, e.g. ' 3, x,5' becomes '3,5'.
			foreach(string s in sIDs.Split(','))
			{
				int id;
				if(int.TryParse(s.Trim(),out id))
					result+=(result==""?"":",")+id.ToString();
			}
			return result;
		}

		public bool IsExistData(int DirID, string Title, string Url)
		{
			if(string.IsNullOrEmpty(Url) && string.IsNullOrEmpty(Title))return false;
			// A non-empty Url is matched instead of Title; quotes are doubled in either one.
			return this.DBTable.CheckExist("DirectoryID="+DirID.ToString()+" and "
				+ ((string.IsNullOrEmpty(Url))?"Title='"+Title.Replace("'", "''"):"Url='"+Url.Replace("'", "''")) + "'");
		}

		public int QueryDataID(int DirID, string Title, string Url)
		{
			return DBTable.GetSqlScalar("ID","DirectoryID="+DirID.ToString()+" and Title='"+Title.Replace("'", "''")
				+ (string.IsNullOrEmpty(Url)?"":"' and Url='"+Url.Replace("'", "''"))+"'");
		}
	}
}
