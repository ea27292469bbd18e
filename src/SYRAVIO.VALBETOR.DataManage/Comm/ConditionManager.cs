/*
 * Parses a condition string of '&'-separated TYPE=value pairs into two parallel arrays, and joins
 * them back through Value. Only the Value setter rebuilds the arrays. It also passes each KEYWORD
 * value to the shared keywords handler and records a normalized copy in OldValue. SetTypeValue
 * changes an existing entry in place, and adds a new type by re-parsing through Value.
 */
using System;

namespace SYRAVIO.VALBETOR.DataManage.Comm
{
	/// <summary>
	/// 条件类型： "数据库类型=数据类型&LASTTIME=上次采集时间&KEYWORD=关键词&BEFORETIME=多少天之前&SITE=站点名&CONDITION=批次采1&INTERVALTIME=1&XLTTIME=1秒采集1次&INDEX=起始页&COUNT=采集文章数&PAGECOUNT=最大子页数&NEXTDATE=最后采集时间&INDEX2=起始目录";
	///				LASTTIME:       此选项程序不维护，外界维护
	///				KEYWORD:        关键字。
	///				BEFORETIME:     当前时间的多少天之前
	///				SITE:           站点名
	///				CONDITION:      判断内容
	///				INTERVALTIME:   采集间隔时间，Seconds
	///				XLTTIME:        批量采集一个列表的后等待时间，Seconds
	///				INDEX:          起始页
	///				COUNT:          批量采集一个列表的最大数，为0时采集本身最大采集个数
	///				PAGECOUNT:      列表页或查找关键词时最大页数，为0不计算，有些网站没有页数链接，要自己计算
	///				NEXTDATE:       下次采集的时间，msdate格式 yyyyMMddHHmm
	/// </summary>
	public class ConditionManager
	{
		KeywordsManager	m_objKeywords;					//关键词处理程序
		/// <summary>
		/// Index i of m_Types and m_Values forms one pair; both stay null until a non-empty Value
		/// is set.
		/// </summary>
		string[]		m_Types;						//条件类型
		string[]		m_Values;						//对应类型的值
		string			m_OldValue;						//原始的值
		
		internal ConditionManager(KeywordsManager objKeywords)
		{
			m_objKeywords = objKeywords;
		}
		
		/// <summary>
		/// 表示Condition的原始字符串
		/// </summary>
		public string OldValue
		{
			get
			{
				return m_OldValue;
			}
		}
		
		/// <summary>
		/// 表示Condition的字符串信息
		/// </summary>
		public string Value
		{
			get
			{
				string t = "";
				if(m_Types != null)
				{
					for(int i=0;i<m_Types.Length;i++)
					{
						if(i > 0) t += "&";
						t += m_Types[i] + "=" + m_Values[i];
					}
				}
				return t;
			}
			set
			{
				if(value == null || value.Length == 0)
				{
					m_Types = null;
					m_Values = null;
					m_OldValue = "";
					return;
				}
				string[] strs = value.Split('&');
				m_Types = new string[strs.Length];
				m_Values = new string[strs.Length];
				for(int i=0;i<strs.Length;i++)
				{
					int t = strs[i].IndexOf("=");
					if(t > 1)
					{
						m_Types[i] = strs[i].Substring(0,t);
						m_Values[i] = strs[i].Substring(t+1);
					}
					else
					{
						m_Types[i] = strs[i];
						m_Values[i] = "";
					}
					// Each KEYWORD segment is handed to the keywords handler as it is parsed, so
					// when there are several the last one wins.
					if(m_Types[i] == "KEYWORD")
						m_objKeywords.StringValue = m_Values[i];
				}

				m_OldValue = "";
				if(m_Types != null)
				{
					for(int i=0;i<m_Types.Length;i++)
					{
						if(i > 0) m_OldValue += "&";
						// Empty values are written without '=', so 'SITE=a&FLAG' stays
						// 'SITE=a&FLAG', while the Value getter gives 'SITE=a&FLAG='.
						m_OldValue += m_Types[i] + (m_Values[i]==""?"":"=" + m_Values[i]);
					}
				}
			}
		}
		
		/// <summary>
		/// 获取条件类型的具体值
		/// </summary>
		/// <param name="TypeName">类型名称</param>
		/// <returns>类型的值</returns>
		public string GetTypeValue(string TypeName)
		{
			if(m_Types != null)
			{
				for(int i=0;i<m_Types.Length;i++)
				{
					if(m_Types[i] == TypeName)
						return m_Values[i];
				}
			}
			// Null means the type is absent; a type present without a value returns an empty
			// string.
			return null;
		}

		/// <summary>
		/// 设置条件类型的具体值
		/// </summary>
		/// <param name="TypeName">类型名称</param>
		/// <param name="Value">类型的值</param>
		public void SetTypeValue(string TypeName,string Value)
		{
			if(m_Types != null)
			{
				for(int i=0;i<m_Types.Length;i++)
				{
					if(m_Types[i] == TypeName)
					{
						m_Values[i] = Value;
						return;
					}
				}
			}
			// A new type re-parses the whole string; Trim('&') covers an empty start, e.g. ''
			// gives '&KEYWORD=x', trimmed to 'KEYWORD=x'.
			this.Value = (this.Value + "&" + TypeName + "=" + Value).Trim('&').Trim();
		}
	}
}
