/*
 * Exercises the library entities on the test database: directories and their nesting, merging
 * directories that hold repeated URLs, and tags with their counts and Xml list. The tests also
 * cover site groups and web sites, and the upload data with its Xml form. Dir and Data create rows
 * through Update and AddDataByNewEntityData. The tests then check the stored result through the
 * static query methods.
 */
using System;
using System.Collections;
using System.Data;
using System.Xml;
using SYRAVIO.GeneralBase;
using SYRAVIO.VALBETOR.DataManage.Comm;
using SYRAVIO.VALBETOR.DataManage.DBTEntity;
using SYRAVIO.VALBETOR.DataManage.Entity;
using Xunit;

namespace DataManage.Tests
{
    public class LibraryTests : DatabaseTest
    {
        internal static int Dir(string Name, int ParentID)
        {
            EntityDirectory Directory = new EntityDirectory();
            Directory.TBName = Name;
            Directory.TBDesc = Name + "的说明";
            Directory.TBParentID = ParentID;
            // Update inserts a new directory, but for a name and parent that already exist it
            // leaves the existing ID in TBID, as the next test checks with a second 新闻 under 0.
            Directory.Update();
            return Directory.TBID;
        }

        internal static int Data(int DirID, string Title, string Url, string Tags, DateTime Time)
        {
            EntityDataTable Data = new EntityDataTable();
            Data.TBTitle = Title;
            Data.TBURL = Url;
            Data.TBDesc = "关于" + Title;
            Data.TBContent = "<p>" + Title + "</p>";
            Data.TBCreateTime = Time;
            Data.TBSourceReleaseTime = "";
            Data.TBDirectoryID = DirID;
            // Returns the new data ID, with its tags linked.
            return EntityDataTable.AddDataByNewEntityData(Data, Tags);
        }

        [Fact]
        public void DirectoriesNestAndAreFound()
        {
            int News = Dir("新闻", 0), Sports = Dir("体育", News), Music = Dir("音乐", 0);
            Assert.Equal(News, Dir("新闻", 0));
            EntityDirectory Directory = new EntityDirectory(Sports);
            Directory.TBName = "体育新闻";
            Directory.TBTagType = 1;
            // Update on a loaded directory changes that row instead of adding one.
            Directory.Update();
            Assert.Equal("体育新闻", new EntityDirectory(Sports).TBName);
            Assert.Equal(1, new EntityDirectory(Sports).TBTagType);
            // ToolTipText gives the description that Dir set.
            Assert.Equal("体育的说明", new EntityDirectory(Sports).ToolTipText);

            // Starting at parent "0", each directory becomes an option indented by one
            // "&nbsp;&nbsp;|" per level and then "|—". Children follow their parent, and the
            // option whose ID equals the second argument is marked selected. The result here is
            // 新闻, then 体育新闻 two levels deep, then 音乐.
            string Select = EntityDirectory.GetClassSelect("0", Sports.ToString());
            Assert.Equal("<option value=" + News + ">&nbsp;&nbsp;|—新闻</option>"
                + "<option selected value=" + Sports + ">&nbsp;&nbsp;|&nbsp;&nbsp;|—体育新闻</option>"
                + "<option value=" + Music + ">&nbsp;&nbsp;|—音乐</option>", Select);
            Assert.Equal(1, EntityDirectory.GetChildCount(News));
            // Child IDs come back as long values in an ArrayList.
            Assert.Equal(new ArrayList { (long)Sports }, EntityDirectory.GetChildDirID(News));
            Assert.Equal(Sports, EntityDirectory.IsRepeat("体育新闻", News));
            // IsRepeat looks up the name under the given parent and gives 0 when none matches.
            Assert.Equal(0, EntityDirectory.IsRepeat("体育新闻", 0));
            int A = Data(Sports, "a", "http://a", "", DateTime.Now), B = Data(Sports, "b", "http://b", "", DateTime.Now);
            Assert.Equal(A + "," + B, EntityDirectory.GetDataIDByDirId(Sports));
            // The data IDs of a directory come back comma-joined, or empty when there are none.
            Assert.Equal("", EntityDirectory.GetDataIDByDirId(News));
            Directory = new EntityDirectory();
            Directory.TBName = "图片";
            Directory.TBTagType = 1;
            Directory.Update();
            Assert.Equal(1, new EntityDirectory(Directory.TBID).TBTagType);
        }

        [Fact]
        public void UniteDirMovesDataAndAsksOnARepeatedUrl()
        {
            int Old = Dir("旧", 0), New = Dir("新", 0);
            int Unique = Data(Old, "独有", "http://u", "", DateTime.Now);
            int Repeat = Data(Old, "重复", "http://r", "", DateTime.Now);
            int Target = Data(New, "目标", "http://r", "", DateTime.Now);
            Answers Answer = new Answers { More = 0 };
            // With answer 0 the repeated URL is asked about once and skipped: 独有 moves to 新, 重复
            // stays in 旧, and UniteDir returns 1205.
            Assert.Equal(1205, EntityDirectory.UniteDir(Old, New, Answer));
            Assert.Equal(new[] { -1109 }, Answer.Asked);
            Assert.Equal(New, new EntityDataTable(Unique).TBDirectoryID);
            Assert.Equal(Old, new EntityDataTable(Repeat).TBDirectoryID);

            Answer = new Answers { More = 2 };
            Assert.Equal(1205, EntityDirectory.UniteDir(Old, New, Answer));
            // With answer 2 the repeat moves over and the target row with the same URL is deleted;
            // a further merge with nothing left still returns 1205.
            Assert.Equal(New, new EntityDataTable(Repeat).TBDirectoryID);
            Assert.True(new EntityDataTable(Target).IsNew);
            Assert.Equal(1205, EntityDirectory.UniteDir(Old, New, Answer));

            int From = Dir("甲", 0), To = Dir("乙", 0);
            int Kept = Data(From, "重复", "http://k", "", DateTime.Now);
            int Moved = Data(From, "新的", "http://m", "", DateTime.Now);
            Data(To, "目标", "http://k", "", DateTime.Now);
            // Answer 1 skips repeats for all of them without overwriting, so the row whose URL
            // already exists in 乙 stays and the other one moves.
            Assert.Equal(1205, EntityDirectory.UniteDir(From, To, new Answers { More = 1 })); // skip repeats, for all
            Assert.Equal(From, new EntityDataTable(Kept).TBDirectoryID);
            Assert.Equal(To, new EntityDataTable(Moved).TBDirectoryID);
        }

        [Fact]
        public void TagsAreFoundCountedAndListed()
        {
            int News = Dir("新闻", 0), Music = Dir("音乐", 0);
            int Old = Data(News, "旧", "http://1", "手机,价格", DateTime.Now.AddDays(-1));
            int Recent = Data(News, "新", "http://2", "手机", DateTime.Now);
            Data(Music, "歌", "http://3", "价格,R&B", DateTime.Now);
            // A tag with no data, which the lists below leave out.
            Insert("insert into Tags(Name) values('空')");

            EntityTags Phone = EntityTags.GetEntityTagsByName("手机");
            Assert.Equal("手机", Phone.TBName);
            Assert.Null(EntityTags.GetEntityTagsByName("电脑"));
            Assert.True(EntityTags.IsRepeat("价格"));
            Assert.False(EntityTags.IsRepeat("电脑"));
            DataTable ByTag = EntityTags.GetAllDataByTag(Phone.TBID);
            // Data for a tag come newest first.
            Assert.Equal(new object[] { (long)Recent, (long)Old }, new[] { ByTag.Rows[0]["ID"], ByTag.Rows[1]["ID"] });
            Assert.Equal("手机,价格", new EntityDataTable(Old).GetAllTagsByDataId());

            EntityTags[] InNews = EntityTags.GetEntityTagsByDirID(News);
            Assert.Equal(new[] { "手机", "价格" }, Array.ConvertAll(InNews, t => t.TBName));
            // Tags used in a directory carry how many of its rows use them, with the most used
            // first here.
            Assert.Equal(new[] { 2, 1 }, Array.ConvertAll(InNews, t => t.Sum));
            // GetAllTags lists only the three tags in use, not 空.
            Assert.Equal(3, EntityTags.GetAllTags().Rows.Count);

            XmlDocument Xml = new XmlDocument();
            Xml.LoadXml(ReadWriteConfig.GetTags_XML().Replace("encoding='GB2312'", ""));
            XmlNodeList Tags = Xml.SelectNodes("/root/tags");
            Assert.Equal(3, Tags.Count);
            // The ampersand in R&B comes back unescaped from the tagsname attribute.
            Assert.Equal("R&B", Tags[0].Attributes["tagsname"].Value);
            Assert.Equal("2", Tags[2].Attributes["sum"].Value);
        }

        [Fact]
        public void SiteGroupsAndWebSites()
        {
            // Insert returns the new row's ID.
            int Group = Insert("insert into SiteGroup(Name,[Desc],ParentID,charge) values('门户','大站',0,3)");
            int Sub1 = Insert("insert into SiteGroup(Name,ParentID) values('新闻站'," + Group + ")");
            int Sub2 = Insert("insert into SiteGroup(Name,ParentID) values('博客站'," + Group + ")");
            Insert("insert into Rule(GroupID) values(" + Group + ")");
            int Sina = Insert("insert into WebSite(Name,Url,ParentID) values('新浪','http://sina'," + Group + ")");
            int Sohu = Insert("insert into WebSite(Name,Url,ParentID) values('搜狐','http://sohu'," + Sub1 + ")");
            Insert("insert into WebSite(Name,Url,ParentID) values('网易','http://163',99)");

            EntitySiteGroup SiteGroup = new EntitySiteGroup(Group);
            Assert.Equal(new object[] { "门户", "大站", 3 }, new object[] { SiteGroup.TBName, SiteGroup.TBDesc, SiteGroup.TBcharge });
            int[] IDs; string[] Names;
            SiteGroup.GetSubIDNames(out IDs, out Names);
            // Sub-groups come back with IDs and names in the same order, the later-added 博客站
            // first.
            Assert.Equal(new[] { Sub2, Sub1 }, IDs);
            Assert.Equal(new[] { "博客站", "新闻站" }, Names);
            Assert.Single(EntitySiteGroup.GetSiteGroupRule(Group).Rows);
            Assert.Equal("新浪", EntitySiteGroup.GetSiteGroup(Group).Rows[0]["Name"]);
            // Both GetSiteGroup and GetTraitWebState list the group's own web site, 新浪.
            Assert.Equal("http://sina", EntityWebSite.GetTraitWebState(Group).Rows[0]["Url"]);

            Assert.Equal(2, EntityWebSite.GetWebSiteByIDs("WebSite", Group + "," + Sub1).Rows.Count);
            Assert.Single(EntityWebSite.GetWebSiteByIDs("WebSite", "3," + Sina).Rows);
            Assert.Equal(2, EntityWebSite.GetWebSiteByIDs("3," + Sina).Rows.Count);

            Insert("insert into TaskWebSite(TaskID,WebSiteID) values(1," + Sohu + ")");
            // DeleteValidate removes the web sites that no TaskWebSite row points to, so only 搜狐
            // is left.
            new EntityWebSite("WebSite").DeleteValidate();
            DataTable Left = EntityBaseID.GetTable("select * from WebSite");
            Assert.Single(Left.Rows);
            Assert.Equal("搜狐", new EntityWebSite(Sohu).TBName);
        }

        [Fact]
        public void UploadDataCarriesKeywordsAndCountsUploaded()
        {
            int News = Dir("新闻", 0);
            int A = Data(News, "<b>标题</b>", "http://a?x=1&y=2", "手机,价格", DateTime.Now);
            int B = Data(News, "二", "", "", DateTime.Now);
            EntityDBTDataTable DBT = new InfoDataBase(EntityBase.DBO).DBTDataTable;
            // Only B is marked uploaded; the non-numeric entry x changes nothing.
            DBT.UpdateUploadStatus(B + ",x");
            int Uploaded;
            // Spaces and an entry that is not a plain number do not widen the result: only A and B
            // come back. Uploaded counts the one row already marked, and Keywords holds the
            // comma-joined tags.
            DataTable dt = DBT.GetUploadData(A + ", " + B + ",0 or 1=1", out Uploaded);
            Assert.Equal(2, dt.Rows.Count);
            Assert.Equal(1, Uploaded);
            Assert.Equal("手机,价格", dt.Rows[0]["Keywords"]);
            // A list with no usable ID gives null.
            Assert.Null(DBT.GetUploadData("x", out Uploaded));

            // With a URL the match is by URL and the title is not checked; with an empty URL the
            // title decides, and an empty title with an empty URL matches nothing.
            Assert.True(DBT.IsExistData(News, "不管", "http://a?x=1&y=2"));
            Assert.True(DBT.IsExistData(News, "二", ""));
            Assert.False(DBT.IsExistData(News, "二'", ""));
            Assert.False(DBT.IsExistData(News, "", ""));
            Assert.Equal(A, DBT.QueryDataID(News, "<b>标题</b>", "http://a?x=1&y=2"));
            Assert.Equal(B, DBT.QueryDataID(News, "二", ""));
            // No match gives 0.
            Assert.Equal(0, DBT.QueryDataID(News, "<b>标题</b>", "http://b"));

            XmlDocument Xml = new XmlDocument();
            // Markup in the title and content survives the Xml round trip as text, and the path
            // argument becomes the appendixs/file link.
            Xml.LoadXml(new CreateUploadData().CreateData(dt, "/files/"));
            XmlNode Item = Xml.SelectSingleNode("/items/item");
            Assert.Equal("<b>标题</b>", Item["title"].InnerText);
            Assert.Equal("<p><b>标题</b></p>", Item["content"].InnerText);
            Assert.Equal("手机,价格", Item["Keywords"].InnerText);
            Assert.Equal("/files/", Item.SelectSingleNode("appendixs/file").Attributes["link"].Value);
        }
    }
}
