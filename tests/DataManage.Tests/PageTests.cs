/*
 * Checks the HTML pages that ReadWriteConfig and CreateHtmlFile fill from the templates in
 * modepage: data and mail lists with paging and sorting, edit, view, trait, tag, task, job, index
 * and add pages, an XML channel file, and a few text helpers. Each test renders into the per-test
 * Folder, reads the file back with Page and asserts on exact fragments. NoTagLeft confirms that no
 * template placeholder survived. The constructor seeds two directories and two data rows, and
 * their generated IDs appear inside the expected links and option tags.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Text;
using System.Xml;
using SYRAVIO.GeneralBase;
using SYRAVIO.VALBETOR.DataManage.Comm;
using SYRAVIO.VALBETOR.DataManage.Entity;
using Xunit;

namespace DataManage.Tests
{
    public class PageTests : DatabaseTest
    {
        /// <summary>
        /// Database IDs created in the constructor. The directory IDs are used to build the
        /// expected navigation and selected-option markup.
        /// </summary>
        private int News, Sports, First, Second;

        /// <summary>
        /// Builds a two-level directory tree, with News at the root (parent 0) and Sports under it,
        /// then adds two data rows under Sports. The first row's title contains markup and it
        /// carries the keywords 手机,价格, so the later asserts can check escaping and keyword output.
        /// </summary>
        public PageTests()
        {
            News = LibraryTests.Dir("新闻", 0);
            Sports = LibraryTests.Dir("体育", News);
            First = LibraryTests.Data(Sports, "<b>粗体</b>", "http://a", "手机,价格", DateTime.Now);
            Second = LibraryTests.Data(Sports, "第二条", "http://b", "", DateTime.Now);
            // Marks only the first row as changed and uploaded, so the list page is expected to
            // show the uploaded image for it.
            EntityBaseID.ExecuteSql("update DataTable set IsChangeText=1,Upload=1 where ID=" + First);
        }

        /// <summary>
        /// Reads back a page that was written into this test's own Folder.
        /// </summary>
        private string Page(string Name)
        {
            return File.ReadAllText(Folder + Name);
        }

        /// <summary>
        /// Either prefix left in the output means a template tag was not replaced.
        /// </summary>
        private static void NoTagLeft(string Page)
        {
            Assert.DoesNotContain("<MELDEZA:", Page);
            Assert.DoesNotContain("<ZHLD:", Page);
        }

        [Fact]
        public void StaticPageListsDataWithPagingFromProgramIni()
        {
            DataTable dt = EntityBaseID.GetTable("select * from DataTable order by ID");
            // Navigation walks from Sports up to its parent, so News comes before 体育, and each
            // level becomes a meldeza_go_dir link.
            string Navigation = ReadWriteConfig.GetNavigationByDirID(Sports, "");
            Assert.Equal(" -> <a href='javascript:meldeza_go_dir(" + News + ")' class='shenhuang' >新闻</a> -> <a href='javascript:meldeza_go_dir("
                + Sports + ")' class='shenhuang' >体育</a>", Navigation);
            // Renders page 1 sorted on TBTitle. With 3 as the total and 2 per page, the footer
            // reads "3 / 2 1/2", the next link points to page 2 and the previous image is the
            // disabled one.
            ReadWriteConfig.SetStaticPage(dt, Template("InfoList.htm"), Folder + "1.htm", 3, 1, 2, "TBTitle", "手机", Navigation);
            string Html = Page("1.htm");
            NoTagLeft(Html);
            Assert.Contains("<title>体育 - 网络信息采集器</title>", Html);
            // The title is HTML-escaped in the list, so its markup shows as text and is not
            // rendered.
            Assert.Contains(">&lt;b&gt;粗体&lt;/b&gt;</a>", Html);
            Assert.Contains(">第二条</a>", Html);
            Assert.Contains("bgcolor=\"#F2F2F2\"", Html);
            Assert.Contains("<img src=\"images/uploaded.gif\">", Html);
            Assert.Contains("<a href='javascript:meldeza_go_page(2)'><img src=\"images/next.gif\">", Html);
            Assert.Contains("<a ><img src=\"images/previous_no.gif\">", Html);
            // The header of the column named by the sort field gets the order_on class.
            Assert.Contains("<th class=\"order_on\">标题", Html);
            Assert.Contains("3 / 2 1/2", Html);

            // On page 2 of 2 the links reverse: next is disabled and previous goes to page 1.
            // Sorting by TBCreateTime turns the title header to order_off.
            ReadWriteConfig.SetStaticPage(dt, Template("InfoList.htm"), Folder + "2.htm", 3, 2, 2, "TBCreateTime", "", Navigation);
            Html = Page("2.htm");
            Assert.Contains("<a ><img src=\"images/next_no.gif\">", Html);
            Assert.Contains("<a href='javascript:meldeza_go_page(1)'><img src=\"images/previous.gif\">", Html);
            Assert.Contains("<th class=\"order_off\">标题", Html);
        }

        [Fact]
        public void MailPageShowsAttachmentNames()
        {
            // Slave holds a comma-separated list of attachment paths, and the page must show only
            // each file name. The Max value 2048 is expected as 2.00K (2048 / 1024).
            Insert("insert into Email(Name,Addresser,Content,Slave,TaskID,Max,SearchIndex) values('你好','\"张三\"<z@a.com>','内容',"
                + "'sourcefile/sourceMail/1/1/a.txt,sourcefile/sourceMail/1/1/报告.doc',1,2048,1)");
            // A second mail, already read, so the list holds two rows.
            Insert("insert into Email(Name,ReadState,SearchIndex) values('二',1,0)");
            // The navigation for a task links the folder name through meldeza_go_task with
            // "taskID|folder" and puts the type name in front.
            string Navigation = ReadWriteConfig.SetNavigationByTaskID(1, "收件箱", "邮件");
            Assert.Equal("邮件 -> <a href=javascript:meldeza_go_task('1|收件箱')>收件箱</a>", Navigation);
            ReadWriteConfig.SetStaticMailPage(EntityBaseID.GetTable("select * from Email order by ID"), Template("MailList.htm"), Folder + "m.htm",
                2, 1, 10, "TBName", "", Navigation, 1);
            string Html = Page("m.htm");
            NoTagLeft(Html);
            Assert.Contains("title='点击打开附件'>a.txt</a>", Html);
            Assert.Contains("title='点击打开附件'>报告.doc</a>", Html);
            // The sender's angle brackets are escaped, so the address stays visible.
            Assert.Contains("\"张三\"&lt;z@a.com&gt;", Html);
            Assert.Contains("<td>2.00K</td>", Html);
            // The page title is built from the navigation followed by "_" and the type name.
            Assert.Contains("<title> <a href=javascript:meldeza_go_task('1|收件箱')>收件箱</a>_邮件 ", Html);
        }

        [Fact]
        public void EditPageFollowsAuthorship()
        {
            // Loads the first seeded row and sets only its source before rendering.
            EntityDataTable Data = new EntityDataTable(First);
            Data.TBSource = "原创";
            ReadWriteConfig.SetEditInfoPage(Data, Template("InfoEdit.htm"), Folder + "e1.htm");
            string Html = Page("e1.htm");
            NoTagLeft(Html);
            // A source of 原创 checks the original radio button and leaves the reship text box
            // empty.
            Assert.Contains("value=\"0\" checked>原创", Html);
            Assert.Contains("value=\"1\" >转载 <input name=\"reship\" value=\"\">", Html);
            Assert.Contains("<option selected value=" + Sports + ">", Html);
            Assert.Contains("value=\"手机,价格\"", Html);
            // The stored markup appears wrapped in a paragraph and escaped, so the editor receives
            // it as text.
            Assert.Contains("&lt;p&gt;&lt;b&gt;粗体&lt;/b&gt;&lt;/p&gt;", Html);

            // Any other source checks the reship radio, puts the source into the reship box and
            // sets sourcevalue to 1.
            Data.TBSource = "新浪";
            ReadWriteConfig.SetEditInfoPage(Data, Template("InfoEdit.htm"), Folder + "e2.htm");
            Html = Page("e2.htm");
            Assert.Contains("value=\"0\" >原创", Html);
            Assert.Contains("value=\"1\" checked>转载 <input name=\"reship\" value=\"新浪\">", Html);
            Assert.Contains("name=\"sourcevalue\" value=\"1\"", Html);
        }

        [Fact]
        public void InfoPageTraitPageTagsPageAndMailContent()
        {
            int Resource = Insert("insert into Resource(Name) values('网页')");
            // Gives the first row a resource, an image and a two-line description, so the view
            // page has every part to show.
            EntityBaseID.ExecuteSql("update DataTable set ResourceID=" + Resource + ",Image='pic.jpg',[Desc]='一\r\n二' where ID=" + First);
            // The delegate supplies the image size, 40 by 30. Those numbers reappear as width=40
            // and height=30 in the IMG tag, whose src gets a ../ prefix.
            ReadWriteConfig.SetStaticInfoDelate(new EntityDataTable(First), Template("InfoView.htm"), Folder + "v.htm",
                delegate (string Image, out int Width, out int Height) { Width = 40; Height = 30; });
            string Html = Page("v.htm");
            NoTagLeft(Html);
            Assert.Contains("资源 网页 已上传 图片资源", Html);
            // A CRLF in the description becomes <br> followed by two &nbsp; of indent.
            Assert.Contains("<IMG height=30 alt='' src='../pic.jpg' width=40 align=right>一<br>&nbsp;&nbsp;二", Html);
            Assert.Contains("meldeza_go_dir(" + Sports + ")", Html);

            DataTable Sites = new DataTable();
            Sites.Columns.Add("Name");
            Sites.Columns.Add("Url");
            for (int i = 1; i <= 5; i++) Sites.Rows.Add("站" + i, "http://" + i);
            // Five sites are given. The first becomes the iframe source and the checked a0 radio.
            ReadWriteConfig.SetTraitPage(Template("Trait.htm"), Folder + "t.htm", Sites, "特性");
            Html = Page("t.htm");
            NoTagLeft(Html);
            Assert.Contains("<iframe id=\"web\" src=\"http://1\">", Html);
            // Exactly two rows are expected, with a new row starting after 站4: four sites in the
            // first row and the fifth in the second.
            Assert.Equal(2, Html.Split("<tr>").Length - 1);
            Assert.Contains("站4</td></tr><tr><td>", Html);
            Assert.Contains("checked  NAME='a0' value='http://1'", Html);

            // The tags page is expected to list 手机, which is one of the first row's keywords.
            ReadWriteConfig.SetAllTags(Template("Tags.htm"), Folder + "tags.htm");
            Html = Page("tags.htm");
            NoTagLeft(Html);
            Assert.Contains("tagsname='手机'", Html);
            // For the "tag" kind, the navigation is a single link with an empty href and no parent
            // chain.
            Assert.Equal(" -> <a href='' class='shenhuang' >手机</a>", ReadWriteConfig.GetNavigationByDirID(EntityTags.GetEntityTagsByName("手机").TBID, "tag"));

            // The stored content has a meta tag and a CRLF line break.
            int Mail = Insert("insert into Email(Name,Content) values('信','<meta charset=utf-8>第一行\r\n第二行')");
            ReadWriteConfig.SetEmailContent(Mail, Folder + "mail.htm");
            // The file is read as UTF-8. The CRLF must become <BR> and the meta tag must be
            // written unchanged.
            Assert.Equal("<meta charset=utf-8>第一行<BR>第二行", File.ReadAllText(Folder + "mail.htm", Encoding.UTF8));
        }

        [Fact]
        public void TaskPageMarksKeywords()
        {
            // Saves a row whose title has 手机 and Phone and whose description has a link, so the
            // keyword marking can be checked on both.
            int Data = EntityTaskData.SaveInfos(1, 2, 1, new[] { "新手机 Phone", "http://a", "<a href='phone.htm'>phone</a> 降价", "作者", "新浪", "" }, false, false);
            EntityTaskData.SaveInfos(1, 1, 1, new[] { "旧闻", "http://b", "desc", "", "", "" }, false, true);
            // Sets the saved and read flags on the first row, which are expected as the saved.gif
            // and read.gif images.
            EntityBaseID.ExecuteSql("update TaskData set IsSaved=1,ReadSign=1 where ID=" + Data);
            DataTable dt = EntityBaseID.GetTable("select * from TaskData order by ID");
            CreateHtmlFile Writer = new CreateHtmlFile(Folder, new ReadWriteConfig());
            string Navigation = ReadWriteConfig.SetNavigationByTaskID(1, "新闻", "手机");
            // Renders with the keywords 手机 and phone and no search text.
            Writer.SetStaticTaskPage(dt, Template("TaskList.htm"), Folder + "task.htm", 2, 1, 10, 1, "", "3", Navigation, 2, new[] { "手机", "phone" });
            string Html = Page("task.htm");
            NoTagLeft(Html);
            // Marking ignores case, because Phone is marked for the keyword phone.
            Assert.Contains(">新<font color=red>手机</font> <font color=red>Phone</font></a>", Html);
            // Only text is marked. The href value phone.htm inside the tag is left alone.
            Assert.Contains("<a href='phone.htm'><font color=red>phone</font></a> 降价", Html);
            Assert.Contains("<title>新闻_手机  - 网络信息采集器</title>", Html);
            Assert.Contains("value=\"1\" checked>已删除", Html);
            Assert.Contains("value=\"3\" selected>发布时间", Html);
            Assert.Contains("<img src=\"images/saved.gif\"><img src=\"images/undisposed.gif\"><img src=\"images/read.gif\">", Html);
            Assert.Contains("style=\"display:none\">删除", Html);

            // With search text 降价 and a 0 in place of the earlier 1, the expected page marks the
            // search text in the description and leaves the title unmarked, even though 手机 is
            // still passed.
            Writer.SetStaticTaskPage(dt, Template("TaskList.htm"), Folder + "search.htm", 2, 1, 10, 0, "降价", "0", Navigation, 2, new[] { "手机" });
            Html = Page("search.htm");
            Assert.Contains(">新手机 Phone</a>", Html);
            Assert.Contains("</a> <font color=red>降价</font>", Html);
        }

        [Fact]
        public void JobIndexAddAndXmlPages()
        {
            // Loads one job from the text after the ^ separator. Several elements are empty, so
            // blank columns are covered.
            EntityJob.SetJobTable("head^<jobs><job><ID>5</ID><Name>程序员</Name><EnterpriseName>公司</EnterpriseName><EnterpriseID>9</EnterpriseID>"
                + "<EnterpriseInfo /><Type>软件</Type><Salary /><Scale>100人</Scale><Address>北京</Address><Degree>本科</Degree><OtherLanguage />"
                + "<Description>写程序</Description><PubDate>2008-5-6</PubDate><TimeLimit>30天</TimeLimit><Experience /><AgeRequest /><Amount />"
                + "<Status>0</Status></job></jobs>", 1, 1);
            CreateHtmlFile Writer = new CreateHtmlFile(Folder, new ReadWriteConfig());
            Writer.SetJobTaskPage(EntityBaseID.GetTable("select * from Job"), Template("JobList.htm"), Folder + "job.htm", 1, 1, 10, 0, "",
                new[] { "TBEnterpriseName", "TBPubDate", "SearchIndex" }, "", 1, null);
            string Html = Page("job.htm");
            NoTagLeft(Html);
            Assert.Contains("<option selected>发布日期</option><option >职位名称</option>", Html);
            Assert.Contains("<option selected>企业名称</option>", Html);
            Assert.Contains("<option selected>新职位</option>", Html);
            Assert.Contains("<img src=\"images/2212.gif\">", Html);
            // PubDate 2008-5-6 is expected in zero-padded form as 2008-05-06.
            Assert.Contains("<td>2008-05-06</td><td>30天</td><td>100人</td><td>软件</td>", Html);
            Assert.Contains("<title>网络信息采集器</title>", Html);

            // Each entry is "ID\nname\nall count\nnew count". The totals in the page are sums over
            // both entries: 10 + 5 = 15 rows and 2 + 1 = 3 new.
            Writer.SetModeIndexPage(Template("Index.htm"), Folder + "index.htm", new ArrayList { "1\n手机\n10\n2", "2\n电脑\n5\n1" });
            Html = Page("index.htm");
            NoTagLeft(Html);
            Assert.Contains("任务 2 个： <a href='actiondo:zhld_task_go_task=1'>手机</a>,<a href='actiondo:zhld_task_go_task=2'>电脑</a> ", Html);
            Assert.Contains("共有数据 15 条，新数据 3 条", Html);

            // The text lines get two &nbsp; of indent, the CRLF becomes <br> and the trailing < is
            // escaped. The directory passed is preselected.
            Writer.SetAddInfoPage(Sports, Template("InfoAdd.htm"), Folder + "add.htm", new[] { "手机", "标题", "一\r\n  二<", null, "摘要" }, "http://a", null);
            Html = Page("add.htm");
            NoTagLeft(Html);
            Assert.Contains("<option selected value=" + Sports + ">", Html);
            Assert.Contains("<div>&nbsp;&nbsp;一<br>&nbsp;&nbsp;二&lt;</div>", Html);
            Assert.Contains("value=\"http://a\"", Html);
            // In the modify form the directory comes from the first array element and the record
            // ID from the last one, 7, which goes into the hidden id field.
            Writer.SetAddInfoPage(0, Template("InfoModify.htm"), Folder + "edit.htm", null, null,
                new[] { News.ToString(), "2008-1-1", "张三", "1", "", "新浪", "a.jpg", "a.htm", "7" });
            Html = Page("edit.htm");
            NoTagLeft(Html);
            Assert.Contains("<option selected value=" + News + ">", Html);
            Assert.Contains("value=\"0\" checked>原创", Html);
            Assert.Contains("name=\"id\" value=\"7\"", Html);

            DataTable dt = EntityBaseID.GetTable("select ID,Title from DataTable order by ID");
            // The title fragment goes straight under the channel root, and each table row becomes
            // a data/item element with one child per column.
            Writer.WriteXmlFile(Folder + "channel.xml", "<title>频道</title>", dt);
            XmlDocument Xml = new XmlDocument();
            Xml.Load(Folder + "channel.xml");
            Assert.Equal("频道", Xml.SelectSingleNode("/channel/title").InnerText);
            // InnerText returns the title's original markup, which shows it was escaped only once
            // in the file.
            Assert.Equal("<b>粗体</b>", Xml.SelectSingleNode("/channel/data/item/Title").InnerText);
        }

        [Fact]
        public void SettingsAndTextHelpers()
        {
            // Writes the URL list and reads it back through SetWebUrl, and the order must be kept.
            ReadWriteConfig.WriteWebUrl(new ArrayList { "http://a", "http://b", "http://c" });
            ArrayList Urls = new ArrayList();
            ReadWriteConfig.SetWebUrl(Urls);
            Assert.Equal(new ArrayList { "http://a", "http://b", "http://c" }, Urls);

            // The GetString results fit a width in which a Chinese character counts two and a
            // letter one. 中文a is 2+2+1 = 5, so it is cut and gets "...". 中文abc is exactly 7, so it
            // is returned whole.
            Assert.Equal("中文a...", ReadWriteConfig.GetString("中文abc", 5));
            Assert.Equal("中文abc", ReadWriteConfig.GetString("中文abc", 7));
            Assert.Equal("中...", ReadWriteConfig.Return_sortstring("中文abc", 2));
            Assert.Equal("abc", ReadWriteConfig.Return_sortstring("abc", 2));
            // transferrStr escapes only <, > and &, and leaves quotes alone. Both transferrStrAll
            // versions also escape double and single quotes.
            Assert.Equal("&lt;a href=\"x\"&gt;&amp;", ReadWriteConfig.transferrStr("<a href=\"x\">&"));
            Assert.Equal("&lt;a&gt;&quot;&apos;&amp;", ReadWriteConfig.transferrStrAll("<a>\"'&"));
            Assert.Equal("&lt;a&gt;&quot;&apos;&amp;", CreateHtmlFile.transferrStrAll("<a>\"'&"));
        }
    }
}
