/*
 * Builds an XML string of <items>, with one <item> per DataTable row, from article columns such as
 * title, URL, keywords, description, content, release time, author, source, image and attached
 * file. All output goes into the shared Buf StringBuilder. CreateData resets it and appends each
 * row's elements through AddDataText, which wraps text in CDATA, and AddText, which escapes it
 * with ChangeStringToXmlString, then returns the finished text.
 */
using System;
using System.Data;
using System.Text;

namespace SYRAVIO.VALBETOR.DataManage.Comm
{
    /// <summary>
    /// 生成上传的信息
    /// </summary>
    public class CreateUploadData
    {
        /// <summary>
        /// Shared output buffer that CreateData and Clear reset and AddText and AddDataText append
        /// to, so calls that overlap on one instance would mix their output.
        /// </summary>
        StringBuilder Buf;
        /// <summary>
        /// Read by AddText to decide whether the tag name is escaped as well. CreateData loads it
        /// from each row's IsChangeText column and sets it back to false after description and
        /// content.
        /// </summary>
        private bool m_IsChangeText = false;

        #region Create

        /// <summary>
        /// 构造函数
        /// </summary>
        public CreateUploadData()
        {
            Buf = new StringBuilder();
        }

        /// <summary>
        /// 清空缓冲区
        /// </summary>
        public void Clear()
        {
            Buf.Length = 0;
        }

        /// <summary>
        /// 生成文件
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="FilePath"></param>
        /// <returns></returns>
        public string CreateData(DataTable dt, string FilePath)
        {
            // Reset so the returned string holds only this call's rows; an empty table yields just
            // <items></items>.
            Buf.Length = 0;
            Buf.Append("<items>");
            string ReleaseTime;
            int i;
            foreach (DataRow dr in dt.Rows)
            {
                Buf.Append("<item>");
                AddDataText("title", dr["title"].ToString());
                AddDataText("link", dr["URL"].ToString());

                AddText("Keywords", dr["Keywords"].ToString());

                m_IsChangeText = Convert.ToBoolean(dr["IsChangeText"]);
                AddDataText("description", dr["Desc"].ToString());
                AddDataText("content", dr["Content"].ToString());
                m_IsChangeText = false;
                // Any failure in reading or converting SourceReleaseTime ends in the fixed
                // fallback date string, not an exception.
                try
                {
                    string s = dr["SourceReleaseTime"].ToString();
                    try
                    {
						//2007-01-09 11:30:54                      
						DateTime time = Convert.ToDateTime(dr["SourceReleaseTime"]);
						
                        ReleaseTime = time.ToString();
                    }
                    catch
                    {
                        // When direct parsing fails, the text is split at the first '+' or '-'
                        // into a time and an hhmm offset. Example: "+0100" gives 100/100 = 1, so 8
                        // - 1 = 7 hours are added. Integer division drops minutes, so "+0530"
                        // counts as 5.
                        i = s.IndexOfAny(new char[] { '+', '-' });
                        if (i > -1)
                        {
                            DateTime time = Convert.ToDateTime(s.Substring(0, i));
                            time = time.AddHours(8 - Convert.ToInt32(s.Substring(i)) / 100);
                            ReleaseTime = time.ToString();
                        }
                        else
                            ReleaseTime = "1900-1-1";
                    }
                }
                catch
                {
                    ReleaseTime = ("1900-1-1");
                }
                AddText("pubDate", ReleaseTime);
                AddText("author", dr["Author"].ToString());
                AddText("source", dr["Source"].ToString());

                //图片格式
                this.Buf.AppendFormat("<images><image title=\"{0}\" link=\"{1}\"></image></images>\r\n", "",
                    ChangeStringToXmlString(dr["Image"].ToString()));

                //附件格式
                this.Buf.AppendFormat("<appendixs><file title=\"{0}\" link=\"{1}\"></file></appendixs>\r\n", "",
                    ChangeStringToXmlString(FilePath + dr["SourceFile"].ToString()));
                Buf.Append("</item>");
            }
            
            //xml文件中偶尔发现有0x0C字符，删除它
            Buf.Replace("\x000C","");
            Buf.Append("</items>");
            return Buf.ToString();
        }

        private void AddText(string TagName, string Text)
        {
            Buf.AppendFormat("<{0}>{1}</{0}>\r\n", m_IsChangeText ? ChangeStringToXmlString(TagName) : TagName, ChangeStringToXmlString(Text));
        }

        private void AddDataText(string TagName, string Text)
        {
            // A "]]>" inside the text would close the CDATA section early, so it is shortened to
            // "]>". No other escaping is done.
            Buf.AppendFormat("<{0}><![CDATA[{1}]]></{0}>\r\n", TagName, Text.Replace("]]>", "]>"));
        }
        #endregion

        #region Function
        /// <summary>
        /// 转换为Xml字符串
        /// </summary>   
        /// <param name="Text"></param>
        /// <returns></returns>
        private string ChangeStringToXmlString(string Text)
        {
            // & is replaced first so the & of entities added by the later replacements is not
            // escaped again. Single quotes are left unchanged.
            return Text.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;");
        }

        #endregion
    }
}
