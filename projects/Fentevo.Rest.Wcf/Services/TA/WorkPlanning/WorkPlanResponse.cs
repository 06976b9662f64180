/*
 * Returns the results of work-plan operations through data-contract serialization, on top of
 * ServiceResponseBase. It carries templates, work plans, a plan id, plan data rows and planned or
 * realised statistic sums, both overall and per user. It also declares negative result codes for
 * the failure cases. There is no constructor, so every list and the dictionary stay null until the
 * caller assigns them.
 */
using Fentevo.Application;
using Fentevo.Application.TA.DataTypes;
using Fentevo.Domain;
using Fentevo.Domain.Interfaces.NoHttpSessionMultipleDbContext;
using Fentevo.Domain.TA;
using Fentevo.FentevoLibEX;
using Fentevo.Rest.Shared.Responses;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Fentevo.Rest.Services.TA.WorkPlanning
{
    [DataContract()]
    public class WorkPlanResponse : ServiceResponseBase
    {
        /// <summary>
        /// Codes run from -1 to -15 with no gaps and no duplicates. They are plain constants, and
        /// nothing in this class assigns them to any member.
        /// </summary>
        public const Int32 WorkPlanTemplateMissing = -1;
        public const Int32 WorkPlanTemplateNameMissing = -2;
        public const Int32 WorkPlanTemplateNameExists = -3;
        public const Int32 WorkPlanMissing = -4;
        public const Int32 WorkPlanForTemplateExists = -5;
        public const Int32 WorkPlanTemplateFileNotFound = -6;
        public const Int32 WorkPlanTemplateFileUnsupported = -7;
        public const Int32 WorkPlanDataCorrupt = -8;
        public const Int32 InsufficientRights = -9;
        public const Int32 InvalidLicense = -10;
        public const Int32 UserMissing = -11;
        public const Int32 WorkPlanNameMissing = -12;
        public const Int32 WorkPlanPeriodInvalid = -13;
        public const Int32 WorkPlanTempleteInUse = -14;
        public const Int32 WorkPlanGeneratePrintUnexpected = -15;

        [DataMember()]
        public String Template { get; set; }
        [DataMember()]
        public List<WorkPlanTemplate> Templates { get; set; }
        [DataMember()]
        public List<WorkPlan> WorkPlans { get; set; }
        [DataMember()]
        public Int32 WorkPlanId { get; set; }
        [DataMember()]
        public List<WorkPlanData> WorkPlanData { get; set; }
        [DataMember()]
        public List<UserStatisticSum> WorkPlanRealisation { get; set; }
        /// <summary>
        /// Statistic sums grouped per Int32 key, one list for each key. Both the key and the list
        /// can be absent when nothing was assigned.
        /// </summary>
        [DataMember()]
        public Dictionary<Int32, List<UserStatisticSum>> UsersWorkRealization { get; set; }
        [DataMember()]
        public List<UserStatisticSum> StatisticGroupPlanned { get; set; }
        [DataMember()]
        public List<UserStatisticSum> StatisticGroupRealisation { get; set; }

    }
}
