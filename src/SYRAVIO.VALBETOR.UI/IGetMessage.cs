namespace SYRAVIO.VALBETOR.UI
{
    /// <summary>
    /// 向用户提出问题，由程序的窗口实现
    /// </summary>
    public interface IGetMessage
    {
        /// <summary>
        /// 多选的问题
        /// </summary>
        /// <param name="MessageID">消息编号，如-1109:遇到相同的数据</param>
        /// <returns>位1:全部如此；位2:覆盖</returns>
        int GetMessageMore(int MessageID);

        /// <summary>
        /// 是否的问题
        /// </summary>
        bool GetMessageYes(int MessageID);
    }
}
