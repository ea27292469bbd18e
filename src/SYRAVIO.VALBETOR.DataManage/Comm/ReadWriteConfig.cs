/*
 * Turns template files into static HTML pages by replacing placeholder strings with data, where
 * both the placeholder texts and many replacement fragments come from an INI file read through the
 * Win32 profile-string functions. ApplicationPath must be assigned before any other call, because
 * its setter is the only place that sets the INI path shared by ReadConfig and WriteConfig. Each
 * page builder follows the same path: it reads a template with Encoding.Default, replaces tags
 * named in the PageTempletTag section with row or entity values and with '|'-separated choices
 * from the PageTemple or FormLabel sections, expands server-info tags through ReadServerInfo, and
 * overwrites the output file. List pages cut the template at InfoBeginTag and InfoEndTag, repeat
 * the middle part once per DataTable row, and fill paging links from count, page and pagelist.
 * Shared helpers escape HTML, shorten text by a weighted character width, build breadcrumbs and
 * mark search keywords in red.
 */
using System;
using System.Collections;
using System.Data;

using System.Runtime.InteropServices;
using System.IO;
using System.Text;
using SYRAVIO.GeneralBase;
using SYRAVIO.MIGnet.Base;
using SYRAVIO.VALBETOR.DataManage.Entity;


namespace SYRAVIO.VALBETOR.DataManage.Comm
{
    /// <summary>
    /// 读写系统文件 的摘要说明。
    /// </summary>
    public class ReadWriteConfig : IReadSetting
    {
        //ini 配置文件名
        private static string filename;
        //站点根目录
        private static string AppPath;
        //绘制标记起点（非英文字符，英文关键字匹配不到标记内）
        public static string signBegin = "\uE000";
        //绘制标记终点
        public static string signEnd = "\uE001";

        #region ini 读写
        // 声明INI文件的读写操作函数
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);
        /// <summary>
        /// The third argument is the value that gets written, even though it is named def;
        /// WriteConfig passes its values string here.
        /// </summary>
        [DllImport("kernel32")]
        private static extern int WritePrivateProfileString(string section, string key, string def, string filePath);

        #endregion

        /// <summary>
        /// Holds the application root. Besides locating the INI file, it is prepended to stored
        /// relative source-file paths on the info and task pages.
        /// </summary>
        static public string ApplicationPath
        {
            set
            {
                AppPath = value;
                // The value is concatenated with no separator, so it must end with one:
                // "D:\\app\\" gives "D:\\app\\Program.ini".
                filename = value + "Program.ini";
            }
            get
            {
                return AppPath;
            }
        }
        /// <summary>
        /// Reads into a 255-character buffer, and GetPrivateProfileString truncates longer values
        /// to fit. A missing section or key returns the "" default, and the character count the API
        /// returns is discarded. The page builders call this once for every placeholder, and
        /// String.Replace throws ArgumentException when the tag it returns is "".
        /// </summary>
        static public string ReadConfig(string GroupName, string key)
        {
            StringBuilder temp = new StringBuilder(255);
            GetPrivateProfileString(GroupName, key, "", temp, 255, filename);
            return temp.ToString();
        }
        /// <summary>
        /// Implements IReadSetting by forwarding to the static reader, so instance callers read the
        /// same INI file as the static helpers.
        /// </summary>
        public string ReadString(string GroupName, string Key)
        {
            return ReadConfig(GroupName, Key);
        }
        /// <summary>
        /// Returns the Win32 result unchanged: nonzero on success and zero on failure.
        /// </summary>
        static public int WriteConfig(string GroupName, string key, string values)
        {
            return WritePrivateProfileString(GroupName, key, values, filename);
        }

        //按类别ID设置导航栏
        static public string GetNavigationByDirID(int dirid, string status)
        {
            string str = "";
            // Only the exact status "tag" builds a one-level tag crumb. Any other value, including
            // the "" passed by SetStaticInfoDelate, walks the directory tree.
            if (status != "tag")
                SetNavigationByDirID(dirid, ref str);
            else
                SetNavigationByTagsID(dirid, ref str);
            return str;
        }
        /// <summary>
        /// Recurses to the parent before appending its own link, so the root comes out first. For
        /// directory 7 with parent 3, and 3 with parent 0, the result is " -&gt; 3's link -&gt; 7's
        /// link". Each level loads a fresh EntityDirectory, and the text always starts with " -&gt;
        /// ".
        /// </summary>
        static void SetNavigationByDirID(int dirid, ref string str)
        {
            EntityDirectory ed = new EntityDirectory(dirid);
            if (ed.TBParentID != 0)
            {
                SetNavigationByDirID(ed.TBParentID, ref str);
            }
            // The link calls a page script with the directory's TBID, and the name is inserted
            // without HTML escaping.
            str += " -> <a href='javascript:meldeza_go_dir(" + ed.TBID + ")' class='shenhuang' >" + ed.TBName + "</a>";
        }
        //设置标签导航
        static void SetNavigationByTagsID(int dirid, ref string str)
        {
            // Produces one crumb with an empty href. SetStaticPage later strips href='' so that
            // this crumb renders as plain text.
            EntityTags et = new EntityTags(dirid);
            str += " -> <a href='' class='shenhuang' >" + et.TBName + "</a>";
        }
        //设置邮件
        static public void SetEmailContent(int id, string url)
        {
            // Picks the file encoding by a case-insensitive search of the content itself. "utf-8"
            // is tested first, so content that mentions both names gets UTF-8. "gb2312" maps to
            // Encoding.Unicode, and anything else gets Encoding.Default. The false argument
            // overwrites any existing file at url.
            EntityEmail ee = new EntityEmail(id);
            StreamWriter sw = null;
            if (ee.TBContent.ToLower().IndexOf("utf-8") != -1)
                sw = new StreamWriter(url, false, Encoding.UTF8);
            else if (ee.TBContent.ToLower().IndexOf("gb2312") != -1)
                sw = new StreamWriter(url, false, Encoding.Unicode);
            else
                sw = new StreamWriter(url, false, Encoding.Default);
            // Content holding "DOCTYPE" (case-sensitive) is treated as a full HTML document and
            // only loses its CRLFs. Any other content has each CRLF turned into <BR>, while a lone
            // LF is left as it is.
            sw.Write(ee.TBContent.IndexOf("DOCTYPE") != -1 ? ee.TBContent.Replace("\r\n", "") : ee.TBContent.Replace("\r\n", "<BR>"));
            sw.Close();
        }
        //按任务ID设置导航栏
        static public string SetNavigationByTaskID(int taskid, string str, string taskname)
        {
            // Builds "taskname -> link", where the link argument is "id|label". For taskid 5, str
            // "News" and taskname "T", the result is "T -> <a
            // href=javascript:...('5|News')>News</a>". _Del_SetStaticTaskPage2 later relies on the
            // "-", "=" and ")" in this shape.
            string value = taskname;
            string str2 = taskid + "|" + str;
            value += " -> <a href=javascript:meldeza_go_task('" + str2 + "')>" + str + "</a>";
            return value;
        }

        /// <summary>
        /// 返回标签的XMl
        /// </summary>
        /// <returns></returns>
        static public string GetTags_XML()
        {
            // Builds the XML by string concatenation, so the encoding named in the declaration is
            // only text; the bytes depend on the writer that stores the page. The columns Id,
            // Name, Initial and sum must exist. An empty table yields the declaration followed by
            // "<root></root>".
            DataTable dt = EntityTags.GetAllTags();
            string strTagsXml = "<?xml version='1.0' encoding='GB2312' ?><root>";
            for (int i = 0; i < dt.Rows.Count; i++)
            {

                string id = dt.Rows[i]["Id"].ToString();
                // Attributes are delimited by single quotes, so a name such as "it's" needs the
                // &apos; that transferrStrAll adds.
                string Name = transferrStrAll(dt.Rows[i]["Name"].ToString());
                // Initial is escaped for & only, while id and sum are inserted as they are.
                string Initial = dt.Rows[i]["Initial"].ToString().Replace("&", "&amp;");
                string Sum = dt.Rows[i]["sum"].ToString();
                strTagsXml += "<tags"
                + " id='" + id + "'"
                + " tagsname='" + Name + "'"
                + " initial='" + Initial + "'"
                + " sum='" + Sum + "' />";
            }
            strTagsXml += "</root>";
            return strTagsXml;
        }
        //设置首页的静态页面
        static public void _Del_SetModeIndexPage2(string modepage, string staticpage, ArrayList taskS)
        {
            // Each taskS entry is a string with '\n' between its four fields: id, name, total
            // count and new count. "12\nNews\n40\n3" gives a link to 12 labelled News, adds 40 to
            // allcount and adds 3 to newcount. An entry with fewer than four parts throws
            // IndexOutOfRangeException, and non-numeric counts throw FormatException.
            System.IO.StreamReader sr = new StreamReader(modepage, Encoding.Default);
            string source = sr.ReadToEnd();
            sr.Close();


            string list = "";
            int newcount = 0;
            int allcount = 0;
            for (int i = 0; i < taskS.Count; i++)
            {
                // Puts a comma before every link except the first.
                list += i > 0 ? "," : "";
                list += "<a href='actiondo:meldeza_task_go_task=" + taskS[i].ToString().Split('\n')[0] + "'>"
                    + taskS[i].ToString().Split('\n')[1] + "</a>";
                allcount += System.Convert.ToInt32(taskS[i].ToString().Split('\n')[2]);
                newcount += System.Convert.ToInt32(taskS[i].ToString().Split('\n')[3]);
            }
            // The task list is padded with a space on each side. The totals are summed over every
            // entry before any replacement happens.
            source = source.Replace(ReadConfig("PageTempletTag", "ModeTasks"), " " + list + " ");
            source = source.Replace(ReadConfig("PageTempletTag", "ModeAllData"), allcount.ToString());
            source = source.Replace(ReadConfig("PageTempletTag", "ModeNewDataCount"), newcount.ToString());
            //任务
            source = source.Replace(ReadConfig("PageTempletTag", "ModeIndexTaskSum"), taskS.Count.ToString());


            // Overwrites staticpage using the same Encoding.Default that was used to read the
            // template.
            StreamWriter sw = new StreamWriter(staticpage, false, Encoding.Default);
            sw.Write(source);
            sw.Close();
        }

        //设置特性内容
        static public void SetTraitPage(string modepage, string staticpage, DataTable dt, string title)
        {
            // Lays the rows out as table rows of four radio buttons that all share the name a0, so
            // only one choice can be active. Row 0 is pre-checked, and its Url also fills
            // TraitFistWebState.
            System.IO.StreamReader sr = new StreamReader(modepage, Encoding.Default);
            string source = sr.ReadToEnd();
            sr.Close();

            source = source.Replace(ReadConfig("PageTempletTag", "TraitTitle"), title);

            string list = "";
            // Steps by four. With 6 rows, i=0 emits rows 0 to 3 and i=4 emits rows 4 and 5.
            for (int i = 0; i < dt.Rows.Count; i += 4)
            {
                list += "<tr>";
                if (i == 0)
                {
                    source = source.Replace(ReadConfig("PageTempletTag", "TraitFistWebState"), dt.Rows[i]["Url"].ToString());
                    list += "<td><input type=radio checked  NAME='a0' value='" + dt.Rows[i]["Url"].ToString() + "' onclick=setWebUrl(this.value)>" + dt.Rows[i]["Name"].ToString() + "</td>";
                }
                else
                    list += "<td><input type=radio   NAME='a0' value='" + dt.Rows[i]["Url"].ToString() + "' onclick=setWebUrl(this.value)>" + dt.Rows[i]["Name"].ToString() + "</td>";

                // These bounds checks stop the last, partial table row at the final data row.
                if (i + 1 < dt.Rows.Count)
                    list += "<td><input type=radio   NAME='a0' value='" + dt.Rows[i + 1]["Url"].ToString() + "' onclick=setWebUrl(this.value)>" + dt.Rows[i + 1]["Name"].ToString() + "</td>";
                if (i + 2 < dt.Rows.Count)
                    list += "<td><input type=radio   NAME='a0' value='" + dt.Rows[i + 2]["Url"].ToString() + "' onclick=setWebUrl(this.value)>" + dt.Rows[i + 2]["Name"].ToString() + "</td>";
                if (i + 3 < dt.Rows.Count)
                    list += "<td><input type=radio  NAME='a0' value='" + dt.Rows[i + 3]["Url"].ToString() + "' onclick=setWebUrl(this.value)>" + dt.Rows[i + 3]["Name"].ToString() + "</td>";
                list += "</tr>";
            }

            // With an empty table, list stays "" and the TraitFistWebState tag is left in the
            // page.
            source = source.Replace(ReadConfig("PageTempletTag", "TraitWebState"), list);
            StreamWriter sw = new StreamWriter(staticpage, false, Encoding.Default);
            sw.Write(source);
            sw.Close();
        }

        //设置标签页
        static public void SetAllTags(string modepage, string staticpage)
        {
            // Inserts the whole tag XML at the TagsXML placeholder, then expands server-info tags
            // before writing.
            System.IO.StreamReader sr = new StreamReader(modepage, Encoding.Default);
            string source = sr.ReadToEnd();
            sr.Close();
            //设置标签内容的格式;

            source = source.Replace(ReadConfig("PageTempletTag", "TagsXML"), GetTags_XML());
            //读取服务器的配置信息
            source = ReadServerInfo(source);

            StreamWriter sw = new StreamWriter(staticpage, false, Encoding.Default);
            sw.Write(source);
            sw.Close();
        }

        //截取指定长度字符
        public static string GetString(string str, int length)
        {
            // Counts every character above 127 as width 2 and every other character as width 1. It
            // cuts before the first character that pushes the total past length and adds "...".
            // For "ab中文" with length 4, the totals are 1, 2, 4 and then 6, so it returns "ab中...".
            // Text within the limit is returned unchanged, and the "..." is extra width beyond
            // length.
            int i = 0;     //存中英文总共的字符数
            int j = 0;     //总共的字节数
            foreach (char chartemp in str)
            {
                if (chartemp > 127)
                {
                    i += 2;
                }
                else
                {
                    i++;
                }
                if (i > length)
                {
                    str = str.Substring(0, j) + "...";
                    break;
                }
                j++;
            }
            return str;
        }

        //设置信息查看静态页
        static public void SetEditInfoPage(EntityDataTable edt, string modepage, string staticpage)
        {
            // Fills an edit form for a single record. Every tag is replaced throughout the whole
            // template, and server info is expanded last.
            System.IO.StreamReader sr = new StreamReader(modepage, Encoding.Default);
            string source = sr.ReadToEnd();
            sr.Close();

            source = source.Replace(ReadConfig("PageTempletTag", "InfoID"), edt.TBID.ToString());
            source = source.Replace(ReadConfig("PageTempletTag", "InfoTitle"), edt.TBTitle);
            source = source.Replace(ReadConfig("PageTempletTag", "InfoURL"), edt.TBURL);
            source = source.Replace(ReadConfig("PageTempletTag", "InfoSourceTime"), edt.TBSourceReleaseTime);
            source = source.Replace(ReadConfig("PageTempletTag", "InfoAuthor"), edt.TBAuthor);
            source = source.Replace(ReadConfig("PageTempletTag", "InfoDesc"), edt.TBDesc);
            // Content that already holds "<p>" only loses its CRLFs. Other content is wrapped in
            // <p>, and each CRLF starts a new paragraph indented by two &nbsp;. The whole result,
            // including these added tags, then goes through transferrStrAll.
            source = source.Replace(ReadConfig("PageTempletTag", "InfoContent"), transferrStrAll((edt.TBContent.IndexOf("<p>") != -1 ? edt.TBContent.Replace("\r\n", "") : "<p>" + edt.TBContent.Replace("\r\n", "</p><p>&nbsp;&nbsp;") + "</p>")));
            source = source.Replace(ReadConfig("PageTempletTag", "InfoImage"), edt.TBImage);
            // A non-empty relative source path becomes AppPath plus the path. An empty path stays
            // empty.
            source = source.Replace(ReadConfig("PageTempletTag", "InfoSourceFile"), edt.TBSourceFile != "" ? (AppPath + edt.TBSourceFile) : edt.TBSourceFile);
            source = source.Replace(ReadConfig("PageTempletTag", "InfoTags"), edt.GetAllTagsByDataId());
            // Builds the directory drop-down from root "0" with the record's own directory
            // preselected.
            source = source.Replace(ReadConfig("PageTempletTag", "InfoDirSelect"), EntityDirectory.GetClassSelect("0", edt.TBDirectoryID.ToString()));
            // InfoSource holds two labels separated by '|'. When the source equals the Authorship
            // label, part 0 goes to InfoAuthoreship and part 1 to InfoReship; otherwise the two
            // are swapped. The flag becomes 0 or 1, and the source text fills InfoReshipStr only
            // in the non-matching case. A value without '|' throws at [1].
            if (edt.TBSource == ReadConfig("FormLabel", "Authorship"))
            {
                //来源=====转载=====
                source = source.Replace(ReadConfig("PageTempletTag", "InfoAuthoreship"), ReadConfig("PageTemple", "InfoSource").Split('|')[0]);
                source = source.Replace(ReadConfig("PageTempletTag", "InfoReship"), ReadConfig("PageTemple", "InfoSource").Split('|')[1]);
                source = source.Replace(ReadConfig("PageTempletTag", "InfoReshipStr"), "");
                source = source.Replace(ReadConfig("PageTempletTag", "InfoSourceValue"), "0");
            }
            else
            {
                source = source.Replace(ReadConfig("PageTempletTag", "InfoAuthoreship"), ReadConfig("PageTemple", "InfoSource").Split('|')[1]);
                source = source.Replace(ReadConfig("PageTempletTag", "InfoReship"), ReadConfig("PageTemple", "InfoSource").Split('|')[0]);

                source = source.Replace(ReadConfig("PageTempletTag", "InfoReshipStr"), edt.TBSource);
                source = source.Replace(ReadConfig("PageTempletTag", "InfoSourceValue"), "1");
            }
            //读取服务器的配置信息
            source = ReadServerInfo(source);

            StreamWriter sw = new StreamWriter(staticpage, false, Encoding.Default);
            sw.Write(source);
            sw.Close();
        }

        //设置信息列表静态页
        static public void SetStaticPage(DataTable dt, string modepage, string staticpage, int count, int page, int pagelist, string orderby, string keyword, string navigation)
        {
            // Splits the template into head, row template and tail. For "H<B>R<E>T" with tags
            // "<B>" and "<E>", start is 1 and end is 5, giving head "H", row template "R" and tail
            // "T". A missing begin tag makes start -1, and Substring then throws.
            System.IO.StreamReader sr = new StreamReader(modepage, Encoding.Default);
            string source = sr.ReadToEnd();
            sr.Close();
            int start = source.IndexOf(ReadConfig("PageTempletTag", "InfoBeginTag"));
            int end = source.IndexOf(ReadConfig("PageTempletTag", "InfoEndTag"));
            string beginPage = source.Substring(0, start);
            string endPage = source.Substring(end + ReadConfig("PageTempletTag", "InfoEndTag").Length);
            string modelistMsg = source.Substring(start + ReadConfig("PageTempletTag", "InfoBeginTag").Length, end - (start + ReadConfig("PageTempletTag", "InfoBeginTag").Length));


            string list = "";
            string _Scroll = "";
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                // IsChangeText decides, row by row, whether the title is HTML-escaped before it
                // goes into the scrolling ticker.
                string temp = System.Convert.ToBoolean(dt.Rows[i]["IsChangeText"]) ? transferrStr(dt.Rows[i]["Title"].ToString()) : dt.Rows[i]["Title"].ToString();
                //滚动图片预览
                _Scroll = _Scroll + "<span class='shenhuang1'><a target=_blank class='gn_storytitle' href='" + dt.Rows[i]["URL"] + "'>" + temp + "</a></span>&nbsp;&nbsp;";

                string centent = modelistMsg.Replace(ReadConfig("PageTempletTag", "InfoURL"), dt.Rows[i]["URL"].ToString());
                centent = centent.Replace(ReadConfig("PageTempletTag", "InfoID"), dt.Rows[i]["ID"].ToString());
                // The title is shortened to 28 width units before escaping, so entities such as
                // &amp; do not count toward the limit.
                centent = centent.Replace(ReadConfig("PageTempletTag", "InfoTitle"), (System.Convert.ToBoolean(dt.Rows[i]["IsChangeText"]) ? transferrStr(Return_sortstring(dt.Rows[i]["Title"].ToString(), 28)) : Return_sortstring(dt.Rows[i]["Title"].ToString(), 28)));
                centent = centent.Replace(ReadConfig("PageTempletTag", "InfoDesc"), (System.Convert.ToBoolean(dt.Rows[i]["IsChangeText"]) ? transferrStr(dt.Rows[i]["Desc"].ToString()) : dt.Rows[i]["Desc"].ToString()));
                centent = centent.Replace(ReadConfig("PageTempletTag", "InfoTime"), dt.Rows[i]["CreateTime"].ToString());
                centent = centent.Replace(ReadConfig("PageTempletTag", "InfoSource"), dt.Rows[i]["URL"].ToString());

                // InfoBackImage holds two values separated by '|'. Even rows take part 0 and odd
                // rows take part 1, which gives alternating row backgrounds.
                centent = centent.Replace(ReadConfig("PageTempletTag", "InfoBackImage"), ReadConfig("PageTemple", "InfoBackImage").Split('|')[i % 2]);
                centent = centent.Replace(ReadConfig("PageTempletTag", "InfoShortSource"), Return_sortstring(dt.Rows[i]["URL"].ToString(), 35));
                // A BrowseTimes of "0" selects part 0 of the read image and font; any other count
                // selects part 1.
                if (dt.Rows[i]["BrowseTimes"].ToString() == "0")
                {
                    centent = centent.Replace(ReadConfig("PageTempletTag", "InfoReadeImage"), ReadConfig("PageTemple", "InfoReadeImage").Split('|')[0]);
                    centent = centent.Replace(ReadConfig("PageTempletTag", "InfoReadeFont"), ReadConfig("PageTemple", "InfoReadeFont").Split('|')[0]);
                }
                else
                {
                    centent = centent.Replace(ReadConfig("PageTempletTag", "InfoReadeImage"), ReadConfig("PageTemple", "InfoReadeImage").Split('|')[1]);
                    centent = centent.Replace(ReadConfig("PageTempletTag", "InfoReadeFont"), ReadConfig("PageTemple", "InfoReadeFont").Split('|')[1]);
                }
                // This mapping is reversed: TagType "0" takes part 1 and any other value takes
                // part 0.
                if (dt.Rows[i]["TagType"].ToString() == "0")
                {
                    centent = centent.Replace(ReadConfig("PageTempletTag", "InfoFlagImage"), ReadConfig("PageTemple", "InfoFlagImage").Split('|')[1]);
                    centent = centent.Replace(ReadConfig("PageTempletTag", "InfoFlagColor"), ReadConfig("PageTemple", "InfoFlagColor").Split('|')[1]);
                }
                else
                {
                    centent = centent.Replace(ReadConfig("PageTempletTag", "InfoFlagImage"), ReadConfig("PageTemple", "InfoFlagImage").Split('|')[0]);
                    centent = centent.Replace(ReadConfig("PageTempletTag", "InfoFlagColor"), ReadConfig("PageTemple", "InfoFlagColor").Split('|')[0]);
                }
                // Upload "0" takes part 0 and any other value takes part 1.
                if (dt.Rows[i]["Upload"].ToString() == "0")
                {
                    centent = centent.Replace(ReadConfig("PageTempletTag", "InfoUpload"), ReadConfig("PageTemple", "InfoUpload").Split('|')[0]);
                }
                else
                {
                    centent = centent.Replace(ReadConfig("PageTempletTag", "InfoUpload"), ReadConfig("PageTemple", "InfoUpload").Split('|')[1]);
                }

                list = list + centent;
            }
            StreamWriter sw = new StreamWriter(staticpage, false, Encoding.Default);
            string pagecontent = beginPage + list + endPage;
            pagecontent = pagecontent.Replace(ReadConfig("PageTempletTag", "InfoCount"), count.ToString());
            // allpage is count divided by pagelist, rounded up. Count 45 with pagelist 20 gives 3,
            // count 40 gives 2, and count 0 gives 0. A pagelist of 0 throws DivideByZeroException.
            int allpage = 0;
            if (count % pagelist == 0)
            {
                allpage = count / pagelist;
            }
            else
            {
                allpage = count / pagelist + 1;
            }
            // Next and last links are active only while page is below allpage, and they use image
            // part 0. On the last page, or beyond it, the click attributes become "" and image
            // part 1 is used.
            if (page < allpage)
            {
                pagecontent = pagecontent.Replace(ReadConfig("PageTempletTag", "NextPageClick"), "href='javascript:meldeza_go_page(" + (page + 1) + ")'");
                pagecontent = pagecontent.Replace(ReadConfig("PageTempletTag", "NextPageImage"), ReadConfig("PageTemple", "NextPageImage").Split('|')[0]);
                pagecontent = pagecontent.Replace(ReadConfig("PageTempletTag", "LastPageClick"), "href='javascript:meldeza_go_page(" + allpage + ")'");
                pagecontent = pagecontent.Replace(ReadConfig("PageTempletTag", "LastPageImage"), ReadConfig("PageTemple", "LastPageImage").Split('|')[0]);

            }
            else
            {
                pagecontent = pagecontent.Replace(ReadConfig("PageTempletTag", "NextPageClick"), "");
                pagecontent = pagecontent.Replace(ReadConfig("PageTempletTag", "NextPageImage"), ReadConfig("PageTemple", "NextPageImage").Split('|')[1]);
                pagecontent = pagecontent.Replace(ReadConfig("PageTempletTag", "LastPageClick"), "");
                pagecontent = pagecontent.Replace(ReadConfig("PageTempletTag", "LastPageImage"), ReadConfig("PageTemple", "LastPageImage").Split('|')[1]);
            }
            // Previous and first links are active from page 2 onward; on page 1 or lower they are
            // blanked.
            if (page > 1)
            {
                pagecontent = pagecontent.Replace(ReadConfig("PageTempletTag", "PreviousPageClick"), "href='javascript:meldeza_go_page(" + (page - 1) + ")'");
                pagecontent = pagecontent.Replace(ReadConfig("PageTempletTag", "PreviousPageImage"), ReadConfig("PageTemple", "PreviousPageImage").Split('|')[0]);
                pagecontent = pagecontent.Replace(ReadConfig("PageTempletTag", "FirstPageClick"), "href='javascript:meldeza_go_page(" + 1 + ")'");
                pagecontent = pagecontent.Replace(ReadConfig("PageTempletTag", "FirstPageImage"), ReadConfig("PageTemple", "FirstPageImage").Split('|')[0]);

            }
            else
            {
                pagecontent = pagecontent.Replace(ReadConfig("PageTempletTag", "PreviousPageClick"), "");
                pagecontent = pagecontent.Replace(ReadConfig("PageTempletTag", "PreviousPageImage"), ReadConfig("PageTemple", "PreviousPageImage").Split('|')[1]);
                pagecontent = pagecontent.Replace(ReadConfig("PageTempletTag", "FirstPageClick"), "");
                pagecontent = pagecontent.Replace(ReadConfig("PageTempletTag", "FirstPageImage"), ReadConfig("PageTemple", "FirstPageImage").Split('|')[1]);
            }
            //改变排序的图片
            if (orderby == "TBTitle")
            {
                pagecontent = pagecontent.Replace(ReadConfig("PageTempletTag", "InfoOrderbyTitle"), ReadConfig("PageTemple", "InfoOrderbyClass").Split('|')[0]);
                pagecontent = pagecontent.Replace(ReadConfig("PageTempletTag", "InfoOrderbyTime"), ReadConfig("PageTemple", "InfoOrderbyClass").Split('|')[1]);
            }
            else
            {
                pagecontent = pagecontent.Replace(ReadConfig("PageTempletTag", "InfoOrderbyTitle"), ReadConfig("PageTemple", "InfoOrderbyClass").Split('|')[1]);
                pagecontent = pagecontent.Replace(ReadConfig("PageTempletTag", "InfoOrderbyTime"), ReadConfig("PageTemple", "InfoOrderbyClass").Split('|')[0]);
            }
            // Takes the text after the last ">" once "</a>" is removed. " -> <a ..>A</a> -> <a
            // ..>B</a>" gives "B". Navigation with no ">" gives the whole string.
            pagecontent = pagecontent.Replace(ReadConfig("PageTempletTag", "TaskTitle"), navigation.Replace("</a>", "").Substring(navigation.Replace("</a>", "").LastIndexOf(">") + 1));
            // This runs after TaskTitle has been extracted. It drops empty href attributes, such
            // as those from tag crumbs, from the displayed breadcrumb.
            navigation = navigation.Replace("href=''", "");
            pagecontent = pagecontent.Replace(ReadConfig("PageTempletTag", "InfoDirNavigation"), navigation);
            pagecontent = pagecontent.Replace(ReadConfig("PageTempletTag", "InfoKeyWord"), keyword);

            pagecontent = pagecontent.Replace(ReadConfig("PageTempletTag", "InfoPageList"), pagelist.ToString());
            // Shows the position as "page/allpage", for example "2/3".
            pagecontent = pagecontent.Replace(ReadConfig("PageTempletTag", "InfoPage"), page + "/" + allpage);
            pagecontent = pagecontent.Replace(ReadConfig("PageTempletTag", "InfoScroll"), _Scroll);
            // Server info is expanded after all other substitutions, so tags that arrive through
            // row data are expanded as well.
            pagecontent = ReadServerInfo(pagecontent);
            sw.Write(pagecontent);
            sw.Close();
        }


        //设置信息删除静态页面
        public delegate void dgtGetImageSize(string ImgFileName, out int width, out int height);
        /// <summary>
        /// Builds a read-only detail page for one record. The caller's delegate supplies the image
        /// size and is called even when TBImage is "", so it must accept an empty name.
        /// </summary>
        static public void SetStaticInfoDelate(EntityDataTable edt, string modepage, string staticpage, dgtGetImageSize funGetImageSize)
        {
            System.IO.StreamReader sr = new StreamReader(modepage, Encoding.Default);
            string source = sr.ReadToEnd();
            sr.Close();

            source = source.Replace(ReadConfig("PageTempletTag", "InfoURL"), edt.TBURL);
            source = source.Replace(ReadConfig("PageTempletTag", "InfoTitle"), Return_sortstring(edt.TBTitle, 35));
            source = source.Replace(ReadConfig("PageTempletTag", "InfoSource"), edt.TBSource);
            source = source.Replace(ReadConfig("PageTempletTag", "InfoAuthor"), edt.TBAuthor);
            source = source.Replace(ReadConfig("PageTempletTag", "InfoBrowseTimes"), edt.TBBrowseTimes.ToString());
            source = source.Replace(ReadConfig("PageTempletTag", "InfoSourceType"), EntityDataTable.GetResourceName(edt.TBResourceID));
            // A null release time becomes "", where the Replace call would otherwise receive null.
            source = source.Replace(ReadConfig("PageTempletTag", "InfoSourceTime"), edt.TBSourceReleaseTime == null ? "" : edt.TBSourceReleaseTime);
            // TBUpload 0 takes part 1 of UploadeType and any other value takes part 0; TagType
            // below follows the same reversed order.
            if (edt.TBUpload == 0)
                source = source.Replace(ReadConfig("PageTempletTag", "InfoUpload"), ReadConfig("FormLabel", "UploadeType").Split('|')[1]);
            else
                source = source.Replace(ReadConfig("PageTempletTag", "InfoUpload"), ReadConfig("FormLabel", "UploadeType").Split('|')[0]);

            if (edt.TBTagType == 0)
                source = source.Replace(ReadConfig("PageTempletTag", "InfoTage"), ReadConfig("FormLabel", "TageType").Split('|')[1]);
            else
                source = source.Replace(ReadConfig("PageTempletTag", "InfoTage"), ReadConfig("FormLabel", "TageType").Split('|')[0]);

            source = source.Replace(ReadConfig("PageTempletTag", "InfoTime"), edt.TBCreateTime.ToString());
            source = source.Replace(ReadConfig("PageTempletTag", "InfoTags"), edt.GetAllTagsByDataId());
            // CRLF is replaced before LF, so a CRLF pair becomes one break rather than two. Each
            // break is followed by two &nbsp;.
            source = source.Replace(ReadConfig("PageTempletTag", "InfoDesc"), edt.TBDesc.Replace("\r\n", "<br>&nbsp;&nbsp;").Replace("\n", "<br>&nbsp;&nbsp;"));
            source = source.Replace(ReadConfig("PageTempletTag", "InfoContent"), edt.TBContent.Replace("\r\n", "<br>&nbsp;&nbsp;").Replace("\n", "<br>&nbsp;&nbsp;"));

            // The directory breadcrumb is built twice, once for InfoDirectory and once for
            // InfoDirNavigation, and each build reloads every ancestor.
            source = source.Replace(ReadConfig("PageTempletTag", "InfoDirectory"), GetNavigationByDirID(edt.TBDirectoryID, ""));
            source = source.Replace(ReadConfig("PageTempletTag", "InfoSourceFile"), edt.TBSourceFile != "" ? (AppPath + edt.TBSourceFile) : edt.TBSourceFile);
            source = source.Replace(ReadConfig("PageTempletTag", "InfoDirNavigation"), GetNavigationByDirID(edt.TBDirectoryID, ""));
            source = source.Replace(ReadConfig("PageTempletTag", "InfoExport"), edt.TBID.ToString());
            source = source.Replace(ReadConfig("PageTempletTag", "InfoID"), edt.TBID.ToString());
            source = source.Replace(ReadConfig("PageTempletTag", "TaskTitle"), edt.TBTitle);
            int width, height;
            funGetImageSize(edt.TBImage, out width, out height);
            // An image tag is written only for a non-empty TBImage. It points one folder up and
            // uses the width and height the delegate returned.
            source = source.Replace(ReadConfig("PageTempletTag", "InfoImage"), edt.TBImage == "" ? "" : ("<IMG height=" + height + " alt='' src='../" + edt.TBImage + "' width=" + width + " align=right>"));
            source = ReadServerInfo(source);
            StreamWriter sw = new StreamWriter(staticpage, false, Encoding.Default);
            sw.Write(source);
            sw.Close();
        }
        //在关键字上修改样式
        static private string SetKeywordStyle(string str, string[] keys, bool tran)
        {
            // When tran is true, the text is escaped first so that escaped text and keywords line
            // up. Non-ASCII keywords are wrapped by a case-sensitive Replace, and ASCII keywords
            // are matched without regard to case. Because markers are converted to font tags only
            // at the end, a later keyword such as "red" cannot hit the inserted tag text. Null
            // keys just return the escaped text.
            if (tran)
                str = transferrStr(str);
            if (keys != null)
            {
                for (int i = 0; i < keys.Length; i++)
                {
                    if (IsNotEngChar(keys[i].ToCharArray()))
                    {
                        str = str.Replace(keys[i], signBegin + keys[i] + signEnd);
                    }
                    else
                    {
                        str = SetEngStrStryle(str, keys[i], tran);
                    }
                }
            }
            return str.Replace(signBegin, "<font color=red>").Replace(signEnd, "</font>");
        }
        //IsNotEngChar
        static private bool IsNotEngChar(char[] cstr)
        {
            // Returns true as soon as any character is above 128. "abc" gives false, while "新闻"
            // and "a新" both give true.
            for (int i = 0; i < cstr.Length; i++)
            {
                if (cstr[i] < 0 || cstr[i] > 128)
                    return true;
            }
            return false;
        }
        //如果关键字为英文字符串
        static private string SetEngStrStryle(string str, string key, bool tran)
        {
            // Text shorter than the key is returned as it is. Matching uses lowercased copies of
            // both strings. The first search starts at 0, and each later search starts at index +
            // key.Length, so matches never overlap: "aaaa" with key "aa" matches at 0 and 2.
            if (str.Length < key.Length) return str;
            string tempstr = str.ToLower();
            int index = 0;
            ArrayList ary=new ArrayList();
            key = key.ToLower();
            for (int step = 0; (index = tempstr.IndexOf(key, index + step * key.Length)) > -1; step = 1)
            {
                if (tran)
                {
                    ary.Add(index);
                }
                else
                {
                    // When tran is false the text is raw HTML, so a match is kept only if the last
                    // "<" before it is not after the last ">". In "<a href=x>x</a>" with key "x",
                    // index 8 is skipped (0 > -1) and index 10 is kept (0 <= 9).
                    if (tempstr.LastIndexOf("<", index) <= tempstr.LastIndexOf(">", index))
                        ary.Add(index);
                }
            }
            // Inserts from the last match backward so that earlier offsets stay valid. The end
            // marker goes in before the start marker at each match. Positions found in the
            // lowercased copy are applied to the original string.
            for (int i = ary.Count - 1; i >= 0; i--)
            {
                str = str.Insert(System.Convert.ToInt32(ary[i]) + key.Length, signEnd);
                str = str.Insert(System.Convert.ToInt32(ary[i]), signBegin);
            }
            return str;
        }
        //设置任务信息列表静态页
        static public void _Del_SetStaticTaskPage2(DataTable dt, string modepage, string staticpage, int count, int page,
            int pagelist, string m_Status, string m_Serach,string m_Order, string navigation,
            int searchindex, string[] keywords)
        {
            // An empty status is normalised to "0", the normal view.
            if (m_Status == "")
                m_Status = "0";

            System.IO.StreamReader sr = new StreamReader(modepage, Encoding.Default);
            // The template is split into head, row template and tail at the same tags as
            // SetStaticPage.
            StringBuilder sb = new StringBuilder(50000);
            sb.Append(sr.ReadToEnd());
            sr.Close();
            int start = sb.ToString().IndexOf(ReadConfig("PageTempletTag", "InfoBeginTag"));
            int end = sb.ToString().IndexOf(ReadConfig("PageTempletTag", "InfoEndTag"));
            string beginPage = sb.ToString().Substring(0, start);
            string endPage = sb.ToString().Substring(end + ReadConfig("PageTempletTag", "InfoEndTag").Length);
            string modelistMsg = sb.ToString().Substring(start + ReadConfig("PageTempletTag", "InfoBeginTag").Length, end - (start + ReadConfig("PageTempletTag", "InfoBeginTag").Length));
            /////查询条件
            beginPage = beginPage.Replace(ReadConfig("PageTempletTag", "InfoSerach"), m_Serach);
            beginPage = beginPage.Replace(ReadConfig("PageTempletTag", "InfoDirNavigation"), navigation);
            // The title is the navigation text before the first "-". For the SetNavigationByTaskID
            // format "T -> ..." this is "T ". Navigation with no "-" makes Substring throw.
            beginPage = beginPage.Replace(ReadConfig("PageTempletTag", "TaskTitle"), navigation.Substring(0, navigation.IndexOf("-")));
            // Takes the text from just after the first "=" up to and including the first ")". The
            // format above yields "javascript:...('5|News')". If either character is missing,
            // InfoBreak is left in the page.
            if (navigation.IndexOf("=") != -1 && navigation.IndexOf(")") != -1)
            {
                navigation = navigation.Substring(navigation.IndexOf("=") + 1, navigation.IndexOf(")") - navigation.IndexOf("="));
                beginPage = beginPage.Replace(ReadConfig("PageTempletTag", "InfoBreak"), navigation);
            }

            // Status "0" checks the normal radio, shows InfoStyle and hides InfoStyleBack; status
            // "1" does the opposite. Any other status leaves these tags unreplaced.
            if (m_Status == "0" || m_Status == "")
            {
                beginPage = beginPage.Replace(ReadConfig("PageTempletTag", "InfoStatus"), "checked");
                beginPage = beginPage.Replace(ReadConfig("PageTempletTag", "InfoStatus_Del"), "");
                beginPage = beginPage.Replace(ReadConfig("PageTempletTag", "InfoStyle"), "");
                beginPage = beginPage.Replace(ReadConfig("PageTempletTag", "InfoStyleBack"), "display:none");
            }
            else if (m_Status == "1")
            {
                beginPage = beginPage.Replace(ReadConfig("PageTempletTag", "InfoStatus"), "");
                beginPage = beginPage.Replace(ReadConfig("PageTempletTag", "InfoStatus_Del"), "checked");
                beginPage = beginPage.Replace(ReadConfig("PageTempletTag", "InfoStyle"), "display:none");
                beginPage = beginPage.Replace(ReadConfig("PageTempletTag", "InfoStyleBack"), "");
            }
            if (m_Serach != "")
                beginPage = beginPage.Replace(ReadConfig("PageTempletTag", "InfoSerach"), m_Serach);
            // Order codes map to options as follows: "0" title, "1" default, "2" source, "3"
            // release time, "4" score and "5" times. Only the matching option gets "selected".
            beginPage = beginPage.Replace(ReadConfig("PageTempletTag", "InfoOptionTitle"), m_Order == "0" ? "selected" : "");
            beginPage = beginPage.Replace(ReadConfig("PageTempletTag", "InfoOptionDefault"), m_Order == "1" ? "selected" : "");
            beginPage = beginPage.Replace(ReadConfig("PageTempletTag", "InfoOptionSource"), m_Order == "2" ? "selected" : "");
            beginPage = beginPage.Replace(ReadConfig("PageTempletTag", "InfoOptionTimes"), m_Order == "5" ? "selected" : "");
            beginPage = beginPage.Replace(ReadConfig("PageTempletTag", "InfoReleaseTime"), m_Order == "3" ? "selected" : "");
            beginPage = beginPage.Replace(ReadConfig("PageTempletTag", "InfoScore"), m_Order == "4" ? "selected" : "");

            StringBuilder list = new StringBuilder(50000);
            string _Scroll = "";
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                StringBuilder centent = new StringBuilder(5000);
                centent.Append(modelistMsg);//窗口IE滚动浏览图片
                // A non-empty search box becomes the only keyword to mark; otherwise the keywords
                // array is used, and it may be null.
                _Scroll = _Scroll + "<span class='shenhuang1'><a target=_blank class='gn_storytitle' href='" + dt.Rows[i]["URL"] + "'>" + SetKeywordStyle(dt.Rows[i]["Title"].ToString(), m_Serach == "" ? keywords : new string[] { m_Serach }, System.Convert.ToBoolean(dt.Rows[i]["IsChangeText"])) + "</a></span>&nbsp;&nbsp;";

                // The source-file attribute is written only when the row has a file, and its path
                // is prefixed with ApplicationPath.
                centent.Replace(ReadConfig("PageTempletTag", "InfoSourceFile"), dt.Rows[i]["SourceFile"].ToString() == "" ? "" : "href='" + ApplicationPath + dt.Rows[i]["SourceFile"].ToString() + "'");
                centent.Replace(ReadConfig("PageTempletTag", "InfoURL2"), dt.Rows[i]["URL"].ToString());
                centent.Replace(ReadConfig("PageTempletTag", "InfoID"), dt.Rows[i]["ID"].ToString());
                // The title is shortened before keywords are marked, so a keyword cut off by the
                // "..." is not marked.
                centent.Replace(ReadConfig("PageTempletTag", "InfoTitle"), SetKeywordStyle(Return_sortstring(dt.Rows[i]["Title"].ToString(), 30), m_Serach == "" ? keywords : new string[] { m_Serach }, System.Convert.ToBoolean(dt.Rows[i]["IsChangeText"])));
                centent.Replace(ReadConfig("PageTempletTag", "InfoDesc"), SetKeywordStyle(dt.Rows[i]["Desc"].ToString(), m_Serach == "" ? keywords : new string[] { m_Serach }, System.Convert.ToBoolean(dt.Rows[i]["IsChangeText"])));
                centent.Replace(ReadConfig("PageTempletTag", "InfoTime"), dt.Rows[i]["CreateTime"].ToString());
                // An empty Source becomes two &nbsp; before being shortened to 15 width units.
                centent.Replace(ReadConfig("PageTempletTag", "InfoSource"), Return_sortstring(dt.Rows[i]["Source"].ToString() == "" ? "&nbsp;&nbsp;" : dt.Rows[i]["Source"].ToString(), 15));
                centent.Replace(ReadConfig("PageTempletTag", "InfoKeyWords"), dt.Rows[i]["KeyWords"].ToString());
                // Rows whose SearchIndex equals the current searchindex get "" here and all others
                // get "none". A non-numeric SearchIndex throws FormatException.
                centent.Replace(ReadConfig("PageTempletTag", "InfoIsNew"), System.Convert.ToInt32(dt.Rows[i]["SearchIndex"].ToString()) == searchindex ? "" : "none");
                centent.Replace(ReadConfig("PageTempletTag", "InfoSourceTime"), dt.Rows[i]["SourceReleaseTime"].ToString());
                if (m_Status == "0")
                {
                    centent.Replace(ReadConfig("PageTempletTag", "InfoStyle"), "");
                    centent.Replace(ReadConfig("PageTempletTag", "InfoStyleBack"), "display:none");
                }
                else if (m_Status == "1")
                {
                    centent.Replace(ReadConfig("PageTempletTag", "InfoStyle"), "display:none");
                    centent.Replace(ReadConfig("PageTempletTag", "InfoStyleBack"), "");
                }
                //收藏表示
                centent.Replace(ReadConfig("PageTempletTag", "InfoSaveTag"), dt.Rows[i]["IsSaved"].ToString() == "False" ? ReadConfig("PageTemple", "InfoSaveTag").Split('|')[0] : ReadConfig("PageTemple", "InfoSaveTag").Split('|')[1]);
                //已办理图标
                centent.Replace(ReadConfig("PageTempletTag", "InfoDisposeImage"), dt.Rows[i]["DisposeStatus"].ToString() == "1" ? ReadConfig("PageTemple", "InfoDisposeImage").Split('|')[1] : ReadConfig("PageTemple", "InfoDisposeImage").Split('|')[0]);

                // ReadSign "0" takes part 0 of the read image and font; any other value takes part
                // 1.
                if (dt.Rows[i]["ReadSign"].ToString() == "0")
                {
                    centent.Replace(ReadConfig("PageTempletTag", "InfoReadeImage"), ReadConfig("PageTemple", "InfoReadeImage").Split('|')[0]);
                    centent.Replace(ReadConfig("PageTempletTag", "InfoReadeFont"), ReadConfig("PageTemple", "InfoReadeFont").Split('|')[0]);
                }
                else
                {
                    centent.Replace(ReadConfig("PageTempletTag", "InfoReadeImage"), ReadConfig("PageTemple", "InfoReadeImage").Split('|')[1]);
                    centent.Replace(ReadConfig("PageTempletTag", "InfoReadeFont"), ReadConfig("PageTemple", "InfoReadeFont").Split('|')[1]);
                }

                list.Append(centent);
            }
            StreamWriter sw = new StreamWriter(staticpage, false, Encoding.Default);            
            // StringBuilder.Replace changes the builder in place and returns that same builder, so
            // the reassignments below keep the same object.
            StringBuilder pagecontent = new StringBuilder(beginPage+list+endPage); 
            pagecontent.Replace(ReadConfig("PageTempletTag", "InfoCount"), count.ToString());
            int allpage = 0;
            if (count % pagelist == 0)
            {
                allpage = count / pagelist;
            }
            else
            {
                allpage = count / pagelist + 1;
            }
            if (page < allpage)
            {
                pagecontent=pagecontent.Replace(ReadConfig("PageTempletTag", "NextPageClick"), "href='javascript:meldeza_go_page(" + (page + 1) + ")'");
                pagecontent=pagecontent.Replace(ReadConfig("PageTempletTag", "NextPageImage"), ReadConfig("PageTemple", "NextPageImage").Split('|')[0]);
                pagecontent=pagecontent.Replace(ReadConfig("PageTempletTag", "LastPageClick"), "href='javascript:meldeza_go_page(" + allpage + ")'");
                pagecontent=pagecontent.Replace(ReadConfig("PageTempletTag", "LastPageImage"), ReadConfig("PageTemple", "LastPageImage").Split('|')[0]);

            }
            else
            {
                pagecontent=pagecontent.Replace(ReadConfig("PageTempletTag", "NextPageClick"), "");
                pagecontent=pagecontent.Replace(ReadConfig("PageTempletTag", "NextPageImage"), ReadConfig("PageTemple", "NextPageImage").Split('|')[1]);
                pagecontent=pagecontent.Replace(ReadConfig("PageTempletTag", "LastPageClick"), "");
                pagecontent=pagecontent.Replace(ReadConfig("PageTempletTag", "LastPageImage"), ReadConfig("PageTemple", "LastPageImage").Split('|')[1]);
            }
            if (page > 1)
            {
                pagecontent=pagecontent.Replace(ReadConfig("PageTempletTag", "PreviousPageClick"), "href='javascript:meldeza_go_page(" + (page - 1) + ")'");
                pagecontent=pagecontent.Replace(ReadConfig("PageTempletTag", "PreviousPageImage"), ReadConfig("PageTemple", "PreviousPageImage").Split('|')[0]);
                pagecontent=pagecontent.Replace(ReadConfig("PageTempletTag", "FirstPageClick"), "href='javascript:meldeza_go_page(" + 1 + ")'");
                pagecontent=pagecontent.Replace(ReadConfig("PageTempletTag", "FirstPageImage"), ReadConfig("PageTemple", "FirstPageImage").Split('|')[0]);

            }
            else
            {
                pagecontent=pagecontent.Replace(ReadConfig("PageTempletTag", "PreviousPageClick"), "");
                pagecontent=pagecontent.Replace(ReadConfig("PageTempletTag", "PreviousPageImage"), ReadConfig("PageTemple", "PreviousPageImage").Split('|')[1]);
                pagecontent=pagecontent.Replace(ReadConfig("PageTempletTag", "FirstPageClick"), "");
                pagecontent=pagecontent.Replace(ReadConfig("PageTempletTag", "FirstPageImage"), ReadConfig("PageTemple", "FirstPageImage").Split('|')[1]);
            }
            pagecontent=pagecontent.Replace(ReadConfig("PageTempletTag", "InfoPageList"), pagelist.ToString());
            pagecontent=pagecontent.Replace(ReadConfig("PageTempletTag", "InfoPage"), page + "/" + allpage);
            pagecontent=pagecontent.Replace(ReadConfig("PageTempletTag", "InfoScroll"), _Scroll);
            // This overload replaces tags inside the builder that is passed in, so the page
            // content is updated without using a return value.
            ReadServerInfo(pagecontent);
            sw.Write(pagecontent.ToString());
            sw.Close();
        }
        //设置邮件信息列表静态页
        static public void SetStaticMailPage(DataTable dt, string modepage, string staticpage, int count, int page, int pagelist, string orderby, string keyword, string navigation, int searchindex)
        {
            // Builds a mail list page with the same head, row template and tail split and the same
            // paging rules as SetStaticPage.
            System.IO.StreamReader sr = new StreamReader(modepage, Encoding.Default);
            string source = sr.ReadToEnd();
            sr.Close();
            int start = source.IndexOf(ReadConfig("PageTempletTag", "InfoBeginTag"));
            int end = source.IndexOf(ReadConfig("PageTempletTag", "InfoEndTag"));
            string beginPage = source.Substring(0, start);
            string endPage = source.Substring(end + ReadConfig("PageTempletTag", "InfoEndTag").Length);
            string modelistMsg = source.Substring(start + ReadConfig("PageTempletTag", "InfoBeginTag").Length, end - (start + ReadConfig("PageTempletTag", "InfoBeginTag").Length));

            string list = "";
            string _Scroll = "";
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                //窗口IE滚动浏览图片
                _Scroll = _Scroll + "<span class='shenhuang1'><a class='gn_storytitle' href='javascript:open_click(" + dt.Rows[i]["ID"].ToString() + ",true)'>" + dt.Rows[i]["Name"].ToString() + "</a></span>&nbsp;&nbsp;";

                string centent = modelistMsg.Replace(ReadConfig("PageTempletTag", "InfoID"), dt.Rows[i]["ID"].ToString());
                centent = centent.Replace(ReadConfig("PageTempletTag", "InfoTitle"), Return_sortstring(dt.Rows[i]["Name"].ToString(), 20));
                centent = centent.Replace(ReadConfig("PageTempletTag", "InfoDesc"), dt.Rows[i]["Content"].ToString());
                centent = centent.Replace(ReadConfig("PageTempletTag", "InfoTime"), dt.Rows[i]["Time"].ToString());
                // Max is divided by 1024 and shown with two decimals: 2048 gives "2.00" and 1536
                // gives "1.50".
                centent = centent.Replace(ReadConfig("PageTempletTag", "InfoMax"), string.Format( "{0:0.00}", System.Convert.ToDouble(dt.Rows[i]["Max"].ToString())/1024 ));
                // Sender text such as "Name <a@b>" has its angle brackets escaped before being
                // shortened to 16 width units.
                centent = centent.Replace(ReadConfig("PageTempletTag", "InfoSource"), Return_sortstring(dt.Rows[i]["Addresser"].ToString().Replace("<", "&lt;").Replace(">", "&gt;"), 16));

                centent = centent.Replace(ReadConfig("PageTempletTag", "InfoBackImage"), ReadConfig("PageTemple", "InfoBackImage").Split('|')[i % 2]);
                // Gives each row the anchor name "top" followed by its ID.
                centent = centent.Replace(ReadConfig("PageTempletTag", "Anchor"), "top" + dt.Rows[i]["ID"].ToString());
                centent = centent.Replace(ReadConfig("PageTempletTag", "InfoIsNew"), System.Convert.ToInt32(dt.Rows[i]["SearchIndex"].ToString()) == searchindex ? "" : "none");
                //附件
                string slaveS = "";
                // Slave is a comma-separated list of attachment paths, and empty pieces, such as
                // those after a trailing comma, are skipped. The link text is the part after the
                // last "/": "files/2/a.doc" shows "a.doc", and a path with no "/" is shown whole.
                string[] slave = dt.Rows[i]["Slave"].ToString().Split(',');
                for (int x = 0; x < slave.Length; x++)
                {
                    if (slave[x] != "")
                    {
                        slaveS = slaveS + "<a href='actiondo:meldeza_mail_go_infofiled=" + slave[x] + "' title='点击打开附件'>" + slave[x].Remove(0, slave[x].LastIndexOf("/") + 1) + "</a>&nbsp;&nbsp;";
                    }
                }
                centent = centent.Replace(ReadConfig("PageTempletTag", "Accessory"), slaveS);
                // ReadState "0" takes part 0 of the read image and font; any other value takes
                // part 1.
                if (dt.Rows[i]["ReadState"].ToString() == "0")
                {
                    centent = centent.Replace(ReadConfig("PageTempletTag", "InfoReadeImage"), ReadConfig("PageTemple", "InfoReadeImage").Split('|')[0]);
                    centent = centent.Replace(ReadConfig("PageTempletTag", "InfoReadeFont"), ReadConfig("PageTemple", "InfoReadeFont").Split('|')[0]);
                }
                else
                {
                    centent = centent.Replace(ReadConfig("PageTempletTag", "InfoReadeImage"), ReadConfig("PageTemple", "InfoReadeImage").Split('|')[1]);
                    centent = centent.Replace(ReadConfig("PageTempletTag", "InfoReadeFont"), ReadConfig("PageTemple", "InfoReadeFont").Split('|')[1]);
                }

                list = list + centent;
            }

            StreamWriter sw = new StreamWriter(staticpage, false, Encoding.Default);
            string pagecontent = beginPage + list + endPage;
            pagecontent = pagecontent.Replace(ReadConfig("PageTempletTag", "InfoCount"), count.ToString());
            int allpage = 0;
            if (count % pagelist == 0)
            {
                allpage = count / pagelist;
            }
            else
            {
                allpage = count / pagelist + 1;
            }
            if (page < allpage)
            {
                pagecontent=pagecontent.Replace(ReadConfig("PageTempletTag", "NextPageClick"), "href='javascript:meldeza_go_page(" + (page + 1) + ")'");
                pagecontent=pagecontent.Replace(ReadConfig("PageTempletTag", "NextPageImage"), ReadConfig("PageTemple", "NextPageImage").Split('|')[0]);
                pagecontent=pagecontent.Replace(ReadConfig("PageTempletTag", "LastPageClick"), "href='javascript:meldeza_go_page(" + allpage + ")'");
                pagecontent=pagecontent.Replace(ReadConfig("PageTempletTag", "LastPageImage"), ReadConfig("PageTemple", "LastPageImage").Split('|')[0]);

            }
            else
            {
                pagecontent=pagecontent.Replace(ReadConfig("PageTempletTag", "NextPageClick"), "");
                pagecontent=pagecontent.Replace(ReadConfig("PageTempletTag", "NextPageImage"), ReadConfig("PageTemple", "NextPageImage").Split('|')[1]);
                pagecontent=pagecontent.Replace(ReadConfig("PageTempletTag", "LastPageClick"), "");
                pagecontent=pagecontent.Replace(ReadConfig("PageTempletTag", "LastPageImage"), ReadConfig("PageTemple", "LastPageImage").Split('|')[1]);
            }
            if (page > 1)
            {
                pagecontent=pagecontent.Replace(ReadConfig("PageTempletTag", "PreviousPageClick"), "href='javascript:meldeza_go_page(" + (page - 1) + ")'");
                pagecontent=pagecontent.Replace(ReadConfig("PageTempletTag", "PreviousPageImage"), ReadConfig("PageTemple", "PreviousPageImage").Split('|')[0]);
                pagecontent=pagecontent.Replace(ReadConfig("PageTempletTag", "FirstPageClick"), "href='javascript:meldeza_go_page(" + 1 + ")'");
                pagecontent=pagecontent.Replace(ReadConfig("PageTempletTag", "FirstPageImage"), ReadConfig("PageTemple", "FirstPageImage").Split('|')[0]);

            }
            else
            {
                pagecontent=pagecontent.Replace(ReadConfig("PageTempletTag", "PreviousPageClick"), "");
                pagecontent=pagecontent.Replace(ReadConfig("PageTempletTag", "PreviousPageImage"), ReadConfig("PageTemple", "PreviousPageImage").Split('|')[1]);
                pagecontent=pagecontent.Replace(ReadConfig("PageTempletTag", "FirstPageClick"), "");
                pagecontent=pagecontent.Replace(ReadConfig("PageTempletTag", "FirstPageImage"), ReadConfig("PageTemple", "FirstPageImage").Split('|')[1]);
            }
            //改变排序的图片
            if (orderby == "TBName")
            {
                pagecontent=pagecontent.Replace(ReadConfig("PageTempletTag", "InfoOrderbyTitle"), ReadConfig("PageTemple", "InfoOrderbyClass").Split('|')[0]);
                pagecontent = pagecontent.Replace(ReadConfig("PageTempletTag", "InfoOrderbyTime"), ReadConfig("PageTemple", "InfoOrderbyClass").Split('|')[1]);
            }
            else
            {
                pagecontent=pagecontent.Replace(ReadConfig("PageTempletTag", "InfoOrderbyTitle"), ReadConfig("PageTemple", "InfoOrderbyClass").Split('|')[1]);
                pagecontent = pagecontent.Replace(ReadConfig("PageTempletTag", "InfoOrderbyTime"), ReadConfig("PageTemple", "InfoOrderbyClass").Split('|')[0]);
            }
            // "->" becomes a comma before splitting, and the title is the second part, then "_",
            // then the first part. "Mail -> Inbox" gives " Inbox_Mail ". Navigation with fewer
            // than two parts throws IndexOutOfRangeException.
            string[] list2 = navigation.Replace("->", ",").Split(',');
            string title = list2[1] + "_" + list2[0];
            pagecontent = pagecontent.Replace(ReadConfig("PageTempletTag", "TaskTitle"), title);
            pagecontent = pagecontent.Replace(ReadConfig("PageTempletTag", "InfoDirNavigation"), navigation);
            pagecontent = pagecontent.Replace(ReadConfig("PageTempletTag", "InfoKeyWord"), keyword);

            pagecontent = pagecontent.Replace(ReadConfig("PageTempletTag", "InfoPageList"), pagelist.ToString());
            pagecontent = pagecontent.Replace(ReadConfig("PageTempletTag", "InfoPage"), page + "/" + allpage);
            pagecontent = pagecontent.Replace(ReadConfig("PageTempletTag", "InfoScroll"), _Scroll);
            pagecontent = ReadServerInfo(pagecontent);
            sw.Write(pagecontent);
            sw.Close();
        }

        //获取所有保存的网址
        static public void SetWebUrl(ArrayList ary)
        {
            // Reads keys Url9 down to Url0 and appends each non-empty one to the caller's list.
            // Together with WriteWebUrl, this keeps the list order: [a,b,c] is written as Url0=c,
            // Url1=b, Url2=a and read back as [a,b,c]. Only the keys Url0 to Url9 are read.
            for (int i = 9; i >= 0; i--)
            {
                string url = ReadConfig("BrowseUrl", "Url" + i);
                if (url != "")
                {
                    ary.Add(url);
                }
            }
        }

        //写入Url 网址
        static public void WriteWebUrl(ArrayList ary)
        {
            // i counts up while j counts down, so the last list element is written to Url0. Lists
            // longer than ten write keys above Url9, which SetWebUrl does not read.
            for (int i = 0, j = ary.Count - 1; j >= 0; j--, i++)
            {
                WriteConfig("BrowseUrl", "Url" + i, ary[j].ToString());
            }
        }
        //截取指定长度
        static public string Return_sortstring(string a, int MaxLength)
        {
            // Weights characters above 300 as 5 and all others as 3, against a budget of
            // MaxLength*5. It cuts at the first character whose running total reaches the budget
            // and adds "...". With MaxLength 2 (budget 10), "abcd" gives "abc..." and "新闻中心" gives
            // "新...", while "abc" (total 9) is returned whole. Null returns "".
            if (a == null) return string.Empty;
            char[] strchar = a.ToCharArray();
            int number = 0;
            int s;
            for (s = 0; s < strchar.Length; s++)
            {
                if (strchar[s] > 300)
                {
                    number += 5;
                }
                else
                {
                    number += 3;
                }
                if (number >= MaxLength * 5)
                {
                    return a.Remove(s, a.Length - s) + "...";
                }
            }
            return a;
        }
        /// <summary>
        /// Repeats until no server-info tag remains. The key is the text between the 20-character
        /// prefix and the next "&gt;", so a tag ending in "Port&gt;" gives key Port. Every copy of
        /// that tag is replaced with the ServerInfo value for that key, and a tag with no closing
        /// "&gt;" makes Substring throw.
        /// </summary>
        static public void ReadServerInfo(StringBuilder str)
        {
            while (true)
            {
                if (str.ToString().IndexOf("<MELDEZA:ServerInfo_") == -1)
                    break;
                int start = str.ToString().IndexOf("<MELDEZA:ServerInfo_");
                int end = str.ToString().IndexOf(">", start + 1);
                string key = str.ToString().Substring(start + 20, end - (start + 20));
                str = str.Replace("<MELDEZA:ServerInfo_" + key + ">", ReadConfig("ServerInfo", key));
            }
        }
        #region 替换字符窜中,HTML 标记字符
        // <
        // >
        // &
        // "
        // '
        /// <summary>
        /// 读取服务器的配置信息
        /// </summary>
        /// <param name="str"></param>
        static public string ReadServerInfo(string str)
        {
            // Same expansion as the StringBuilder overload, but on an immutable string, so the
            // result must be taken from the return value.
            while (true)
            {
                if (str.IndexOf("<MELDEZA:ServerInfo_") == -1)
                    break;
                int start = str.IndexOf("<MELDEZA:ServerInfo_");
                int end = str.IndexOf(">", start + 1);
                string key = str.Substring(start + 20, end - (start + 20));
                str = str.Replace("<MELDEZA:ServerInfo_" + key + ">", ReadConfig("ServerInfo", key));
            }
            return str;
        }

        /// <summary>
        /// 替换字符窜中,HTML标记字符
        /// </summary>
        /// <param name="str"></param>
        static public string transferrStr(string str)
        {
            // & is escaped first so that the entities added next are not escaped again: "a<b&c"
            // gives "a&lt;b&amp;c". Quotes are left as they are.
            str = str.Replace("&", "&amp;");
            str = str.Replace("<", "&lt;");
            str = str.Replace(">", "&gt;");
            return str;
        }
        #endregion
        #region 替换字符窜中,HTML 标记字符
        // <
        // >
        // &
        // "
        // '
        /// <summary>
        /// 替换字符窜中,HTML标记字符
        /// </summary>
        /// <param name="str"></param>
        static public string transferrStrAll(string str)
        {
            // Also escapes both quote characters, which makes the text usable inside quoted
            // attributes: "it's" gives "it&apos;s".
            str = str.Replace("&", "&amp;");
            str = str.Replace("<", "&lt;");
            str = str.Replace(">", "&gt;");
            str = str.Replace("\"", "&quot;");
            str = str.Replace("'", "&apos;");
            return str;
        }

        #endregion
    }
}
