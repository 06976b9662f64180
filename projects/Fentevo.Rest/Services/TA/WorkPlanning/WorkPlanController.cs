/*
 * Serves the work-planning endpoints: template upload and upkeep, per-user work plan CRUD, a
 * plan-versus-attendance comparison, and plan printouts. Every action first calls
 * CheckLicenseAndRights. Failures are reported as a negative Status and a Message in the response
 * object, not as HTTP error codes. Most reads hold the global LockManager upgradable read lock for
 * the whole request, and writes hold its write lock. Only RecalculateTemplate and UpdateWorkPlan
 * also open a database transaction. Successful operations record trace messages through
 * SaveTraceMessage, usually after the repository call.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.TA;
using Fentevo.Application.Reports.TA;
using Fentevo.Application.TA;
using Fentevo.Application.TA.DataTypes;
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.Domain.TA;
using Fentevo.FentevoLib;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Translations;
using Fentevo.Rest.Controllers;
using Fentevo.Rest.Services.Reports;
using Fentevo.Rest.Shared.Responses;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Net.Http.Headers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using static Fentevo.Rest.Controllers.FentevoWebApiControllerBase;

namespace Fentevo.Rest.Services.TA.WorkPlanning
{
    /// <summary>
    /// Each public action is reached as WorkPlan/{method name} by POST. Under [ApiController],
    /// complex parameters such as WorkPlanRequest are bound from the request body.
    /// </summary>
    [ApiController]
    [Route("WorkPlan/[action]")]
    public class WorkPlanController : FentevoWebApiControllerBase
    {
        /// <summary>
        /// Hands this controller's type and the HTTP context accessor to the shared base
        /// constructor. No other state is set up here.
        /// </summary>
        public WorkPlanController(IHttpContextAccessor httpContextAccessor) : base(typeof(WorkPlanController), httpContextAccessor) 
        {
        }
        

        /// <summary>
        /// Lists every stored template. It passes no user id to the rights check, so a session of
        /// type User always gets -9 here and only non-user sessions with a workplanning right get
        /// data.
        /// </summary>
        [HttpPost]
        public WorkPlanResponse GetAllTemplates()
        {
            // The read lock is taken before the rights check and held until the response is
            // returned, so the check and the repository read happen under the same lock.
            using (LockManager.Locker.UpgradableReadLock())
            {
                WorkPlanResponse response = new WorkPlanResponse();
                if (!CheckLicenseAndRights(ref response)) return response;
				    
                response.Templates = WorkPlanRepository.GetAllTemplates();
                SaveTraceMessage(ServiceIds.WorkPlanRest_GetAllTemplates, TraceAction.View, typeof(WorkPlanTemplate));
             	return response;
            }
        }

        [HttpPost]
        public WorkPlanResponse GetTemplate(WorkPlanRequest request)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                WorkPlanResponse response = new WorkPlanResponse();
                if (!CheckLicenseAndRights(ref response)) return response;
				    
                // The lookup key is request.TemplateId. The result is the repository's HTML form
                // of the template, not the raw file bytes.
                response.Template = WorkPlanRepository.GetWorkPlanTemplateHTML(request.TemplateId);
                SaveTraceMessage(ServiceIds.WorkPlanRest_GetTemplate, TraceAction.View, typeof(WorkPlanTemplate));
             	return response;
            }
        }

        /// <summary>
        /// Expects the template file to be uploaded already into the configured temp directory,
        /// with request.TemplateFile naming it. The file is read into the database record and then
        /// removed from the temp directory.
        /// </summary>
        [HttpPost]
        public WorkPlanResponse CreateTemplate(WorkPlanRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                WorkPlanResponse response = new WorkPlanResponse();
                if (!CheckLicenseAndRights(ref response)) return response;

                // Trimming before the emptiness check makes a whitespace-only name fail with -2.
                // Name must not be null, because Trim is called on it directly.
                request.Name = request.Name.Trim();
                if (string.IsNullOrEmpty(request.Name))
                {
                    // Here Message is a key and Translated stays unset, unlike the -3 branch
                    // below, whose text is translated on the server.
                    response.Message = "mm_name_is_required";
                    response.Status = -2;
                    return response;
                }

                // Uniqueness is tested against the trimmed name, which is the same value stored on
                // the template.
                if (WorkPlanRepository.TemplateWithNameExists(request.Name))
                {
                    response.Status = -3;
                    // The translated text, or the given English default, has %s1 replaced by the
                    // name. For example, with name "Night shift" it becomes "Template with name
                    // Night shift already exists".
                    response.Message = TranslationManager.Translate("ta_template_name_exists", "Template with name %s1 already exists", sessionData.Language).Replace("%s1", request.Name);
                    response.Translated = true;
                    return response;
                }

                // Builds the full path of the client-named file inside
                // CodeksConfigManager.TempDirectory. The existence check below rejects a missing
                // file with -6.
                string tempFile = FentevoLib.Utils.JDirectory.SafePathCombine(CodeksConfigManager.TempDirectory, request.TemplateFile);
                if (!System.IO.File.Exists(tempFile))
                {
                    response.Message = "Template file not found";
                    response.Status = -6;
                    return response;
                }
                // Derives a lowercase extension without the dot. For example, "plan.XLSX" gives
                // ".XLSX", then "XLSX", then "xlsx". That string must parse as a TemplateTypes
                // member name, otherwise -7 is returned. The parsed value is not used further.
                string ext = Path.GetExtension(tempFile).Replace(".", "").ToLower();
                if (!Enum.TryParse(ext, out TemplateTypes parsedExtension))
                {
                    response.Message = "Template file type not supported";
                    response.Status = -7;
                    return response;
                }
                

                // Stores the file name without its directory, together with the full file contents
                // as bytes, so the template no longer depends on the temp file.
                WorkPlanTemplate template = new WorkPlanTemplate();
                template.FileName = Path.GetFileName(tempFile);
                template.Name = request.Name;
                template.PeriodMode = request.PeriodMode;
                template.TemplateFile = System.IO.File.ReadAllBytes(tempFile);
                WorkPlanRepository.SaveWorkPlanTemplate(template);

                // The trace records template.Id as it stands after SaveWorkPlanTemplate returns.
                SaveTraceMessage(ServiceIds.WorkPlanRest_CreateTemplate, TraceAction.Insert, typeof(WorkPlanTemplate), template.Id);

                //clear temp file
                if (System.IO.File.Exists(tempFile))
                {
                    // Failure to delete the temp file is logged and swallowed. The template is
                    // already saved, so the request still succeeds.
                    try
                    {
                        System.IO.File.Delete(tempFile);
                    }
                    catch (Exception ex)
                    {
                        log.LogMessage(Message.FileWriteIssue, "Error deleting temporary file: " + tempFile, "", "UpdateSaveCustomReport", ex);
                    }
                }

                // On success the response carries no template data, only its default status.
                return response;
            }
        }

        /// <summary>
        /// Identifies the template by request.Id, whereas GetTemplate and DeleteTemplate use
        /// request.TemplateId. A new file is optional, and without one the stored bytes are kept.
        /// </summary>
        [HttpPost]
        public WorkPlanResponse UpdateTemplate(WorkPlanRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                WorkPlanResponse response = new WorkPlanResponse();
                if (!CheckLicenseAndRights(ref response)) return response;

                // Unlike CreateTemplate, the name is checked before trimming. It is trimmed only
                // when assigned to the stored template.
                if (string.IsNullOrEmpty(request.Name))
                {
                    response.Message = "mm_name_is_required";
                    response.Status = -2;
                    return response;
                }

                // Excludes the template being edited, so saving it under its own current name is
                // not reported as a duplicate.
                if (WorkPlanRepository.TemplateWithNameExistsExceptExisting(request.Name, request.Id))
                {
                    response.Status = -3;
                    response.Message = TranslationManager.Translate("ta_template_name_exists", "Template with name %s1 already exists", sessionData.Language).Replace("%s1", request.Name);
                    response.Translated = true;
                    return response;
                }

                // When no file name is sent, tempFile stays empty. File.Exists on an empty string
                // returns false, so the cleanup step below then does nothing.
                string tempFile = string.Empty;
                bool hasFile = false;
                if (string.IsNullOrEmpty(request.TemplateFile) == false)
                {
                    tempFile = FentevoLib.Utils.JDirectory.SafePathCombine(CodeksConfigManager.TempDirectory, request.TemplateFile);
                    if (!System.IO.File.Exists(tempFile))
                    {
                        response.Message = "Template file not found";
                        response.Status = -6;
                        return response;
                    }
                    hasFile = true;
                }

                WorkPlanTemplate existing = WorkPlanRepository.GetWorkPlanTemplate(request.Id);
                // If no template has request.Id, nothing is saved and no trace is written. The
                // temp file is still cleaned up, and the response keeps its default status.
                if (existing != null)
                {
                    existing.Name = request.Name.Trim();
                    existing.PeriodMode = request.PeriodMode;
                    if (hasFile)
                    {
                        existing.FileName = Path.GetFileName(tempFile);
                        existing.TemplateFile = System.IO.File.ReadAllBytes(tempFile);
                    }
                    WorkPlanRepository.SaveWorkPlanTemplate(existing);

                    SaveTraceMessage(ServiceIds.WorkPlanRest_UpdateTemplate, TraceAction.Insert, typeof(WorkPlanTemplate), request.Id, "Updated workplan template" );
                }

                //clear temp file
                if (System.IO.File.Exists(tempFile))
                {
                    // As in CreateTemplate, a failed delete is only logged so the already-saved
                    // update is still reported normally.
                    try
                    {
                        System.IO.File.Delete(tempFile);
                    }
                    catch (Exception ex)
                    {
                        log.LogMessage(Message.FileWriteIssue, "Error deleting temporary file: " + tempFile, "", "UpdateSaveCustomReport", ex);
                    }
                }

                return response;
            }
        }

        /// <summary>
        /// Re-derives the data of every work plan built from the given template. The rights check
        /// and template lookup run before any global lock is taken. Only the recalculation runs
        /// under the write lock and a transaction.
        /// </summary>
        [HttpPost]
        public WorkPlanResponse RecalculateTemplate(WorkPlanRequest request)
        {
            WorkPlanResponse response = new WorkPlanResponse();
            if (!CheckLicenseAndRights(ref response)) return response;

            // A TemplateId with no stored template returns -1 before any lock or transaction is
            // opened.
            WorkPlanTemplate existing = WorkPlanRepository.GetWorkPlanTemplateIfSet(request.TemplateId);
            if (existing == null)
            {
                response.Message = "_template_not_found_";
                response.Status = -1;
                return response;
            }
            using (LockManager.Locker.WriteLock())
            {
                // Commit is reached only if RecalculateWorkplansWithTemplate returns normally. If
                // it throws, the transaction is disposed without being committed.
                using (var trans = DBManager.dbHelper.BeginTransaction())
                {
                    WorkPlanRepository.RecalculateWorkplansWithTemplate(request.TemplateId);
                    trans.Commit();
                }
            }
            return response;
        }

        /// <summary>
        /// Deletes a template only when no work plan references it. A template id that matches
        /// nothing returns the default response with no error.
        /// </summary>
        [HttpPost]
        public WorkPlanResponse DeleteTemplate(WorkPlanRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                WorkPlanResponse response = new WorkPlanResponse();
                if (!CheckLicenseAndRights(ref response)) return response;

                //Check if template is in use
                List<WorkPlan> existing = WorkPlanRepository.GetWorkPlansForTemplate(request.TemplateId);
                // Any referencing plan blocks the delete with -14. The plans themselves are not
                // touched.
                if (existing.Count > 0)
                {
                    response.Status = -14;
                    response.Message = TranslationManager.Translate("ta_cannot_remove_template", "Cannot delete template that is in use", sessionData.Language);
                    response.Translated = true;
                    return response;
                }

                WorkPlanTemplate existingTemplate = WorkPlanRepository.GetWorkPlanTemplate(request.TemplateId);
                if (existingTemplate != null)
                {
                    WorkPlanRepository.DeleteWorkPlanTemplate(existingTemplate);
                    SaveTraceMessage(ServiceIds.WorkPlanRest_CreateTemplate, TraceAction.Insert, typeof(WorkPlanTemplate), request.TemplateId, "Deleted workplan template");
                }
                return response;
            }
        }

        /// <summary>
        /// Returns one work plan with its data rows. With getRealisationData set, it also returns
        /// actual attendance and per-group totals; without it, it returns the template HTML.
        /// </summary>
        [HttpPost]
        public WorkPlanResponse GetWorkPlan(WorkPlanRequest request)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                WorkPlanResponse response = new WorkPlanResponse();
                // The first check is against the requested user, ForUserId.
                if (!CheckLicenseAndRights(ref response, request.ForUserId)) return response;

                WorkPlan existing = WorkPlanRepository.GetWorkPlan(request.WorkPlanId);
                if (existing == null)
                {
                    response.Status = -4; //Plan does not exist
                    response.Message = "Work plan does not exist";
                    response.Translated = true;
                    return response;
                }

                // The second check is against the plan's owner. A user session viewing its own id
                // must therefore also pass the check for another user's plan, which requires
                // multi_samples_management on that owner's department.
                if (!CheckLicenseAndRights(ref response, existing.UserId)) return response;

                // The user loaded here is ForUserId, and attendance below is computed for this
                // user over the plan's dates. An unknown id returns -11.
                User user = UsersRepository.GetUser(request.ForUserId);
                if (user == null)
                {
                    response.Status = -11;
                    response.Message = "User with id " + request.ForUserId.ToString() + "not found";
                    response.Translated = true;
                    return response;
                }

                response.WorkPlans = new List<WorkPlan>();
                response.WorkPlans.Add(existing);
                // These rows drive the realisation loop below, one iteration per planned statistic
                // row.
                response.WorkPlanData = WorkPlanRepository.GetUsersWorkPlanData(existing.Id);

                if (request.getRealisationData)
                {

                    // Statistics and groups are loaded once and then searched in memory for each
                    // plan row.
                    List<Statistic> statistics = StatisticsRepository.GetAll();
                    List<StatisticsGroup> statisticGroups = StatisticsRepository.GetStatisticsGroups();
                    // Both dictionaries are keyed by statistics group id. The planned one
                    // accumulates plan values and the realisation one accumulates attendance
                    // values for the same groups.
                    Dictionary<int, UserStatisticSum> planStatisticGroups = new Dictionary<int, UserStatisticSum>();
                    Dictionary<int, UserStatisticSum> realizationStatisticGroups = new Dictionary<int, UserStatisticSum>();

                    response.WorkPlanRealisation = new List<UserStatisticSum>();

                    UserAttendanceData attendanceData;
                    // Attendance is computed while holding this user's object write lock. The lock
                    // is released before the results are combined.
                    using (user.Locker.ObjectWriteLock())
                    {
                        attendanceData = TAUtils.GetUserAttendanceData(user, existing.StartDate, existing.EndDate);
                    }
                    foreach (WorkPlanData wpd in response.WorkPlanData)
                    {
                        // If attendance has no sum for a planned statistic, a new UserStatisticSum
                        // carrying only the StatisticId is added instead. WorkPlanRealisation
                        // therefore has exactly one entry per WorkPlanData row, in the same order.
                        UserStatisticSum userStat = attendanceData.StatisticSums.Find(x => x.StatisticId == wpd.StatId);
                        if (userStat == null)
                        {
                            userStat = new UserStatisticSum();
                            userStat.StatisticId = wpd.StatId;
                        }
                        response.WorkPlanRealisation.Add(userStat);

                        // Resolves to 0 when the statistic is unknown, has NotCountStatGroupSum
                        // set, or has no group. Such rows still appear in WorkPlanRealisation but
                        // add nothing to the group totals.
                        int planStatGroupId = statistics.Where(
                            s => s.Id == wpd.StatId && s.NotCountStatGroupSum == false
                        )
                            .FirstOrDefault()?.StatGroupId ?? 0;
                        
                        if (planStatGroupId > 0)
                        {
                            // If a statistic names a group id that is not among the loaded groups,
                            // that row is logged as a data consistency problem and skipped for
                            // totals.
                            StatisticsGroup group = statisticGroups.Where(sg => sg.Id == planStatGroupId)
                                .FirstOrDefault();

                            if (group != null)
                            {
                                // The first row seen for a group creates its entry. Name and
                                // Description come from the group, and the counters start at their
                                // defaults.
                                if (!planStatisticGroups.ContainsKey(planStatGroupId))
                                {
                                    UserStatisticSum stat = new UserStatisticSum
                                    {
                                        StatisticId = group.Id, //Not important in presenatation
                                        Name = group.Name, //Shown in presentation table
                                        Description = group.Description //hover tooltip
                                                                        // StatCount is counter
                                    };
                                    //Here StatSum is decimal type
                                    planStatisticGroups.Add(planStatGroupId, stat);
                                }

                                //Hours
                                planStatisticGroups[planStatGroupId].StatCount += wpd.CountPlan;
                                // Planned totals add CountPlan to StatCount and HoursPlan to
                                // StatSum. For example, two rows in group 3 with HoursPlan 8 and
                                // 4.5 and CountPlan 1 and 2 give StatSum 12.5 and StatCount 3.
                                planStatisticGroups[planStatGroupId].StatSum += wpd.HoursPlan;

                                // A realisation entry is created under the same key as the planned
                                // one, so both dictionaries always hold the same set of group ids.
                                if (!realizationStatisticGroups.ContainsKey(planStatGroupId))
                                {
                                    UserStatisticSum stat = new UserStatisticSum
                                    {
                                        StatisticId = group.Id, //Not important in presenatation
                                        Name = group.Name, //Shown in presentation table
                                        Description = group.Description //hover tooltip
                                                                        // StatCount is counter
                                    };
                                    //Here StatSum is decimal type
                                    realizationStatisticGroups.Add(planStatGroupId, stat);
                                }

                                // Adds the matched attendance sum. A placeholder created above
                                // contributes whatever its default StatCount and StatSum are.
                                realizationStatisticGroups[planStatGroupId].StatCount += userStat.StatCount;
                                realizationStatisticGroups[planStatGroupId].StatSum += userStat.StatSum;

                            }
                            else
                            {
                                log.LogMessage(Message.DAL_Consistency, "Statistic[" + wpd.StatId.ToString() + "] has unknown StatisticsGroup[" + planStatGroupId.ToString() + "]", "");
                            }
                        }
                    }

                    // The dictionary values are copied into plain lists for the response, one
                    // entry per group that received at least one row.
                    response.StatisticGroupPlanned = new List<UserStatisticSum>();
                    response.StatisticGroupPlanned.AddRange(planStatisticGroups.Values);

                    response.StatisticGroupRealisation = new List<UserStatisticSum>();
                    response.StatisticGroupRealisation.AddRange(realizationStatisticGroups.Values);
                }
                else
                {
                    // Without realisation data, the client gets the HTML of the plan's own
                    // template instead.
                    response.Template = WorkPlanRepository.GetWorkPlanTemplateHTML(existing.WorkPlanTemplateId);
                }
                // Two view traces are written, one for the plan and one for its template.
                SaveTraceMessage(ServiceIds.WorkPlanRest_GetWorkPlan, TraceAction.View, typeof(WorkPlan), existing.Id);
                SaveTraceMessage(ServiceIds.WorkPlanRest_GetWorkPlan, TraceAction.View, typeof(WorkPlanTemplate), existing.WorkPlanTemplateId);

                return response;
            }
        }

        /// <summary>
        /// Returns, per time-and-attendance user, the attendance statistic sums over the request's
        /// StartDate to EndDate. It has no user id in its rights check, so only non-user sessions
        /// get through. No global lock is taken.
        /// </summary>
        [HttpPost]
        public WorkPlanResponse GetAllUsersWorkPlanStatistics(WorkPlanRequest request)
        {
            WorkPlanResponse response = new WorkPlanResponse();
            if (!CheckLicenseAndRights(ref response)) return response;
            List<User> allUsers = UsersRepository.GetTAUsers();
            List<Statistic> statistics = StatisticsRepository.GetAll();

            response.UsersWorkRealization = new Dictionary<int, List<UserStatisticSum>>();
            foreach (User user in allUsers)
            {
                // A user is included whenever the ACL grants view on ta_department for the user's
                // DepartmentId as a string, including "0".
                if ( user.DepartmentId == 0 && ACL.HasRight(AdminRight.ObjectTypeEnum.ta_department, AdminRight.ActionsEnum.view, user.DepartmentId.ToString()) || ACL.HasRight(AdminRight.ObjectTypeEnum.ta_department, AdminRight.ActionsEnum.view, user.DepartmentId.ToString()))
                {
                    using (user.Locker.ObjectWriteLock())
                    {
                        // The list for a user is created before matching, so an included user with
                        // no matching sums still appears, with an empty list.
                        response.UsersWorkRealization[user.Id] = new List<UserStatisticSum>();
                        UserAttendanceData attendanceData = TAUtils.GetUserAttendanceData(user, request.StartDate, request.EndDate);
                        foreach (Statistic stat in statistics)
                        {
                            // Only statistics that have a sum in the attendance data are added, in
                            // the order of the statistics list.
                            UserStatisticSum userStat = attendanceData.StatisticSums.Find(x => x.StatisticId == stat.Id);
                            if (userStat != null)
                            {
                                response.UsersWorkRealization[user.Id].Add(userStat);
                            }
                        }
                    }
                }
            }
            return response;
        }

        /// <summary>
        /// Creates one plan per id in request.UserIds. All the plans share the same name, period,
        /// period mode, template and data rows. response.WorkPlanId ends up holding the id of the
        /// last plan created.
        /// </summary>
        [HttpPost]
        public WorkPlanResponse CreateWorkPlan(WorkPlanRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                WorkPlanResponse response = new WorkPlanResponse();
                if (!CheckLicenseAndRights(ref response)) return response;

                if (request.UserIds == null || request.UserIds.Count == 0)
                {
                    response.Status = -11; //Missing user
                    response.Message = "User missing";
                    response.Translated = true;
                    return response;
                }
                
                // A missing or unset template returns -1 before any plan is saved.
                WorkPlanTemplate template = WorkPlanRepository.GetWorkPlanTemplateIfSet(request.TemplateId);
                if (template == null)
                {
                    response.Message = "_template_not_found_";
                    response.Status = -1;
                    return response;
                }

                // Name is trimmed before the emptiness check, so a whitespace-only name gives -12.
                // It must not be null.
                request.Name = request.Name.Trim();
                if (string.IsNullOrEmpty(request.Name))
                {
                    response.Status = -12; //PlanName equals Null or Empty
                    response.Message = "Work plan name is required";
                    response.Translated = true;
                    return response;
                }

                // The start year must be 2000 or later, and the start must not be after the end.
                // For example, a start of 1999-12-31 is rejected, while equal start and end dates
                // are accepted.
                if (request.StartDate.Year < 2000 || request.StartDate > request.EndDate)
                {
                    response.Status = -13;
                    response.Message = "Work plan period is invalid";
                    response.Translated = true;
                    return response;
                }

                foreach (int userId in request.UserIds) 
                {
                    WorkPlan workPlan = new WorkPlan();
                    List<WorkPlanData> workPlanData = new List<WorkPlanData>();
                    workPlan.Name = request.Name;
                    workPlan.StartDate = request.StartDate;
                    workPlan.EndDate = request.EndDate;
                    workPlan.PeriodMode = request.PeriodMode;
                    workPlan.WorkPlanTemplateId = request.TemplateId;
                    workPlan.UserId = userId;
                    WorkPlanRepository.SaveWorkPlan(workPlan);
                    response.WorkPlanId = workPlan.Id;
                
                    // The same request.WorkPlanData list is reused for each user. Resetting Id to
                    // 0 and pointing WorkPlanId at the current plan before each save gives every
                    // plan its own new rows.
                    workPlanData = request.WorkPlanData;
                    foreach (WorkPlanData data in workPlanData)
                    {
                        data.Id = 0;
                        data.WorkPlanId = workPlan.Id;
                    }
                    WorkPlanRepository.SaveWorkPlanData(workPlanData);
                    SaveTraceMessage(ServiceIds.WorkPlanRest_CreatePlan, TraceAction.Insert, typeof(WorkPlan ), workPlan.Id, "Created plan [" + workPlan.Id.ToString() + "] with template [" + request.TemplateId.ToString() + "] for user [" + workPlan.UserId.ToString() + "]");
                }
                return response;
            }
        }

        /// <summary>
        /// Validation and all writes run inside one transaction under the write lock. Any early
        /// return disposes the transaction without reaching Commit, so nothing is committed.
        /// </summary>
        [HttpPost]
        public WorkPlanResponse UpdateWorkPlan(WorkPlanRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                using (var trans = DBManager.dbHelper.BeginTransaction())
                {
                    WorkPlanResponse response = new WorkPlanResponse();
                    if (!CheckLicenseAndRights(ref response)) return response;

                    List<WorkPlanData> workPlanData = request.WorkPlanData;

                    WorkPlan workPlan = WorkPlanRepository.GetWorkPlan(request.WorkPlanId);
                    if (workPlan == null)
                    {
                        response.Message = "_workplan_does_not_exists";
                        response.Status = -4;
                        return response;
                    }

                    // Each row must name a known statistic or carry a non-blank CustomValueId. The
                    // first row that does neither returns -8 before the plan is changed.
                    List<int> allStatisticIds = StatisticsRepository.GetAll().Select(s => s.Id).ToList();
                    foreach (WorkPlanData data in workPlanData)
                    {
                        if (!allStatisticIds.Contains(data.StatId) && string.IsNullOrWhiteSpace(data.CustomValueId))
                        {
                            response.Message = "_statistic_does_not_exist";
                            response.Status = -8;
                            return response;
                        }
                    }

                    // Only the name, period mode and dates are overwritten. The owner and template
                    // of the plan stay as stored.
                    workPlan.Name = request.Name;
                    workPlan.PeriodMode = request.PeriodMode;
                    workPlan.StartDate = request.StartDate;
                    workPlan.EndDate = request.EndDate;

                    WorkPlanRepository.SaveWorkPlan(workPlan);

                    // The data rows are replaced wholesale: all existing rows for the plan are
                    // deleted, then the request rows are saved as sent. Unlike CreateWorkPlan,
                    // their Id and WorkPlanId are not reset here.
                    WorkPlanRepository.DeleteWorkPlanData(workPlan.Id);
                    WorkPlanRepository.SaveWorkPlanData(workPlanData);

                    SaveTraceMessage(ServiceIds.WorkPlanRest_UpdatePlan, TraceAction.Edit, typeof(WorkPlan), request.WorkPlanId);
                    // Writes one sub-table edit trace per row, using each row's Id as it stands
                    // after saving.
                    foreach (WorkPlanData data in workPlanData)
                    {
                        SaveTraceMessage(ServiceIds.WorkPlanRest_UpdatePlan, TraceAction.Edit, typeof(WorkPlanData), data.Id, "", ServiceTraceTypes.SubTable);
                    }

                    trans.Commit();

                    return response;
                }
            }
        }

        [HttpPost]
        public WorkPlanResponse DeleteWorkPlan(WorkPlanRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                WorkPlanResponse response = new WorkPlanResponse();
                if (!CheckLicenseAndRights(ref response)) return response;

                // An unknown plan id returns -4 before anything is deleted.
                WorkPlan wp = WorkPlanRepository.GetWorkPlan(request.WorkPlanId);
                if (wp == null)
                {
                    response.Status = -4;
                    response.Message = "_work_plan_does_not_exist";
                    return response;
                }

                // The plan and then its data rows are deleted without a transaction, under the
                // write lock only.
                WorkPlanRepository.DeleteWorkPlan(wp);
                WorkPlanRepository.DeleteWorkPlanData(wp.Id);

                SaveTraceMessage(ServiceIds.WorkPlanRest_DeletePlan, TraceAction.Delete, typeof(WorkPlan), request.WorkPlanId);
                return response;
            }
        }

        /// <summary>
        /// Lists the requested user's plans with their templates as two parallel lists, where
        /// Templates[i] belongs to WorkPlans[i]. When the user has no plans, neither list is
        /// assigned.
        /// </summary>
        [HttpPost]
        public WorkPlanResponse GetUsersWorkPlans(WorkPlanRequest request)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                WorkPlanResponse response = new WorkPlanResponse();
                if (!CheckLicenseAndRights(ref response, request.ForUserId)) return response;

                List<WorkPlan> existing = WorkPlanRepository.GetUsersWorkPlans(request.ForUserId);

                if (existing.Count > 0)
                {
                    response.WorkPlans = new List<WorkPlan>();
                    response.Templates = new List<WorkPlanTemplate>();
                    foreach (WorkPlan wp in existing)
                    {
                        WorkPlanTemplate workplanTemplate = WorkPlanRepository.GetWorkPlanTemplateIfSet(wp.WorkPlanTemplateId);
                        // A plan whose template cannot be found is logged and left out of both
                        // lists, which keeps them aligned.
                        if (workplanTemplate == null) //Consitency issue? foreign key failed?
                        {
                            log.LogMessage(Message.ConsistencyIssue, "WorkPlanTemplate missing", "WorkPlanId=" + wp.Id.ToString() + "\tWorkPlanTemplateId=" + wp.WorkPlanTemplateId.ToString(), "GetUsersWorkPlans");
                            continue;
                        }
                        response.WorkPlans.Add(wp);
                        response.Templates.Add(workplanTemplate);
						SaveTraceMessage(ServiceIds.WorkPlanRest_GetUsersWorkPlans, TraceAction.View, typeof(WorkPlan), wp.Id);
						SaveTraceMessage(ServiceIds.WorkPlanRest_GetUsersWorkPlans, TraceAction.View, typeof(WorkPlanTemplate), workplanTemplate.Id);
                    }
                }

                return response;
            }
        }

        /// <summary>
        /// Generates a printout of one plan and returns its file name and URL. The rights check
        /// needs a WorkPlanResponse, so a scratch one is used and its Status and Message are copied
        /// into the report response. The Translated flag is not copied.
        /// </summary>
        [HttpPost]
        public ReportServiceResponse PrintWorkPlan(WorkPlanRequest request)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                ReportServiceResponse response = new ReportServiceResponse();
                WorkPlanResponse rightsCheck = new WorkPlanResponse();
                if (!CheckLicenseAndRights(ref rightsCheck, request.ForUserId))
                {
                    response.Status = rightsCheck.Status;
                    response.Message = rightsCheck.Message;
                    return response;
                }

                WorkPlan existing = WorkPlanRepository.GetWorkPlan(request.WorkPlanId);
                if (existing == null)
                {
                    response.Status = -4; //Plan does not exist
                    response.Message = "_work_plan_does_not_exist";
                    return response;
                }

                // As in GetWorkPlan, rights are checked again against the plan's owner after the
                // plan is found.
                if (!CheckLicenseAndRights(ref rightsCheck, existing.UserId))
                {
                    response.Status = rightsCheck.Status;
                    response.Message = rightsCheck.Message;
                    return response;
                }

                string userLanguage = GetUsersLanguage();
                WorkPlanPrintout wpp = new WorkPlanPrintout(ReportCreator);
                // The report is built for ForUserId over the plan's own start and end dates. A
                // null file name is treated as a failure below.
                response.Filename = wpp.GenerateReport(request.ForUserId, existing.Id, existing.StartDate, existing.EndDate);

                // The URL joins the reports folder, the session's directory name and the file
                // name. It is built before the null check, and a null Filename concatenates as
                // empty, so url is still set when -15 is returned.
                response.url = CodeksConfigManager.GeneratedReportsFolder + sessionData.DirectoryName + response.Filename;

                if (response.Filename == null)
                {
                    response.Status = -15;
                    response.Message = "Unexpected error generating printout.";
                    return response;
                }

                SaveTraceMessage(ServiceIds.WorkPlanRest_GeneratePlanPrintout, TraceAction.View, typeof(WorkPlan), request.WorkPlanId);
                return response;
            }
        }
    
        /// <summary>
        /// Writes its failure Status and Message into the caller's response and returns false, and
        /// the caller then returns that response unchanged. Both license checks must pass,
        /// otherwise -10. For user sessions: a zero userId gives -9; a different user must exist
        /// and the caller needs multi_samples_management on that user's department; the caller's
        /// own id requires ViewOwnTimeAndAttendance. Other session types need only some
        /// workplanning menu right, and userId is ignored for them.
        /// </summary>
        private bool CheckLicenseAndRights(ref WorkPlanResponse response, int userId = 0)
        {
            if( CodeksConfigManager.haveLicense(5) == false || (CodeksConfigManager.haveLicense(7,11) == false) )
            {
                response.Status = -10;
                response.Message = "Invalid license";
                return false;
            }

            if (sessionData.SessionType == SessionTypes.User)
            {
                // Actions that pass no user id therefore reject every user-type session.
                if (userId == 0)
                {
                    response.Status = -9;
                    response.Message = "User does not have right for this action";
                    return false;
                }
                // A target user that does not exist fails the same way as a missing right, with -9
                // and the user id in the message.
                if (userId != sessionData.User.Id)
                {
                    User userDestination = UsersRepository.GetUser(userId);

                    if (userDestination == null || !userACL.HasRight(AdminRight.ObjectTypeEnum.ta_department, AdminRight.ActionsEnum.multi_samples_management, userDestination.DepartmentId.ToString() ) )
                    {
                        response.Status = -9;
                        response.Message = "User does not have required right on workplans for user [" + userId.ToString() + "]";
                        response.Translated = true;
                        return false;
                    }
                }
                else
                {
                    if (sessionData.User.ViewOwnTimeAndAttendance == false)
                    {
                        response.Status = -9;
                        response.Message = "User does not have right to view time attendance";
                        response.Translated = true;
                        return false;
                    }
                }
            }
            else
            {
                if (!sessionData.ACL.HasAnyRight(AdminRight.MenuActions.workplanning))
                {
                    response.Status = -9;
                    response.Message = "Admin does not have right to workplan";
                    response.Translated = true;
                    return false;
                }
            }
            

            return true;
        }

    }
}
