/*
 * Recomputes a single day for one user through TAUtils.Recompute and hands back its result. It
 * relies on the caller for checks, locks, the transaction and tracing.
 */
using System.Collections.Generic;
using Fentevo.Application.TA;
using Fentevo.Application.TA.DataTypes;
using Fentevo.Domain;
using Fentevo.Models;

namespace Fentevo.Rest.Services.TA.TAEventsEditor
{
    internal partial class TAEventsEditorService
    {
        /// <summary>
        /// Recomputes the user's day (request.startDate) inside the caller's lock and transaction:
        /// the core of RecalculateDayEvents without its checks, locks, transaction and trace.
        /// </summary>
        private void internalRecalculateDayEvents(TAEventsEditorUpdateIntervalRequest request, ref TAEventsEditorResponse response, User user)
        {
            // The navigator covers only startDate; its last argument is true when any of
            // skipManual, overwriteManual or deleteManual is set, the same rule
            // RecalculateDayEvents uses.
            RecomputeInputInfo recomputeInfo = new RecomputeInputInfo
            {
                CallerSessionData = this.sessionData,
                UserId = user.Id,
                StartDay = request.startDate,
                EndDay = request.startDate,
                SkipManual = request.skipManual,
                OverwriteManual = request.overwriteManual,
                DeleteManual = request.deleteManual,
                CheckMonthLocking = this.sessionData.CheckMonthLocking,
                WorktimesNavigator = new TAWorktimesNavigator(user.Id, request.startDate, request.startDate, true, request.skipManual || request.overwriteManual || request.deleteManual)
            };
            TAUtils.Recompute(recomputeInfo);
            // RecomputeResults is replaced by a list holding this one day's result.
            response.RecomputeResults = new List<RecomputeResult> { recomputeInfo.ToRecomputeResult() };
        }
    }
}
