/*
 * Binds a DBTWrapper2 to the table named "Task", using the given database operator.
 */
using SYRAVIO.GeneralBase.DBAccess;

namespace SYRAVIO.VALBETOR.DataManage.DBTEntity
{
    /// <summary>
    /// EntityDBTTask
    /// </summary>
    public class EntityDBTTask : DBTWrapper2
    {
        public EntityDBTTask(DBOperator DBO)
            : base(DBO, "Task")
        {
        }
    }
}
