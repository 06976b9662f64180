using System.Collections.Generic;
using Fentevo.Domain.TA;
using Fentevo.Rest.Shared.Responses;
using System.Runtime.Serialization;
using Fentevo.Domain;
using Fentevo.Application.TA.DataTypes;

namespace Fentevo.Rest.Services.TA.WorkPlanning
{
    /// <summary>
    /// Status codes run from -1 to -15; the same numbers mean other things in other responses, so
    /// read Status together with the response type.
    /// </summary>
    [DataContract()]
    public class WorkPlanResponse : ServiceResponseBase
    {
        /// <summary>
        /// Specified template was not provided (within request)
        /// </summary>
        public const int WorkPlanTemplateMissing = -1;

        /// <summary>
        /// Specified template name was not provided (within request)
        /// </summary>
        public const int WorkPlanTemplateNameMissing = -2;

        /// <summary>
        /// Specified name for new template already is used
        /// </summary>
        public const int WorkPlanTemplateNameExists = -3;

        /// <summary>
        /// Specified work plan was not provided (within request)
        /// </summary>
        public const int WorkPlanMissing = -4;

        /// <summary>
        /// Work plan for specified template already exists - cannot copy template
        /// </summary>
        public const int WorkPlanForTemplateExists = -5;

        /// <summary>
        /// Specified template file on the server could not be found
        /// </summary>
        public const int WorkPlanTemplateFileNotFound = -6;

        /// <summary>
        /// Specified template file is not compatible with current FentevoTA implementation
        /// </summary>
        public const int WorkPlanTemplateFileUnsupported = -7;

        /// <summary>
        /// Work plan data is broken and could not be processed
        /// </summary>
        public const int WorkPlanDataCorrupt = -8;

        /// <summary>
        /// -9 here, while InsufficientRights is -2 in the statistics responses and -11 in
        /// ShiftsResponse.
        /// </summary>
        public const int InsufficientRights = -9;

        /// <summary>
        /// Authenticated customer license is not valid for this request
        /// </summary>
        public const int InvalidLicense = -10;

        /// <summary>
        /// Specified user not found
        /// </summary>
        public const int UserMissing = -11;

        /// <summary>
        /// Distinct from WorkPlanTemplateNameMissing (-2), which concerns template names.
        /// </summary>
        public const int WorkPlanNameMissing = -12;

        /// <summary>
        /// Specified period is not valid for saving workPlan
        /// </summary>
        public const int WorkPlanPeriodInvalid = -13;

        /// <summary>
        /// Specified workPlan template is in use
        /// </summary>
        public const int WorkPlanTempleteInUse = -14;

        /// <summary>
        /// Unexpected error while generating print file on the server (design errors)
        /// </summary>
        public const int WorkPlanGeneratePrintUnexpected = -15;

        /// <summary>
        /// Template is a single string, while Templates carries a list of WorkPlanTemplate objects;
        /// each is serialised on its own.
        /// </summary>
        [DataMember]
        public string Template { get; set; }

        [DataMember]
        public List<WorkPlanTemplate> Templates { get; set; }

        [DataMember]
        public List<WorkPlan> WorkPlans { get; set; }
        [DataMember]
        public int WorkPlanId { get; set; }

        [DataMember]
        public List<WorkPlanData> WorkPlanData { get; set; }

        /// <summary>
        /// user work realization
        /// </summary>
        [DataMember]
        public List<UserStatisticSum> WorkPlanRealisation { get; set; }

        /// <summary>
        /// The data contract serializer writes this as a list of key/value entries with int keys.
        /// </summary>
        [DataMember]
        public Dictionary<int, List<UserStatisticSum>>  UsersWorkRealization { get; set; }

        /// <summary>
        /// statistic group plans sum for each day
        /// </summary>
        [DataMember]
        public List<UserStatisticSum> StatisticGroupPlanned { get; set; }

        /// <summary>
        /// statistic group realization sum for each day
        /// </summary>
        [DataMember]
        public List<UserStatisticSum> StatisticGroupRealisation { get; set; }
    }
}
