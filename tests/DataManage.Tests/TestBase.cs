using System;
using System.Collections.Generic;
using System.IO;
using SYRAVIO.GeneralBase;
using SYRAVIO.GeneralBase.DBAccess;
using SYRAVIO.VALBETOR.DataManage.Comm;
using SYRAVIO.VALBETOR.DataManage.Entity;
using SYRAVIO.VALBETOR.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DataManage.Tests
{
    /// <summary>
    /// Each test gets a new SQLite database made from the shipped schema and its own copy of
    /// Program.ini, joined to the library as the program joins them.
    /// </summary>
    public abstract class DatabaseTest : IDisposable
    {
        protected readonly string Folder;

        protected DatabaseTest()
        {
            // Each test gets its own folder. The trailing slash is needed because the paths below
            // are joined onto Folder by plain string concatenation.
            Folder = Path.Combine(Path.GetTempPath(), "DataManageTests", Guid.NewGuid().ToString("N")) + "/";
            Directory.CreateDirectory(Folder);
            File.Copy(AppContext.BaseDirectory + "Program.ini", Folder + "Program.ini");
            ReadWriteConfig.ApplicationPath = Folder;
            // EntityBase.DBO is static and shared by all tests, which is why parallel test runs
            // are switched off for the assembly.
            EntityBase.DBO = new DBOperator("Data Source=" + Folder + "Data.db");
            EntityBase.DBO.ExecuteSql(File.ReadAllText(AppContext.BaseDirectory + "schema.sql"));
            // This is given the new operator, since every test replaces EntityBase.DBO.
            EntityDownloadHistory.InitialDBOperator(EntityBase.DBO);
        }

        protected static string Template(string Name)
        {
            return AppContext.BaseDirectory + "modepage/" + Name;
        }

        protected static int Insert(string Sql)
        {
            // The rowid query runs in the same batch, so it returns the id the insert just
            // assigned.
            return Convert.ToInt32(EntityBase.DBO.ExecuteSqlScalar(Sql + ";select last_insert_rowid()"));
        }

        public void Dispose()
        {
            Directory.Delete(Folder, true);
        }
    }

    /// <summary>
    /// The user's answers: records each question and gives the answer it was set up with
    /// </summary>
    public class Answers : IGetMessage, IShowProgress
    {
        public int More;
        public bool Yes;
        public List<int> Asked = new List<int>();
        public List<string> Progress = new List<string>();

        public int GetMessageMore(int MessageID)
        {
            Asked.Add(MessageID);
            return More;
        }

        public bool GetMessageYes(int MessageID)
        {
            Asked.Add(MessageID);
            return Yes;
        }

        public int ProgressMax { set { } }

        public void AddProgress(string LableTitle, int values)
        {
            Progress.Add(LableTitle);
        }
    }
}
