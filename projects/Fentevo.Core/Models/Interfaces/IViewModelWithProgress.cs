/*
 * Defines one method contract through which an implementer receives a TaskState value to show
 * progress.
 */
using Fentevo.FentevoLib.Utils;

namespace Fentevo.Models.Interfaces
{
    public interface IViewModelWithProgress
    {
        void ShowProgress(TaskState taskState);
    }
}
