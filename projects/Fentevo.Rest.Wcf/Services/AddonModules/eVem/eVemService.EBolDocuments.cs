/*
 * Serves the eBol part of the eVem add-on to admin and user sessions: a manual import for a date
 * range, upload of a single eBol document, lists of documents, error documents and traces, one
 * document rendered as HTML, and reassignment or status change of a document. Each public method
 * builds an eVemServiceResponse and returns at the first gate that fails, with a negative Status
 * and a message. The gates come in this order: session type, admin rights, licence, then request
 * data. A response whose Status no branch has set means success. Writes take per-user object write
 * locks before opening a connection and a transaction. Import, upload, update and view actions
 * record a trace through eVemTraceRepository, and the trace id is passed on to the processing and
 * time-and-attendance recomputes that follow.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Application.Services;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Fentevo.Domain;
using Fentevo.DomainMapper;
using Fentevo.Domain.Shared;
using Fentevo.FentevoLib.Definitions;
using Fentevo.Application.TA;
using Fentevo.Application.TA.DataTypes;
using Fentevo.eVem;
using Fentevo.DAL;

namespace Fentevo.Rest.Services.AddonModules.eVem
{
    /// <summary>
    /// Status codes used here: -1 import failed, -2 server or recompute error, -3 bad dates, -4 no
    /// licence, -5 session or rights, -6 document not found, -7 unreadable upload, -8 user
    /// mismatch, -9 duplicate, -10 stored without user, -11/-12 social security conflicts, -13
    /// cancelled document.
    /// </summary>
    internal class eVemService : ServiceBase, IAddoneVemService
    {
        /// <summary>
        /// These two values are always passed together as the pair to
        /// CodeksConfigManager.haveLicense. A method goes past its licence gate only if that call
        /// returns true for this pair.
        /// </summary>
        private const int LICHECKINOUT = 7;
        private const int EBOL_ON = 13;

        /// <summary>
        /// Used only on failure paths: a failed import, and exceptions or failed rollbacks in the
        /// transactional methods.
        /// </summary>
        private IMessageLog log = MessageLogFactory.GetMessageLogger();

        public eVemService()
        {
            
        }

        /// <summary>
        /// Validates the session, the Modify right on eBolSettings, the licence and the date range,
        /// then awaits the import. Only a false result from GetNewEbolDocumentsAsync becomes Status
        /// -1. There is no try block here, so an exception from the import leaves the method.
        /// </summary>
        public async Task<eVemServiceResponse> TriggerImport(eVemServiceRequest request)
        {
            eVemServiceResponse response = new eVemServiceResponse();
            if (!IsAdminSession())
            {
                response.Status = -5;
                response.Message = "Admin session required";
                return response;
            }
            //check admin rights for dtr menuactions
            List<AdminRight> neededRights = new List<AdminRight>();
            neededRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.EVemComponent, AdminRight.ActionsEnum.Modify, AdminRight.MenuActions.eBolSettings.ToString()));
            // checkAdminAllRights needs every listed right. With one entry, that means Modify on
            // the eBolSettings menu action.
            if (!checkAdminAllRights(neededRights))
            {
                response.Status = -5;
                response.Message = "User does not have required right " + AdminRight.ActionsEnum.Select.ToString() + " on object " + AdminRight.MenuActions.eBolSettings.ToString();
                return response;
            }
            //check licence
            if (!CodeksConfigManager.haveLicense(LICHECKINOUT, EBOL_ON))
            {
                response.Status = -4;
                response.Message = "eBol licence was not found";
                return response;
            }
            //input request data check
            if (request.DateFrom == DateTime.MinValue || request.DateTo == DateTime.MinValue)
            {
                response.Status = -3;
                response.Message = "Date cannot be of value DateTime.MinValue";
                return response;
            }
            // An omitted date arrives as DateTime.MinValue and is rejected by the check above,
            // before the order of the dates is compared. Equal dates pass here.
            if (request.DateTo < request.DateFrom)
            {
                response.Status = -3;
                response.Message = "Datum konca obdobja mora biti večji od datuma začetka obdobja ";
                return response;
            }
            // TotalDays is fractional. A span of 49 days and 23 hours gives about 49.96 and
            // passes. Exactly 50 days gives 50.0 and is rejected with -3.
            if ((request.DateTo - request.DateFrom).TotalDays >= 50)
            {
                response.Status = -3;
                response.Message = "Obdobje za pridobivanje eBol-ov ne sme biti večje kot 50 dni";
                return response;
            }

            //save trace before the import
            eVemTraceRepository.SaveTraceMessage(Fentevo.FentevoLib.Definitions.EVemTraceAction.TriggerImport, "Ročno proženje prenosa eBol dokumentov", 0, request.DateFrom, request.DateTo, sessionData);
            // The trace is written before the import starts, with master id 0 and the requested
            // range. A manual trigger is therefore recorded even when the import then fails.
            if (!await eBolServices.GetNewEbolDocumentsAsync(request.DateFrom, request.DateTo, sessionData))
            {
                response.Status = -1;
                response.Message = "Failed to execute eBol import";
                // The failure is logged under the ExportFailed message code, and the response
                // keeps Status -1.
                log.LogMessage(Message.ExportFailed, "Failed to import eBol documents", "");
            }
            return response;
        }

        /// <summary>
        /// Return eVem trace records
        /// </summary>
        /// <returns></returns>
        public eVemServiceResponse GetEBolLastSynchronisation()
        {
            // Returns every trace record with no date or action filter. Each record gets a display
            // name in Caller.
            eVemServiceResponse response = new eVemServiceResponse();
            if (!IsAdminSession())
            {
                response.Status = -5;
                response.Message = "Admin session required";
                return response;
            }
            //check admin rights for menuactions - view eBol trace and settings
            List<AdminRight> neededRights = new List<AdminRight>();
            neededRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.EVemComponent, AdminRight.ActionsEnum.Select, AdminRight.MenuActions.eBolTrace.ToString()));
            neededRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.EVemComponent, AdminRight.ActionsEnum.Select, AdminRight.MenuActions.eBolSettings.ToString()));
            // checkAdminAnyRights accepts the call if either Select right is held: on eBolTrace or
            // on eBolSettings.
            if (!checkAdminAnyRights(neededRights))
            {
                response.Status = -5;
                response.Message = "User does not have required right " + AdminRight.ActionsEnum.Select.ToString() + " on object " + AdminRight.MenuActions.eBolSettings.ToString();
                return response;
            }
            //check licence
            if (!CodeksConfigManager.haveLicense(LICHECKINOUT, EBOL_ON))
            {
                response.Status = -4;
                response.Message = "eBol licence was not found";
                return response;
            }
            response.Traces = eVemTraceRepository.GetAll();
            // Caller is resolved by caller type. An admin trace gets the admin's name and a user
            // trace gets the user's name. A record not found in either case gives an empty string
            // through ?. and ??. Any other caller type is shown as SYSTEM.
            foreach (EVemTrace trace in response.Traces)
            {
                if (trace.CallerType == Fentevo.FentevoLib.Definitions.ServiceCallerTypes.Admin)
                    trace.Caller = AdminsRepository.Get(trace.AdminId)?.LastAndFirstname ?? string.Empty;
                else if (trace.CallerType == Fentevo.FentevoLib.Definitions.ServiceCallerTypes.User)
                    trace.Caller = UsersRepository.GetUser(trace.UserId)?.LastAndFirstName ?? string.Empty;
                else
                    trace.Caller = "SYSTEM";
            }
            return response;
        }

        /// <summary>
        /// Save the posted eBol document in database
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="userId"></param>
        /// <returns></returns>
        public eVemServiceResponse ImportEbolDocument(Stream stream, int userId)
        {
            // Flow: gates, trace, deserialize, resolve the target user, lock, check for a
            // duplicate, add the document, process it for the user, commit. A user id of 0 means
            // the user named on the document is used.
            eVemServiceResponse response = new eVemServiceResponse();
            if (!IsAdminSession())
            {
                response.Status = -5;
                response.Message = "Admin session required";
                return response;
            }
            //check admin rights for menuactions - manually import eBol
            List<AdminRight> neededRights = new List<AdminRight>();
            neededRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.EVemComponent, AdminRight.ActionsEnum.Modify, AdminRight.MenuActions.eBolSettings.ToString()));
            if (!checkAdminAllRights(neededRights))
            {
                response.Status = -5;
                response.Message = "User does not have required right " + AdminRight.ActionsEnum.Select.ToString() + " on object " + AdminRight.MenuActions.eBolSettings.ToString();
                return response;
            }
            //check licence
            if (!CodeksConfigManager.haveLicense(LICHECKINOUT, EBOL_ON))
            {
                response.Status = -4;
                response.Message = "eBol licence was not found";
                return response;
            }

            // The trace is written before deserialization; its id goes with the document to
            // the eBol processing below. It stays even if reading the document fails.
            int traceMasterId = eVemTraceRepository.SaveTraceMessage(EVemTraceAction.ImportEBoLDocument, "Ročno dodajanje eBol dokumenta", 0, null, null, sessionData);
            // the library's reader gives null for a document it cannot read
            UserDocument userDocument = UserDocumentsRepository.TryDeserializeUserDocumentEBol(stream).GetAwaiter().GetResult();
            if (userDocument == null)
            {
                response.Status = -7;
                response.Message = "Napaka pri branju eBol dokumenta";
                return response;
            }
            // The mismatch check runs only when both ids are positive. Caller 5 with document user
            // 7 gives -8. Caller 0, or a document with user 0, skips the check.
            if (userId > 0 && userDocument.UserId > 0 && userId != userDocument.UserId)
            {
                response.Status = -8;
                response.Message = "Izbran uporabnik se ne ujema z uporabnikom na eBol dokumentu";
                return response;
            }
            // If the document also has user 0, userId stays 0, no user is loaded and the document
            // is stored without a user.
            if (userId == 0)
            {
                userId = userDocument.UserId;
            }
            User user = null;
            // A negative userId passes the checks above unchanged and is treated like no user:
            // there is no lookup and user stays null.
            if (userId > 0)
            {
                user = UsersRepository.GetUser(userId);
                if (user == null)
                {
                    response.Status = -8;
                    response.Message = "Izbran uporabnik ne obstaja";
                    return response;
                }
            }
            // A using on a null expression is allowed and disposes nothing. A document without a
            // resolved user therefore runs without an object lock. The lock is taken before the
            // connection and transaction, and it is released after them.
            using (user?.Locker.ObjectWriteLock())
            {
                using (var dbc = Fentevo.DAL.DBManager.dbHelper.GetConnection())
                {
                    using (var tr = Fentevo.DAL.DBManager.dbHelper.BeginTransaction())
                    {
                        try
                        {
                            // The duplicate check by DocumentId applies only to types listed in
                            // EBolConstants.RednieBolDocumentTypeIds. tempUDId is filled by ref
                            // and not used afterwards. When this returns -9, nothing has been
                            // added yet.
                            if (EBolConstants.RednieBolDocumentTypeIds.Contains(userDocument.DocumentType))
                            {
                                int tempUDId = 0;
                                if (UserDocumentsRepository.IsDocumentAlreadyInSystem(userDocument.DocumentId, ref tempUDId))
                                {
                                    response.Status = -9;
                                    response.Message = "Izbran dokument že obstaja v sistemu";
                                    return response;
                                }
                            }
                            // A document with no user is stored with ProcessingStatus
                            // UserNotLoaded. UpdateErrorDocumentStatus treats that prior status
                            // specially when the document is later set to Finished.
                            if (userDocument.UserId == 0)
                            {
                                userDocument.ProcessingStatus = UserDocumentProcessingStatus.UserNotLoaded;
                            }
                            // The document is added first and processed for the user afterwards,
                            // both inside the same transaction. Processing is skipped when no user
                            // was resolved.
                            UserDocumentsRepository.AddUserDocument(userDocument);
                            if (user != null)
                                eBolServices.ProcessUserEBolDocuments(user.Id, new List<UserDocument>() { userDocument }, traceMasterId, sessionData);
                            tr.Commit();
                        }
                        catch (Exception ex)
                        {
                            // Any exception triggers a rollback attempt. A failing rollback is
                            // logged on its own and not rethrown. The caller always gets -2 with a
                            // generic retry message.
                            log.LogMessage(Message.DbUpdateError, "Exception when processing user ebol documents. Trying rollback.", ex);
                            try
                            {
                                tr.Rollback();
                            }
                            catch (Exception e)
                            {
                                log.LogMessage(Message.DbUpdateError, "Processing user ebol documents rollback exception", e);
                            }
                            response.Status = -2;
                            response.Message = "Prišlo je do napake na strežniku. Prosim počakajte nekaj sekund in poskusite znova.";
                            return response;
                        }
                    }
                }
            }
            // After the commit, a document that still carries UserId 0 yields -10. The response
            // returns the resolved userId, which is 0 if none was given, and the document's Id, so
            // the caller can assign the document later.
            if (userDocument.UserId == 0)
            {
                response.Status = -10;
                response.UserId = userId;
                response.UserDocumentId = userDocument.Id;
            }
            return response;
        }

        /// <summary>
        /// Return all eBol documents for time period
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public eVemServiceResponse GetEBolDocuments(eVemServiceRequest request)
        {
            // Lists eBol documents issued in the requested period, newest DocumentDateIssued
            // first. Unlike TriggerImport, the dates are not validated here.
            eVemServiceResponse response = new eVemServiceResponse();
            if (!IsAdminSession())
            {
                response.Status = -5;
                response.Message = "Admin session required";
                return response;
            }
            //check admin rights for dtr menuactions
            List<AdminRight> neededRights = new List<AdminRight>();
            neededRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.EVemComponent, AdminRight.ActionsEnum.Select, AdminRight.MenuActions.eBolTrace.ToString()));
            neededRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.EVemComponent, AdminRight.ActionsEnum.Select, AdminRight.MenuActions.eBolSettings.ToString()));
            // Either Select right is enough, as in GetEBolLastSynchronisation.
            if (!checkAdminAnyRights(neededRights))
            {
                response.Status = -5;
                response.Message = "User does not have required right " + AdminRight.ActionsEnum.Select.ToString() + " on object " + AdminRight.MenuActions.eBolSettings.ToString();
                return response;
            }
            //check licence
            if (!CodeksConfigManager.haveLicense(LICHECKINOUT, EBOL_ON))
            {
                response.Status = -4;
                response.Message = "eBol licence was not found";
                return response;
            }
            // The documents are sorted before TransformToListDocumentItem, so the items come back
            // in this order.
            var documents = UserDocumentsRepository.GetEBolDocuments(request.DateFrom, request.DateTo, 0).OrderByDescending(d => d.DocumentDateIssued).ToList();
            response.UserDocumentItems = UserDocumentsRepository.TransformToListDocumentItem(documents);
            return response;
        }

        /// <summary>
        /// Lists the error eBol documents for admins who hold either Select right.
        /// </summary>
        public eVemServiceResponse GeteBolErrorDocuments()
        {
            eVemServiceResponse response = new eVemServiceResponse();
            if (!IsAdminSession())
            {
                response.Status = -5;
                response.Message = "Admin session required";
                return response;
            }
            //check admin rights for dtr menuactions
            List<AdminRight> neededRights = new List<AdminRight>();
            neededRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.EVemComponent, AdminRight.ActionsEnum.Select, AdminRight.MenuActions.eBolTrace.ToString()));
            neededRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.EVemComponent, AdminRight.ActionsEnum.Select, AdminRight.MenuActions.eBolSettings.ToString()));
            if (!checkAdminAnyRights(neededRights))
            {
                response.Status = -5;
                response.Message = "User does not have required right " + AdminRight.ActionsEnum.Select.ToString() + " on object " + AdminRight.MenuActions.eBolSettings.ToString();
                return response;
            }
            //check licence
            if (!CodeksConfigManager.haveLicense(LICHECKINOUT, EBOL_ON))
            {
                response.Status = -4;
                response.Message = "eBol licence was not found";
                return response;
            }
            // Documents whose type is UserDocumentTitle.eBolRiz or CancelledBoletRiz are dropped
            // from the error list.
            var documents = UserDocumentsRepository.GetAllErrorEBolDocuments().Where(ed => ed.DocumentType != UserDocumentTitle.eBolRiz && ed.DocumentType != UserDocumentTitle.CancelledBoletRiz).ToList();
            List<UserDocumentItem> docItems = UserDocumentsRepository.TransformToListDocumentItem(documents);
            response.UserDocumentItems = docItems;
            return response;
        }

        /// <summary>
        /// The only method here that also serves user sessions. The document is loaded before the
        /// rights check so the user branch can compare its owner with the session user. The
        /// upgradable read lock covers the checks, the rendering and the trace write.
        /// </summary>
        public eVemServiceResponse GetEBolHTML(eVemServiceRequest request)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                eVemServiceResponse response = new eVemServiceResponse();
                UserDocument doc = UserDocumentsRepository.Get(request.UserDocumentId);
                if (IsAdminSession())
                {
                    //check admin rights for dtr menuactions
                    List<AdminRight> neededRights = new List<AdminRight>();
                    neededRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.EVemComponent, AdminRight.ActionsEnum.Select, AdminRight.MenuActions.eBolSettings.ToString()));
                    // Admins need Select on eBolSettings and the licence. The user branch below
                    // does not check the licence.
                    if (!checkAdminAllRights(neededRights))
                    {
                        response.Status = -5;
                        response.Message = "User does not have required right " + AdminRight.ActionsEnum.Select.ToString() + " on object " + AdminRight.MenuActions.eBolSettings.ToString();
                        return response;
                    }
                    //check licence
                    if (!CodeksConfigManager.haveLicense(LICHECKINOUT, EBOL_ON))
                    {
                        response.Status = -4;
                        response.Message = "eBol licence was not found";
                        return response;
                    }
                }
                else // user session
                {
                    // doc?.UserId is null for a missing document. null compared with the session
                    // user's id is false, so a missing document goes to the department check
                    // below.
                    if (doc?.UserId == sessionData.User.Id)
                    {
                        // For the user's own document, ViewOwnTimeAndAttendance is the only
                        // requirement.
                        if (!sessionData.User.ViewOwnTimeAndAttendance)
                        {
                            response.Status = -5;
                            response.Message = "User is not allowed to view own time and attendance";
                            return response;
                        }
                    }
                    else
                    {
                        // For someone else's document, the session user needs Modify on
                        // UserComponent for the owner's department. When the document or its user
                        // is missing, department 0 is checked. If that right is held, a missing
                        // document ends with -6.
                        int departmentId = 0;
                        User user = doc != null ? UsersRepository.GetUser(doc.UserId) : null;
                        if (user != null)
                            departmentId = user.DepartmentId;
                        if (!userACL.HasRight(AdminRight.ObjectTypeEnum.UserComponent, AdminRight.ActionsEnum.Modify, departmentId.ToString()))
                        {
                            response.Status = -5;
                            response.Message = "User does not have required right " + AdminRight.ActionsEnum.Modify.ToString() + " on " + AdminRight.ObjectTypeEnum.UserComponent.ToString() + " for object " + departmentId;
                            return response;
                        }
                    }
                }
                if (doc != null)
                {
                    // The list holds one document, so item 0 is this document. Its HTML content
                    // and the owner id as text are added to that item.
                    response.UserDocumentItems = UserDocumentsRepository.TransformToListDocumentItem(new List<UserDocument>() { doc });
                    response.UserDocumentItems[0].UserDocumentHTML = UserDocumentsRepository.ConvertContentToHTML(doc);
                    response.UserDocumentItems[0].ForUser = doc.UserId.ToString();
                    //save trace for reading document
                    eVemTraceRepository.SaveTraceMessage(EVemTraceAction.ReadDocument, "Dokument št: " + doc.DocumentId + " je bil odprt za pregledovanje", request.UserDocumentId, null, null, sessionData);
                }
                else
                {
                    response.Status = -6;
                    response.Message = "UserDocument with Id: " + request.UserDocumentId + " was not found";
                }
                return response;
            }
        }
        /// <summary>
        /// Assign User to document which does not have one
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public eVemServiceResponse UpdateErrorDocumentStatus(eVemServiceRequest request)
        {
            // Reassigns a document's user, can copy the document's social security number into the
            // user's details, sets the document status and recomputes time and attendance as
            // needed. The whole update runs under the global LockManager write lock.
            eVemServiceResponse response = new eVemServiceResponse();
            if (!IsAdminSession())
            {
                response.Status = -5;
                response.Message = "Admin session required";
                return response;
            }
            //check admin rights for dtr menuactions
            List<AdminRight> neededRights = new List<AdminRight>();
            neededRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.EVemComponent, AdminRight.ActionsEnum.Modify, AdminRight.MenuActions.eBolSettings.ToString()));
            if (!checkAdminAllRights(neededRights))
            {
                response.Status = -5;
                response.Message = "User does not have required right " + AdminRight.ActionsEnum.Select.ToString() + " on object " + AdminRight.MenuActions.eBolTrace.ToString();
                return response;
            }
            //check licence
            if (!CodeksConfigManager.haveLicense(LICHECKINOUT, EBOL_ON))
            {
                response.Status = -4;
                response.Message = "eBol licence was not found";
                return response;
            }
            // Id 0 is rejected before any lock is taken.
            if (request.UserDocumentId == 0)
            {
                response.Status = -6;
                response.Message = "UserDocumentId cannot be 0";
                return response;
            }
            using (LockManager.Locker.WriteLock())
            {
                UserDocument document = UserDocumentsRepository.Get(request.UserDocumentId);
                if (document == null)
                {
                    response.Status = -6;
                    response.Message = "UserDocument with id: " + request.UserDocumentId + " was not found";
                    return response;
                }
                // Cancelled documents cannot be changed at all. This check uses the first read,
                // before the per-user locks.
                if (document.Status == UserDocumentStatus.Cancelled)
                {
                    response.Status = -13;
                    response.Message = "Spreminjanje storniranega dokumenta ni dovoljeno.";
                    return response;
                }
                // The owner and the target are loaded before locking so their object locks can be
                // taken. Either one may be null, in which case its using disposes nothing.
                User documentUser = UsersRepository.GetUser(document.UserId);
                User forUser = UsersRepository.GetUser(request.ForUserId);
                // Captured from the first read, outside the per-user locks. The recompute decision
                // below compares against this value.
                UserDocumentProcessingStatus priorProcessingStatus = document.ProcessingStatus;
                using (documentUser?.Locker.ObjectWriteLock())
                using (forUser?.Locker.ObjectWriteLock())
                using (DBManager.dbHelper.GetConnection())
                using (FentevoTransaction tr = DBManager.dbHelper.BeginTransaction())
                {
                    try
                    {
                        // The document is read again once both user locks are held, to see whether
                        // its owner changed after the first read.
                        document = UserDocumentsRepository.Get(request.UserDocumentId);
                        if (document != null)
                        {
                            // If the owner changed, the update stops with -8. For example, if the
                            // document was unassigned at the first read, documentUser is null,
                            // documentUser?.Id is null, and any owner now set triggers -8.
                            if (document.UserId > 0 && document.UserId != documentUser?.Id)
                            {
                                response.Status = -8;
                                response.Message = "Med izvajanjem operacije se je na dokumentu spremenil uporabnik, zato je bila preventivno prekinjena. Prosim počakajte nekaj sekund in poskusite znova.";
                                return response;
                            }
                            // The UpdateDocument trace is written before any change. Its id goes
                            // into both recomputes, and GetDocumentTrace lists these records.
                            int traceMasterId = eVemTraceRepository.SaveTraceMessage(EVemTraceAction.UpdateDocument, "Posodobljen dokument: " + document.DocumentId, request.UserDocumentId, null, null, sessionData);
                            // An unassigned document takes request.ForUserId directly. A document
                            // that already has a user is moved only when ForUserId is positive,
                            // differs from the owner, and that user was found.
                            if (document.UserId == 0)
                            {
                                document.UserId = request.ForUserId;
                            }
                            else if (request.ForUserId > 0 && document.UserId != request.ForUserId)
                            {
                                if (forUser != null)
                                {
                                    document.UserId = forUser.Id;
                                    // The new owner is persisted at once. If the old owner exists
                                    // and RecalculateOldUserTA is set, the old owner's time and
                                    // attendance is then recomputed over the document's validity
                                    // range, without overwriting or deleting manual entries.
                                    UserDocumentsRepository.UpdateUserDocument(document);
                                    if (documentUser != null && request.RecalculateOldUserTA)
                                    {
                                        RecomputeInputInfo oldUserRecomputeInputInfo = new RecomputeInputInfo()
                                        {
                                            CallerSessionData = sessionData,
                                            UserId = documentUser.Id,
                                            TraceMasterId = traceMasterId,
                                            SkipManual = true,
                                            OverwriteManual = false,
                                            DeleteManual = false,
                                            CheckMonthLocking = sessionData.CheckMonthLocking,
                                            StartDay = document.DocumentValidFrom,
                                            EndDay = document.DocumentValidTo,
                                            WorktimesNavigator = new TAWorktimesNavigator(documentUser.Id, document.DocumentValidFrom, document.DocumentValidTo, true, true)
                                        };
                                        TAUtils.Recompute(oldUserRecomputeInputInfo);
                                    }
                                }
                            }
                            // The social security number is copied only to a user that has none. A
                            // missing UserDetail row is created here.
                            if (request.WriteSocialSecurityToUser)
                            {
                                User socialSecurityUser = UsersRepository.GetUser(request.ForUserId);
                                if (socialSecurityUser != null)
                                {
                                    UserDetail userDetail = UserDetailsRepository.GetForUser(socialSecurityUser.Id);
                                    if (userDetail == null)
                                    {
                                        userDetail = new UserDetail() { UserId = socialSecurityUser.Id };
                                    }
                                    if (string.IsNullOrEmpty(userDetail.SocialSecurityNumber))
                                    {
                                        string socialSecurityNumber = UserDocumentsRepository.GetSocialSecurityFromDocument(document);
                                        int socialSecurityOwnerId = UserDetailsRepository.GetUserIdFromSocialSecurityNumber(socialSecurityNumber);
                                        // If the document's number already belongs to another
                                        // user, the result is -12, and -11 if the target user
                                        // already has a number. Neither case stops the method: the
                                        // status update and the commit still run. An owner id of
                                        // 0, or the target user itself, lets the number be saved.
                                        if (socialSecurityOwnerId > 0 && socialSecurityUser.Id != socialSecurityOwnerId)
                                        {
                                            User socialSecurityOwner = UsersRepository.GetUser(socialSecurityOwnerId);
                                            response.Status = -12;
                                            response.Message = "ZZZS številka izbranega dokumenta je že dodeljena uporabniku " + socialSecurityOwner.LastAndFirstName + ".";
                                        }
                                        else
                                        {
                                            userDetail.SocialSecurityNumber = socialSecurityNumber;
                                            UserDetailsRepository.Save(userDetail);
                                        }
                                    }
                                    else
                                    {
                                        response.Status = -11;
                                        response.Message = "Uporabnik ima že dodeljeno ZZZS številko.";
                                    }
                                }
                            }
                            // Finished and ErrorHelped mark the document Completed and keep the
                            // requested processing status. NotAssigned marks it Error. Any other
                            // requested value leaves both fields as they were.
                            if (request.UserDocumentProcessingStatus == UserDocumentProcessingStatus.Finished ||
                                request.UserDocumentProcessingStatus == UserDocumentProcessingStatus.ErrorHelped)
                            {
                                document.Status = UserDocumentStatus.Completed;
                                document.ProcessingStatus = request.UserDocumentProcessingStatus;
                            }
                            else if (request.UserDocumentProcessingStatus == UserDocumentProcessingStatus.NotAssigned)
                            {
                                document.Status = UserDocumentStatus.Error;
                                document.ProcessingStatus = UserDocumentProcessingStatus.NotAssigned;
                            }
                            // Written every time, including after an owner change that was already
                            // saved above.
                            UserDocumentsRepository.UpdateUserDocument(document);
                            // A recompute runs only if the processing status changed, unless the
                            // new status is Finished and the prior one was UserNotLoaded or
                            // ForUserNotLoaded. For example, UserNotLoaded to Finished gives no
                            // recompute, while ErrorHelped to Finished, or NotAssigned to
                            // ErrorHelped, does recompute.
                            if (priorProcessingStatus != document.ProcessingStatus && ((document.ProcessingStatus != UserDocumentProcessingStatus.Finished) ||
                                (priorProcessingStatus != UserDocumentProcessingStatus.UserNotLoaded && priorProcessingStatus != UserDocumentProcessingStatus.ForUserNotLoaded)))
                            {
                                RecomputeInputInfo docRecomputeInputInfo = new RecomputeInputInfo()
                                {
                                    CallerSessionData = sessionData,
                                    UserId = document.UserId,
                                    TraceMasterId = traceMasterId,
                                    SkipManual = true,
                                    OverwriteManual = false,
                                    DeleteManual = false,
                                    CheckMonthLocking = sessionData.CheckMonthLocking,
                                    StartDay = document.DocumentValidFrom,
                                    EndDay = document.DocumentValidTo,
                                    WorktimesNavigator = new TAWorktimesNavigator( document.UserId, document.DocumentValidFrom, document.DocumentValidTo, true, true)
                                };
                                // The recompute covers the current owner over the document's
                                // validity range, with the same manual-entry settings as the
                                // old-owner recompute.
                                TAUtils.Recompute(docRecomputeInputInfo);
                                // Any recompute detail turns into -2, with each message appended
                                // on its own line. No exception is raised, so the transaction
                                // still commits.
                                if (docRecomputeInputInfo.Details.Count > 0)
                                {
                                    response.Status = -2;
                                    response.Message = "Napaka pri preračunu eBol dokumenta";
                                    docRecomputeInputInfo.Details.ForEach(di => di.Messages.ForEach(m => response.Message += Environment.NewLine + m));
                                }
                            }
                        }
                        else
                        {
                            // The document disappeared between the two reads. The method reports
                            // -6, and the commit below still runs.
                            response.Status = -6;
                            response.Message = "UserDocument with id: " + request.UserDocumentId + " was not found";
                        }
                        tr.Commit();
                    }
                    catch (Exception ex)
                    {
                        // Same rollback pattern as ImportEbolDocument: a rollback failure is
                        // logged and not rethrown, and the result is -2.
                        log.LogMessage(Message.DbUpdateError, "Exception processing UserDocument changes. Trying rollback.", ex);
                        try
                        {
                            tr.Rollback();
                        }
                        catch (Exception e)
                        {
                            log.LogMessage(Message.DbUpdateError, "Processing UserDocument changes rollback exception", e);
                        }
                        response.Status = -2;
                        response.Message = "Prišlo je do napake na strežniku. Prosim počakajte nekaj sekund in poskusite znova.";
                        return response;
                    }
                }
            }
            return response;
        }
        #region PAGED FUNCTIONS


        /// <summary>
        /// Return update traces for the requested document
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public eVemServiceResponse GetDocumentTrace(eVemServiceRequest request)
        {
            // Returns only the UpdateDocument traces of one document, newest first, with Caller
            // resolved as in GetEBolLastSynchronisation. It requires Modify on eBolSettings, not
            // Select.
            using (LockManager.Locker.UpgradableReadLock())
            {
                eVemServiceResponse response = new eVemServiceResponse();
                if (!IsAdminSession())
                {
                    response.Status = -5;
                    response.Message = "Admin session required";
                    return response;
                }
                //check admin rights for dtr menuactions
                List<AdminRight> neededRights = new List<AdminRight>();
                neededRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.EVemComponent, AdminRight.ActionsEnum.Modify, AdminRight.MenuActions.eBolSettings.ToString()));
                if (!checkAdminAllRights(neededRights))
                {
                    response.Status = -5;
                    response.Message = "User does not have required right " + AdminRight.ActionsEnum.Select.ToString() + " on object " + AdminRight.MenuActions.eBolSettings.ToString();
                    return response;
                }
                //check licence
                if (!CodeksConfigManager.haveLicense(LICHECKINOUT, EBOL_ON))
                {
                    response.Status = -4;
                    response.Message = "eBol licence was not found";
                    return response;
                }
                // The document is loaded only to confirm it exists. A missing document gives -6
                // and no traces.
                UserDocument document = UserDocumentsRepository.Get(request.UserDocumentId);
                if (document != null)
                {
                    response.Traces = eVemTraceRepository.GetForDocument(request.UserDocumentId, Fentevo.FentevoLib.Definitions.EVemTraceAction.UpdateDocument).OrderByDescending(t => t.Time).ToList();
                    foreach (EVemTrace trace in response.Traces)
                    {
                        if (trace.CallerType == Fentevo.FentevoLib.Definitions.ServiceCallerTypes.Admin)
                            trace.Caller = AdminsRepository.Get(trace.AdminId)?.LastAndFirstname ?? string.Empty;
                        else if (trace.CallerType == Fentevo.FentevoLib.Definitions.ServiceCallerTypes.User)
                            trace.Caller = UsersRepository.GetUser(trace.UserId)?.LastAndFirstName ?? string.Empty;
                        else
                            trace.Caller = "SYSTEM";
                    }
                }
                else
                {
                    response.Status = -6;
                    response.Message = "UserDocument with Id: " + request.UserDocumentId + " was not found";
                }
                return response;
            }
        }


        /// <summary>
        /// Return eBol traces based on datatable parameters
        /// </summary>
        /// <param name="iDisplayStart"></param>
        /// <param name="iDisplayLength"></param>
        /// <param name="iColumns"></param>
        /// <param name="sEcho"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public eVemServiceResponse GetEBolTracePaged(int iDisplayStart, int iDisplayLength, int iColumns, int sEcho, string parameters)
        {
            // Serves one page of traces: iDisplayStart is the offset and iDisplayLength the page
            // size. sEcho is returned unchanged so the client can match the reply to its request.
            // Only Select on eBolTrace is required.
            using (LockManager.Locker.UpgradableReadLock())
            {
                eVemServiceResponse response = new eVemServiceResponse();
                if (!IsAdminSession())
                {
                    response.Status = -5;
                    response.Message = "Admin session required";
                    return response;
                }
                //check admin rights for dtr menuactions
                List<AdminRight> neededRights = new List<AdminRight>();
                neededRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.EVemComponent, AdminRight.ActionsEnum.Select, AdminRight.MenuActions.eBolTrace.ToString()));
                if (!checkAdminAllRights(neededRights))
                {
                    response.Status = -5;
                    response.Message = "User does not have required right " + AdminRight.ActionsEnum.Select.ToString() + " on object " + AdminRight.MenuActions.eBolSettings.ToString();
                    return response;
                }
                //check licence
                if (!CodeksConfigManager.haveLicense(LICHECKINOUT, EBOL_ON))
                {
                    response.Status = -4;
                    response.Message = "eBol licence was not found";
                    return response;
                }
                // The raw parameters string is split into key/value pairs and passed on to
                // GetPaged.
                Dictionary<string, string> customParams = JUtils.SplitStringParameter(parameters);
                int iTotalRecords;
                int iTotalDisplaRecords;
                // GetPaged fills the two out counts. They are copied into iTotalRecords and
                // iTotalDisplayRecords on the response.
                response.Traces = eVemTraceRepository.GetPaged(iDisplayStart, iDisplayLength, iColumns, customParams, out iTotalRecords, out iTotalDisplaRecords);
                response.sEcho = sEcho;
                response.iTotalRecords = iTotalRecords;
                response.iTotalDisplayRecords = iTotalDisplaRecords;
                return response;
            }
        }

        /// <summary>
        /// Return eBol trace details
        /// </summary>
        /// <param name="traceId"></param>
        /// <returns></returns>
        public eVemServiceResponse GetEBolTraceDetails(int traceId)
        {
            // Returns whatever GetDetails gives for traceId. It requires Select on eBolSettings
            // and the licence, and does not separately check that the trace exists.
            using (LockManager.Locker.UpgradableReadLock())
            {
                eVemServiceResponse response = new eVemServiceResponse();
                if (!IsAdminSession())
                {
                    response.Status = -5;
                    response.Message = "Admin session required";
                    return response;
                }
                //check admin rights for dtr menuactions
                List<AdminRight> neededRights = new List<AdminRight>();
                neededRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.EVemComponent, AdminRight.ActionsEnum.Select, AdminRight.MenuActions.eBolSettings.ToString()));
                if (!checkAdminAllRights(neededRights))
                {
                    response.Status = -5;
                    response.Message = "User does not have required right " + AdminRight.ActionsEnum.Select.ToString() + " on object " + AdminRight.MenuActions.eBolSettings.ToString();
                    return response;
                }
                //check licence
                if (!CodeksConfigManager.haveLicense(LICHECKINOUT, EBOL_ON))
                {
                    response.Status = -4;
                    response.Message = "eBol licence was not found";
                    return response;
                }
                response.Traces = eVemTraceRepository.GetDetails(traceId);
                return response;
            }
        }
        #endregion
    }
}
