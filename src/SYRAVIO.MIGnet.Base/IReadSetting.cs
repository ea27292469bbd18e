namespace SYRAVIO.MIGnet.Base
{
    /// <summary>
    /// 读取设置
    /// </summary>
    public interface IReadSetting
    {
        /// <summary>
        /// 读取 GroupName 组中 Key 的值，没有时为""
        /// </summary>
        string ReadString(string GroupName, string Key);
    }
}
