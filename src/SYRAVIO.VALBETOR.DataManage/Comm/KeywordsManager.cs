/*
 * Splits a query string into keywords at plus, space, comma and bar characters, then counts or
 * tests their occurrences in text; both tests return early until StringValue holds a non-empty
 * value.
 */
using System;
using System.Data.SqlClient;

namespace SYRAVIO.VALBETOR.DataManage.Comm {
	/// <summary>
	/// KeywordsManager
	/// </summary>
	public class KeywordsManager {

        private string m_KeyValue;
        private string[] m_Keywords;

		public KeywordsManager() {
		}
		public string StringValue{
			get{return m_KeyValue;}
			set{
				m_KeyValue=value;
				if(m_KeyValue!=null&&m_KeyValue.Length>0){
					string ValueCharSet="+ ,|";
					string strValue="";
					// lc holds a pending separator, with '\r' meaning none; a separator is kept
					// only when another separator follows it, and a normal character turns the
					// pending one into a split, so "a b" gives "a","b" but "a  b" gives "a ","b",
					// and " a" gives an empty first keyword.
					char lc='\r';
					foreach(char c in m_KeyValue){
						if(ValueCharSet.IndexOf(c)>-1){
							if(lc!='\r')strValue=strValue+lc;
							lc=c;
						}else{
							if(lc!='\r'){
								strValue=strValue+'\n';
								lc='\r';
							}
							strValue=strValue+c;
						}
					}
					if(lc!='\r')strValue=strValue+lc;
                    m_Keywords = strValue.Split('\n');
				}else m_Keywords=null;
			}
		}
        public bool IsHaveKeywords {
            get { return m_Keywords != null; }
        }
        public string[] AllKeywords {
            get { return m_Keywords; }
        }
        /// <summary>
        /// Sums non-overlapping matches of every non-empty keyword, so "aa" in "aaaa" counts 2, not
        /// 3.
        /// </summary>
        public int KeywordsInStringCount(string String) {
            int iResult = 0, StartPos;
            if (m_Keywords == null) return iResult;
            foreach (string keyword in m_Keywords) {
                if (keyword.Length > 0) {
                    StartPos = String.IndexOf(keyword, 0);
                    while (StartPos != -1) {
                        iResult++;
                        StartPos = String.IndexOf(keyword, StartPos + keyword.Length);
                    }
                }
            }
            return iResult;
        }
        /// <summary>
        /// Returns false when no keywords are set, and true only if no non-empty keyword occurs in
        /// the text.
        /// </summary>
        public bool KeywordsNotInString(string String) {
            if (m_Keywords == null) return false;
            foreach (string keyword in m_Keywords) {
                if (keyword.Length > 0 && String.IndexOf(keyword) > -1) return false;
            }
            return true;
        }
	}
}
