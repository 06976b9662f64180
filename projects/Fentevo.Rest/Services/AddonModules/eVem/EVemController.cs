/*
 * Serves the administration side of eBol documents over HTTP POST. It can start a bulk import over
 * a date range, upload one document file, list documents and error documents, render one document
 * as HTML, reassign or reclassify a document, and read trace records. Every action except
 * GetEBolHTML checks in order for an admin session, the needed admin rights and the license. It
 * returns an eVemServiceResponse with a status code and message at the first failed check instead
 * of throwing. Write actions record a trace through eVemTraceRepository and do their database work
 * in a transaction from DBManager.dbHelper, opened only after the affected users' object write
 * locks are held. Document and trace reads run under the global LockManager upgradable read lock,
 * and UpdateErrorDocumentStatus holds its write lock.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Application.Services;
using Fentevo.Application.TA;
using Fentevo.Application.TA.DataTypes;
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.Domain.Shared;
using Fentevo.eVem;
using Fentevo.FentevoLib;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using Fentevo.FentevoLibEX;
using Fentevo.Rest.Controllers;
using Fentevo.Rest.Shared.Responses;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Fentevo.Rest.Services.AddonModules.eVem
{
    /// <summary>
    /// The session checks, sessionData, userACL and log used below are not declared in this class,
    /// so changes to their behaviour in the base or elsewhere affect every action here.
    /// </summary>
    [ApiController]
    public class EVemController : FentevoWebApiControllerBase
    {
        /// <summary>
        /// Hands the base its own type and the HTTP context accessor; nothing else is set up here.
        /// </summary>
        public EVemController(IHttpContextAccessor httpContextAccessor)
            : base(typeof(EVemController), httpContextAccessor)
        {

        }

        /// <summary>
        /// Roka prenos vseh novih eBol dokumentov za vse uporabnike v sistemu
        /// </summary>
        [HttpPost]
        [Route("EBol/Functions/TriggerImport")]
        public async Task<eVemServiceResponse> TriggerImport(eVemServiceRequest request)
        {
            // A fresh response keeps its default Status on success, so callers must treat that
            // default as success; only failures set Status and Message.
            var result = new eVemServiceResponse();

            // Checks run from cheapest to most specific: session type, then rights, then license,
            // then request values, so a non-admin never learns whether the dates were valid.
            if (!IsAdminSession())
            {
                result.Status = (int)eServiceResponseStatus.NotAdmin;
                result.Message = "Admin session required";
                return result;
            }

            // Starting an import needs Write on the eBol documents addon object, not just Read.
            var neededRights = new List<AdminRight>();
            neededRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Addon, AdminRight.ActionsEnum.Write, AdminRight.MenuActions.AddonEBolDocuments.ToString()));
            if (!checkAdminAllRights(neededRights))
            {
                result.Status = (int)eServiceResponseStatus.NotAdmin;
                result.Message = "User does not have required right " + AdminRight.ActionsEnum.Read + " on object " + AdminRight.MenuActions.AddonEBolDocuments;
                return result;
            }

            // The same two license arguments are used by every action in this controller; keep
            // them in step if one changes.
            if (!CodeksConfigManager.haveLicense(7, 13))
            {
                result.Status = (int)eServiceResponseStatus.NoLicense;
                result.Message = "eBol licence was not found";
                return result;
            }

            // An omitted DateTime in the bound request keeps its default, DateTime.MinValue, so
            // this is how a missing DateFrom or DateTo is detected.
            if (request.DateFrom == DateTime.MinValue || request.DateTo == DateTime.MinValue)
            {
                result.Status = (int)eServiceResponseStatus.MissingParameters;
                result.Message = "Date cannot be of value DateTime.MinValue";
                return result;
            }

            // Equal start and end are allowed; only an end strictly earlier than the start is
            // rejected.
            if (request.DateTo < request.DateFrom)
            {
                result.Status = (int)eServiceResponseStatus.MissingParameters;
                result.Message = "Datum konca obdobja mora biti večji od datuma začetka obdobja ";
                return result;
            }

            // TotalDays is fractional, so a span of 49 days and 23 hours (49.96) is accepted while
            // exactly 50 days (50.0) or more is rejected.
            if ((request.DateTo - request.DateFrom).TotalDays >= 50)
            {
                result.Status = (int)eServiceResponseStatus.MissingParameters;
                result.Message = "Obdobje za pridobivanje eBol-ov ne sme biti večje kot 50 dni";
                return result;
            }

            // The trace is saved before the import runs, with 0 as the document id and the
            // requested period, so a manual trigger is recorded even when the import then fails.
            eVemTraceRepository.SaveTraceMessage(EVemTraceAction.MANUAL_EBOL_IMPORT, "Ročno proženje prenosa eBol dokumentov", 0, request.DateFrom, request.DateTo, sessionData);
            // A false result from the import sets UnknownError and is logged, but the response is
            // still returned normally rather than thrown.
            if (!(await eBolServices.GetNewEbolDocumentsAsync(request.DateFrom, request.DateTo, sessionData)))
            {
                result.Status = (int)eServiceResponseStatus.UnknownError;
                result.Message = "Failed to execute eBol import";
                log.LogMessage(Message.EBOL_IMPORT_FAILED, "Failed to import eBol documents", "");
            }

            return result;
        }

        /// <summary>
        /// Returns every trace from eVemTraceRepository.GetAll(), with a display name filled in for
        /// each caller; the list is not filtered or paged here.
        /// </summary>
        [HttpPost]
        [Route("Addon/EBol/GetLastSynchronisation")]
        public eVemServiceResponse GetEBolLastSynchronisation()
        {
            var result = new eVemServiceResponse();

            if (!IsAdminSession())
            {
                result.Status = (int)eServiceResponseStatus.NotAdmin;
                result.Message = "Admin session required";
                return result;
            }

            // Two Read rights are listed and passed to checkAdminAnyRights, unlike the
            // single-right lists given to checkAdminAllRights in other actions.
            var neededRights = new List<AdminRight>();
            neededRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Addon, AdminRight.ActionsEnum.Read, AdminRight.MenuActions.AddonEBolTraces.ToString()));
            neededRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Addon, AdminRight.ActionsEnum.Read, AdminRight.MenuActions.AddonEBolDocuments.ToString()));
            if (!checkAdminAnyRights(neededRights))
            {
                result.Status = (int)eServiceResponseStatus.NotAdmin;
                result.Message = "User does not have required right " + AdminRight.ActionsEnum.Read + " on object " + AdminRight.MenuActions.AddonEBolDocuments;
                return result;
            }

            if (!CodeksConfigManager.haveLicense(7, 13))
            {
                result.Status = (int)eServiceResponseStatus.NoLicense;
                result.Message = "eBol licence was not found";
                return result;
            }

            // The traces returned by the repository are changed in place to set Caller before the
            // response is sent.
            result.Traces = eVemTraceRepository.GetAll();
            foreach (var trace in result.Traces)
            {
                // Admin callers get the admin's LastAndFirstname, Web callers the user's
                // LastAndFirstName, an empty string when that person is not found, and any other
                // caller type gets "SYSTEM".
                if (trace.CallerType == ServiceCallerTypes.Admin)
                    trace.Caller = AdminsRepository.Get(trace.AdminId)?.LastAndFirstname ?? String.Empty;
                else if (trace.CallerType == ServiceCallerTypes.Web)
                    trace.Caller = UsersRepository.GetUser(trace.UserId)?.LastAndFirstName ?? String.Empty;
                else
                    trace.Caller = "SYSTEM";
            }
            return result;
        }

        /// <summary>
        /// Imports one uploaded eBol file. The userId query value is optional: 0 means take the
        /// user from the document itself, and a positive value must agree with the document's user
        /// when the document has one.
        /// </summary>
        [HttpPost]
        [Route("Addon/EBol/ImportEbolDocument")]
        public async Task<eVemServiceResponse> ImportEbolDocument(IFormFile fileField, [FromQuery] int userId)
        {
            var result = new eVemServiceResponse();
            if (!IsAdminSession())
            {
                result.Status = (int)eServiceResponseStatus.NotAdmin;
                result.Message = "Admin session required";
                return result;
            }

            var neededRights = new List<AdminRight>();
            neededRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Addon, AdminRight.ActionsEnum.Write, AdminRight.MenuActions.AddonEBolDocuments.ToString()));
            if (!checkAdminAllRights(neededRights))
            {
                result.Status = (int)eServiceResponseStatus.NotAdmin;
                result.Message = "User does not have required right " + AdminRight.ActionsEnum.Read + " on object " + AdminRight.MenuActions.AddonEBolDocuments;
                return result;
            }

            if (!CodeksConfigManager.haveLicense(7, 13))
            {
                result.Status = (int)eServiceResponseStatus.NoLicense;
                result.Message = "eBol licence was not found";
                return result;
            }

            // The client file name is validated before the stream is opened, so a bad name is
            // rejected without reading content.
            if (!JDirectory.IsValidFileName(fileField.FileName))
            {
                result.SetMessage((int)eServiceResponseStatus.ClientFileNameNotValid, "Document file name is not valid");
                return result;
            }
            using (var stream = fileField.OpenReadStream())
            {
                // A null result means the file could not be read as an eBol document; nothing has
                // been written yet at this point.
                var userDocument = await UserDocumentsRepository.TryDeserializeUserDocumentEBol(stream);
                if (userDocument == null)
                {
                    result.Status = (int)eServiceResponseStatus.XMLExceptionOccured;
                    result.Message = $"Napaka pri branju eBol dokumenta";
                    return result;
                }

                // userId 5 with document user 7 fails. userId 5 with document user 0 keeps 5.
                // userId 0 with document user 7 becomes 7, and both 0 leaves no user. A negative
                // userId passes both branches unchanged and later selects no user.
                if (userId > 0 && userDocument.UserId > 0 && userId != userDocument.UserId)
                {
                    result.Status = (int)eServiceResponseStatus.Error;
                    result.Message = $"Izbran uporabnik se ne ujema z uporabnikom na eBol dokumentu";
                    return result;
                }
                else if (userId == 0)
                {
                    userId = userDocument.UserId;
                }

                // selectedUser stays null when no positive user id is known, which makes the lock
                // below a no-op and skips per-user processing.
                User selectedUser = null;
                if (userId > 0)
                {
                    // A positive id that matches no user stops the import before any lock or
                    // transaction is taken.
                    selectedUser = UsersRepository.GetUser(userId);
                    if (selectedUser == null)
                    {
                        result.Status = (int)eServiceResponseStatus.Error;
                        result.Message = $"Izbran uporabnik ne obstaja";
                        return result;
                    }   
                }

                // The user's write lock is taken before the transaction and released after it,
                // since using blocks dispose in reverse order; a null lock object is allowed by
                // using and simply skipped.
                using (selectedUser?.Locker.ObjectWriteLock())
                using (var tran = DBManager.dbHelper.BeginTransaction())
                {
                    try
                    {

                        // Duplicate detection applies only to types in RednieBolDocumentTypeIds;
                        // other document types may be added again. The duplicate return leaves the
                        // transaction without calling Commit.
                        if (EBolConstants.RednieBolDocumentTypeIds.Contains(userDocument.DocumentType))
                        {
                            int idUserDocument = 0;
                            if (UserDocumentsRepository.IsDocumentAlreadyInSystem(userDocument.DocumentId, ref idUserDocument))
                            {
                                result.Status = (int)eServiceResponseStatus.IsDuplicated;
                                result.Message = $"Izbran dokument že obstaja v sistemu";
                                return result;
                            }
                        }
                        // A document naming no user is stored as NOT_FOR_US_AUTHOR, even when an
                        // admin picked a user. The picked user is only used for processing below
                        // and is not written onto the document here.
                        if (userDocument.UserId == 0)
                        {
                            userDocument.ProcessingStatus = UserDocumentProcessingStatus.NOT_FOR_US_AUTHOR;
                        }

                        // The document is added first, then the master trace id is obtained and
                        // handed to per-user processing, so its traces can refer to this manual
                        // add.
                        UserDocumentsRepository.AddUserDocument(userDocument);
                        int masterTraceId = eVemTraceRepository.SaveTraceMessage(EVemTraceAction.MANUAL_EBOL_ADD, "Ročno dodajanje eBol dokumenta", 0, null, null, sessionData);

                        // Processing runs only when a user was resolved; otherwise the document is
                        // just stored.
                        if (selectedUser != null)
                        {
                            eBolServices.ProcessUserEBolDocuments(selectedUser.Id, new List<UserDocument>() { userDocument }, masterTraceId, sessionData);
                        }
                        // Commit happens only after both the insert and the per-user processing
                        // succeed, so a failure in processing also discards the stored document.
                        tran.Commit();
                    }
                    catch (Exception x)
                    {
                        // The original exception is logged, then a rollback is attempted. A
                        // failing rollback is logged separately and swallowed, so the client
                        // always gets ExceptionOccured rather than an unhandled error.
                        var ex = x;
                        log.LogMessage(Message.EBOL_IMPORTUSER_FAILED, "Exception when processing user ebol documents. Trying rollback.", ex);
                        try
                        {
                            tran.Rollback();
                        }
                        catch (Exception ex1)
                        {
                            log.LogMessage(Message.EBOL_IMPORTUSER_FAILED, "Processing user ebol documents rollback exception", ex1);
                        }

                        result.Status = (int)eServiceResponseStatus.ExceptionOccured;
                        result.Message = "Prišlo je do napake na strežniku. Prosim počakajte nekaj sekund in poskusite znova.";
                        return result;
                    }
                }

                // After a successful commit, a document without its own user reports
                // EBolUserNotFound. The response carries the resolved userId and the document's Id
                // as it stands after AddUserDocument.
                if (userDocument.UserId == 0)
                {
                    result.Status = (int)eServiceResponseStatus.EBolUserNotFound;
                    result.UserId = userId;
                    result.UserDocumentId = userDocument.Id;
                }
            }
            
            // Reaching here means the import succeeded; Status keeps its default unless the
            // no-user case above set it.
            return result;
        }

        /// <summary>
        /// Lists eBol documents between DateFrom and DateTo, newest issue date first, as document
        /// items. Unlike TriggerImport, the dates are passed through without validation.
        /// </summary>
        [HttpPost]
        [Route("Addon/EBol/GetEBolDocuments")]
        public eVemServiceResponse GetEBolDocuments(eVemServiceRequest request)
        {
            var result = new eVemServiceResponse();

            if (!IsAdminSession())
            {
                result.Status = (int)eServiceResponseStatus.NotAdmin;
                result.Message = "Admin session required";
                return result;
            }
            var neededRights = new List<AdminRight>();
            neededRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Addon, AdminRight.ActionsEnum.Read, AdminRight.MenuActions.AddonEBolTraces.ToString()));
            neededRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Addon, AdminRight.ActionsEnum.Read, AdminRight.MenuActions.AddonEBolDocuments.ToString()));

            if (!checkAdminAnyRights(neededRights))
            {
                result.Status = (int)eServiceResponseStatus.NotAdmin;
                result.Message = "User does not have required right " + AdminRight.ActionsEnum.Read + " on object " + AdminRight.MenuActions.AddonEBolDocuments;
                return result;
            }

            if (!CodeksConfigManager.haveLicense(7, 13))
            {
                result.Status = (int)eServiceResponseStatus.NoLicense;
                result.Message = "eBol licence was not found";
                return result;
            }

            // Sorting happens in memory after the repository call, and the sorted list is what
            // TransformToListDocumentItem receives, so item order follows DocumentDateIssued
            // descending.
            var documents = UserDocumentsRepository.GetEBolDocuments(request.DateFrom, request.DateTo, 0).OrderByDescending(d => d.DocumentDateIssued).ToList();
            result.UserDocumentItems = UserDocumentsRepository.TransformToListDocumentItem(documents);
            return result;
        }
        /// <summary>
        /// Returns the error eBol documents for review, leaving out two special document types.
        /// </summary>
        [HttpPost]
        [Route("Addon/EBol/GetEBolErrorDocuments")]
        public eVemServiceResponse GeteBolErrorDocuments()
        {
            var result = new eVemServiceResponse();

            if (!IsAdminSession())
            {
                result.Status = (int)eServiceResponseStatus.NotAdmin;
                result.Message = "Admin session required";
                return result;
            }
            var neededRights = new List<AdminRight>();
            neededRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Addon, AdminRight.ActionsEnum.Read, AdminRight.MenuActions.AddonEBolTraces.ToString()));
            neededRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Addon, AdminRight.ActionsEnum.Read, AdminRight.MenuActions.AddonEBolDocuments.ToString()));

            if (!checkAdminAnyRights(neededRights))
            {
                result.Status = (int)eServiceResponseStatus.NotAdmin;
                result.Message = "User does not have required right " + AdminRight.ActionsEnum.Read + " on object " + AdminRight.MenuActions.AddonEBolDocuments;
                return result;
            }

            if (!CodeksConfigManager.haveLicense(7, 13))
            {
                result.Status = (int)eServiceResponseStatus.NoLicense;
                result.Message = "eBol licence was not found";
                return result;
            }

            // The two excluded types are removed in memory after GetAllErrorEBolDocuments returns,
            // so adding another excluded type only needs a change to this filter.
            var documents = UserDocumentsRepository
                        .GetAllErrorEBolDocuments()
                        .Where(ed => ed.DocumentType != UserDocumentTitle.IZREDNI_EBOL_ODSOTNOST_POPOLDANSKI_POLICE && ed.DocumentType != UserDocumentTitle.IZREDNI_EBOL_BOLNIŠKA_ZABORAVJENI)
                        .ToList();

            var userDocumentItems = UserDocumentsRepository.TransformToListDocumentItem(documents);
            result.UserDocumentItems = userDocumentItems;
            return result;
        }

        /// <summary>
        /// Renders one document as HTML under three access rules. Admins need Read on the documents
        /// object and a license. A user opening their own document needs ViewOwnTimeAndAttendance.
        /// Anyone else needs Write on the department of the document's user. The license is checked
        /// only on the admin path.
        /// </summary>
        [HttpPost]
        [Route("Addon/EBol/GetEBolHTML")]
        public eVemServiceResponse GetEBolHTML(eVemServiceRequest request)
        {
            // The upgradable read lock covers the lookup, the access checks and the trace save, so
            // the document cannot be changed by UpdateErrorDocumentStatus, which takes the write
            // lock, while it is shown.
            using (LockManager.Locker.UpgradableReadLock())
            {
                var result = new eVemServiceResponse();
                // The document is loaded before the access checks because the non-admin rules
                // depend on whose document it is.
                var userDocument = UserDocumentsRepository.Get(request.UserDocumentId);

                if (IsAdminSession())
                {
                    var neededRightsAdmin = new List<AdminRight>();
                    neededRightsAdmin.Add(new AdminRight(AdminRight.ObjectTypeEnum.Addon, AdminRight.ActionsEnum.Read, AdminRight.MenuActions.AddonEBolDocuments.ToString()));

                    if (!checkAdminAllRights(neededRightsAdmin))
                    {
                        result.Status = (int)eServiceResponseStatus.NotAdmin;
                        result.Message = "User does not have required right " + AdminRight.ActionsEnum.Read + " on object " + AdminRight.MenuActions.AddonEBolDocuments;
                        return result;
                    }

                    if (!CodeksConfigManager.haveLicense(7, 13))
                    {
                        result.Status = (int)eServiceResponseStatus.NoLicense;
                        result.Message = "eBol licence was not found";
                        return result;
                    }
                }
                else if (userDocument?.UserId == sessionData.User.Id)
                {
                    if (!sessionData.User.ViewOwnTimeAndAttendance)
                    {
                        result.Status = (int)eServiceResponseStatus.NotAdmin;
                        result.Message = "User is not allowed to view own time and attendance";
                        return result;
                    }
                }
                else
                {
                    // departmentId stays 0 when the document does not exist, so the right is
                    // checked against department "0", and a caller who holds it then gets
                    // NotFound.
                    int departmentId = 0;
                    if (userDocument != null)
                        departmentId = UsersRepository.GetUser(userDocument.UserId).DepartmentId;

                    var user = userDocument != null ? UsersRepository.GetUser(userDocument.UserId) : null;
                    if (!userACL.HasRight(AdminRight.ObjectTypeEnum.Department, AdminRight.ActionsEnum.Write, departmentId.ToString()))
                    {
                        result.Status = (int)eServiceResponseStatus.NotAdmin;
                        result.Message = $"User does not have required right {AdminRight.ActionsEnum.Write} on {AdminRight.ObjectTypeEnum.Department} for object {user?.DepartmentId}";
                        return result;
                    }
                }

                // The item list is built from a one-element list, so index 0 is always the
                // requested document; HTML and the owner id as text are added to that item only.
                if (userDocument != null)
                {
                    result.UserDocumentItems = UserDocumentsRepository.TransformToListDocumentItem(new List<UserDocument>() { userDocument });
                    result.UserDocumentItems[0].UserDocumentHTML = UserDocumentsRepository.ConvertContentToHTML(userDocument);
                    result.UserDocumentItems[0].ForUser = userDocument.UserId.ToString();
                    // Each successful view writes an EBOL_OPEN_DOCUMENT trace tied to the document
                    // id; denied or not-found requests are not traced.
                    eVemTraceRepository.SaveTraceMessage(EVemTraceAction.EBOL_OPEN_DOCUMENT, "Dokument št: " + userDocument.DocumentId + " je bil odprt za pregledovanje", request.UserDocumentId, null, null, sessionData);
                }
                else
                {
                    result.Status = (int)eServiceResponseStatus.NotFound;
                    result.Message = $"UserDocument with Id: {request.UserDocumentId} was not found";
                }
                return result;
            }
        }

        /// <summary>
        /// Changes an eBol document's user, processing status and optionally the user's social
        /// security number, then recomputes time and attendance where needed. All of it runs under
        /// the global write lock, both users' locks and one transaction.
        /// </summary>
        [HttpPost]
        [Route("Addon/EBol/UpdateErrorDocument")]
        public eVemServiceResponse UpdateErrorDocumentStatus(eVemServiceRequest request)
        {
            var response = new eVemServiceResponse();
            if (!IsAdminSession())
            {
                response.Status = (int)eServiceResponseStatus.NotAdmin;
                response.Message = "Admin session required";
                return response;
            }

            var neededRights = new List<AdminRight>();
            neededRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Addon, AdminRight.ActionsEnum.Write, AdminRight.MenuActions.AddonEBolDocuments.ToString()));

            if (!checkAdminAllRights(neededRights))
            {
                response.Status = (int)eServiceResponseStatus.NotAdmin;
                response.Message = "User does not have required right " + AdminRight.ActionsEnum.Read + " on object " + AdminRight.MenuActions.AddonEBolTraces;
                return response;
            }

            if (!CodeksConfigManager.haveLicense(7, 13))
            {
                response.Status = (int)eServiceResponseStatus.NoLicense;
                response.Message = "eBol licence was not found";
                return response;
            }

            // A zero id is rejected before the global write lock is taken.
            if (request.UserDocumentId == 0)
            {
                response.Status = (int)eServiceResponseStatus.NotFound;
                response.Message = "UserDocumentId cannot be 0";
                return response;
            }
            // From here on the global write lock is held, which excludes the read-locked document
            // and trace actions for the whole update.
            using (LockManager.Locker.WriteLock())
            {
                var userDocument = UserDocumentsRepository.Get(request.UserDocumentId);
                if (userDocument == null)
                {
                    response.Status = (int)eServiceResponseStatus.NotFound;
                    response.Message = $"UserDocument with id: {request.UserDocumentId} was not found";
                    return response;
                }
                // Cancelled (Storn) documents cannot be changed and return the ChiefForManager
                // status code.
                if (userDocument.Status == UserDocumentStatus.Storn)
                {
                    response.Status = (int)eServiceResponseStatus.ChiefForManager;
                    response.Message = "Spreminjanje storniranega dokumenta ni dovoljeno.";
                    return response;
                }

                // Asking to assign a document to the user it already has is an error. An
                // unassigned document with ForUserId 0 passes this check.
                if (userDocument.UserId != 0 && userDocument.UserId == request.ForUserId)
                {
                    response.Status = (int)eServiceResponseStatus.Error;
                    response.Message = $"Izbrani uporabnik je že nastavljen.";
                    return response;
                }

                // Either user may be null: the document may be unassigned, ForUserId may be 0, or
                // an id may match no user.
                var oldUser = UsersRepository.GetUser(userDocument.UserId);
                var newUser = UsersRepository.GetUser(request.ForUserId);

                // Lock locks by ascending id to avoid deadlock
                User lockerObject1;
                User lockerObject2;

                // Lifted comparison on nullable ids is false when either side is null. So old 5
                // with new 12 locks 5 then 12, old 12 with new 5 takes the else branch and still
                // locks 5 then 12, and a null user lands in second place and its lock is skipped.
                if (oldUser?.Id < newUser?.Id)
                {
                    lockerObject1 = oldUser;
                    lockerObject2 = newUser;
                }
                else
                {
                    lockerObject1 = newUser;
                    lockerObject2 = oldUser;
                }

                // The status is captured from the first read, before the locked re-read, and is
                // compared with the final status to decide on a recompute.
                var oldStatus = userDocument.ProcessingStatus;

                using (lockerObject1?.Locker.ObjectWriteLock())
                using (lockerObject2?.Locker.ObjectWriteLock())
                using (var tran = DBManager.dbHelper.BeginTransaction())
                {
                    try
                    {
                        // The document is read again inside the locks and transaction because
                        // another request may have changed it while the user locks were being
                        // acquired.
                        userDocument = UserDocumentsRepository.Get(request.UserDocumentId);
                        if (userDocument != null)
                        {
                            // If the document now has a user other than the one locked as oldUser,
                            // the operation stops rather than act on an unlocked user.
                            if (userDocument.UserId > 0 && userDocument.UserId != oldUser?.Id)
                            {
                                response.Status = (int)eServiceResponseStatus.Error;
                                response.Message = $"Med izvajanjem operacije se je na dokumentu spremenil uporabnik, zato je bila preventivno prekinjena. Prosim počakajte nekaj sekund in poskusite znova.";
                                return response;
                            }

                            // The trace is saved before any change so its id can be passed as
                            // TraceMasterId to the recomputes below.
                            var traceId = eVemTraceRepository.SaveTraceMessage(EVemTraceAction.EBOL_UPDATE, $"Posodobljen dokument: {userDocument.DocumentId}", request.UserDocumentId, null, null, sessionData);
                            // An unassigned document simply takes ForUserId, even 0 or an id with
                            // no matching user.
                            if (userDocument.UserId == 0)
                            {
                                userDocument.UserId = request.ForUserId;
                            }
                            else if (request.ForUserId > 0 && userDocument.UserId != request.ForUserId)
                            {
                                if (newUser != null)
                                {
                                    userDocument.UserId = newUser.Id;
                                    // The move is stored immediately so the old user's recompute
                                    // below already sees the document gone from that user.
                                    UserDocumentsRepository.UpdateUserDocument(userDocument);
                                    if (oldUser != null)
                                    {
                                        // The old user's time and attendance is recomputed over
                                        // the document's validity range only on request. Manual
                                        // entries are skipped, not overwritten or deleted, and
                                        // month locking follows the session.
                                        if (request.RecalculateOldUserTA)
                                        {
                                            var recomputeInfo = new RecomputeInputInfo
                                            {
                                                CallerSessionData = sessionData,
                                                UserId = oldUser.Id,
                                                TraceMasterId = traceId,
                                                SkipManual = true,
                                                OverwriteManual = false,
                                                DeleteManual = false,
                                                CheckMonthLocking = sessionData.CheckMonthLocking,
                                                StartDay = userDocument.DocumentValidFrom,
                                                EndDay = userDocument.DocumentValidTo,
                                                WorktimesNavigator = new TAWorktimesNavigator(oldUser.Id, userDocument.DocumentValidFrom, userDocument.DocumentValidTo, true, true)
                                            };
                                            TAUtils.Recompute(recomputeInfo);
                                        }
                                    }
                                }
                            }

                            // The social security number is copied from the document to the
                            // requested user only if that user has none. A detail record is
                            // created when the user has none at all.
                            if (request.WriteSocialSecurityToUser)
                            {
                                var user = UsersRepository.GetUser(request.ForUserId);
                                if (user != null)
                                {
                                    var userDetail = UserDetailsRepository.GetForUser(user.Id);
                                    if (userDetail == null)
                                    {
                                        userDetail = new UserDetail
                                        {
                                            UserId = user.Id
                                        };
                                    }
                                    if (String.IsNullOrEmpty(userDetail.SocialSecurityNumber))
                                    {
                                        string socialSecurityNumber = UserDocumentsRepository.GetSocialSecurityFromDocument(userDocument);
                                        int existingUserId = UserDetailsRepository.GetUserIdFromSocialSecurityNumber(socialSecurityNumber);
                                        // If another user already holds the number, a status is
                                        // set but processing continues and the transaction still
                                        // commits. The status and message can later be replaced by
                                        // a recompute error.
                                        if (existingUserId > 0 && user.Id != existingUserId)
                                        {
                                            var existingUser = UsersRepository.GetUser(existingUserId);
                                            response.Status = (int)eServiceResponseStatus.SocialSecNumberAlreadyAssignedToUsed;
                                            response.Message = $"ZZZS številka izbranega dokumenta je že dodeljena uporabniku {existingUser.LastAndFirstName}.";
                                        }
                                        else
                                        {
                                            userDetail.SocialSecurityNumber = socialSecurityNumber;
                                            UserDetailsRepository.Save(userDetail);
                                        }
                                    }
                                    else
                                    {
                                        response.Status = (int)eServiceResponseStatus.SocialSecNumberAlreadyAssignedToSelf;
                                        response.Message = "Uporabnik ima že dodeljeno ZZZS številko.";
                                    }
                                }
                            }
                            // UNKNOWN and NOT_CORRECT mark the document Processed with that
                            // status, FOR_US_RECHECK sends it back to NeedsProcessing, and any
                            // other requested value leaves both fields unchanged.
                            if (request.UserDocumentProcessingStatus == UserDocumentProcessingStatus.UNKNOWN || request.UserDocumentProcessingStatus == UserDocumentProcessingStatus.NOT_CORRECT)
                            {
                                userDocument.Status = UserDocumentStatus.Processed;
                                userDocument.ProcessingStatus = request.UserDocumentProcessingStatus;
                            }
                            else if (request.UserDocumentProcessingStatus == UserDocumentProcessingStatus.FOR_US_RECHECK)
                            {
                                userDocument.Status = UserDocumentStatus.NeedsProcessing;
                                userDocument.ProcessingStatus = UserDocumentProcessingStatus.FOR_US_RECHECK;
                            }

                            // This save also stores a user assigned to a previously unassigned
                            // document, which is not saved earlier.
                            UserDocumentsRepository.UpdateUserDocument(userDocument);


                            // recompute
                            if (oldStatus != userDocument.ProcessingStatus &&
                                (userDocument.ProcessingStatus != UserDocumentProcessingStatus.UNKNOWN
                                || (oldStatus != UserDocumentProcessingStatus.NOT_FOR_US_AUTHOR && oldStatus != UserDocumentProcessingStatus.NOT_FOR_US)))
                            {

                                // The recompute targets whichever user the document has now, which
                                // after a move is the new user.
                                var recomputeInfo = new RecomputeInputInfo
                                {
                                    CallerSessionData = sessionData,
                                    UserId = userDocument.UserId,
                                    TraceMasterId = traceId,
                                    SkipManual = true,
                                    OverwriteManual = false,
                                    DeleteManual = false,
                                    CheckMonthLocking = sessionData.CheckMonthLocking,
                                    StartDay = userDocument.DocumentValidFrom,
                                    EndDay = userDocument.DocumentValidTo,
                                    WorktimesNavigator = new TAWorktimesNavigator(userDocument.UserId, userDocument.DocumentValidFrom, userDocument.DocumentValidTo, true, true)
                                };
                                TAUtils.Recompute(recomputeInfo);
                                // Each recompute detail contributes its messages, one per line
                                // after the fixed text, and the status becomes ExceptionOccured;
                                // the transaction is still committed below.
                                if (recomputeInfo.Details.Count > 0)
                                {
                                    response.Status = (int)eServiceResponseStatus.ExceptionOccured;
                                    response.Message = "Napaka pri preračunu eBol dokumenta";
                                    recomputeInfo.Details.ForEach(di => di.Messages.ForEach(m => response.Message += Environment.NewLine + m));
                                }
                            }
                        }
                        else
                        {
                            // The document disappeared between the two reads; NotFound is reported
                            // and the empty transaction is committed.
                            response.Status = (int)eServiceResponseStatus.NotFound;
                            response.Message = $"UserDocument with id: {request.UserDocumentId} was not found";
                        }
                        // All changes above, including trace, user detail and document updates,
                        // become durable together here.
                        tran.Commit();
                    }
                    catch (Exception x)
                    {
                        // Any exception rolls back the whole update. A failing rollback is logged
                        // and swallowed, and the client gets ExceptionOccured.
                        var ex = x;
                        log.LogMessage(Message.EBOL_UPDATE_FAILED, "Exception processing UserDocument changes. Trying rollback.", ex);
                        try
                        {
                            tran.Rollback();
                        }
                        catch (Exception ex1)
                        {
                            log.LogMessage(Message.EBOL_UPDATE_FAILED, "Processing UserDocument changes rollback exception", ex1);
                        }
                        response.Status = (int)eServiceResponseStatus.ExceptionOccured;
                        response.Message = "Prišlo je do napake na strežniku. Prosim počakajte nekaj sekund in poskusite znova.";
                        return response;
                    }
                }
                // Status here is the default, a social security number notice, a recompute error
                // or NotFound.
                return response;
            }
        }

        /// <summary>
        /// Returns the EBOL_UPDATE traces of one document, newest first, with caller names resolved
        /// as in GetEBolLastSynchronisation. It requires the Write right on the documents object.
        /// </summary>
        [HttpPost]
        [Route("Addon/EBol/GetDocumentTrace")]
        public eVemServiceResponse GetDocumentTrace(eVemServiceRequest request)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                var response = new eVemServiceResponse();
                if (!IsAdminSession())
                {
                    response.Status = (int)eServiceResponseStatus.NotAdmin;
                    response.Message = "Admin session required";
                    return response;
                }


                var neededRights = new List<AdminRight>();
                neededRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Addon, AdminRight.ActionsEnum.Write, AdminRight.MenuActions.AddonEBolDocuments.ToString()));
                if (!checkAdminAllRights(neededRights))
                {
                    response.Status = (int)eServiceResponseStatus.NotAdmin;
                    response.Message = "User does not have required right " + AdminRight.ActionsEnum.Read + " on object " + AdminRight.MenuActions.AddonEBolDocuments;
                    return response;
                }


                if (!CodeksConfigManager.haveLicense(7, 13))
                {
                    response.Status = (int)eServiceResponseStatus.NoLicense;
                    response.Message = "eBol licence was not found";
                    return response;
                }

                // The document must exist before its traces are read; a missing document gives
                // NotFound and no Traces.
                var userDocument = UserDocumentsRepository.Get(request.UserDocumentId);
                if (userDocument != null)
                {
                    response.Traces = eVemTraceRepository.GetForDocument(request.UserDocumentId, EVemTraceAction.EBOL_UPDATE).OrderByDescending(t => t.Time).ToList();

                    foreach (var trace in response.Traces)
                    {
                        if (trace.CallerType == ServiceCallerTypes.Admin)
                            trace.Caller = AdminsRepository.Get(trace.AdminId)?.LastAndFirstname ?? String.Empty;
                        else if (trace.CallerType == ServiceCallerTypes.Web)
                            trace.Caller = UsersRepository.GetUser(trace.UserId)?.LastAndFirstName ?? String.Empty;
                        else
                            trace.Caller = "SYSTEM";
                    }
                }
                else
                {
                    response.Status = (int)eServiceResponseStatus.NotFound;
                    response.Message = $"UserDocument with Id: {request.UserDocumentId} was not found";
                }
                return response;
            }
        }

        /// <summary>
        /// Serves one page of traces to a DataTables-style grid, using the request's start offset,
        /// page length, columns and filter parameters.
        /// </summary>
        [HttpPost]
        [Route("Addon/EBol/GetEBolTracePaged")]
        public eVemServiceResponse GetEBolTracePaged(DataTablesRequest request)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                var response = new eVemServiceResponse();
                if (!IsAdminSession())
                {
                    response.Status = (int)eServiceResponseStatus.NotAdmin;
                    response.Message = "Admin session required";
                    return response;
                }

                var neededRights = new List<AdminRight>();
                neededRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Addon, AdminRight.ActionsEnum.Read, AdminRight.MenuActions.AddonEBolDocuments.ToString()));
                if (!checkAdminAllRights(neededRights))
                {
                    response.Status = (int)eServiceResponseStatus.NotAdmin;
                    response.Message = $"User does not have required right {AdminRight.ActionsEnum.Read} on object {AdminRight.MenuActions.AddonEBolDocuments}";
                    return response;
                }

                if (!CodeksConfigManager.haveLicense(7, 13))
                {
                    response.Status = (int)eServiceResponseStatus.NoLicense;
                    response.Message = "eBol licence was not found";
                    return response;
                }

                // The request's parameters string is split into a dictionary by
                // JUtils.SplitStringParameter, and that dictionary is what the repository uses for
                // filtering.
                var filterDict = JUtils.SplitStringParameter(request.parameters);

                // GetPaged returns the page plus two counts through out parameters: all records
                // and records left after filtering.
                response.Traces = eVemTraceRepository.GetPaged(request.iDisplayStart, request.iDisplayLength, request.iColumns, filterDict, out int recordsTotal, out int recordsFiltered);
                // sEcho is sent back unchanged so the grid can match this response to its request.
                response.sEcho = request.sEcho;
                response.iTotalRecords = recordsTotal;
                response.iTotalDisplayRecords = recordsFiltered;
                return response;
            }
        }

        /// <summary>
        /// Returns the detail traces for one trace id. The id is bound from the request body as a
        /// bare integer rather than inside a request object.
        /// </summary>
        [HttpPost]
        [Route("Addon/EBol/GetEBolTraceDetails")]
        public eVemServiceResponse GetEBolTraceDetails([FromBody]int traceId)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                var response = new eVemServiceResponse();
                if (!IsAdminSession())
                {
                    response.Status = (int)eServiceResponseStatus.NotAdmin;
                    response.Message = "Admin session required";
                    return response;
                }

                var neededRights = new List<AdminRight>();
                neededRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Addon, AdminRight.ActionsEnum.Read, AdminRight.MenuActions.AddonEBolDocuments.ToString()));
                if (!checkAdminAllRights(neededRights))
                {
                    response.Status = (int)eServiceResponseStatus.NotAdmin;
                    response.Message = $"User does not have required right {AdminRight.ActionsEnum.Read} on object {AdminRight.MenuActions.AddonEBolDocuments}";
                    return response;
                }

                if (!CodeksConfigManager.haveLicense(7, 13))
                {
                    response.Status = (int)eServiceResponseStatus.NoLicense;
                    response.Message = "eBol licence was not found";
                    return response;
                }

                // The repository result is returned as is, with no caller names filled in, unlike
                // the other trace lists.
                response.Traces = eVemTraceRepository.GetDetails(traceId);
                return response;
            }
        }
    }
}
