/*
 * Wraps the Job table and moves a job's Status only forward: the where clause leaves a row whose
 * Status is already equal or higher untouched, so UpdateStatus(5, 2) does nothing to a job at
 * status 3.
 */
using System.Data;

using SYRAVIO.GeneralBase.DBAccess;

namespace SYRAVIO.VALBETOR.DataManage.DBTEntity {
    /// <summary>
    /// EntityDBTJob
    /// </summary>
    public class EntityDBTJob : DBTWrapper2 {

        public EntityDBTJob(DBOperator DBO)
            : base(DBO, "Job") { }

        public void UpdateStatus(int ID, int Status) {
            this.DBTable.UpdateData("Status=" + Status.ToString(),
                            "[JobID] ="+ID.ToString() + " and Status<" + Status.ToString());
        }
    }

}
