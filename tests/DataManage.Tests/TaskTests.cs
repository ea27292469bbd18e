/*
 * Exercises gathering tasks and their stored results against the per-test SQLite database: saving
 * and reloading a task, its sites and search rounds, condition and keyword parsing, auto-save
 * settings, keyword scoring, merging of repeated results, extract results and the download
 * history. GatherTask derives from EntityTask so that the protected scoring and search-index
 * update can be called directly. Results are written with EntityTaskData.SaveInfos, and their
 * merging and new-or-old state is read back through EntityTaskData, the task's own queries or row
 * counts.
 */
using System;
using System.Data;
using System.Security.Cryptography;
using System.Text;
using SYRAVIO.GeneralBase;
using SYRAVIO.VALBETOR.DataManage.Comm;
using SYRAVIO.VALBETOR.DataManage.DBTEntity;
using SYRAVIO.VALBETOR.DataManage.Entity;
using Xunit;

namespace DataManage.Tests
{
    /// <summary>
    /// A gathering engine of the program derives from EntityTask; this one reaches its protected members
    /// </summary>
    public class GatherTask : EntityTask
    {
        public GatherTask(EntityResource Resource) : base(Resource) { }
        public GatherTask(DataRow Row, EntityResource Resource) : base(Row, Resource) { }
        /// <summary>
        /// Passes straight through to the protected RecaluateScore, so the score can be checked
        /// without running a gather.
        /// </summary>
        public double Score(double Score, string Title, string Abstract) { return RecaluateScore(Score, Title, Abstract); }
        /// <summary>
        /// Runs the protected search-info update, which the tests see as TBSearchIndex going up by
        /// one.
        /// </summary>
        public void Searched() { UpdateSearchInfo(); }

        /// <summary>
        /// Rebuilds a task from its stored Task row. The row must exist, because Rows[0] is read
        /// without a check.
        /// </summary>
        public static GatherTask Load(int ID, EntityResource Resource)
        {
            return new GatherTask(EntityBaseID.GetTable("select * from Task where ID=" + ID).Rows[0], Resource);
        }
    }

    public class TaskTests : DatabaseTest
    {
        /// <summary>
        /// Every call inserts a new resource row of the given type, which stores its data in
        /// TaskData.
        /// </summary>
        private EntityResource Resource(int Type)
        {
            return new EntityResource(Insert("insert into Resource(Name,Type,DataTableName) values('新闻',"
                + Type + ",'TaskData')"));
        }

        /// <summary>
        /// Builds the six-field record in the order title, URL, description, author, source and
        /// time. The author is fixed.
        /// </summary>
        private static string[] Info(string Title, string Url, string Desc, string Source, string Time)
        {
            return new[] { Title, Url, Desc, "作者", Source, Time };
        }

        [Fact]
        public void TaskIsSavedUpdatedGivenSitesAndDeletedWithItsData()
        {
            EntityResource News = Resource(1);
            GatherTask Task = new GatherTask(News);
            Task.TBName = "手机";
            // A space splits the KEYWORD value into separate keywords, giving 手机 and 价格.
            Task.TBCondition = "KEYWORD=手机 价格&COUNT=10";
            Task.TBAutoSave = "1|5|新品";
            Task.Update();
            Assert.True(Task.TBID > 0);
            Assert.Equal(new[] { "手机", "价格" }, Task.AllKeywords);

            // A second Update on the same task changes its row and does not add one, so the count
            // stays 1.
            Task.TBName = "手机价格";
            Task.Update();
            Assert.Equal(1, EntityBase.DBO.SelectCount("Task", "1=1"));
            GatherTask Loaded = GatherTask.Load(Task.TBID, News);
            Assert.Equal("手机价格", Loaded.TBName);
            Assert.Equal("KEYWORD=手机 价格&COUNT=10", Loaded.TBCondition);
            Assert.Equal(5, Loaded.m_AutoSave.AutoSaveDirID);
            Assert.Equal(News.TBID, Loaded.ResourceID);
            // The name check leaves out the task itself. The loaded task does not clash with its
            // own name, but a new task with the same resource does.
            Assert.False(Loaded.IsNameExistInSource("手机价格"));
            Assert.True(new GatherTask(News).IsNameExistInSource("手机价格"));

            Insert("insert into LWebSite(Name,Url) values('新浪','http://sina')");
            // The repeated ID 1 is stored once, so two sites are selected.
            Task.AddWebSites(new[] { 1, 2, 1 });
            Assert.Equal(2, Task.GetSelectedServerIDs().Rows.Count);
            Assert.Equal("新浪", Task.GetSelectedWebSite().Rows[0]["Name"]);
            // Adding 2 again and 3 newly, then removing 1, leaves two sites.
            Task.AddNewWebSite(2);
            Task.AddNewWebSite(3);
            Task.DeleteWebSite(1);
            Assert.Equal(2, Task.GetSelectedServerIDs().Rows.Count);

            // The search index starts at 0 and becomes 1.
            Loaded.Searched();
            Assert.Equal(1, Loaded.TBSearchIndex);
            // Saved with the second argument equal to the current index, 1. The next row uses 0,
            // so only 手机降价 counts as new, while both rows count toward AllDataCount.
            EntityTaskData.SaveInfos(Task.TBID, 1, 1, Info("手机降价", "http://a", "d", "新浪", ""), false, false);
            EntityTaskData.SaveInfos(Task.TBID, 0, 1, Info("旧闻", "http://b", "e", "新浪", ""), false, false);
            int[] IDs; string[] Names, Urls;
            Assert.True(Loaded.GetNewResultInfos(out IDs, out Names, out Urls));
            Assert.Equal(new[] { "手机降价" }, Names);
            Assert.Equal(1, Loaded.NewDataCount);
            Assert.Equal(2, Loaded.AllDataCount);
            // Once the index moves to 2, no row saved at index 1 is new any more.
            Loaded.Searched();
            Assert.Equal(2, Loaded.TBSearchIndex);
            Assert.False(Loaded.GetNewResultInfos(out IDs, out Names, out Urls));

            // Deleting the task also removes its TaskData rows.
            Loaded.Delete();
            Assert.Equal(0, EntityBase.DBO.SelectCount("Task", "1=1"));
            Assert.Equal(0, EntityBase.DBO.SelectCount("TaskData", "1=1"));
        }

        [Fact]
        public void ConditionKeywordsAndAutoSaveSetting()
        {
            GatherTask Task = new GatherTask(Resource(1));
            ConditionManager Condition = Task.m_ConditionManager;
            // An INDEX type without a value is normalised to "INDEX=" in Value, while OldValue
            // keeps the text as it was given.
            Condition.Value = "SITE=新浪&INDEX&COUNT=10";
            Assert.Equal("SITE=新浪&INDEX=&COUNT=10", Condition.Value);
            Assert.Equal("SITE=新浪&INDEX&COUNT=10", Condition.OldValue);
            Assert.Equal("10", Condition.GetTypeValue("COUNT"));
            Assert.Null(Condition.GetTypeValue("KEYWORD"));
            // Setting an existing type replaces its value in place, and a new type is added at the
            // end.
            Condition.SetTypeValue("COUNT", "20");
            Condition.SetTypeValue("KEYWORD", "电脑");
            Assert.Equal("SITE=新浪&INDEX=&COUNT=20&KEYWORD=电脑", Condition.Value);
            Assert.Equal(new[] { "电脑" }, Task.AllKeywords);

            KeywordsManager Keywords = new KeywordsManager();
            // Both , and | split keywords.
            Keywords.StringValue = "手机,价格|降价";
            Assert.Equal(new[] { "手机", "价格", "降价" }, Keywords.AllKeywords);
            // Occurrences are counted in total: 手机 twice and 价格 once make 3.
            Assert.Equal(3, Keywords.KeywordsInStringCount("手机价格，手机"));
            Assert.False(Keywords.KeywordsNotInString("降价了"));
            Assert.True(Keywords.KeywordsNotInString("电脑"));
            Keywords.StringValue = "";
            Assert.False(Keywords.IsHaveKeywords);

            EntityTask.AutoSaveSetting Setting = new EntityTask.AutoSaveSetting();
            Setting.Value = "1|5|新品";
            Assert.True(Setting.AutoSave && Setting.AddKeywords);
            Assert.Equal("新品", Setting.AutoSaveOtherTag);
            Assert.Equal("1|5|新品", Setting.Value);
            Setting = new EntityTask.AutoSaveSetting();
            // A directory of -1 turns auto-save off, and Value then reads as an empty string.
            Setting.Value = "1|-1|新品";
            Assert.False(Setting.AutoSave);
            Assert.Equal("", Setting.Value);
        }

        [Fact]
        public void ScoreRisesWithKeywordsOnlyForResourceTypesOneAndTwo()
        {
            foreach (int Type in new[] { 1, 2, 3 })
            {
                GatherTask Task = new GatherTask(Resource(Type));
                Task.TBCondition = "KEYWORD=手机";
                // For resource types 1 and 2, each keyword hit adds 2%. 手机 occurs twice in the
                // title and once in 新手机, which gives 10 × (1 + 3/50) = 10.6. Type 3 keeps 10.
                Assert.Equal(Type == 3 ? 10 : 10 * (1 + 3 / 50.0), Task.Score(10, "手机手机", "新手机"));
            }
            GatherTask NoKeywords = new GatherTask(Resource(1));
            NoKeywords.TBCondition = "COUNT=1";
            // Without a KEYWORD condition the score is not changed.
            Assert.Equal(10, NoKeywords.Score(10, "手机", ""));
        }

        [Fact]
        public void SaveInfosMergesRepeatsRefusesIcpAndKeeps24HourTime()
        {
            // The URL contains an apostrophe, which must survive the storing and the lookup.
            int First = EntityTaskData.SaveInfos(1, 1, 2, Info("标题", "http://a/'1", "摘要", "新浪", "2008-5-6 13:30:00"), false, true);
            Assert.True(First > 0);
            // The same URL from another source is merged into the first row, so -1 is returned and
            // no row is added.
            Assert.Equal(-1, EntityTaskData.SaveInfos(1, 2, 3, Info("别的", "http://a/'1", "x", "搜狐", ""), false, false));
            // Another URL with the same title and description is also treated as a repeat.
            Assert.Equal(-1, EntityTaskData.SaveInfos(1, 3, 4, Info("标题", "http://other", "摘要", "网易", ""), false, false));
            Assert.Equal(-1, EntityTaskData.SaveInfos(1, 4, 5, Info("标题", "http://other", "摘要", "网易", ""), false, false));
            // A title with an ICP registration number is refused.
            Assert.Equal(-1, EntityTaskData.SaveInfos(1, 1, 1, Info("京ICP备05号", "http://icp", "", "", ""), false, false));
            // A different task with the true flag gets a row of its own, which is why TaskData
            // ends with 2 rows.
            Assert.True(EntityTaskData.SaveInfos(2, 1, 1, Info("标题", "http://a/'1", "摘要", "新浪", ""), true, false) > First);

            EntityTaskData Data = new EntityTaskData(First);
            // Each merge appends its source once with a trailing ;. The second 网易 repeat does not
            // add it again.
            Assert.Equal("新浪;搜狐;网易;", Data.TBSource);
            Assert.Equal(9, Data.TBScore);
            // The given time is kept in 24-hour form with zero padding.
            Assert.Equal("2008-05-06 13:30:00", Data.TBSourceReleaseTime);
            Assert.True(Data.TBIsChangeText);
            Assert.Equal(0, Data.TBStatus);
            Assert.Equal(2, EntityBase.DBO.SelectCount("TaskData", "1=1"));
            Assert.Equal(3, Convert.ToInt32(EntityBaseID.ExecuteSqlScalar("select LastSearchIndex from TaskData where ID=" + First)));

            // a row saved by an earlier run of the program: the hash of title+desc is the same in every process
            int Earlier = Insert("insert into TaskData(TaskID,URL,Title,[Desc],Source,hashcode) values(3,'http://old','旧','述','新浪;',"
                + BitConverter.ToInt32(MD5.HashData(Encoding.UTF8.GetBytes("旧述")), 0) + ")");
            // The match is made by hash alone, across URLs, and the new source is appended to the
            // earlier row.
            Assert.Equal(-1, EntityTaskData.SaveInfos(3, 1, 1, Info("旧", "http://new", "述", "搜狐", ""), false, false));
            Assert.Equal("新浪;搜狐;", new EntityTaskData(Earlier).TBSource);
        }

        [Fact]
        public void ExtractResultsSetStatusContentAndReadSign()
        {
            int A = EntityTaskData.SaveInfos(1, 1, 1, Info("a", "http://a", "", "", ""), false, false);
            int B = EntityTaskData.SaveInfos(1, 1, 1, Info("b", "http://b", "", "", "2001-1-1 10:00:00"), false, false);
            int C = EntityTaskData.SaveInfos(1, 1, 1, Info("c", "http://c", "", "", ""), false, false);
            // The six-argument overload also sets the description. The apostrophe in it must be
            // stored as written.
            EntityTaskData.SaveExtractResult2(A, "k1", "摘要'", "内容", "2009-1-1", "files/a.htm");
            EntityTaskData.SaveExtractResult2(B, "k2", "内容2", "2009-1-1", "files/b.htm");
            EntityDBTTaskData DBT = new InfoDataBase(EntityBase.DBO).DBTTaskData;
            DBT.SaveExtractResult(C, "k3", "", "内容3", "2010-2-2", "files/c.htm");

            EntityTaskData Data = new EntityTaskData(A);
            Assert.Equal(new object[] { 2, 1, "内容", "k1", "摘要'", "2009-1-1", "files/a.htm" },
                new object[] { Data.TBStatus, Data.TBDisposeStatus, Data.TBContent, Data.TBKeyWord, Data.TBDesc, Data.TBSourceReleaseTime, Data.TBSourceFile });
            // B was saved with its own release time, so it keeps 2001-01-01 10:00:00 and ends with
            // status 1. A takes the extracted time and status 2.
            Data = new EntityTaskData(B);
            Assert.Equal(new object[] { 1, 1, "内容2", "2001-01-01 10:00:00" },
                new object[] { Data.TBStatus, Data.TBDisposeStatus, Data.TBContent, Data.TBSourceReleaseTime });
            Data = new EntityTaskData(C);
            // The database-level call stores the release time as given and leaves the empty
            // description empty.
            Assert.Equal(new object[] { 2, "内容3", "k3", "2010-2-2", "" },
                new object[] { Data.TBStatus, Data.TBContent, Data.TBKeyWord, Data.TBSourceReleaseTime, Data.TBDesc });

            // ChangeDataReadSign flips the flag each time it is called, 0 to 1 and back to 0.
            // GetDatas accepts a comma-separated list of IDs.
            DBT.ChangeDataReadSign(A.ToString());
            Assert.Equal(1, Convert.ToInt32(DBT.GetDatas(A + "," + B).Rows[0]["ReadSign"]));
            DBT.ChangeDataReadSign(A.ToString());
            Assert.Equal(0, Convert.ToInt32(DBT.GetDatas(A.ToString()).Rows[0]["ReadSign"]));
        }

        [Fact]
        public void DownloadHistoryTellsNewGatheredAndKnownPages()
        {
            string Encoding;
            // A URL and modify time that were never saved give -1.
            Assert.Equal(-1, EntityDownloadHistory.GetSameHistoryID(1, "http://a", "Mon", out Encoding));
            int ID = EntityDownloadHistory.SaveHistory(1, "http://a", "Mon", "gb2312");
            Assert.True(ID > 0);
            // The task that saved the page gets 0, meaning it already has it.
            Assert.Equal(0, EntityDownloadHistory.GetSameHistoryID(1, "http://a", "Mon", out Encoding));
            // Another task finds the same URL and time, gets the history ID and the saved
            // encoding.
            Assert.Equal(ID, EntityDownloadHistory.GetSameHistoryID(2, "http://a", "Mon", out Encoding));
            Assert.Equal("gb2312", Encoding);
            // A different modify time counts as a changed page, so -1 is returned.
            Assert.Equal(-1, EntityDownloadHistory.GetSameHistoryID(2, "http://a", "Tue", out Encoding));

            // Saving the same URL again reuses its ID and updates the stored modify time to Tue.
            Assert.Equal(ID, EntityDownloadHistory.SaveHistory(2, "http://a", "Tue", "utf-8"));
            Assert.Equal("Tue", EntityDownloadHistory.GetHistoryModifyTime("http://a"));
            Assert.Equal(0, EntityDownloadHistory.GetSameHistoryID(2, "http://a", "Tue", out Encoding));

            EntityDownloadHistory.DeleteAllHistory();
            // Both the page history table and the per-task table must be empty.
            Assert.Equal(0, EntityBase.DBO.SelectCount("DownloadHistory", "1=1") + EntityBase.DBO.SelectCount("TaskDownloadHistory", "1=1"));
        }
    }
}
