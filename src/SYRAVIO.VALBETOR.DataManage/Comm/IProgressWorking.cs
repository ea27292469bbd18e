/*
 * Declares a cancellable, typed unit of work and the progress sink it reports to, which takes a
 * maximum and then labelled increments.
 */
using SYRAVIO.VALBETOR.DataManage.Entity;
using SYRAVIO.VALBETOR.UI;
using SYRAVIO.GeneralBase;

namespace SYRAVIO.VALBETOR.DataManage.Comm {
    public interface IProgressWorking {
        int Work(string Info, IShowProgress ShowProgress, IGetMessage GetMessage);
        void Cancel();
        int WorkType { get; }
    }
    public interface IShowProgress {
        int ProgressMax { set; }
        void AddProgress(string LableTitle, int values);
    }
}
