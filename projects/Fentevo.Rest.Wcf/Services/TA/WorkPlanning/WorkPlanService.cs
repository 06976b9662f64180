/*
 * Serves time-and-attendance work plans: templates uploaded as files, plans that bind a template
 * and a period to users, their planned rows, realisation statistics and printouts. Every public
 * method creates its response and first runs CheckLicenseAndRights, and it returns early with a
 * negative Status and a Message on any failed check. A successful call leaves Status untouched.
 * Reads run under the global upgradable read lock and changes under its write lock, while
 * UpdateWorkPlan and the template recalculation also run inside a database transaction. Uploaded
 * template files are read from the configured temp directory and deleted once stored, and each
 * completed action is recorded through SaveTraceMessage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fentevo.Application;
using Fentevo.Domain;
using Fentevo.Application.Managers;
using System.IO;
using Fentevo.FentevoLib.Utils;
using Fentevo.Domain.TA;
using Fentevo.Models;
using System.Web;
using Fentevo.FentevoLib.Logger;
using System.Net.Http;
using Fentevo.DAL;
using Fentevo.Rest.Services.Reports;
using Fentevo.Application.TA.DataTypes;
using Fentevo.Application.TA;
using Fentevo.Application.Reports.TA;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Translations;
using Fentevo.Application.Reports;
using Fentevo.DomainMapper;

namespace Fentevo.Rest.Services.TA.WorkPlanning
{
    /// <summary>
    /// WCF-facing implementation of IWorkPlanService; sessionData, ACL, userACL, ReportCreator and
    /// SaveTraceMessage come from ServiceBase.
    /// </summary>
    class WorkPlanService : ServiceBase, IWorkPlanService
    {
        /// <summary>
        /// Shared by all instances; used for failed temp-file deletes, templates missing for a plan
        /// and statistics pointing at unknown groups.
        /// </summary>
        private static IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(WorkPlanService));

        /// <summary>
        /// Returns every stored template after the license and admin-or-user rights check; with no
        /// userId passed, a user session is always refused here.
        /// </summary>
        public WorkPlanResponse GetAllTemplates()
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                WorkPlanResponse response = new WorkPlanResponse();

                if (!CheckLicenseAndRights(ref response))
                {
                    return response;
                }

                // Templates are read while holding the upgradable read lock taken above, so no
                // template write can run at the same time.
                response.Templates = Application.Repositories.TA.WorkPlanRepository.GetAllTemplates();

                SaveTraceMessage(ServiceIds.GetAllTemplates, TraceAction.ViewList, typeof(WorkPlanTemplate));

                return response;
            }
        }

        /// <summary>
        /// Returns the HTML form of the template given by request.TemplateId, not the stored file
        /// bytes.
        /// </summary>
        public WorkPlanResponse GetTemplate(WorkPlanRequest request)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                WorkPlanResponse response = new WorkPlanResponse();

                if (!CheckLicenseAndRights(ref response))
                {
                    return response;
                }

                response.Template = Application.Repositories.TA.WorkPlanRepository.GetWorkPlanTemplateHTML(request.TemplateId);

                SaveTraceMessage(ServiceIds.GetTemplate, TraceAction.ViewList, typeof(WorkPlanTemplate));

                return response;
            }
        }

        public WorkPlanResponse CreateTemplate(WorkPlanRequest request)
        {
            // The name-uniqueness check and the save run under one write lock, so two concurrent
            // creations cannot both pass the check with the same name.
            using (LockManager.Locker.WriteLock())
            {
                WorkPlanResponse response = new WorkPlanResponse();

                if (!CheckLicenseAndRights(ref response))
                {
                    return response;
                }

                // Trimming before the emptiness check makes a whitespace-only name such as "   "
                // fail with -2, and the trimmed name is the one checked for duplicates and stored.
                request.Name = request.Name.Trim();
                if (string.IsNullOrEmpty(request.Name))
                {
                    response.Message = "mm_name_is_required";
                    response.Status = -2;
                    return response;
                }

                if (Application.Repositories.TA.WorkPlanRepository.TemplateWithNameExists(request.Name))
                {
                    response.Status = -3;
                    // The translated text carries a %s1 placeholder that is replaced by the
                    // requested name; Translated marks Message as finished text rather than a key
                    // like "mm_name_is_required".
                    response.Message = TranslationManager.Translate("ta_template_name_exists", "Template with name %s1 already exists", sessionData.Language).Replace("%s1", request.Name);
                    response.Translated = true;
                    return response;
                }


                // request.TemplateFile names a file that must already sit in the temp directory;
                // SafePathCombine joins it to that directory.
                string sSourceFilePath = JDirectory.SafePathCombine(CodeksConfigManager.TempDirectory, request.TemplateFile);
                if (!File.Exists(sSourceFilePath))
                {
                    response.Message = "Template file not found";
                    response.Status = -6;
                    return response;
                }

                // The extension is reduced to lower case without the dot, e.g. "Plan.DOCX" gives
                // "docx", and must match a TemplateTypes name; Enum.TryParse here is
                // case-sensitive, which the ToLower makes predictable.
                string sExtension = Path.GetExtension(sSourceFilePath).Replace(".", "").ToLower();
                TemplateTypes templateType;
                if (!Enum.TryParse(sExtension, out templateType))
                {
                    response.Message = "Template file type not supported";
                    response.Status = -7;
                    return response;
                }

                WorkPlanTemplate template = new WorkPlanTemplate();
                template.FileName = Path.GetFileName(sSourceFilePath);
                template.Name = request.Name;
                template.PeriodMode = request.PeriodMode;

                // The whole file is kept in the template as bytes, so later reads do not depend on
                // the temp file; template.Id is read for the trace only after the save.
                template.TemplateFile = File.ReadAllBytes(sSourceFilePath);
                Application.Repositories.TA.WorkPlanRepository.SaveWorkPlanTemplate(template);

                SaveTraceMessage(ServiceIds.CreateTemplate, TraceAction.Add, typeof(WorkPlanTemplate), template.Id);

                // The temp file is removed only after the template is saved; a failed delete is
                // logged and swallowed, so the caller still gets a success response.
                if (File.Exists(sSourceFilePath))
                {
                    try { File.Delete(sSourceFilePath); }
                    catch (Exception ex) { log.LogMessage(Message.LOG_ERROR, "Error deleting temporary file: " + sSourceFilePath, "", "UpdateSaveCustomReport", ex); }
                }

                return response;
            }
        }

        /// <summary>
        /// Changes name, period mode and, optionally, the stored file of the template with
        /// request.Id; unlike CreateTemplate, the emptiness check runs on the untrimmed name and
        /// trimming happens only when it is assigned.
        /// </summary>
        public WorkPlanResponse UpdateTemplate(WorkPlanRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                WorkPlanResponse response = new WorkPlanResponse();

                if (!CheckLicenseAndRights(ref response))
                {
                    return response;
                }

                if (string.IsNullOrEmpty(request.Name))
                {
                    response.Message = "mm_name_is_required";
                    response.Status = -2;
                    return response;
                }
                // The duplicate check skips the template being edited, so saving it under its
                // current name passes.
                if (Application.Repositories.TA.WorkPlanRepository.TemplateWithNameExistsExceptExisting(request.Name, request.Id))
                {
                    response.Status = -3;
                    response.Message = TranslationManager.Translate("ta_template_name_exists", "Template with name %s1 already exists", sessionData.Language).Replace("%s1", request.Name);
                    response.Translated = true;
                    return response;
                }

                // An empty TemplateFile means the stored file is kept; only a named file switches
                // bNewTemplateFile on and must exist in the temp directory.
                string sSourceFilePath = string.Empty;
                bool bNewTemplateFile = false;
                if (!string.IsNullOrEmpty(request.TemplateFile))
                {
                    sSourceFilePath = JDirectory.SafePathCombine(CodeksConfigManager.TempDirectory, request.TemplateFile);
                    if (!File.Exists(sSourceFilePath))
                    {
                        response.Message = "Template file not found";
                        response.Status = -6;
                        return response;
                    }
                    bNewTemplateFile = true;
                }

                // If no template has request.Id, nothing is saved and no error status is set.
                WorkPlanTemplate template = Application.Repositories.TA.WorkPlanRepository.GetWorkPlanTemplate(request.Id);
                if (template != null)
                {
                    template.Name = request.Name.Trim();
                    template.PeriodMode = request.PeriodMode;
                    if (bNewTemplateFile)
                    {
                        template.FileName = Path.GetFileName(sSourceFilePath);
                        template.TemplateFile = File.ReadAllBytes(sSourceFilePath);
                    }              

                    Application.Repositories.TA.WorkPlanRepository.SaveWorkPlanTemplate(template);

                    SaveTraceMessage(ServiceIds.UpdateTemplate, TraceAction.Add, typeof(WorkPlanTemplate), request.Id, "Updated workplan template");
                }

                // When no new file was given, sSourceFilePath stays empty and File.Exists returns
                // false for it, so nothing is deleted.
                if (File.Exists(sSourceFilePath))
                {
                    try { File.Delete(sSourceFilePath); }
                    catch (Exception ex) { log.LogMessage(Message.LOG_ERROR, "Error deleting temporary file: " + sSourceFilePath, "", "UpdateSaveCustomReport", ex); }
                }

                return response;
            }
        }

        /// <summary>
        /// The license check and the template lookup run before the write lock is taken; only the
        /// recalculation itself is locked.
        /// </summary>
        public WorkPlanResponse RecalculateTemplate(WorkPlanRequest request)
        {
            WorkPlanResponse response = new WorkPlanResponse();

            if (!CheckLicenseAndRights(ref response))
            {
                return response;
            }

            // A missing or unset TemplateId yields null here and the call ends with -1.
            var template = Application.Repositories.TA.WorkPlanRepository.GetWorkPlanTemplateIfSet(request.TemplateId);
            if (template == null)
            {
                response.Message = "_template_not_found_";
                response.Status = -1;
                return response;
            }

            using (LockManager.Locker.WriteLock())
            {
                // The recalculation of every work plan using this template runs in one
                // transaction; if it throws, the transaction is disposed without Commit.
                using (var conn = DBManager.dbHelper.GetConnection())
                using (FentevoTransaction t = DBManager.dbHelper.BeginTransaction())
                {
                    Application.Repositories.TA.WorkPlanRepository.RecalculateWorkplansWithTemplate(request.TemplateId);

                    t.Commit();
                }
            }

            return response;
        }

        /// <summary>
        /// Removes a template only when no work plan references it; any referencing plan stops the
        /// call with -14 and a translated message.
        /// </summary>
        public WorkPlanResponse DeleteTemplate(WorkPlanRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                WorkPlanResponse response = new WorkPlanResponse();

                if (!CheckLicenseAndRights(ref response))
                {
                    return response;
                }

                List<WorkPlan> workPlans = Application.Repositories.TA.WorkPlanRepository.GetWorkPlansForTemplate(request.TemplateId);
                if (workPlans.Count > 0)
                {
                    response.Status = -14;
                    response.Message = TranslationManager.Translate("ta_cannot_remove_template", "Cannot delete template that is in use", sessionData.Language);
                    response.Translated = true;
                    return response;
                }

                // An unknown TemplateId finds nothing and the call returns without error, so
                // deleting twice is harmless.
                WorkPlanTemplate template = Application.Repositories.TA.WorkPlanRepository.GetWorkPlanTemplate(request.TemplateId);
                if (template != null)
                {
                    Application.Repositories.TA.WorkPlanRepository.DeleteWorkPlanTemplate(template);
                    SaveTraceMessage(ServiceIds.CreateTemplate, TraceAction.Add, typeof(WorkPlanTemplate), request.TemplateId, "Deleted workplan template");
                }

                return response;
            }
        }

        /// <summary>
        /// Returns one plan with its planned rows and either realisation statistics or, when
        /// getRealisationData is false, the template HTML.
        /// </summary>
        public WorkPlanResponse GetWorkPlan(WorkPlanRequest request)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                WorkPlanResponse response = new WorkPlanResponse();

                // Rights are checked twice, first for request.ForUserId and then at 282 for the
                // plan's owner, so a caller needs access to both users; a user session with
                // ForUserId 0 is refused here.
                if (!CheckLicenseAndRights(ref response, request.ForUserId))
                {
                    return response;
                }

                WorkPlan plan = Application.Repositories.TA.WorkPlanRepository.GetWorkPlan(request.WorkPlanId);
                if (plan == null)
                {
                    response.Status = -4;
                    response.Message = "Work plan does not exist";
                    response.Translated = true;
                    return response;
                }
                else
                {
                    if (!CheckLicenseAndRights(ref response, plan.UserId))
                    {
                        return response;
                    }
                    // Realisation below is computed for this ForUserId user over the plan's start
                    // and end dates.
                    Domain.User user = Application.Repositories.UsersRepository.GetUser(request.ForUserId);
                    if (user == null)
                    {
                        response.Status = -11;
                        response.Message = "User with id " + request.ForUserId + "not found";
                        response.Translated = true;
                        return response;
                    }
                    response.WorkPlans = new List<WorkPlan>();
                    response.WorkPlans.Add(plan);
                    // Planned rows of the plan; each gives a statistic id with planned hours
                    // (HoursPlan) and count (CountPlan).
                    response.WorkPlanData = Application.Repositories.TA.WorkPlanRepository.GetUsersWorkPlanData(plan.Id);
                    if (request.getRealisationData)
                    {
                        //Fill work realization
                        List<Statistic> statistics = Application.Repositories.StatisticsRepository.GetAll();
                        List<Domain.TA.StatisticsGroup> statisticGroups = Application.Repositories.StatisticsRepository.GetStatisticsGroups();
                        Dictionary<int, UserStatisticSum> plannedStatGroup = new Dictionary<int, UserStatisticSum>();
                        Dictionary<int, UserStatisticSum> realizedStatGroup = new Dictionary<int, UserStatisticSum>();
                        response.WorkPlanRealisation = new List<UserStatisticSum>();

                        UserAttendanceData userAttendanceData;
                        // Attendance data is computed while holding this user's object write lock.
                        using (user.Locker.ObjectWriteLock())
                        {
                            userAttendanceData = TAUtils.GetUserAttendanceData(user, plan.StartDate, plan.EndDate);
                        }
                        // WorkPlanRealisation receives exactly one entry per planned row, in row
                        // order, so a client can pair them by index.
                        foreach (WorkPlanData wpd in response.WorkPlanData)
                        {
                            //Fill work planned data
                            UserStatisticSum stat = userAttendanceData.StatisticSums.Find(x => x.StatisticId == wpd.StatId);
                            // A statistic with no attendance gets an empty sum carrying only its
                            // id, keeping the index pairing.
                            if (stat == null)
                            {
                                //Add statistic with 0 hours and 0 count
                                stat = new UserStatisticSum() { StatisticId = wpd.StatId };
                            }
                            response.WorkPlanRealisation.Add(stat);

                            //Fill statistic group realization
                            int planStatGroupId = statistics.FirstOrDefault(s => s.Id == wpd.StatId && !s.NotCountStatGroupSum)?.StatGroupId ?? 0;
                            if (planStatGroupId > 0)
                            {
                                Fentevo.Domain.TA.StatisticsGroup statisticGroup = statisticGroups.FirstOrDefault(sg => sg.Id == planStatGroupId);
                                if (statisticGroup != null)
                                {
                                    //Workplan data
                                    if (!plannedStatGroup.ContainsKey(planStatGroupId))
                                    {
                                        UserStatisticSum uss = new UserStatisticSum()
                                        {
                                            StatisticId = statisticGroup.Id,
                                            Name = statisticGroup.Name,
                                            Description = statisticGroup.Description
                                        };
                                        plannedStatGroup.Add(planStatGroupId, uss);
                                    }
                                    // Example: rows for statistics A and B, both in group 3,
                                    // planned 8h and 4h and realised 6h and 5h, give planned group
                                    // 3 a sum of 12 and realised group 3 a sum of 11.
                                    plannedStatGroup[planStatGroupId].StatCount += wpd.CountPlan;
                                    plannedStatGroup[planStatGroupId].StatSum += wpd.HoursPlan;

                                    //Realization data
                                    if (!realizedStatGroup.ContainsKey(planStatGroupId))
                                    {
                                        UserStatisticSum uss = new UserStatisticSum()
                                        {
                                            StatisticId = statisticGroup.Id,
                                            Name = statisticGroup.Name,
                                            Description = statisticGroup.Description
                                        };
                                        realizedStatGroup.Add(planStatGroupId, uss);
                                    }
                                    // Realised totals add the attendance sum found above, which is
                                    // zero for the placeholders created at 318.
                                    realizedStatGroup[planStatGroupId].StatCount += stat.StatCount;
                                    realizedStatGroup[planStatGroupId].StatSum += stat.StatSum;
                                }
                                else
                                {
                                    // A statistic whose group is missing keeps its
                                    // WorkPlanRealisation entry but adds nothing to either group
                                    // total.
                                    log.LogMessage(Message.USER_LOGIN, "Statistic[" + wpd.StatId + "] has unknown StatisticsGroup[" + planStatGroupId + "]", "");
                                }
                            }
                        }

                        response.StatisticGroupPlanned = new List<UserStatisticSum>();
                        response.StatisticGroupPlanned.AddRange(plannedStatGroup.Values);
                        response.StatisticGroupRealisation = new List<UserStatisticSum>();
                        response.StatisticGroupRealisation.AddRange(realizedStatGroup.Values);
                    }
                    else
                    {
                        // The template HTML is returned only on the branch without realisation
                        // data.
                        response.Template = Application.Repositories.TA.WorkPlanRepository.GetWorkPlanTemplateHTML(plan.WorkPlanTemplateId);
                    }
                    // Both the plan and its template are traced as viewed.
                    SaveTraceMessage(ServiceIds.GetWorkPlan, TraceAction.ViewList, typeof(WorkPlan), plan.Id);
                    SaveTraceMessage(ServiceIds.GetWorkPlan, TraceAction.ViewList, typeof(WorkPlanTemplate), plan.WorkPlanTemplateId);

                    return response;
                }
            }
        }

        /// <summary>
        /// Collects attendance sums per user for request.StartDate..EndDate; it takes no global
        /// lock, only each user's object lock while that user's data is computed.
        /// </summary>
        public WorkPlanResponse GetAllUsersWorkPlanStatistics(WorkPlanRequest request)
        {
            WorkPlanResponse response = new WorkPlanResponse();

            if (!CheckLicenseAndRights(ref response))
            {
                return response;
            }

            List<User> users = Application.Repositories.UsersRepository.GetTAUsers();
            List<Statistic> statistics = Application.Repositories.StatisticsRepository.GetAll();

            response.UsersWorkRealization = new Dictionary<int, List<UserStatisticSum>>();

            foreach (User user in users)
            {
                // A user is included only when the session ACL grants Edit on the Department whose
                // id equals the user's DepartmentId as a string; department 0 goes through the
                // same check.
                if ((user.DepartmentId == 0 && ACL.HasRight(AdminRight.ObjectTypeEnum.Department,
                                                            AdminRight.ActionsEnum.Edit,
                                                            user.DepartmentId.ToString()))
                    || ACL.HasRight(AdminRight.ObjectTypeEnum.Department,
                                    AdminRight.ActionsEnum.Edit,
                                    user.DepartmentId.ToString()))
                {
                    using (user.Locker.ObjectWriteLock())
                    {
                        // The list is created before attendance is read, so an included user with
                        // no matching sums still appears with an empty list.
                        response.UsersWorkRealization[user.Id] = new List<UserStatisticSum>();
                        UserAttendanceData userAttendanceData =
                            TAUtils.GetUserAttendanceData(user, request.StartDate, request.EndDate);

                        // Sums are added in the order of the statistics list and only for
                        // statistics that have a sum for this user.
                        foreach (Statistic stat in statistics)
                        {
                            UserStatisticSum uss = userAttendanceData.StatisticSums.Find(x => x.StatisticId == stat.Id);
                            if (uss != null)
                            {
                                response.UsersWorkRealization[user.Id].Add(uss);
                            }
                        }
                    }
                }
            }

            return response;
        }

        /// <summary>
        /// Creates one plan per id in request.UserIds, all with the same name, period, template and
        /// planned rows.
        /// </summary>
        public WorkPlanResponse CreateWorkPlan(WorkPlanRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                WorkPlanResponse response = new WorkPlanResponse();

                if (!CheckLicenseAndRights(ref response))
                {
                    return response;
                }

                // A null or empty user list ends the call with -11 before the template is looked
                // up.
                if (request.UserIds == null || request.UserIds.Count == 0)
                {
                    response.Status = -11;
                    response.Message = "User missing";
                    response.Translated = true;
                    return response;
                }

                var template = Application.Repositories.TA.WorkPlanRepository.GetWorkPlanTemplateIfSet(request.TemplateId);
                if (template == null)
                {
                    response.Message = "_template_not_found_";
                    response.Status = -1;
                    return response;
                }

                request.Name = request.Name.Trim();
                if (string.IsNullOrEmpty(request.Name))
                {
                    response.Status = -12;
                    response.Message = "Work plan name is required";
                    response.Translated = true;
                    return response;
                }
                // A start year before 2000, such as the default DateTime of year 1, or a start
                // after the end is rejected with -13; a one-day plan with start equal to end is
                // accepted.
                if (request.StartDate.Year<2000 || request.StartDate>request.EndDate)
                {
                    response.Status = -13;
                    response.Message = "Work plan period is invalid";
                    response.Translated = true;
                    return response;
                }

                // Each plan and its rows are saved as the loop reaches them; the loop runs under
                // the write lock but without a transaction.
                foreach (int userId in request.UserIds)
                {
                    WorkPlan plan = new WorkPlan();
                    List<WorkPlanData> workPlanDataList = new List<WorkPlanData>();
                    plan.Name = request.Name;
                    plan.StartDate = request.StartDate;
                    plan.EndDate = request.EndDate;
                    plan.PeriodMode = request.PeriodMode;
                    plan.WorkPlanTemplateId = request.TemplateId;
                    plan.UserId = userId;
                    Application.Repositories.TA.WorkPlanRepository.SaveWorkPlan(plan);

                    // Overwritten on each pass, so for UserIds [4, 9] the response carries the id
                    // of the plan made for user 9.
                    response.WorkPlanId = plan.Id;

                    // The same WorkPlanData objects from the request are reused for every user; Id
                    // is reset to 0 and WorkPlanId set to the current plan before each save.
                    workPlanDataList = request.WorkPlanData;
                    foreach (WorkPlanData data in workPlanDataList)
                    {
                        data.Id = 0;
                        data.WorkPlanId = plan.Id;
                    }
                    Application.Repositories.TA.WorkPlanRepository.SaveWorkPlanData(workPlanDataList);

                    SaveTraceMessage(ServiceIds.CreateWorkPlan, TraceAction.Add, typeof(WorkPlan), plan.Id,
                        "Created plan [" + plan.Id + "] with template [" + request.TemplateId + "] for user [" + plan.UserId + "]");
                }

                return response;
            }
        }

        /// <summary>
        /// The write lock, a connection and a transaction span the whole update; any early return
        /// disposes the transaction without Commit, so nothing written before it is committed.
        /// </summary>
        public WorkPlanResponse UpdateWorkPlan(WorkPlanRequest request)
        {
            using (LockManager.Locker.WriteLock())
            using (var conn = DBManager.dbHelper.GetConnection())
            using (FentevoTransaction t = DBManager.dbHelper.BeginTransaction())
            {
                WorkPlanResponse response = new WorkPlanResponse();

                if (!CheckLicenseAndRights(ref response))
                {
                    return response;
                }

                List<WorkPlanData> workPlanDataList = request.WorkPlanData;
                WorkPlan workplan = Application.Repositories.TA.WorkPlanRepository.GetWorkPlan(request.WorkPlanId);
                if (workplan == null)
                {
                    response.Message = "_workplan_does_not_exists";
                    response.Status = -4;
                    return response;
                }
                // Each row must name an existing statistic or carry a non-blank CustomValueId; the
                // first row failing both ends the call with -8 before anything is written.
                List<int> statIds = Application.Repositories.StatisticsRepository.GetAll().Select(s => s.Id).ToList();
                foreach (WorkPlanData wpd in workPlanDataList)
                {
                    if (!statIds.Contains(wpd.StatId) && string.IsNullOrWhiteSpace(wpd.CustomValueId))
                    {
                        response.Message = "_statistic_does_not_exist";
                        response.Status = -8;
                        return response;
                    }
                }

                // Plan fields are overwritten as sent, and the period is not validated here the
                // way CreateWorkPlan validates it.
                workplan.Name = request.Name;
                workplan.PeriodMode = request.PeriodMode;
                workplan.StartDate = request.StartDate;
                workplan.EndDate = request.EndDate;
                Application.Repositories.TA.WorkPlanRepository.SaveWorkPlan(workplan);

                // Planned rows are replaced wholesale: all stored rows of the plan are deleted and
                // the request's rows saved as sent, with their own Id and WorkPlanId, so any row
                // left out of the request is lost.
                Application.Repositories.TA.WorkPlanRepository.DeleteWorkPlanData(workplan.Id);
                Application.Repositories.TA.WorkPlanRepository.SaveWorkPlanData(workPlanDataList);

                SaveTraceMessage(ServiceIds.UpdateWorkPlan, TraceAction.Update, typeof(WorkPlan), request.WorkPlanId);
                // One debug-level trace per saved row, after the plan-level update trace.
                foreach (var value in workPlanDataList)
                {
                    SaveTraceMessage(ServiceIds.UpdateWorkPlan, TraceAction.Update, typeof(WorkPlanData), value.Id, "", ServiceTraceTypes.Debug);
                }

                // Commit is the last step, so the plan fields, the row deletion and the new rows
                // become visible together.
                t.Commit();

                return response;
            }
        }

        /// <summary>
        /// Deletes the plan and then its planned rows as two separate repository calls, without a
        /// transaction; an unknown id returns -4.
        /// </summary>
        public WorkPlanResponse DeleteWorkPlan(WorkPlanRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                WorkPlanResponse response = new WorkPlanResponse();

                if (!CheckLicenseAndRights(ref response))
                {
                    return response;
                }

                WorkPlan plan = Application.Repositories.TA.WorkPlanRepository.GetWorkPlan(request.WorkPlanId);
                if (plan == null)
                {
                    response.Status = -4;
                    response.Message = "_work_plan_does_not_exist";
                    return response;
                }

                Application.Repositories.TA.WorkPlanRepository.DeleteWorkPlan(plan);
                Application.Repositories.TA.WorkPlanRepository.DeleteWorkPlanData(plan.Id);

                SaveTraceMessage(ServiceIds.DeleteWorkPlan, TraceAction.Delete, typeof(WorkPlan), request.WorkPlanId);

                return response;
            }
        }

        /// <summary>
        /// Lists a user's plans with their templates; WorkPlans and Templates are parallel, so
        /// index i of one belongs to index i of the other.
        /// </summary>
        public WorkPlanResponse GetUsersWorkPlans(WorkPlanRequest request)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                WorkPlanResponse response = new WorkPlanResponse();

                if (!CheckLicenseAndRights(ref response, request.ForUserId))
                {
                    return response;
                }

                List<WorkPlan> plans = Application.Repositories.TA.WorkPlanRepository.GetUsersWorkPlans(request.ForUserId);
                // With no plans, both lists are left unassigned rather than empty.
                if (plans.Count>0)
                {
                    response.WorkPlans = new List<WorkPlan>();
                    response.Templates = new List<WorkPlanTemplate>();
                    foreach (WorkPlan plan in plans)
                    {
                        WorkPlanTemplate template = Application.Repositories.TA.WorkPlanRepository.GetWorkPlanTemplateIfSet(plan.WorkPlanTemplateId);
                        // A plan whose template is missing is logged and left out of both lists,
                        // keeping them aligned.
                        if (template == null)
                        {
                            log.LogMessage(Message.WORKER_MESSAGE, "WorkPlanTemplate missing", "WorkPlanId="+plan.Id+"\tWorkPlanTemplateId="+plan.WorkPlanTemplateId, "GetUsersWorkPlans");
                        }
                        else
                        {
                            response.WorkPlans.Add(plan);
                            response.Templates.Add(template);

                            SaveTraceMessage(ServiceIds.GetUsersWorkPlans, TraceAction.ViewList, typeof(WorkPlan), plan.Id);
                            SaveTraceMessage(ServiceIds.GetUsersWorkPlans, TraceAction.ViewList, typeof(WorkPlanTemplate), template.Id);
                        }
                    }
                }

                return response;
            }
        }

        /// <summary>
        /// Generates a printout file of one plan and returns its name and URL in a report response.
        /// </summary>
        public ReportServiceResponse PrintWorkPlan(WorkPlanRequest request)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                ReportServiceResponse response = new ReportServiceResponse();

                // The rights helper only fills a WorkPlanResponse, so one is used as scratch and
                // its Status and Message are copied; Translated is not copied.
                WorkPlanResponse rightsResponse = new WorkPlanResponse();
                if (!CheckLicenseAndRights(ref rightsResponse, request.ForUserId))
                {
                    response.Status = rightsResponse.Status;
                    response.Message = rightsResponse.Message;
                    return response;
                }

                WorkPlan plan = Application.Repositories.TA.WorkPlanRepository.GetWorkPlan(request.WorkPlanId);
                if (plan == null)
                {
                    response.Status = -4;
                    response.Message = "_work_plan_does_not_exist";
                    return response;
                }

                // As in GetWorkPlan, the caller needs rights for both ForUserId and the plan's
                // owner.
                if (!CheckLicenseAndRights(ref rightsResponse, plan.UserId))
                {
                    response.Status = rightsResponse.Status;
                    response.Message = rightsResponse.Message;
                    return response;
                }

                String lang = GetUsersLanguage();
                WorkPlanPrintout printout = new WorkPlanPrintout(ReportCreator);
                // The report is generated for ForUserId over the plan's own dates; the URL is the
                // reports folder with the file name appended.
                response.Filename = printout.GenerateReport(request.ForUserId, plan.Id, plan.StartDate, plan.EndDate);
                response.url = CodeksConfigManager.GeneratedReportsFolder + response.Filename;
                // A null file name from the generator means failure and returns -15.
                if (response.Filename == null)
                {
                    response.Status = -15;
                    response.Message = "Unexpected error generating printout.";
                    return response;
                }

                SaveTraceMessage(ServiceIds.PrintWorkPlan, TraceAction.ViewList, typeof(WorkPlan), request.WorkPlanId);

                return response;
            }
        }

        #region Helpers

        /// <summary>
        /// Shared gate for every call: both license checks must pass (-10), then rights (-9) depend
        /// on the session type; userId 0 means no target user.
        /// </summary>
        private bool CheckLicenseAndRights(ref WorkPlanResponse response, int userId = 0)
        {
            if (!CodeksConfigManager.haveLicense(5, 0) || !CodeksConfigManager.haveLicense(7, 11))
            {
                response.Status = -10;        // no license
                response.Message = "Invalid license";
                return false;
            }

            // A user session needs a target user: its own, which requires
            // ViewOwnTimeAndAttendance, or another user, which requires View right on that user's
            // department.
            if (sessionData.SessionType == SessionTypes.User)
            {
                if (userId == 0)
                {
                    response.Status = -9;   
                    response.Message = "User does not have right for this action";
                    return false;
                }
                if (userId != sessionData.User.Id)
                {
                    User user = Application.Repositories.UsersRepository.GetUser(userId);
                    // The target user's department id, as a string, is the object the View right
                    // is checked against.
                    if (!userACL.HasRight(AdminRight.ObjectTypeEnum.Department, AdminRight.ActionsEnum.View, user.DepartmentId.ToString()))
                    {
                        response.Status = -9;   // User does not have right for this action
                        response.Message = "User does not have required right on workplans for user [" + userId + "]";
                        response.Translated = true;
                        return false;
                    }
                }
                else
                {
                    if (!sessionData.User.ViewOwnTimeAndAttendance)
                    {
                        response.Status = -9;   // User does not have right for this action
                        response.Message = "User does not have right to view time attendance";
                        response.Translated = true;
                        return false;
                    }
                }
            }
            else
            {
                // Any other session type passes whenever its ACL holds any right on the Worktime
                // menu, whatever userId is.
                if (!sessionData.ACL.HasAnyRight(AdminRight.MenuActions.Worktime))
                {
                    response.Status = -9;   // User does not have right for this action
                    response.Message = "Admin does not have right to workplan";
                    response.Translated = true;
                    return false;
                }
            }

            return true;
        }

        #endregion
    }

}
