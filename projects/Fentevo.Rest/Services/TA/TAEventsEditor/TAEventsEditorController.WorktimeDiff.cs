/*
 * Builds a list of readable differences between two worktime records and makes trimmed copies of a
 * worktime. PrepareWorktimeDiff checks statistic, in-time, out-time and interval in that order and
 * adds one detail for each field that differs. It asks the repositories for statistic and interval
 * text only when the ids differ. Either record may be null, which makes that side's value an empty
 * string.
 */
#region

using System.Collections.Generic;
using Fentevo.Application.Repositories;
using Fentevo.Application.TA.DataTypes;
using Fentevo.Domain;
using Fentevo.Domain.Lunch;
using Fentevo.Domain.TA;
using Fentevo.FentevoLib;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Utils;
using Fentevo.Models;
using Fentevo.Rest.Controllers;
using PelmeRia;
using PelmeRia.FENVIRO;
using Macross.Json.Extensions;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.FileProviders;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;

#endregion

namespace Fentevo.Rest.Services.TA.TAEventsEditor
{
    public partial class TAEventsEditorController : FentevoWebApiControllerBase
    {

        private List<TaChangeInfoDetail> PrepareWorktimeDiff(Worktime oldWt, Worktime newWt)
        {
            List<TaChangeInfoDetail> changeInfoDetails = new List<TaChangeInfoDetail>();

            // Null-conditional access turns a null record into a null value, so a null record
            // compared with a filled one counts as changed, and two null records give an empty
            // list.
            if (oldWt?.StatId != newWt?.StatId)
            {
                var oldStat = oldWt == null ? null : StatisticsRepository.GetById(oldWt.StatId);
                var newStat = newWt == null ? null : StatisticsRepository.GetById(newWt.StatId);
                changeInfoDetails.Add(new TaChangeInfoDetail()
                {
                    ChangedProperty = TaChangeProperties.Statistic,
                    OldValue = oldStat == null ? "" : $"[{oldStat.Name}] {oldStat.Description}",
                    NewValue = newStat == null ? "" : $"[{newStat.Name}] {newStat.Description}",


                });
            }

            if (oldWt?.InTime != newWt?.InTime)
            {
                changeInfoDetails.Add(new TaChangeInfoDetail()
                {
                    ChangedProperty = TaChangeProperties.InTime,
                    OldValue = oldWt == null ? "" : $"{oldWt.InTime:s}",
                    NewValue = newWt == null ? "" : $"{newWt.InTime:s}",
                });
            }

            if (oldWt?.OutTime != newWt?.OutTime)
            {
                changeInfoDetails.Add(new TaChangeInfoDetail()
                {
                    ChangedProperty = TaChangeProperties.OutTime,
                    OldValue = oldWt == null ? "" : $"{oldWt.OutTime:s}",
                    NewValue = newWt == null ? "" : $"{newWt.OutTime:s}",
                });
            }

            if (oldWt?.IntervalId != newWt?.IntervalId)
            {
                // The interval lookups sit inside this branch, so an unchanged interval costs no
                // repository call.
                var oldInterval = oldWt == null ? null : TimetablesRepository.GetInterval(oldWt.IntervalId);
                var newInterval = newWt == null ? null : TimetablesRepository.GetInterval(newWt.IntervalId);
                changeInfoDetails.Add(new TaChangeInfoDetail()
                {
                    ChangedProperty = TaChangeProperties.Interval,
                    OldValue = oldInterval == null ? "" : oldInterval.Text,
                    NewValue = newInterval == null ? "" : newInterval.Text,
                });
            }

            return changeInfoDetails;
        }

        /// <summary>
        /// Copies eight fields into a new Worktime, and the rest keep their defaults; a null
        /// argument throws NullReferenceException.
        /// </summary>
        private Worktime GetWorktimeChangeData(Worktime w)
		{

			return new Worktime
			{
				startDay = w.startDay,
				InTime = w.InTime,
				OutTime = w.OutTime,
				StatId = w.StatId,
				EventInPlaceId = w.EventInPlaceId,
				EventOutPlaceId = w.EventOutPlaceId,
				TimetableId = w.TimetableId,
				IntervalId = w.IntervalId
			};
		}
	}
}
