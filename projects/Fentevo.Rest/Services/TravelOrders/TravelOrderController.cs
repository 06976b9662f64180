/*
 * Exposes travel-order operations as POST endpoints that return JSON: listing, creating, updating,
 * changing state and deleting orders, mailing a superior for approval, serving expense
 * attachments, listing employees and fetching an exchange rate. Every endpoint except
 * GetExchangeRate checks rights through the private CheckRights wrapper and returns early with the
 * wrapped response when the check fails. Reads run under an upgradable read lock. Writes run under
 * a write lock that encloses a database connection and a transaction, and Commit is the last step.
 * Updates reconcile submitted destinations and expenses against stored rows by Id. Incoming times
 * are converted to server local time before saving.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.TA;
using Fentevo.Application.Services;
using Fentevo.DAL;
using Fentevo.DomainMapper;
using Fentevo.DomainMaps;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Translations;
using Fentevo.Rest.Controllers;
using Fentevo.Rest.Extensions;
using Fentevo.Rest.Shared.Responses;
using Fentevo.Rest.Shared.TravelOrders;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using static Fentevo.Domain.AdminRight;

namespace Fentevo.Rest.Services.TravelOrders
{
    /// <summary>
    /// Each public action is routed as json/ followed by its method name, e.g.
    /// json/GetTravelOrders; with ApiController, complex parameters such as TravelOrderRequest are
    /// bound from the request body.
    /// </summary>
    [ApiController]
    [Route("json/[action]")]
    public class TravelOrderController : FentevoWebApiControllerBase
    {
        /// <summary>
        /// Created once in the static constructor and shared by all requests; its three-second
        /// timeout makes a slow exchange-rate call throw, and GetExchangeRate's catch block handles
        /// that.
        /// </summary>
        private static readonly HttpClient _httpClientBsi;

        static TravelOrderController()
        {
            _httpClientBsi = new HttpClient { Timeout = TimeSpan.FromSeconds(3) };
        }

        /// <summary>
        /// The base controller receives this type and the accessor; there is no per-instance setup
        /// here.
        /// </summary>
        public TravelOrderController(IHttpContextAccessor httpContextAccessor) : base(typeof(TravelOrderController), httpContextAccessor)
        {
            
        }

        [HttpPost]
        public JsonResult GetTravelOrders()
        {
            var response = new TravelOrdersResponse();

            if (!CheckRights(response, ActionsEnum.View))
            {
                return response.JsonResultWrapped(true);
            }

            using (LockManager.Locker.UpgradableReadLock())
            {
                response.TravelOrders = TravelOrdersRepository.GetTravelOrders(GetUsersLanguage());

                SaveTraceMessage(ServiceIds.TravelOrdersGetTravelOrders, TraceAction.View, typeof(Domain.TravelOrder));
            }

            return response.JsonResultWrapped();
        }

        [HttpPost]
        public JsonResult AddTravelOrder(TravelOrderRequest request)
        {
            var response = new TravelOrdersResponse();

            if (!CheckRights(response, ActionsEnum.Edit))
            {
                return response.JsonResultWrapped(true);
            }

            using (LockManager.Locker.WriteLock())
            {
                // The connection is opened before the transaction and both are disposed in reverse
                // order; because Commit is the final statement, an exception in any step leaves
                // the transaction uncommitted when it is disposed.
                using (DBManager.dbHelper.GetConnection())
                {
                    using (var transaction = DBManager.dbHelper.BeginTransaction())
                    {
                        if (request.GrantedAdvanceReceivedDate is not null)
                        {
                            // ToLocalTime converts whatever the Kind, treating an Unspecified
                            // value as UTC, e.g. 10:00 UTC becomes 12:00 on a UTC+2 server;
                            // LocalizeTimes, by contrast, only converts values whose Kind is Utc.
                            request.GrantedAdvanceReceivedDate = request.GrantedAdvanceReceivedDate.Value.ToLocalTime();
                        }

                        // The returned order supplies the Id used by the trace and by
                        // SaveDestinations, so it must be saved before any destination is written.
                        var travelOrder = TravelOrdersRepository.SaveTravelOrder(request);
                        SaveTraceMessage(ServiceIds.TravelOrdersAddTravelOrder, TraceAction.Insert, typeof(Domain.TravelOrder), travelOrder.Id);
                        SaveDestinations(request, travelOrder);

                        response.TravelOrders.Add(travelOrder);

                        transaction.Commit();
                    }
                }
            }

            return response.JsonResultWrapped();
        }

        /// <summary>
        /// Links each submitted destination to the new order, inserts it, then rewrites its
        /// allowances using destination.Id as read after Insert, so the allowances get whatever Id
        /// the insert left on the object.
        /// </summary>
        private void SaveDestinations(TravelOrderRequest request, Domain.TravelOrder travelOrder)
        {
            foreach (var destination in request.TravelOrderDestinations)
            {
                destination.TravelOrderId = travelOrder.Id;

                LocalizeTimes(destination);
                TravelOrderDestinationMap.Insert(destination);

                SaveTravelOrderDailyAllowances(destination, destination.Id);
            }
        }

        /// <summary>
        /// Replaces rather than merges: an empty TravelOrderDailyAllowances list leaves the
        /// destination with no allowances, and every inserted row takes the destinationId argument,
        /// not any id already on the allowance.
        /// </summary>
        private void SaveTravelOrderDailyAllowances(Domain.TravelOrderDestination destination, int destinationId)
        {
            // First delete existing allowances for this destination, and then save new once. It will save extra database operations, if we change it.
            TravelOrderDailyAllowanceMap.DeleteAllWhere($"WHERE TravelOrderDestinationId = {destinationId}");

            foreach (var travelOrderDailyAllowance in destination.TravelOrderDailyAllowances)
            {
                travelOrderDailyAllowance.TravelOrderDestinationId = destinationId;

                // Only a Utc-kind Date is shifted; Local and Unspecified dates are stored as they
                // arrive.
                LocalizeTimes(travelOrderDailyAllowance);
                TravelOrderDailyAllowanceMap.Insert(travelOrderDailyAllowance);
            }
        }

        /// <summary>
        /// Copies the order's final mileage onto the vehicle. It returns without change when there
        /// is no vehicle id, the transport type is Transport, no final mileage was given, or the
        /// vehicle cannot be loaded.
        /// </summary>
        private void SaveVehicleLastMileage(TravelOrderRequest request, int? vehicleId)
        {
            if (vehicleId is null || request.TransportTypeId == Domain.TransportTypesEnum.Transport || request.FinalMileage is null)
            {
                return;
            }

            var vehicle = VehicleRepository.Get(vehicleId.Value);
            if (vehicle is null)
            {
                return;
            }
            vehicle.LastMileage = request.FinalMileage.Value;
            VehicleRepository.UpdateSave(vehicle);
        }

        [HttpPost]
        public JsonResult UpdateTravelOrder(TravelOrderRequest request)
        {
            var response = new TravelOrdersResponse();

            // Unlike GetTravelOrders, the order's own Id is passed, so rights are checked for this
            // object and not the module.
            if (!CheckRights(response, ActionsEnum.Edit, request.Id))
            {
                return response.JsonResultWrapped(true);
            }

            using (LockManager.Locker.WriteLock())
            {
                using (DBManager.dbHelper.GetConnection())
                {
                    using (var transaction = DBManager.dbHelper.BeginTransaction())
                    {
                        if (request.GrantedAdvanceReceivedDate is not null)
                        {
                            request.GrantedAdvanceReceivedDate = request.GrantedAdvanceReceivedDate.Value.ToLocalTime();
                        }

                        var travelOrder = TravelOrdersRepository.SaveTravelOrder(request);

                        ProcessDestinationChanges(request.TravelOrderDestinations, travelOrder.Id);
                        ProcessExpenseChanges(request.TravelOrderExpenses, travelOrder.Id, request.TravelOrderNumber);
                        SaveVehicleLastMileage(request, travelOrder.VehicleId);

                        // Runs after ProcessDestinationChanges so each destination's Id is as left
                        // by the Update or Insert calls there; every submitted destination gets
                        // its allowances replaced, including unchanged ones.
                        foreach (var destination in request.TravelOrderDestinations)
                        {
                            SaveTravelOrderDailyAllowances(destination, destination.Id);
                        }

                        SaveTraceMessage(ServiceIds.TravelOrdersUpdateTravelOrder, TraceAction.Insert, typeof(Domain.TravelOrder), travelOrder.Id);
                        transaction.Commit();
                    }
                }
            }

            return response.JsonResultWrapped();
        }

        [HttpPost]
        public JsonResult UpdateTravelOrderState(TravelOrderRequest request)
        {
            var response = new TravelOrdersResponse();

            if (!CheckRights(response, ActionsEnum.Edit, request.Id))
            {
                return response.JsonResultWrapped(true);
            }

            using (LockManager.Locker.WriteLock())
            {
                using (DBManager.dbHelper.GetConnection())
                {
                    using (var transaction = DBManager.dbHelper.BeginTransaction())
                    {
                        int? newTravelOrderNumber = null;
                        if (request.TravelOrderState == Domain.TravelOrderStates.Signed && request.TravelOrderNumber is null)
                        {
                            newTravelOrderNumber = TravelOrdersRepository.GetNextTravelOrderNumber();
                            // When the repository yields no number, the request keeps its null
                            // TravelOrderNumber and the order is saved without one.
                            if (newTravelOrderNumber.HasValue)
                            {
                                request.TravelOrderNumber = newTravelOrderNumber;
                            }
                        }

                        var travelOrder = TravelOrdersRepository.SaveTravelOrder(request);
                        SaveTraceMessage(ServiceIds.TravelOrdersStateUpdateTravelOrder, TraceAction.Insert, typeof(Domain.TravelOrder), travelOrder.Id);
                        transaction.Commit();
                    }
                }
            }

            return response.JsonResultWrapped();
        }

        [HttpPost]
        public JsonResult DeleteTravelOrder(TravelOrderRequest request)
        {
            var response = new TravelOrdersResponse();

            using (LockManager.Locker.WriteLock())
            {
                using (DBManager.dbHelper.GetConnection())
                {
                    using (var transaction = DBManager.dbHelper.BeginTransaction())
                    {
                        if (!CheckRights(response, ActionsEnum.Delete, request.Id))
                        {
                            return response.JsonResultWrapped(true);
                        }

                        TravelOrdersRepository.DeleteTravelOrder(request.Id);

                        SaveTraceMessage(ServiceIds.TravelOrdersDeleteTravelOrder, TraceAction.Delete, typeof(Domain.TravelOrder), request.Id);
                        transaction.Commit();
                    }
                }
            }

            return response.JsonResultWrapped();
        }

        [HttpPost]
        public JsonResult SendMailForConfirmation(TravelOrderRequest request)
        {
            var response = new TravelOrdersResponse();

            using (LockManager.Locker.UpgradableReadLock())
            {
                if (!CheckRights(response, ActionsEnum.View, request.Id))
                {
                    return response.JsonResultWrapped(true);
                }

                var user = UsersRepository.GetUser(request.UserId);

                // A missing user and a missing superior both return code -10 with the same message
                // key, so the caller sees one outcome; only the trace text tells them apart.
                if (user is null)
                {
                    SaveTraceMessage(ServiceIds.TravelOrdersGetTravelOrderEmployees, TraceAction.View, typeof(Employee), request.UserId, "No user found");
                    response.SetMessage(-10, "pn_we_could_not_find_superior_please_inform_him_her_about_travel_order_yourself");
                    return response.JsonResultWrapped();
                }

                // The superior is the head of the user's department, found through the cached
                // object collections and not the database.
                var superior = GetSuperior(user);
                if (superior is null)
                {
                    SaveTraceMessage(ServiceIds.TravelOrdersSendMailForConfirmationSuperiorNotFoundForUser, TraceAction.View, typeof(Employee), request.UserId, "No superior of user found");
                    response.SetMessage(-10, "pn_we_could_not_find_superior_please_inform_him_her_about_travel_order_yourself");
                    return response.JsonResultWrapped();
                }

                // The superior's email is the only recipient.
                var recipients = new List<string>
                {
                    superior.Email
                };

                string title = string.Empty;
                string message = string.Empty;

                if (request.TravelOrderState == Domain.TravelOrderStates.Created)
                {
                    // The translated prefix ends in a colon and space, and the employee's
                    // last-and-first name is appended, giving text such as the prefix followed by
                    // the name.
                    title = TranslationManager.Translate("pn_approval_of_a_travel_order_for_an_employee", "Approval of a travel order for an employee: ", sessionData.Language) + user.LastAndFirstName;
                    message = TranslationManager.Translate("pn_please_approve_the_travel_order", "Please approve the travel order: ", sessionData.Language) + Environment.NewLine + Environment.NewLine;
                }
                else
                {
                    title = TranslationManager.Translate("pn_approval_of_a_travel_order_expenses_for_an_employee", "Approval of a travel order expenses for an employee: ", sessionData.Language) + user.LastAndFirstName;
                    message = TranslationManager.Translate("pn_please_approve_the_travel_order_expenses", "Please approve the travel order expenses: ", sessionData.Language) + Environment.NewLine + Environment.NewLine;
                }

                // The link is ServerURL, then the travel orders page path, then ?id= with the
                // order id, so an order with Id 42 produces a link ending in ?id=42.
                message += TASettings.ServerURL + "/modules/travelorders/travelorders.html?id=" + request.Id;

                MailManager.Send(null, recipients, title, message, false);
                SaveTraceMessage(ServiceIds.TravelOrdersSendMailForConfirmation, TraceAction.View, typeof(Domain.TravelOrder), request.Id);
            }
            
            return response.JsonResultWrapped();
        }

        [HttpPost]
        public JsonResult GetExpenseAttachment(Domain.TravelOrderExpense request)
        {
            var response = new FileResponse();

            using (LockManager.Locker.UpgradableReadLock())
            {
                if (!CheckRights(response, ActionsEnum.View, request.Id))
                {
                    return response.JsonResultWrapped(true);
                }

                var expense = TravelExpensesRepository.GetTravelExpenseForId(request.Id);
                if (expense is null)
                {
                    response.SetMessage(-13, "pn_failed_to_get_expense_attachment");
                    return response.JsonResultWrapped();
                }

                if (expense.AttachmentFilename is null)
                {
                    response.SetMessage(-14, "pn_this_expense_has_no_attachment");
                    return response.JsonResultWrapped();
                }

                // The handler is built from the request's order number and the stored expense, the
                // same pairing used when ProcessExpenseChanges and TrySaveAttachmentFile save or
                // delete files.
                var fileHandler = new TravelOrderExpenseFileHandler(request.TravelOrderNumber, expense);
                var fileContent = fileHandler.GetFile(expense.AttachmentFilename);
                if (fileContent is null)
                {
                    response.SetMessage(-14, "pn_failed_to_get_attached_file");
                    return response.JsonResultWrapped();
                }

                // Base64 lets binary content travel inside JSON; every 3 bytes become 4
                // characters, so a 3000-byte file becomes 4000 characters.
                response.FileContent = Convert.ToBase64String(fileContent);
                response.FileName = expense.AttachmentFilename;

                SaveTraceMessage(ServiceIds.TravelOrdersGetExpenseAttachment, TraceAction.View, typeof(Domain.TravelOrder), request.Id);

                return response.JsonResultWrapped();
            }
        }

        [HttpPost]
        public async Task<JsonResult> GetExchangeRate(ExchangeRateRequest request)
        {
            var response = new ExchangeRateResponse();

            // Only the first ten characters are parsed as yyyy-MM-dd, so any time part after the
            // date is ignored; the parsed value becomes the end of the query window.
            DateTime.TryParseExact(request.ExchangeDate[..10], "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var dateTo);

            DateTime dateFrom = dateTo.AddDays(-7);

            // Both window ends are formatted as yyyy-MM-dd in the query string, and the currency
            // code is inserted as received.
            string url =
                $"https://api.bsi.si/exchange/daily?date[from]={dateFrom:yyyy-MM-dd}&date[to]={dateTo:yyyy-MM-dd}&code={request.CurrencyCode}";

            try
            {
                HttpResponseMessage result = await _httpClientBsi.GetAsync(url);

                if (result.IsSuccessStatusCode)
                {
                    string json = await result.Content.ReadAsStringAsync();
                    var apiResponse = JsonSerializer.Deserialize<ApiExchangeResponse>(json);

                    // Code -11 with the parse message covers an unsuccessful flag, a missing data
                    // list and an empty data list.
                    if (apiResponse != null && apiResponse.success && apiResponse.data != null && apiResponse.data.Count > 0)
                    {
                        // Dates are compared as strings, which matches time order only when they
                        // share a fixed-width form such as yyyy-MM-dd.
                        response.ExchangeRate = apiResponse.data
                            .OrderByDescending(d => d.date)
                            .First()
                            .value;
                    }
                    else
                    {
                        response.SetMessage(-11, "pn_failed_to_parse_exchange_rate");
                    }
                }
                else
                {
                    response.SetMessage(-11, "pn_failed_to_fetch_exchange_rate");
                }
            }
            catch (Exception)
            {
                SaveTraceMessage(ServiceIds.TravelOrdersHttpRequestBsi, TraceAction.View, typeof(Domain.TravelOrder));
                response.SetMessage(-11, "pn_failed_to_fetch_exchange_rate");
            }

            return response.JsonResultWrapped();
        }

        /// <summary>
        /// Resolves the user from the cached collection and delegates to the overload below;
        /// returns null when that user is not cached.
        /// </summary>
        private Domain.User? GetSuperior(int userId)
        {
            var user = FentevoObjectCollection<Domain.User>.GetIfSet(userId);
            if (user is null)
            {
                return null;
            }
            return GetSuperior(user);
        }

        /// <summary>
        /// Returns null when the user's department is not cached, or when its head id does not
        /// resolve to a cached user.
        /// </summary>
        private Domain.User? GetSuperior(Domain.User user)
        {
            var department = FentevoObjectCollection<Domain.Department>.GetIfSet(user.DepartmentId);
            if (department is null)
            {
                return null;
            }
            return FentevoObjectCollection<Domain.User>.GetIfSet(department.DepartmentHeadId);
        }

        /// <summary>
        /// Reconciles by Id: stored rows missing from the submission are deleted, submitted rows
        /// whose Id is stored are updated, and rows with Id zero or below are inserted. For
        /// example, stored 1, 2, 3 and submitted 2, 3 and 0 deletes 1, updates 2 and 3, and inserts
        /// the new one. A positive Id that is not stored is ignored.
        /// </summary>
        private void ProcessDestinationChanges(List<Domain.TravelOrderDestination> submitted, int travelOrderId)
        {
            var existing = TravelOrdersRepository.GetTravelOrderDestinationsForId(travelOrderId);
            var deleted = existing.Where(e => !submitted.Any(s => s.Id == e.Id));

            if (deleted.Count() > 0)
            {
                // Builds a single statement for all removed rows, e.g. ids 1 and 4 give WHERE Id
                // IN (1, 4).
                string condition = "WHERE Id IN (" + String.Join(", ", deleted.Select(d => d.Id)) + ")";
                TravelOrderDestinationMap.DeleteAllWhere(condition);
            }

            var updated = submitted.Where(e => existing.Any(s => s.Id == e.Id));
            foreach (var newDestination in updated)
            {
                LocalizeTimes(newDestination);
                TravelOrderDestinationMap.Update(newDestination);
            }

            // Zero or negative Ids mark destinations created on the client; each is attached to
            // this order before insertion.
            var added = submitted.Where(s => s.Id <= 0);
            foreach (var newDestination in added)
            {
                newDestination.TravelOrderId = travelOrderId;

                LocalizeTimes(newDestination);
                TravelOrderDestinationMap.Insert(newDestination);
            }
        }

        /// <summary>
        /// Uses the same Id-based reconciliation as destinations and also keeps attachment files in
        /// step. For updated rows, AttachmentFileState null means no file change, -1 deletes the
        /// stored file, 1 stores the Base64 content from AttachmentFile, and any other value is
        /// ignored. For new rows, only state 1 stores a file.
        /// </summary>
        private void ProcessExpenseChanges(List<Domain.TravelOrderExpense> submitted, int travelOrderId, int? travelOrderNumber)
        {
            var existing = TravelExpensesRepository.GetTravelExpensesForTravelOrderId(travelOrderId);
            var deleted = existing.Where(e => !submitted.Any(s => s.Id == e.Id));

            if (deleted.Count() > 0)
            {
                string condition = "WHERE Id IN (" + String.Join(", ", deleted.Select(d => d.Id)) + ")";
                TravelOrderExpenseMap.DeleteAllWhere(condition);

                // Files are removed only after their rows, using each stored expense's own
                // attachment name.
                foreach (var deletedExpense in deleted)
                {
                    var fileHandler = new TravelOrderExpenseFileHandler(travelOrderNumber, deletedExpense);
                    fileHandler.DeleteFile(deletedExpense.AttachmentFilename);
                }
            }

            var updated = submitted.Where(e => existing.Any(s => s.Id == e.Id));
            foreach (var expense in updated)
            {
                // Path.GetFileName drops any directory part, so a submitted name with a folder
                // prefix keeps only its last segment, e.g. receipt.pdf.
                expense.AttachmentFilename = Path.GetFileName(expense.AttachmentFilename);

                // Database can't have the "AttachmentFile" column, we need to remove it before sending
                string attachmentPath = expense.AttachmentFile;
                expense.AttachmentFile = null;
                
                // The row is saved first with the stripped name; if a new file is stored below,
                // the row is updated again with the name the handler returned.
                TravelOrderExpenseMap.Update(expense);

                if (expense.AttachmentFileState is null)
                {
                    continue;
                }

                switch (expense.AttachmentFileState)
                {
                    // The stored expense supplies the name of the file to delete; the database row
                    // has already taken the submitted name.
                    case -1:
                        var oldExpense = existing.First(e => e.Id == expense.Id);
                        var fileHandler = new TravelOrderExpenseFileHandler(travelOrderNumber, oldExpense);
                        fileHandler.DeleteFile(oldExpense.AttachmentFilename);
                        continue;
                    case 1:
                        var oldDbExpense = existing.First(e => e.Id == expense.Id);

                        // The previous file is removed only when one was stored and a new
                        // non-empty name was submitted.
                        if (oldDbExpense.AttachmentFilename is not null && !String.IsNullOrEmpty(expense.AttachmentFilename))
                        {
                            var oldFileHandler = new TravelOrderExpenseFileHandler(travelOrderNumber, oldDbExpense);
                            oldFileHandler.DeleteFile(oldDbExpense.AttachmentFilename);
                        }

                        // If saving fails, the row keeps the submitted name and no error reaches
                        // the response.
                        if (TrySaveAttachmentFile(travelOrderNumber, expense, attachmentPath, out string resultFilename))
                        {
                            expense.AttachmentFilename = resultFilename;
                            TravelOrderExpenseMap.Update(expense);
                        }
                        continue;
                    default:
                        continue;
                }
            }

            var added = submitted.Where(s => s.Id <= 0);
            foreach (var expense in added)
            {
                expense.TravelOrderId = travelOrderId;
                expense.AttachmentFilename = Path.GetFileName(expense.AttachmentFilename);

                // Database can't have the "AttachmentFile" column, we need to remove it before sending
                string attachmentPath = expense.AttachmentFile;
                expense.AttachmentFile = null;

                TravelOrderExpenseMap.Insert(expense);

                // A new expense has no stored file to delete, so only state 1 needs any file work.
                if (expense.AttachmentFileState != 1)
                {
                    continue;
                }

                if (TrySaveAttachmentFile(travelOrderNumber, expense, attachmentPath, out string resultFilename))
                {
                    expense.AttachmentFilename = resultFilename;
                    TravelOrderExpenseMap.Update(expense);
                }
            }
        }

        /// <summary>
        /// Decodes the Base64 content and asks the file handler to save it under the expense's
        /// AttachmentFilename. On success, result is the name the handler reports; on failure it is
        /// the handler's output, or fixed text when no content was given. Invalid Base64 makes
        /// Convert.FromBase64String throw FormatException, which leaves the surrounding transaction
        /// uncommitted.
        /// </summary>
        private bool TrySaveAttachmentFile(int? travelOrderNumber, Domain.TravelOrderExpense expense, string attachmentFile, out string result)
        {
            if (String.IsNullOrEmpty(attachmentFile))
            {
                result = "file was not provided";
                return false;
            }

            var bytes = Convert.FromBase64String(attachmentFile);
            var fileHandler = new TravelOrderExpenseFileHandler(travelOrderNumber, expense);
            if (fileHandler.TrySaveFile(expense.AttachmentFilename, bytes, out string res))
            {
                result = res;
                return true;
            }

            result = res;
            return false;
        }

        /// <summary>
        /// Only Utc-kind values are converted, e.g. a DateBegin of 08:00 UTC becomes 09:00 Local on
        /// a UTC+1 server; Local and Unspecified values are kept as they are.
        /// </summary>
        private void LocalizeTimes(Domain.TravelOrderDestination destination)
        {
            if (destination.DateBegin.Kind == DateTimeKind.Utc)
            {
                destination.DateBegin = destination.DateBegin.ToLocalTime();
            }

            if (destination.DateEnd.Kind == DateTimeKind.Utc)
            {
                destination.DateEnd = destination.DateEnd.ToLocalTime();
            }
        }

        private void LocalizeTimes(Domain.TravelOrderDailyAllowance travelOrderDailyAllowance)
        {
            if (travelOrderDailyAllowance.Date.Kind == DateTimeKind.Utc)
            {
                travelOrderDailyAllowance.Date = travelOrderDailyAllowance.Date.ToLocalTime();
            }
        }

        [HttpPost]
        public JsonResult GetTravelOrderEmployees()
        {
            var response = new EmployeesResponse();

            if (!CheckRights(response, ActionsEnum.View))
            {
                return response.JsonResultWrapped(true);
            }

            using (LockManager.Locker.UpgradableReadLock())
            {
                response.Employees = UsersRepository.GetAllUsers()
                    .Where(e => String.IsNullOrEmpty(e.VehicleRegistrationPlate))
                    .Select(e => new Employee
                    {
                        Id = e.Id,
                        Name = e.LastAndFirstName,
                        Workplace = FentevoObjectCollection<Domain.Workplace>.GetIfSet(e.WorkplaceId)?.Title,
                        Address = GetUserAddress(e.Id),
                        SuperiorId = GetSuperior(e.Id)?.Id
                    })
                    .ToList();

                SaveTraceMessage(ServiceIds.TravelOrdersGetTravelOrderEmployees, TraceAction.View, typeof(Employee));
            }

            return response.JsonResultWrapped();
        }

        /// <summary>
        /// Prefers the permanent residence and falls back to the temporary one; returns an empty
        /// string when no details exist or both fields are empty.
        /// </summary>
        private string GetUserAddress(int userId)
        {
            var userDetail = UserDetailsRepository.GetForUser(userId);

            if (userDetail is null)
            {
                return string.Empty;
            }

            if (string.IsNullOrEmpty(userDetail.PermanentResidence))
            {
                return userDetail.TemporaryResidence ?? string.Empty;
            }

            return userDetail.PermanentResidence;

        }

        /// <summary>
        /// Uses the object id as text when one is given, e.g. 42 becomes "42"; otherwise it uses
        /// the name of the ModuleUsers menu action, so the check applies at module level.
        /// </summary>
        private bool CheckRights(ServiceResponseBase response, ActionsEnum action, int? objectId = null)
        {
            var actionRepositoryId = (objectId?.ToString()) ?? MenuActions.ModuleUsers.ToString();
            return CheckRights<Domain.TravelOrder>(response, 8, 8, ObjectTypeEnum.MenuColumn, action, actionRepositoryId);
        }

        /// <summary>
        /// The lower-case property names match the service's JSON keys, because
        /// JsonSerializer.Deserialize without options matches names case-sensitively; only success
        /// and data are read.
        /// </summary>
        private class ApiExchangeResponse
        {
            public bool success { get; set; }
            public object? error { get; set; }
            public string type { get; set; }
            public object? message { get; set; }
            public List<ApiDataItem> data { get; set; }
        }

        /// <summary>
        /// One daily rate entry: date is kept as text and used only for ordering, and value is the
        /// rate returned to the client.
        /// </summary>
        private class ApiDataItem
        {
            public string code { get; set; }
            public string date { get; set; }
            public decimal value { get; set; }
        }
    }
}
