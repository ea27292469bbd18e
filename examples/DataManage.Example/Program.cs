// 示例：程序如何使用数据管理库。新建数据库，建一个目录，加两条带标签的数据，
// 由模板写出信息列表页，再把目录导出为资源包。
using System;
using System.Data;
using System.IO;
using SYRAVIO.GeneralBase;
using SYRAVIO.GeneralBase.DBAccess;
using SYRAVIO.VALBETOR.DataManage.Comm;
using SYRAVIO.VALBETOR.DataManage.Entity;

string App = AppContext.BaseDirectory;
// Deleting the old file first makes each run start from an empty database, and File.Delete does
// nothing when the file is absent.
File.Delete(App + "Example.db");
// The shared static DBO must be set before any entity is built or queried, because every static
// data method of EntityBaseID calls it.
EntityBase.DBO = new DBOperator("Data Source=" + App + "Example.db");
// The schema script runs as one unparameterised command, so its tables exist before any data is
// saved.
EntityBase.DBO.ExecuteSql(File.ReadAllText(App + "schema.sql"));
EntityDownloadHistory.InitialDBOperator(EntityBase.DBO);
ReadWriteConfig.ApplicationPath = App;

EntityDirectory Directory = new EntityDirectory();
Directory.TBName = "新闻";
Directory.TBDesc = "采集到的新闻";
Directory.Update();

// Each entry holds a title, a URL and comma-separated tags, in that order; the tags are passed on
// as Info[2].
foreach (string[] Info in new[] { new[] { "手机降价", "http://example.com/1", "手机,价格" }, new[] { "新款电脑", "http://example.com/2", "电脑" } })
{
    EntityDataTable Data = new EntityDataTable();
    Data.TBTitle = Info[0];
    Data.TBURL = Info[1];
    Data.TBDesc = "关于" + Info[0];
    Data.TBContent = Info[0];
    Data.TBSourceReleaseTime = "";
    Data.TBCreateTime = DateTime.Now;
    // Each item is tied to the directory through its TBID.
    Data.TBDirectoryID = Directory.TBID;
    EntityDataTable.AddDataByNewEntityData(Data, Info[2]);
}

int Count;
// Rows match TBDirectoryID, sorted by TBCreateTime descending ("1"), 10 per page, page 1; with
// paging on, Count is the full match count, 2 once both items are stored.
DataTable Rows = new EntityDataTable().GetAllEntityByValues(new object[] { Directory.TBID }, new[] { "TBDirectoryID" }, "",
    new[] { "TBCreateTime" }, new[] { "1" }, 10, 1, out Count);
ReadWriteConfig.SetStaticPage(Rows, App + "modepage/InfoList.htm", App + "InfoList.htm", Count, 1, 10, "TBCreateTime", "",
    ReadWriteConfig.GetNavigationByDirID(Directory.TBID, ""));
Console.WriteLine("信息列表页: " + App + "InfoList.htm");

EntityDirectory.ExportResourceBag(Directory.TBID, App + "新闻.xml");
Console.WriteLine("资源包: " + App + "新闻.xml");
