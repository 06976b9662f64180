/*
 * Builds a list of per-property changes between two versions of a worktime and makes detached
 * copies of worktime fields. PrepareWorktimeDiff compares status, in-time, out-time and interval,
 * and turns status and interval ids into readable text through the statistics and timetables
 * repositories. GetWorktimeChangeData copies scheduling fields into a new object, including all
 * four fields that are compared.
 */
using Fentevo.Application;
using System.Collections.Generic;

using Fentevo.Domain.TA;
using Fentevo.FentevoLib.Definitions;
using Fentevo.Application.TA.DataTypes;
using Fentevo.Domain;
using Fentevo.FentevoLib.Utils;
using Fentevo.Application.TA;
using Fentevo.Models;
using Fentevo.Application.Repositories;
using PelmeRia;

namespace Fentevo.Rest.Services.TA.TAEventsEditor
{
    internal partial class TAEventsEditorService : ServiceBase, Services.TA.TAEventsEditor.ITAEventsEditor
    {
        /// <summary>
        /// Either argument may be null, meaning no worktime on that side. If both are null, every
        /// lifted comparison is equal and the list comes back empty.
        /// </summary>
        private List<TaChangeInfoDetail>PrepareWorktimeDiff(Worktime oldWt, Worktime newWt)
        {
            var changeDetails = new List<TaChangeInfoDetail>();
            // Null-conditional access lifts the ids to nullable, so a null worktime never equals a
            // present one. That case still adds an entry, with an empty string for the missing
            // side.
            if(oldWt?.StatId!=newWt?.StatId)
            {
                // Repository lookups run only when the status differs. A lookup that returns null
                // also gives an empty string.
                Statistic state1 = oldWt == null ? null : StatisticsRepository.GetById(oldWt.StatId),
                state2 = newWt==null?null: StatisticsRepository.GetById(newWt.StatId);

                changeDetails.Add(new TaChangeInfoDetail() { ChangedProperty = TaChangeProperties.STAT,
                                                                                                OldValue = state1 == null ? "" : $"[{state1.Name}] {state1.Description}",
                                                                                                NewValue = state2 == null ? "" : $"[{state2.Name}] {state2.Description}", });
            }

            if (oldWt?.InTime != newWt?.InTime)
            {
                // Times use the "s" sortable pattern, yyyy-MM-ddTHH:mm:ss.
                changeDetails.Add(new TaChangeInfoDetail() { ChangedProperty = TaChangeProperties.IN_TIME,
                                                                                                OldValue = oldWt == null ? "" : oldWt.InTime.ToString("s"),
                                                                                                NewValue = newWt == null ? "" : newWt.InTime.ToString("s") });
            }

            if (oldWt?.OutTime != newWt?.OutTime)
            {
                changeDetails.Add(new TaChangeInfoDetail()
                {
                    ChangedProperty = TaChangeProperties.OUT_TIME,
                    OldValue = oldWt == null ? "" : oldWt.OutTime.ToString("s"),
                    NewValue = newWt == null ? "" : newWt.OutTime.ToString("s")
                });
            }

            if (oldWt?.IntervalId != newWt?.IntervalId)
            {
                Interval int1 = null, int2 = null;
                if (oldWt != null) int1 = TimetablesRepository.GetInterval(oldWt.IntervalId);
                if (newWt != null) int2 = TimetablesRepository.GetInterval(newWt.IntervalId);

                changeDetails.Add(new TaChangeInfoDetail()
                {
                    ChangedProperty = TaChangeProperties.INTERVAL,
                    OldValue = int1 == null ? "" : int1.Text,
                    NewValue = int2 == null ? "" : int2.Text
                });
            }

            return changeDetails;
        }

        /// <summary>
        /// Any property not listed keeps its default. w must be non-null, because its members are
        /// read directly.
        /// </summary>
        private Worktime GetWorktimeChangeData(Worktime w)
        {
            return new Worktime()
            {
                startDay = w.startDay,
                InTime = w.InTime,
                OutTime = w.OutTime,
                StatId = w.StatId,
                EventInPlaceId = w.EventInPlaceId,
                EventOutPlaceId = w.EventOutPlaceId,
                TimetableId = w.TimetableId,
                IntervalId=w.IntervalId
            };
        }
    }
}
