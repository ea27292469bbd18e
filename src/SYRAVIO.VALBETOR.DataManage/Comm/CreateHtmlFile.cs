/*
 * Builds static HTML pages by reading a template file into a shared buffer, replacing placeholder
 * tags with values from data rows and an IReadSetting source, and writing the result to another
 * file. The two list-page methods split the template into a head, a repeated row block and a tail,
 * fill one copy of the block per DataTable row, join the parts, then add paging links and server
 * info. The index and add-info methods edit the loaded template buffer in place. Every public page
 * method first calls ReadModepageFile, which replaces m_FileContent, so only one template is held
 * at a time. Search keywords are wrapped in temporary marker characters that become red font tags
 * only at the end.
 */
using System;
using System.Collections;
using System.Linq;
using System.Text;
using System.Data;
using System.IO;
using SYRAVIO.MIGnet.Base;
using SYRAVIO.VALBETOR.DataManage.Entity;

namespace SYRAVIO.VALBETOR.DataManage.Comm
{
	/// <summary>
	/// 根据模板生成静态页面
	/// </summary>
	public class CreateHtmlFile
	{
		/// <summary>
		/// Prefix put in front of a row's SourceFile value when SetStaticTaskPage builds its href.
		/// </summary>
		private string m_FilePath;
		//模板站点内容
		private IReadSetting m_Setting;
		//模板内容
		private StringBuilder m_FileContent;
        //关键字开始标记（非英文字符，英文关键字匹配不到标记内）
        const string signBegin = "\uE000";
        //关键字结束标记
        const string signEnd = "\uE001";
		/// <summary>
		/// The setting source supplies the placeholder text (section "PageTempletTag"), the
		/// pipe-separated choice lists (section "PageTemple") and the server info values.
		/// </summary>
		public CreateHtmlFile(string FilePath,IReadSetting Setting)
		{
			m_FilePath=FilePath;
			m_Setting=Setting;
			// 50000 is only the starting capacity, and the builder grows as needed.
			m_FileContent=new StringBuilder(50000);
		}
		//读取操作页面
		private void ReadModepageFile(string FileName)
		{
			// Encoding.Default is the system default code page on .NET Framework, so templates
			// must be saved in that encoding.
			StreamReader sr=new StreamReader(FileName,Encoding.Default);
			// Clearing first makes the buffer hold only this template and not text left from an
			// earlier page.
			m_FileContent.Length=0;
			m_FileContent.Append(sr.ReadToEnd());
			sr.Close();
		}
		//写静态页面
		private void WritePageFile(string FileName,StringBuilder Buf)
		{
			// The false argument overwrites any existing file, and the output uses the same
			// default encoding as the template read.
			StreamWriter sw=new  StreamWriter(FileName,false,Encoding.Default);
			sw.Write(Buf.ToString());
			sw.Close();
		}
		//得到模板中的标记
		private string GetTagInModePage(string Tag)
		{
			// For example, "InfoStatus_0" gives "<ZHLD:InfoStatus_0>".
			return "<ZHLD:" + Tag + ">";
		}
		//替换单选框
		private void ReplaceRadioButtong(StringBuilder Content , string Tag,int Count,int Value)
		{
			// Tags Tag_0 to Tag_(Count-1) are all replaced. The one whose index equals Value gets
			// "checked" and the rest are cleared. For example, Count 3 and Value 1 checks only _1.
			// A Value outside 0..Count-1 leaves no option checked.
			for(int i=0; i < Count ; i ++)
			{
				string tag=GetTagInModePage(Tag + "_" + i.ToString());
					Content.Replace(tag,i==Value?"checked":"");
			}
		}
		//数据状态影响到了复选框风格,这样实在不好
		private void SetStatusStyle(StringBuilder head,int DataStatus)
		{
			// Exactly one of the two style tags becomes "display:none". Status 1 hides the
			// InfoStyle element, and any other status hides the InfoStyleBack element.
			head.Replace(m_Setting.ReadString("PageTempletTag","InfoStyle"),DataStatus==1?"display:none":"");
			head.Replace(m_Setting.ReadString("PageTempletTag","InfoStyleBack"),DataStatus!=1?"display:none":"");
		}
		//根据 ID标记
		private void SetTagByID(StringBuilder Content,string Tag,int Value)
		{
			// The placeholder text comes from "PageTempletTag" and the choices from "PageTemple"
			// under the same key. Value indexes the pipe-split list: "a|b" with Value 1 gives "b".
			// A Value past the list end throws IndexOutOfRangeException.
			string TagStyle=m_Setting.ReadString("PageTempletTag",Tag);
			string StyleArray=m_Setting.ReadString("PageTemple",Tag);
			string[] Styles=StyleArray.Split(new char[]{'|'});
			//替换
			Content.Replace(TagStyle,Styles[Value]);
		}
		//读取站点信息
		private void ReadServerInfo(StringBuilder str)
		{
			// Each pass takes the first ServerInfo tag and replaces every occurrence of that exact
			// tag, so the loop ends once no such tag remains. StringBuilder.Replace changes the
			// caller's builder in place.
			while(str.ToString().IndexOf("<ZHLD:ServerInfo_")!=-1)
			{
				int start=str.ToString().IndexOf("<ZHLD:ServerInfo_");
				int end=str.ToString().IndexOf(">",start+1);
				// 17 is the length of "<ZHLD:ServerInfo_". The key is the text between that prefix
				// and the next '>': "<ZHLD:ServerInfo_Name>" gives "Name".
				string key=str.ToString().Substring(start+17,end-(start+17));
				str=str.Replace("<ZHLD:ServerInfo_" + key + ">",m_Setting.ReadString("ServerInfo",key));
			}
		}

        /// <summary>
        /// 作用：设置关键字样式或替换
        /// </summary>
        /// <param name="str">原字符串</param>
        /// <param name="keys">需要替换的关键字样式</param>
        /// <returns></returns>
        private string SetKeywordStyle(string str, string[] keys,bool tran)
        {
            // Escaping runs before any markers are inserted, so the row's own '<' and '>' cannot
            // be confused with the highlight tags added at the end.
            if (tran) str = transferrStr(str);//检索替换后的资料中原始标记字符,已替换为&lt;这种形式
            if (keys != null)
            {
                foreach (String key in keys)
                {
                    if (!string.IsNullOrEmpty(key))
                    {
                        // Keys with any non-ASCII character use a plain, case-sensitive Replace.
                        // ASCII-only keys go through SetEngStrStryle, which matches without regard
                        // to case and skips text inside tags.
                        if (this.IsNotEngChar(key.ToCharArray()))//不是全英文，替换标记
                            str = str.Replace(key, signBegin + key + signEnd);
                        else
                            str = SetEngStrStryle(str, key, tran);
                    }
                } 
            }
            // Markers become tags only after all keys are processed. A later key such as "font"
            // therefore cannot match inside a tag produced for an earlier key, because the markers
            // are characters an ASCII key never contains.
            return str.Replace(signBegin, "<font color=red>").Replace(signEnd, "</font>");
        }

        /// <summary>
        /// 说明：判断是否全是英文
        /// 作用：解决英文问题
        /// </summary>
        /// <param name="cstr"></param>
        /// <returns></returns>
        private bool IsNotEngChar(char[] cstr)
        {
            // Returns true on the first character above 128. A string of only characters 0..128
            // counts as English.
            for (int i = 0; i < cstr.Length; i++)
            {
                if (cstr[i] < 0 || cstr[i] > 128)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// 说明：设置英文关键字样式
        /// 作用：解决关键字替换问题
        /// </summary>
        /// <param name="str"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        private string SetEngStrStryle(string str, string key, bool tran)
        {
            // A text shorter than the key cannot contain it and is returned without markers.
            if (str.Length < key.Length) return str;
            string strL = str.ToLower();
            int index = 0;
            ArrayList al = new ArrayList();
            key = key.ToLower();
            // The first pass (i=0) searches from 0. Later passes start key.Length past the last
            // hit, so matches do not overlap. In "gogogo" with key "gogo", only index 0 is found.
            for (int i = 0; (index = strL.IndexOf(key, index + i * key.Length)) > -1; i = 1)
            {
                if (tran)
                {
                    // Text that was escaped has no raw tags left, so every match is kept.
                    al.Add(index);
                }
                else//替换，替换后，对后面替换位置偏差
                {
                    // A match is kept only when the nearest '>' before it comes at or after the
                    // nearest '<', meaning the match is not inside an HTML tag. If neither is
                    // found, both indexes are -1 and the match is kept.
                    if (strL.LastIndexOf("<", index) <= strL.LastIndexOf(">", index))
                        al.Add(index);
                }
            }
            // Inserting from the last match backwards keeps the earlier stored indexes valid. The
            // end marker goes in before the begin marker for the same reason. The insert goes into
            // str, not strL, so the original letter case is kept: "Go to go" with key "go" wraps
            // indexes 6 and 0.
            for (int i = al.Count - 1; i >= 0; i--)
            {
                str = str.Insert(Convert.ToInt32(al[i]) + key.Length, signEnd);
                str = str.Insert(Convert.ToInt32(al[i]), signBegin);
            }
            return str;
        }

        /// <summary>
        /// Truncates by display weight. Characters with code above 300 cost 5 and all others cost
        /// 3, against a budget of MaxLength*5. A null input returns an empty string.
        /// </summary>
        private string Return_sortstring(string a,int MaxLength)
        {
            if (a==null) return string.Empty;
            char[] cc=a.ToCharArray();
            int i=0;
            for (int j=0;j<cc.Length;j++)
            {
            if (cc[j]>300)
            {
            i+=5;
            }
            else
            {
            i+=3;
            }
            // With MaxLength 16 (budget 80), wide characters reach 80 at the 16th character,
            // leaving 15 characters plus "...". ASCII passes 80 at the 27th character (81),
            // leaving 26 characters plus "...". A string that reaches the budget exactly on its
            // last character is still cut.
            if (i>=MaxLength*5)
            {
            return a.Remove(j,a.Length-j) +"...";
            }
            }
            return a;
        }

        private string transferrStr(string str)
        {
            // If '<' were escaped first, its "&lt;" would then become "&amp;lt;".
            str = str.Replace("&", "&amp;");//"&"应为第一个
            str = str.Replace("<", "&lt;");
            str = str.Replace(">", "&gt;");
            return str;
        }
        /// <summary>
        /// Does the same as transferrStr and also escapes double and single quotes, so the result
        /// is safe inside quoted attribute values.
        /// </summary>
        public static string transferrStrAll(string str)
        {
            str = str.Replace("&", "&amp;");//"&"应为第一个
            str = str.Replace("<", "&lt;");
            str = str.Replace(">", "&gt;");
            str = str.Replace("\"", "&quot;");
            str = str.Replace("'", "&apos;");
            return str;
        }//所有特殊符号
		
        //填充输出页面数据
		public void SetJobTaskPage(DataTable dt,string modepage,string staticpage,int count,int page,int pagelist,int DataStatus,string m_Serach,string[] m_Order,string navigation,int searchindex,string[] keywords)
		{
			// The template must contain InfoBeginTag before InfoEndTag. If either is missing,
			// IndexOf returns -1 and Substring throws. Only the first occurrence of each is used.
			ReadModepageFile(modepage);
			//得到块开始和结束位置
			int BeginTag=m_FileContent.ToString().IndexOf(m_Setting.ReadString("PageTempletTag","InfoBeginTag"));
			int EndTag=m_FileContent.ToString().IndexOf(m_Setting.ReadString("PageTempletTag","InfoEndTag"));
			StringBuilder HeadBuilder=new StringBuilder(m_FileContent.ToString().Substring(0,BeginTag));
			string TailHtml=m_FileContent.ToString().Substring(EndTag+m_Setting.ReadString("PageTempletTag","InfoEndTag").Length);
			string ContentHtml=m_FileContent.ToString().Substring(BeginTag+m_Setting.ReadString("PageTempletTag","InfoBeginTag").Length,EndTag-(BeginTag+m_Setting.ReadString("PageTempletTag","InfoBeginTag").Length)); 
			//替换头部信息

			HeadBuilder.Replace(m_Setting.ReadString("PageTempletTag","InfoSerach"),m_Serach);
			if(m_Serach!="") HeadBuilder=HeadBuilder.Replace(m_Setting.ReadString("PageTempletTag","InfoSerach"),m_Serach);
			//替换排序信息
			HeadBuilder=HeadBuilder.Replace(m_Setting.ReadString("PageTempletTag","OptionSysDef"),m_Order[1]=="系统默认"?"selected":"");
			HeadBuilder=HeadBuilder.Replace(m_Setting.ReadString("PageTempletTag","OptionPubDate"),m_Order[1]=="TBPubDate"?"selected":"");
			HeadBuilder=HeadBuilder.Replace(m_Setting.ReadString("PageTempletTag","OptionPositionName"),m_Order[1]=="TBName|1"?"selected":"");

			HeadBuilder=HeadBuilder.Replace(m_Setting.ReadString("PageTempletTag","OptionEnterpriseName"),m_Order[0]=="TBEnterpriseName"?"selected":"");
			HeadBuilder=HeadBuilder.Replace(m_Setting.ReadString("PageTempletTag","OptionPositionName2"),m_Order[0]=="TBName"?"selected":"");

			HeadBuilder=HeadBuilder.Replace(m_Setting.ReadString("PageTempletTag","AllPosition"),m_Order[2]=="AllPosition"?"selected":"");
			HeadBuilder=HeadBuilder.Replace(m_Setting.ReadString("PageTempletTag","NewPosition"),m_Order[2]=="SearchIndex"?"selected":"");
			HeadBuilder=HeadBuilder.Replace(m_Setting.ReadString("PageTempletTag","AlreadyBrowse"),m_Order[2]=="Status|1"?"selected":"");
			HeadBuilder=HeadBuilder.Replace(m_Setting.ReadString("PageTempletTag","AlreadySend"),m_Order[2]=="Status|2"?"selected":"");
			//替换列表中的数据
			StringBuilder ca=new StringBuilder(50000);
			string StrScroll="";
			// Each row fills a fresh copy of the block text, so placeholders consumed by one row
			// are present again for the next.
			for(int i=0;i< dt.Rows.Count;i++)
			{
				StringBuilder ret=new StringBuilder(5000);
				ret.Append(ContentHtml);
                // Status "0" shows the new-item image. Any other value clears the placeholder.
                if (dt.Rows[i]["Status"].ToString() =="0")
                {
                    ret.Replace(m_Setting.ReadString("PageTempletTag", "PicIsNew"),"images/2212.gif");
                }
                else
                {
                    ret.Replace(m_Setting.ReadString("PageTempletTag", "PicIsNew"), "");
                }
				// Job names are cut to a budget of 16 and enterprise names to 20, using the
				// weights of Return_sortstring.
				ret.Replace(m_Setting.ReadString("PageTempletTag","JobName"),Return_sortstring(dt.Rows[i]["Name"].ToString(),16));
				ret.Replace(m_Setting.ReadString("PageTempletTag","EnterpriseName"),Return_sortstring(dt.Rows[i]["EnterpriseName"].ToString(),20));
				ret.Replace(m_Setting.ReadString("PageTempletTag","PositionJobID"),dt.Rows[i]["JobID"].ToString()); 
				ret.Replace(m_Setting.ReadString("PageTempletTag","PositionEnterpriseID"),dt.Rows[i]["EnterpriseID"].ToString()); 
				// A blank PubDate leaves the placeholder replaced by that blank text. Otherwise
				// the value is parsed and shown as yyyy-MM-dd, and text that is not a date throws
				// FormatException.
				if (dt.Rows[i]["PubDate"].ToString().Trim()!="")ret.Replace(m_Setting.ReadString("PageTempletTag","JobDate"),Convert.ToDateTime(dt.Rows[i]["PubDate"]).ToString("yyyy-MM-dd"));
                else  ret.Replace(m_Setting.ReadString("PageTempletTag", "JobDate"), dt.Rows[i]["PubDate"].ToString());  
				// SpreadIndex is the row's 0-based position on this page, not its position in the
				// whole result.
				ret.Replace(m_Setting.ReadString("PageTempletTag","SpreadIndex"),i.ToString());
				ret.Replace(m_Setting.ReadString("PageTempletTag","TimeLimit"),dt.Rows[i]["TimeLimit"].ToString());
				ret.Replace(m_Setting.ReadString("PageTempletTag","Scale"),dt.Rows[i]["Scale"].ToString());
				ret.Replace(m_Setting.ReadString("PageTempletTag","Type"),dt.Rows[i]["Type"].ToString());
				ret.Replace(m_Setting.ReadString("PageTempletTag","Degree"),dt.Rows[i]["Degree"].ToString());
				ret.Replace(m_Setting.ReadString("PageTempletTag","Description"),dt.Rows[i]["Description"].ToString());
				ret.Replace(m_Setting.ReadString("PageTempletTag","JobAddress"),dt.Rows[i]["Address"].ToString());
				ret.Replace(m_Setting.ReadString("PageTempletTag","JobLanguage"),dt.Rows[i]["Language"].ToString());
				ca.Append(ret);
			}
			//生成页面
			StringBuilder HtmlFile=new StringBuilder(HeadBuilder + ca.ToString() + TailHtml);
			//求出总页码
			HtmlFile.Replace(m_Setting.ReadString("PageTempletTag","InfoCount"),count.ToString());
			int PageCount=0;
			// Page count rounds up. For example, count 45 with pagelist 20 gives 2+1 = 3, and
			// count 40 gives 2. A pagelist of 0 throws DivideByZeroException, and count 0 gives 0
			// pages.
			if(count%pagelist==0)
			{
				PageCount=count/pagelist;
			}
			else
			{
				PageCount=count/pagelist+1;
			}
			//替换各种参数
			if(page<PageCount)
			{
				HtmlFile=HtmlFile.Replace(m_Setting.ReadString("PageTempletTag","NextPageClick"),"href='javascript:zhld_go_page("+(page+1)+")'");
				HtmlFile=HtmlFile.Replace(m_Setting.ReadString("PageTempletTag","NextPageImage"),m_Setting.ReadString("PageTemple","NextPageImage").Split(new char[]{'|'})[0]);

				HtmlFile=HtmlFile.Replace(m_Setting.ReadString("PageTempletTag","LastPageClick"),"href='javascript:zhld_go_page("+PageCount+")'");
				HtmlFile=HtmlFile.Replace(m_Setting.ReadString("PageTempletTag","LastPageImage"),m_Setting.ReadString("PageTemple","LastPageImage").Split(new char[]{'|'})[0]);
			}
			else
			{
				HtmlFile=HtmlFile.Replace(m_Setting.ReadString("PageTempletTag","NextPageClick"),"");
				HtmlFile=HtmlFile.Replace(m_Setting.ReadString("PageTempletTag","NextPageImage"),m_Setting.ReadString("PageTemple","NextPageImage").Split(new char[]{'|'})[1]);

				HtmlFile=HtmlFile.Replace(m_Setting.ReadString("PageTempletTag","LastPageClick"),"");
				HtmlFile=HtmlFile.Replace(m_Setting.ReadString("PageTempletTag","LastPageImage"),m_Setting.ReadString("PageTemple","LastPageImage").Split(new char[]{'|'})[1]);
			}
			// Previous and First are active only from page 2 on. On page 3 of 3, Previous goes to
			// 2 and First to 1, while Next and Last are disabled.
			if(page>1)
			{
				HtmlFile=HtmlFile.Replace(m_Setting.ReadString("PageTempletTag","PreviousPageClick"),"href='javascript:zhld_go_page("+(page-1)+")'");
				HtmlFile=HtmlFile.Replace(m_Setting.ReadString("PageTempletTag","PreviousPageImage"),m_Setting.ReadString("PageTemple","PreviousPageImage").Split(new char[]{'|'})[0]);

				HtmlFile=HtmlFile.Replace(m_Setting.ReadString("PageTempletTag","FirstPageClick"),"href='javascript:zhld_go_page("+1+")'");
				HtmlFile=HtmlFile.Replace(m_Setting.ReadString("PageTempletTag","FirstPageImage"),m_Setting.ReadString("PageTemple","FirstPageImage").Split(new char[]{'|'})[0]);
			}
			else
			{
				HtmlFile=HtmlFile.Replace(m_Setting.ReadString("PageTempletTag","PreviousPageClick"),"");
				HtmlFile=HtmlFile.Replace(m_Setting.ReadString("PageTempletTag","PreviousPageImage"),m_Setting.ReadString("PageTemple","PreviousPageImage").Split(new char[]{'|'})[1]);

				HtmlFile=HtmlFile.Replace(m_Setting.ReadString("PageTempletTag","FirstPageClick"),"");
				HtmlFile=HtmlFile.Replace(m_Setting.ReadString("PageTempletTag","FirstPageImage"),m_Setting.ReadString("PageTemple","FirstPageImage").Split(new char[]{'|'})[1]);
			}
			HtmlFile=HtmlFile.Replace(m_Setting.ReadString("PageTempletTag","InfoPageList"),pagelist.ToString());
			HtmlFile=HtmlFile.Replace(m_Setting.ReadString("PageTempletTag","InfoPage"),page + "/" + PageCount);
			// StrScroll is never filled in this method, so the InfoScroll placeholder is removed.
			HtmlFile=HtmlFile.Replace(m_Setting.ReadString("PageTempletTag","InfoScroll"),StrScroll); 
			//替换站点信息
			ReadServerInfo(HtmlFile);
			//写文件
			WritePageFile(staticpage,HtmlFile);
		}
        //截取导航字符串
        private string subnavigation(string str, int count)
        {
            // When no "<a href=" is present, the plain text is truncated. Otherwise the first
            // opening tag and every "</a>" are stripped, the visible text is truncated, and the
            // tag is put back at its old index. The closing tag is added only if the truncated
            // text reaches past that index, so a link cut off completely is dropped.
            int index = -1;
            index = str.IndexOf("<a href=");//寻找起始样式
            if (index == -1)//如果不存在样式
                return Return_sortstring(str, count);
            else
            {
                string style = "";
                int endIndex = str.IndexOf(">", index);
                style = str.Substring(index, endIndex - index + 1);
                str = str.Replace(style, "");
                str = str.Replace("</a>", "");//删掉超链接样式
                str = Return_sortstring(str, count);//截取字符串
                if (str.Length > index)//如果内容还有前半部分
                    str = str.Insert(index, style) + "</a>";
                return str;
            }
        }
        //填充输出页面数据
		public void SetStaticTaskPage(DataTable dt,string modepage,string staticpage,int count,int page,int pagelist,int DataStatus,string m_Serach,string m_Order,string navigation,int searchindex,string[] keywords)
		{

			// The same head, row block and tail split as SetJobTaskPage, with the same requirement
			// that both block tags exist.
			ReadModepageFile(modepage);
			//得到块开始和结束位置
			int BeginTag=m_FileContent.ToString().IndexOf(m_Setting.ReadString("PageTempletTag","InfoBeginTag"));
			int EndTag=m_FileContent.ToString().IndexOf(m_Setting.ReadString("PageTempletTag","InfoEndTag"));
			StringBuilder HeadBuilder=new StringBuilder(m_FileContent.ToString().Substring(0,BeginTag));
			string TailHtml=m_FileContent.ToString().Substring(EndTag+m_Setting.ReadString("PageTempletTag","InfoEndTag").Length);
			string ContentHtml=m_FileContent.ToString().Substring(BeginTag+m_Setting.ReadString("PageTempletTag","InfoBeginTag").Length,EndTag-(BeginTag+m_Setting.ReadString("PageTempletTag","InfoBeginTag").Length)); 

			//替换头部信息
	
			HeadBuilder.Replace(m_Setting.ReadString("PageTempletTag","InfoSerach"),m_Serach);

			// The header navigation is truncated with a budget of 26 before the segments are split
			// out for the title below.
			HeadBuilder.Replace(m_Setting.ReadString("PageTempletTag","InfoDirNavigation"),subnavigation(navigation,26));
			// navigation must contain at least one "->" separator, or strary[1] throws
			// IndexOutOfRangeException. The title is the second segment, then "_", then the first.
			navigation=navigation.Replace("->",",");  
			string[] strary=navigation.Split(new char[]{','});
			string stitle=strary[1]+"_"+strary[0]; 

            if (strary[1].IndexOf(">") != -1)
            {
                // When the second segment is a link, the text after its first '>' is kept and the
                // last four characters are dropped. For "<a href=x>News</a>", '>' is at 9 and the
                // length is 18, so Substring(10, 4) gives "News".
                stitle = strary[1].Substring(strary[1].IndexOf(">") + 1, strary[1].Length - strary[1].IndexOf(">") - 5) + "_" + strary[0];
            }
            HeadBuilder.Replace(m_Setting.ReadString("PageTempletTag", "TaskTitle"), stitle);
            
            // Takes the text from after the first '=' up to and including the first ')'. For
            // "a=b(1)", this is Substring(2, 4) = "b(1)". The search runs on the comma-joined form
            // built above.
            if (navigation.IndexOf("=") != -1 & navigation.IndexOf(")") != -1)
            {
                navigation = navigation.Substring(navigation.IndexOf("=") + 1,
                    navigation.IndexOf(")") - navigation.IndexOf("="));
                HeadBuilder.Replace(m_Setting.ReadString("PageTempletTag", "InfoBreak"), navigation);
            }

			//替换单选框
			ReplaceRadioButtong(HeadBuilder,"InfoStatus",3,DataStatus);
			SetStatusStyle(HeadBuilder,DataStatus);
			if(m_Serach!="") HeadBuilder.Replace(m_Setting.ReadString("PageTempletTag","InfoSerach"),m_Serach);
			//替换排序信息
			HeadBuilder.Replace(m_Setting.ReadString("PageTempletTag","InfoOptionTitle"),m_Order=="0"?"selected":"");
			HeadBuilder.Replace(m_Setting.ReadString("PageTempletTag","InfoOptionDefault"),m_Order=="1"?"selected":"");
			HeadBuilder.Replace(m_Setting.ReadString("PageTempletTag","InfoOptionSource"),m_Order=="2"?"selected":"");
			HeadBuilder.Replace(m_Setting.ReadString("PageTempletTag","InfoOptionTimes"),m_Order=="5"?"selected":"");
			HeadBuilder.Replace(m_Setting.ReadString("PageTempletTag","InfoReleaseTime"),m_Order=="3"?"selected":"");
			HeadBuilder.Replace(m_Setting.ReadString("PageTempletTag","InfoScore"),m_Order=="4"?"selected":"");
			//替换列表中的数据
			StringBuilder ca=new StringBuilder(50000);
			string StrScroll="";
			for(int i=0;i< dt.Rows.Count;i++)
			{
				StringBuilder ret=new StringBuilder(5000);
				ret.Append(ContentHtml);
				// Each row adds a scroll link with the full title highlighted. A non-empty search
				// term is the only highlight key, and otherwise the keywords array is used. A null
				// search term gives an array holding a null key, which SetKeywordStyle skips.
				// IsChangeText must convert to bool.
				StrScroll+="<span class='shenhuang1'><a target=_blank class='gn_storytitle' href='" + dt.Rows[i]["URL"].ToString() + "'>" + SetKeywordStyle(dt.Rows[i]["Title"].ToString(),m_Serach==""?keywords:new string[]{m_Serach},Convert.ToBoolean(dt.Rows[i]["IsChangeText"])) + "</a></span>&nbsp;&nbsp;"; 
				// An empty SourceFile gives an empty attribute, so the element has no link.
				// Otherwise the href is m_FilePath joined directly to the stored name.
				ret.Replace(m_Setting.ReadString("PageTempletTag","InfoSourceFile"),dt.Rows[i]["SourceFile"].ToString()==""?"":"href='" + this.m_FilePath+dt.Rows[i]["SourceFile"].ToString() + "'");
				ret.Replace(m_Setting.ReadString("PageTempletTag","InfoURL2"),dt.Rows[i]["URL"].ToString());
				ret.Replace(m_Setting.ReadString("PageTempletTag","InfoID"),dt.Rows[i]["ID"].ToString());
				// The title is truncated before highlighting, so a keyword cut by the truncation
				// is not highlighted. The "..." is added before any escaping.
				ret.Replace(m_Setting.ReadString("PageTempletTag","InfoTitle"),SetKeywordStyle(Return_sortstring(dt.Rows[i]["Title"].ToString(),18),m_Serach!=""&&m_Serach!=null?new string[]{m_Serach}:keywords,Convert.ToBoolean(dt.Rows[i]["IsChangeText"])));
				ret.Replace(m_Setting.ReadString("PageTempletTag","InfoDesc"),SetKeywordStyle(dt.Rows[i]["Desc"].ToString(),m_Serach!=""&&m_Serach!=null?new string[]{m_Serach}:keywords,Convert.ToBoolean(dt.Rows[i]["IsChangeText"])));
				ret.Replace(m_Setting.ReadString("PageTempletTag","InfoTime"),dt.Rows[i]["CreateTime"].ToString());
				ret.Replace(m_Setting.ReadString("PageTempletTag","InfoAuthor"),dt.Rows[i]["Author"].ToString());
				ret.Replace(m_Setting.ReadString("PageTempletTag","InfoSource"),Return_sortstring(dt.Rows[i]["Source"].ToString()==""?"&nbsp;&nbsp;":dt.Rows[i]["Source"].ToString(),13));
				ret.Replace(m_Setting.ReadString("PageTempletTag","InfoKeyWords"),dt.Rows[i]["KeyWords"].ToString());
				// The row is shown only when its SearchIndex equals the given searchindex. Any
				// other value writes "none".
				ret.Replace(m_Setting.ReadString("PageTempletTag","InfoIsNew"),Convert.ToInt32(dt.Rows[i]["SearchIndex"].ToString())==searchindex?"":"none");
				ret.Replace(m_Setting.ReadString("PageTempletTag","InfoSourceTime"),dt.Rows[i]["SourceReleaseTime"].ToString());
				// Applied per row as well, because the row block can carry its own InfoStyle tags.
				SetStatusStyle(ret,DataStatus);
				// IsSaved is compared as text: "False" picks choice 0 and anything else picks
				// choice 1. DisposeStatus and ReadSign are used directly as list indexes.
				SetTagByID(ret,"InfoSaveTag",dt.Rows[i]["IsSaved"].ToString()=="False"?0:1);
				SetTagByID(ret,"InfoDisposeImage",Convert.ToInt32(dt.Rows[i]["DisposeStatus"]));
				SetTagByID(ret,"InfoReadeImage",Convert.ToInt32(dt.Rows[i]["ReadSign"]));
				SetTagByID(ret,"InfoReadeFont",Convert.ToInt32(dt.Rows[i]["ReadSign"]));
				ca.Append(ret);
			}
			//生成页面
			StringBuilder HtmlFile=new StringBuilder(HeadBuilder + ca.ToString() + TailHtml);
			//求出总页码
			HtmlFile.Replace(m_Setting.ReadString("PageTempletTag","InfoCount"),count.ToString());
			int PageCount=0;
			if(count%pagelist==0)
			{
				PageCount=count/pagelist;
			}
			else
			{
				PageCount=count/pagelist+1;
			}
			//替换各种参数
			if(page<PageCount)
			{
				HtmlFile.Replace(m_Setting.ReadString("PageTempletTag","NextPageClick"),"href='javascript:zhld_go_page("+(page+1)+")'");
				HtmlFile.Replace(m_Setting.ReadString("PageTempletTag","NextPageImage"),m_Setting.ReadString("PageTemple","NextPageImage").Split(new char[]{'|'})[0]);

				HtmlFile.Replace(m_Setting.ReadString("PageTempletTag","LastPageClick"),"href='javascript:zhld_go_page("+PageCount+")'");
				HtmlFile.Replace(m_Setting.ReadString("PageTempletTag","LastPageImage"),m_Setting.ReadString("PageTemple","LastPageImage").Split(new char[]{'|'})[0]);
			}
			else
			{
				HtmlFile.Replace(m_Setting.ReadString("PageTempletTag","NextPageClick"),"");
				HtmlFile.Replace(m_Setting.ReadString("PageTempletTag","NextPageImage"),m_Setting.ReadString("PageTemple","NextPageImage").Split(new char[]{'|'})[1]);

				HtmlFile.Replace(m_Setting.ReadString("PageTempletTag","LastPageClick"),"");
				HtmlFile.Replace(m_Setting.ReadString("PageTempletTag","LastPageImage"),m_Setting.ReadString("PageTemple","LastPageImage").Split(new char[]{'|'})[1]);
			}
			if(page>1)
			{
				HtmlFile.Replace(m_Setting.ReadString("PageTempletTag","PreviousPageClick"),"href='javascript:zhld_go_page("+(page-1)+")'");
				HtmlFile.Replace(m_Setting.ReadString("PageTempletTag","PreviousPageImage"),m_Setting.ReadString("PageTemple","PreviousPageImage").Split(new char[]{'|'})[0]);

				HtmlFile.Replace(m_Setting.ReadString("PageTempletTag","FirstPageClick"),"href='javascript:zhld_go_page("+1+")'");
				HtmlFile.Replace(m_Setting.ReadString("PageTempletTag","FirstPageImage"),m_Setting.ReadString("PageTemple","FirstPageImage").Split(new char[]{'|'})[0]);
			}
			else
			{
				HtmlFile.Replace(m_Setting.ReadString("PageTempletTag","PreviousPageClick"),"");
				HtmlFile.Replace(m_Setting.ReadString("PageTempletTag","PreviousPageImage"),m_Setting.ReadString("PageTemple","PreviousPageImage").Split(new char[]{'|'})[1]);

				HtmlFile.Replace(m_Setting.ReadString("PageTempletTag","FirstPageClick"),"");
				HtmlFile.Replace(m_Setting.ReadString("PageTempletTag","FirstPageImage"),m_Setting.ReadString("PageTemple","FirstPageImage").Split(new char[]{'|'})[1]);
			}
			HtmlFile.Replace(m_Setting.ReadString("PageTempletTag","InfoPageList"),pagelist.ToString());
			HtmlFile.Replace(m_Setting.ReadString("PageTempletTag","InfoPage"),page + "/" + PageCount);
			HtmlFile.Replace(m_Setting.ReadString("PageTempletTag","InfoScroll"),StrScroll); 
			//替换站点信息
			ReadServerInfo(HtmlFile);
			//写文件
			WritePageFile(staticpage,HtmlFile);
		}
		
		/// <summary>
		/// Edits m_FileContent directly instead of splitting it into blocks.
		/// </summary>
		public void SetModeIndexPage(string modepage,string staticpage,ArrayList taskS)
		{
			ReadModepageFile(modepage);
			string strTasks="";
			int alldata=0;
			int newdata=0;
			for(int i=0 ; i < taskS.Count ; i ++)
			{
				// Each task's text is split on '\n' into at least four fields: id, name, total
				// count and new count. For example, "7\nNews\n120\n5" adds a link to task 7
				// labelled News, 120 to alldata and 5 to newdata. The links are separated by
				// commas.
				strTasks += (i > 0 ? "," : "") + "<a href='actiondo:zhld_task_go_task=" + taskS[i].ToString().Split(new Char[]{'\n'})[0] + "'>" + taskS[i].ToString().Split(new Char[]{'\n'})[1] + "</a>" ;
				alldata += Convert.ToInt32(taskS[i].ToString().Split(new Char[]{'\n'})[2]);
				newdata += Convert.ToInt32(taskS[i].ToString().Split(new Char[]{'\n'})[3]);

			}
			// The task list is padded with a space on each side.
			m_FileContent.Replace(m_Setting.ReadString("PageTempletTag","ModeTasks")," " + strTasks + " ");
			m_FileContent.Replace(m_Setting.ReadString("PageTempletTag","ModeAllData"),alldata.ToString());
			m_FileContent.Replace(m_Setting.ReadString("PageTempletTag","ModeNewDataCount"),newdata.ToString());
			m_FileContent.Replace(m_Setting.ReadString("PageTempletTag","ModeIndexTaskSum"),taskS.Count.ToString());
			WritePageFile(staticpage,m_FileContent);
		}


		/// <summary>
		/// When strary is not null, it needs at least five entries: 0 keywords, 1 title, 2 content
		/// and 4 description. Entry 3 is not read. The page URL is taken from urlAdd only in that
		/// case.
		/// </summary>
		public void SetAddInfoPage(int dirid,string modepage,string staticpage,string[] strary,string urlAdd,string[] temp)
		{
      
			ReadModepageFile(modepage);
			string keywords,desc,Title,Content,url;
			url=Title=Content=desc=keywords="";
			if(strary!=null)
			{
				if(null!=strary[0])keywords=strary[0];
				if(null!=strary[1])Title=strary[1];
				// Only the content is fully escaped. The title, keywords and description are
				// inserted as given.
				if(null!=strary[2])Content=transferrStrAll(strary[2]);
				if(null!=strary[4])desc=strary[4];
				url=urlAdd;
			}
			m_FileContent.Replace(m_Setting.ReadString("PageTempletTag","InfoTitle"),Title);
			m_FileContent.Replace(m_Setting.ReadString("PageTempletTag","InfoURL"),url);
			m_FileContent.Replace(m_Setting.ReadString("PageTempletTag","InfoTags"),keywords);
			m_FileContent.Replace(m_Setting.ReadString("PageTempletTag","InfoDesc"),desc);
			// Each CRLF followed by two spaces becomes a line break plus two non-breaking spaces,
			// and the text starts with the same indent.
			m_FileContent.Replace(m_Setting.ReadString("PageTempletTag","InfoContent"),"&nbsp;&nbsp;" + Content.Replace("\r\n  ","<br>&nbsp;&nbsp;"));
			if(null==temp)
			{
				m_FileContent.Replace(m_Setting.ReadString("PageTempletTag","InfoDirSelect"),EntityDirectory.GetClassSelect("0",dirid.ToString()));
				m_FileContent.Replace(m_Setting.ReadString("PageTempletTag","InfoContent"),"&nbsp;&nbsp;" + Content.Replace("\r\n  ", "<br>&nbsp;&nbsp;"));
			}
			else
			{
				// With temp given, it needs at least nine entries: 0 directory id, 1 source time,
				// 2 author, 3 source flag, and 5 to 8 the remaining fields. temp[4] is not read.
				m_FileContent.Replace(m_Setting.ReadString("PageTempletTag","InfoDirSelect"),EntityDirectory.GetClassSelect("0",temp[0]));
				m_FileContent.Replace(m_Setting.ReadString("PageTempletTag","InfoSourceTime"),temp[1]);
				m_FileContent.Replace(m_Setting.ReadString("PageTempletTag","InfoAuthor"),temp[2]);
				string a,y;
				a=y="";
				// temp[3] of "1" checks InfoAuthoreship and writes "0" as the source value. Any
				// other value checks InfoReship and writes "1".
				if(temp[3].ToString()=="1")a="checked";
				else y="checked";
				m_FileContent.Replace(m_Setting.ReadString("PageTempletTag","InfoReship"),y);
				m_FileContent.Replace(m_Setting.ReadString("PageTempletTag","InfoAuthoreship"),a);
				if(temp[3].ToString()=="1")m_FileContent.Replace(m_Setting.ReadString("PageTempletTag","InfoSourceValue"),"0");
				else  m_FileContent.Replace(m_Setting.ReadString("PageTempletTag","InfoSourceValue"),"1");
				m_FileContent.Replace(m_Setting.ReadString("PageTempletTag","InfoReshipStr"),temp[5]);
				m_FileContent.Replace(m_Setting.ReadString("PageTempletTag","InfoImage"),temp[6]);
				m_FileContent.Replace(m_Setting.ReadString("PageTempletTag","InfoSourceFile"),temp[7]);
				m_FileContent.Replace(m_Setting.ReadString("PageTempletTag","InfoID"),temp[8]);
			}
			//替换站点信息
			ReadServerInfo(m_FileContent);
			WritePageFile(staticpage,m_FileContent);
		}

		/// <summary>
		/// dtData must belong to a DataSet, because the DataSet is renamed and serialized. The
		/// renaming also changes the caller's table and DataSet names, and GetXml writes every
		/// table in that DataSet under a &lt;data&gt; root, with this table's rows as &lt;item&gt;.
		/// </summary>
		public void WriteXmlFile(string FileName,string TaskXml,DataTable dtData)
		{
			dtData.DataSet.DataSetName="data";
			dtData.TableName="item";
			// GB2312 encoding matches the declaration written on the next line. TaskXml is written
			// as given, directly inside <channel>, before the data.
			StreamWriter sw=new  StreamWriter(FileName,false,Encoding.GetEncoding("GB2312"));
			sw.WriteLine("<?xml version=\"1.0\" encoding=\"gb2312\"?>");
			sw.WriteLine("<channel>");
			sw.WriteLine(TaskXml);
			sw.Write(dtData.DataSet.GetXml());
			sw.WriteLine("</channel>");
			sw.Close();
		}
	}
}
