/*
 * Exercises the entity base class and data access on the test database that DatabaseTest provides.
 * The tests cover adding, modifying, loading and deleting through TB property lists, filtered and
 * paged queries, reuse of rows by CheckSaveInfo and named parameters. They also read and write the
 * settings file through ReadWriteConfig.
 */
using System;
using System.Data;
using SYRAVIO.GeneralBase;
using SYRAVIO.VALBETOR.DataManage.Comm;
using SYRAVIO.VALBETOR.DataManage.Entity;
using Xunit;

namespace DataManage.Tests
{
    /// <summary>
    /// The entity base and data access that every job rests on, and the settings file
    /// </summary>
    public class BaseTests : DatabaseTest
    {
        [Fact]
        public void AddModifyLoadAndDeleteThroughTBProperties()
        {
            EntityDirectory Directory = new EntityDirectory();
            Directory.TBName = "新闻";
            Directory.TBDesc = "Tom's [desc]";
            Directory.TBTagType = 1;
            // AddEntity writes only the listed properties and returns the new ID, which it also
            // stores in TBID.
            int ID = Directory.AddEntity("TBName,TBDesc,TBTagType");
            Assert.True(ID > 0);
            Assert.Equal(ID, Directory.TBID);

            Directory.TBName = "体育";
            // ModifyEntity takes the key property list, then the properties to write, and returns
            // 1 for the one changed row.
            Assert.Equal(1, Directory.ModifyEntity("TBID", "TBName"));
            EntityDirectory Loaded = new EntityDirectory(ID);
            Assert.False(Loaded.IsNew);
            Assert.Equal("体育", Loaded.TBName);
            // An apostrophe and square brackets come back unchanged.
            Assert.Equal("Tom's [desc]", Loaded.TBDesc);
            Assert.Equal(1, Loaded.TBTagType);

            Loaded.DeleteEntity("TBID");
            Assert.True(new EntityDirectory(ID).IsNew);
            // With the row gone and ToolTipText in the field list, ModifyEntity reports failure
            // with a negative result.
            Assert.True(Directory.ModifyEntity("TBID", "TBName,ToolTipText") < 0);
        }

        [Fact]
        public void GetAllEntityByValuesFiltersOrdersSelectsAndCounts()
        {
            foreach (string Name in new[] { "b", "a", "c" })
                Insert("insert into Directory(Name,ParentID) values('" + Name + "',7)");
            Insert("insert into Directory(Name,ParentID) values('d',8)");
            int Count;
            // Filter values pair with filter properties, and "TBID,TBName" limits the result to
            // two columns. The sort flag "1" on TBName gives descending order c, b, a, and with 0,
            // 0 all rows come back. Count gives the 3 matches, leaving out d under parent 8.
            DataTable dt = new EntityDirectory().GetAllEntityByValues(new object[] { 7 }, new[] { "TBParentID" }, "TBID,TBName",
                new[] { "TBName" }, new[] { "1" }, 0, 0, out Count);
            Assert.Equal(3, Count);
            Assert.Equal(new object[] { "c", "b", "a" }, new object[] { dt.Rows[0]["Name"], dt.Rows[1]["Name"], dt.Rows[2]["Name"] });
            Assert.Equal(2, dt.Columns.Count);

            // An empty column list gives all columns and an empty sort flag gives ascending order
            // a, b, c; with 2, 2 only the single row c comes back, while Count still reports all 3
            // matches.
            dt = new EntityDirectory().GetAllEntityByValues(new object[] { 7 }, new[] { "TBParentID" }, "",
                new[] { "TBName" }, new[] { "" }, 2, 2, out Count);
            Assert.Equal(3, Count);
            Assert.Single(dt.Rows);
            Assert.Equal("c", dt.Rows[0]["Name"]);
        }

        [Fact]
        public void CheckSaveInfoReusesARowWhoseFirstFieldsMatch()
        {
            EntityWebSite Site = new EntityWebSite("WebSite");
            int First = Site.SaveWebSite("新浪", "http://sina", "one");
            // The same name and URL reuse the first row and replace its other info, so "one"
            // becomes "two"; a different URL makes a new row.
            Assert.Equal(First, Site.SaveWebSite("新浪", "http://sina", "two"));
            Assert.NotEqual(First, Site.SaveWebSite("新浪", "http://sina2", "two"));
            Assert.Equal("two", new EntityWebSite(First).TBOtherInfo);

            int Dir = EntityBaseID.CheckSaveInfo("Directory", new[] { "Name", "Desc", "ParentID" }, new object[] { "x", null, 0 });
            Assert.Equal(Dir, EntityBaseID.CheckSaveInfo("Directory", new[] { "Name", "Desc", "ParentID" }, new object[] { "x", null, 0 }));
            // Null and the empty string count as different values: null matches the earlier null
            // row, while "" makes a new row.
            Assert.NotEqual(Dir, EntityBaseID.CheckSaveInfo("Directory", new[] { "Name", "Desc", "ParentID" }, new object[] { "x", "", 0 }));
        }

        [Fact]
        public void ParametersAreNamedWithOrWithoutAtAndUnusedOnesAreIgnored()
        {
            Insert("insert into Tags(Name) values('甲')");
            Assert.Equal(1, EntityBase.DBO.SelectCount("Tags", "Name='甲'"));
            // Parameter names work with or without a leading @, and a name the query does not use
            // is ignored.
            Assert.Equal("甲", EntityBaseID.ExecuteSqlScalar("select Name from Tags where Name=@Name", new[] { "Name", "Unused" }, new object[] { "甲", 1 }));
            Assert.Equal(1, EntityBaseID.GetTable("select * from Tags where Name=@n", new[] { "@n" }, new object[] { "甲" }).Rows.Count);
            // No row gives null.
            Assert.Null(EntityBaseID.ExecuteSqlScalar("select Name from Tags where ID=99"));
        }

        [Fact]
        public void ReadConfigAndWriteConfigUseTheIniFile()
        {
            // A missing key or section reads as an empty string.
            Assert.Equal("", ReadWriteConfig.ReadConfig("ServerInfo", "NoSuchKey"));
            Assert.Equal("", ReadWriteConfig.ReadConfig("NoSuchSection", "Name"));
            // Section and key names match regardless of case.
            Assert.Equal("正在", ReadWriteConfig.ReadConfig("systemwindowname", "JUST"));

            ReadWriteConfig.WriteConfig("ServerInfo", "Name", "新名字");
            // A value containing ? and = is written and read back unchanged.
            ReadWriteConfig.WriteConfig("BrowseUrl", "Url0", "http://a/?x=1");
            Assert.Equal("新名字", ReadWriteConfig.ReadConfig("ServerInfo", "Name"));
            Assert.Equal("http://a/?x=1", ReadWriteConfig.ReadConfig("BrowseUrl", "Url0"));
            Assert.Equal("导出", ReadWriteConfig.ReadConfig("SystemWindowName", "Expor"));
            // The instance ReadString returns the same value as the static ReadConfig.
            Assert.Equal("导出", new ReadWriteConfig().ReadString("SystemWindowName", "Expor"));
        }
    }
}
