using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using SYRAVIO.GeneralBase;
using SYRAVIO.VALBETOR.DataManage;
using SYRAVIO.VALBETOR.DataManage.Entity;
using Xunit;

namespace DataManage.Tests
{
    /// <summary>
    /// Exports directories and data to XML files through ImportExportData and imports them back,
    /// checking that text, tags and times round-trip.
    /// </summary>
    public class BagTests : DatabaseTest
    {
        private int News, Sports, First, Second;

        public BagTests()
        {
            News = LibraryTests.Dir("新闻", 0);
            Sports = LibraryTests.Dir("体育", News);
            // The title, URL and tags hold an apostrophe, quotes, an ampersand and angle brackets,
            // so export must escape them and import must restore them. The time carries seconds to
            // check that they are kept.
            First = LibraryTests.Data(News, "Tom's R&B \"新\" <歌>", "http://a/?x=1&y=2", "音乐,R&B", new DateTime(2020, 1, 2, 13, 4, 5));
            EntityDataTable Data = new EntityDataTable(First);
            // A CR LF and a tab in the content must come back unchanged after export and import.
            Data.TBContent = "第一行\r\n\t第二行";
            Data.TBBrowseTimes = 3;
            Data.ModifyEntity("TBID", "TBContent,TBBrowseTimes");
            Second = LibraryTests.Data(Sports, "比赛", "http://b", "", new DateTime(2020, 1, 3));
        }

        /// <summary>
        /// Checks that the constructor keeps WorkType, then runs a fresh instance. The same Answers
        /// object serves as both answer arguments.
        /// </summary>
        private static string Work(int WorkType, string OtherInfo, string FileName, Answers Answer)
        {
            Assert.Equal(WorkType, new ImportExportData(WorkType, OtherInfo).WorkType);
            return new ImportExportData(WorkType, OtherInfo).Work(FileName, Answer, Answer).ToString();
        }

        [Fact]
        public void ExportedBagImportsBackUnderAnotherDirectory()
        {
            string Bag = Folder + "新闻.xml";
            // More 1 sets bit 1, "all like this", without bit 2, "overwrite". No repeats are
            // expected on this first import, so Asked must stay empty.
            Answers Answer = new Answers { More = 1 };
            Work(0, News.ToString(), Bag, Answer);
            string Text = File.ReadAllText(Bag, Encoding.GetEncoding("GB2312"));
            Assert.StartsWith("<?xml version=\"1.0\" encoding=\"GB2312\" ?>", Text);
            Assert.Contains("name='新闻'", Text);

            int Target = LibraryTests.Dir("收藏", 0);
            Work(1, Target.ToString(), Bag, Answer);
            // The imported copies are found by name: 新闻 under the target, then 体育 under the new
            // 新闻.
            int NewNews = EntityDirectory.IsRepeat("新闻", Target), NewSports = EntityDirectory.IsRepeat("体育", NewNews);
            Assert.True(NewNews > 0 && NewSports > 0);
            Assert.Equal("新闻的说明", new EntityDirectory(NewNews).TBDesc);
            EntityDataTable Copy = new EntityDataTable(Convert.ToInt32(EntityDirectory.GetDataIDByDirId(NewNews)));
            EntityDataTable Original = new EntityDataTable(First);
            Assert.Equal(new object[] { Original.TBTitle, Original.TBURL, Original.TBDesc, Original.TBContent, Original.TBCreateTime, Original.TBBrowseTimes, "音乐,R&B" },
                new object[] { Copy.TBTitle, Copy.TBURL, Copy.TBDesc, Copy.TBContent, Copy.TBCreateTime, Copy.TBBrowseTimes, Copy.GetAllTagsByDataId() });
            Assert.Equal(-18, Copy.TBResourceID);
            Assert.Equal("比赛", new EntityDataTable(Convert.ToInt32(EntityDirectory.GetDataIDByDirId(NewSports))).TBTitle);
            Assert.Empty(Answer.Asked);
            Assert.Contains("正在导入:体育", Answer.Progress);

            Answer = new Answers { More = 2 }; // replace this one, ask again
            Work(1, Target.ToString(), Bag, Answer);
            // Each repeated directory asks -1210 before its repeated record asks -1109, first for
            // 新闻 and then for 体育.
            Assert.Equal(new[] { -1210, -1109, -1210, -1109 }, Answer.Asked);
            // A replaced record is expected to get a new ID rather than being updated in place.
            Assert.NotEqual(Copy.TBID, EntityDataTable.IsRepeat(Copy.TBURL, NewNews));
            // The expected counts are 2 originals plus 2 replaced copies, and 3 directories plus
            // the 2 imported ones. No duplicate tags are added.
            Assert.Equal(4, EntityBase.DBO.SelectCount("DataTable", "1=1"));
            Assert.Equal(5, EntityBase.DBO.SelectCount("Directory", "1=1"));
            Assert.Equal(2, EntityBase.DBO.SelectCount("Tags", "1=1"));
        }

        [Fact]
        public void ExportResourceBagOfDirectoryZeroWritesEveryTopDirectory()
        {
            LibraryTests.Dir("音乐", 0);
            EntityDirectory.ExportResourceBag(0, Folder + "all1.xml");
            Work(0, "0", Folder + "all2.xml", new Answers());
            string[] Bag = File.ReadAllLines(Folder + "all1.xml", Encoding.GetEncoding("GB2312"));
            // pubDate lines are left out of the comparison because they may differ between the two
            // exports.
            Assert.Equal(Bag.Where(l => !l.StartsWith("<pubDate>")), File.ReadAllLines(Folder + "all2.xml", Encoding.GetEncoding("GB2312")).Where(l => !l.StartsWith("<pubDate>")));
            // Directory 0 writes every top directory with its children: 新闻, its child 体育, and 音乐.
            Assert.Equal(3, Bag.Count(l => l.StartsWith("<dir ")));
        }

        [Fact]
        public void DataFilesCarryRecordsAndTagsIntoAnotherDirectory()
        {
            Answers Answer = new Answers { More = 2 };
            // WorkType 2 exports one directory's records and 4 exports listed record IDs. Both
            // return how many records were written, and an empty directory gives 0.
            Assert.Equal("1", Work(2, News.ToString(), Folder + "news.xml", Answer));
            Assert.Equal("2", Work(4, First + "," + Second, Folder + "two.xml", Answer));
            Assert.Equal("0", Work(2, LibraryTests.Dir("空", 0).ToString(), Folder + "none.xml", Answer));

            int Target = LibraryTests.Dir("收藏", 0);
            Assert.Equal("2", Work(3, Target.ToString(), Folder + "two.xml", Answer));
            EntityDataTable Copy = new EntityDataTable(EntityDataTable.IsRepeat("http://a/?x=1&y=2", Target));
            Assert.Equal(new object[] { "Tom's R&B \"新\" <歌>", "第一行\r\n\t第二行", "音乐,R&B", Target },
                new object[] { Copy.TBTitle, Copy.TBContent, Copy.GetAllTagsByDataId(), Copy.TBDirectoryID });
            Assert.Empty(Answer.Asked);

            Answer = new Answers { More = 1 }; // skip repeats, for all
            // More 1 answers once for all repeats, so nothing is imported and only one -1109 is
            // asked.
            Assert.Equal("0", Work(3, Target.ToString(), Folder + "two.xml", Answer));
            Assert.Equal(new[] { -1109 }, Answer.Asked);
            Answer = new Answers { More = 2 }; // replace this one, ask again
            Assert.Equal("2", Work(3, Target.ToString(), Folder + "two.xml", Answer));
            Assert.Equal(new[] { -1109, -1109 }, Answer.Asked);
            Assert.Equal(4, EntityBase.DBO.SelectCount("DataTable", "1=1"));
            // Each tag is linked to the original and one copy, so each sum is 2.
            Assert.Equal(new[] { 2, 2 }, EntityTags.GetAllTags().Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r["sum"]))); // the replaced copy's tag links are gone
        }
    }
}
