/*
 * Groups four entity helpers (tasks, data tables, task data and jobs) so that callers can reach
 * them all through one object built over a single DBOperator.
 */
using SYRAVIO.GeneralBase.DBAccess;

namespace SYRAVIO.VALBETOR.DataManage.DBTEntity
{
	/// <summary>
	/// InfoDataBase
	/// </summary>
	public class InfoDataBase
	{
		private EntityDBTTask m_EntityDBTTask;		
		private EntityDBTDataTable m_EntityDBTDataTable;		
		private EntityDBTTaskData m_EntityDBTTaskData;		
		private EntityDBTJob m_DBTJob;
		/// <summary>
		/// All four helpers are created here over the same DBOperator and are never replaced, so
		/// each property returns the same instance on every call.
		/// </summary>
		public InfoDataBase(DBOperator DBO)
		{
			m_EntityDBTDataTable=new EntityDBTDataTable(DBO);
			m_EntityDBTTaskData=new EntityDBTTaskData(DBO);
			m_EntityDBTTask=new EntityDBTTask(DBO);
			m_DBTJob=new EntityDBTJob(DBO);
		}
		public EntityDBTTask DBTTask
		{
			get{ return m_EntityDBTTask;}
		}
		public EntityDBTDataTable DBTDataTable
		{
			get{ return m_EntityDBTDataTable;}
		}
		public EntityDBTTaskData DBTTaskData
		{
			get{ return m_EntityDBTTaskData;}
		}
		public EntityDBTJob DBTJob
		{			
			get{ return m_DBTJob;}		
		}
	}
}
