using System;
using System.Text;
using SYRAVIO.GeneralBase.DBAccess;

namespace SYRAVIO.GeneralBase
{
    /// <summary>
    /// 实体类的基类，保存程序共用的数据库操作对象
    /// </summary>
    public class EntityBase
    {
        /// <summary>
        /// 数据库操作对象，由程序启动时设置一次
        /// </summary>
        public static DBOperator DBO;

        /// <summary>
        /// 注册代码页编码，资源包等文件以 GB2312 读写
        /// </summary>
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void RegisterCodePages()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        /// <summary>
        /// 转换为单引号 Xml 属性中的字符串：&amp; &lt; &gt; ' " 及换行、制表符
        /// </summary>
        /// <param name="str">原字符串</param>
        public static string TransferrStr(string str)
        {
            return str.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("'", "&apos;").Replace("\"", "&quot;")
                .Replace("\r", "&#13;").Replace("\n", "&#10;").Replace("\t", "&#9;");
        }
    }
}
