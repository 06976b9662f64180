/*
 * Serves the hardware configuration API. It lists, creates, updates and deletes communication
 * lines, the controllers on them and the readers on those controllers. It also reads and writes
 * their keyword/value parameters, runs device discovery, returns default parameter templates and
 * drives fingerprint enrollment. Most endpoints take a lock from LockManager.Locker, check the
 * session's admin rights, run a CheckXxxChangeRequest validator when they change a line,
 * controller or reader, and then call the repositories and record a trace message. Changing
 * endpoints leave the write lock before they await a HardwareManager re-initialisation, which runs
 * only when RestartFENVIRO is set. The fingerprint endpoints share the session's FingerEnrollTask:
 * StartFingerEnroll replaces it, and GetFingerImage, SaveFingerTemplate and CancelEnrollFinger
 * read or cancel it.
 */
using Fentevo.Domain;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System.Collections.Generic;
using System.Globalization;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.ExtentionMethods;
using Fentevo.FentevoLib.Translations;
using Fentevo.FentevoLib.Utils;
using Fentevo.FentevoLibEX;
using Fentevo.Rest.Controllers;
using Fentevo.Rest.Shared.Responses;
using PelmeRia;
using PelmeRia.Controllers.V9;
using PelmeRia.Definitions;
using PelmeRia.Manager;
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using Controller = Fentevo.Domain.Controller;

namespace Fentevo.Rest.Services.Hardware
{
    /// <summary>
    /// All actions are POST routes under access/hardware. sessionData, checkAdminAnyRights,
    /// checkAdminAllRights, SaveTraceMessage and log are used without being declared in this class,
    /// so they come from FentevoWebApiControllerBase. A failed rights or validation check is
    /// reported in the response's Status and Message, not through the HTTP status code.
    /// </summary>
    [ApiController]
    [Route("access/hardware")]
    public class HardwareController : FentevoWebApiControllerBase
    {
        /// <summary>
        /// The controller keeps no state of its own beyond what the base class builds from its own
        /// type and the HTTP context accessor. Every action reads the session through that base.
        /// </summary>
        public HardwareController(IHttpContextAccessor httpContextAccessor) : base(typeof(HardwareController), httpContextAccessor)
        {

        }

        /// <summary>
        /// Admin sessions pass with any one of eleven menu RETR rights and get every line their
        /// COMM_LINE rights allow, plus an optional virtual line and the hotel kits. User sessions
        /// get only the lines and controllers reached from places assigned to them. Any other
        /// session type gets an untouched response with no lines and no trace. An ACL exception
        /// thrown anywhere in the body yields an empty CommLines list, not an error status.
        /// </summary>
        [HttpPost]
        [Route("all")]
        public HardwareServiceResponse GetHardware()
        {
            // The lock spans both the rights check and every repository read, so the tree is built
            // from one consistent view of the hardware collections.
            using (LockManager.Locker.UpgradableReadLock())
            {
                HardwareServiceResponse response = new();
                try
                {
                    if (sessionData.SessionType == SessionTypes.Admin)
                    {
                        // The check uses "any" semantics. An admin who holds RETR on only one of
                        // these menus, for example EVENTS, still gets the whole filtered hardware
                        // tree, because other screens need it too.
                        List<AdminRight> rights = new() {
                            new AdminRight(AdminRight.ObjectTypeEnum.MENU, AdminRight.ActionsEnum.RETR, AdminRight.MenuActions.HW_SETTINGS.ToString()),
                            new AdminRight(AdminRight.ObjectTypeEnum.MENU, AdminRight.ActionsEnum.RETR, AdminRight.MenuActions.SM_DASHBORD.ToString()),
                            new AdminRight(AdminRight.ObjectTypeEnum.MENU, AdminRight.ActionsEnum.RETR, AdminRight.MenuActions.FINGERPRINTS.ToString()),
                            new AdminRight(AdminRight.ObjectTypeEnum.MENU, AdminRight.ActionsEnum.RETR, AdminRight.MenuActions.USERS.ToString()),
                            new AdminRight(AdminRight.ObjectTypeEnum.MENU, AdminRight.ActionsEnum.RETR, AdminRight.MenuActions.PLACES.ToString()),
                            new AdminRight(AdminRight.ObjectTypeEnum.MENU, AdminRight.ActionsEnum.RETR, AdminRight.MenuActions.MACROS.ToString()),
                            new AdminRight(AdminRight.ObjectTypeEnum.MENU, AdminRight.ActionsEnum.RETR, AdminRight.MenuActions.APBViolations.ToString()),
                            new AdminRight(AdminRight.ObjectTypeEnum.MENU, AdminRight.ActionsEnum.RETR, AdminRight.MenuActions.TIME_ATTENDANCE.ToString()),
                            new AdminRight(AdminRight.ObjectTypeEnum.MENU, AdminRight.ActionsEnum.RETR, AdminRight.MenuActions.GROUPS.ToString()),
                            new AdminRight(AdminRight.ObjectTypeEnum.MENU, AdminRight.ActionsEnum.RETR, AdminRight.MenuActions.EVENTS.ToString()),
                            new AdminRight(AdminRight.ObjectTypeEnum.MENU, AdminRight.ActionsEnum.RETR, AdminRight.MenuActions.CUSTOM_MODULE.ToString())
                        };

                        // On failure the message names only HW_SETTINGS, even though any right in
                        // the list would have been enough.
                        if (!checkAdminAnyRights(rights))
                        {
                            InsufficientHardwareRights(ref response, AdminRight.ObjectTypeEnum.MENU, AdminRight.ActionsEnum.RETR, AdminRight.MenuActions.HW_SETTINGS.ToString());
                            return response;
                        }

                        // The line list from the repository is then narrowed to the lines on which
                        // the admin holds COMM_LINE RETR.
                        List<Communication> lines = HardwareRepository.GetHardware();
                        lines = ACL.FilterList(AdminRight.ObjectTypeEnum.COMM_LINE, AdminRight.ActionsEnum.RETR, lines);

                        // The virtual line is appended after the ACL filter, so it shows up
                        // whenever the geo registration licence flag is set, whatever rights the
                        // admin holds on individual lines.
                        if (CodeksConfigManager.hasGeoRegistationLicense)
                        {
                            // Id -1 keeps this synthetic line apart from stored lines, whose ids
                            // the validators below require to be at least 1. Its controllers come
                            // from GetVirtualControllers rather than from a stored line.
                            Communication virtualLine = new Communication()
                            {
                                Id = -1,
                                Type = CommType.Virtual,
                                Controllers = HardwareRepository.GetVirtualControllers(),
                                Name = "Virtual controllers"
                            };
                            lines.Add(virtualLine);
                        }

                        response.CommLines = lines;
                        // Only admin sessions receive HotelKits; the user branch below never sets
                        // it.
                        response.HotelKits = PelmeRia.PelmeRiaKits.FentevoHotelKits;
                        SaveTraceMessage(ServiceIds.GetHardware, TraceAction.RETRIEVE, typeof(Communication), 0, $"Got hardware");
                    }
                    else if (sessionData.SessionType == SessionTypes.User)
                    {
                        // The places are those assigned to the user at the current moment. The
                        // last argument is passed as null.
                        List<Place> list = PlacesRepository.GetUserLocations(sessionData.User.Id, DateTime.Now, null);

                        List<Communication> lines = new();
                        // Places whose ConnectedReader is 0 have no reader and are skipped. Each
                        // remaining place is followed reader → controller → line, so only hardware
                        // reachable from the user's own places is returned.
                        foreach (Place place in list.FindAll(x => x.ConnectedReader != 0))
                        {
                            // GetReaderById and GetControllerById are used without a null check,
                            // so every connected reader id is expected to resolve to a reader
                            // whose Parent resolves to a controller.
                            Reader rdr = HardwareRepository.GetReaderById(place.ConnectedReader);
                            Controller ctrl = HardwareRepository.GetControllerById(rdr.Parent);
                            // MaxReaders is filled in on the controller object before it is
                            // attached, so user clients get the reader limit along with each
                            // controller.
                            ctrl.MaxReaders = HardwareRepository.GetControllerMaxReaders(ctrl);

                            Communication comm = lines.Find(x => x.Id == ctrl.Parent);
                            if (comm == null)
                            {
                                // The line from FentevoObjectCollection goes through
                                // CloneCommunication, and the clone's Controllers are reset to a
                                // new list. Only the controllers collected here are attached to
                                // it.
                                var fromCollection = FentevoObjectCollection<Communication>.Get(ctrl.Parent);
                                comm = fromCollection.CloneCommunication();
                                comm.Controllers = new();
                                lines.Add(comm);
                            }
                            // Checking by controller id stops a controller with several readers
                            // bound to the user's places from being listed twice.
                            if (comm.Controllers.Find(x => x.Id == ctrl.Id) == null)
                            {
                                comm.Controllers.Add(ctrl);
                            }
                        }
                        response.CommLines = lines;
                        SaveTraceMessage(ServiceIds.GetHardware, TraceAction.RETRIEVE, typeof(Communication), 0, $"Got hardware");
                    } else
                    {
                        // This return skips the trace message, so only admin and user calls are
                        // traced.
                        return response;
                    }
                }
                catch (CodeksACLException)
                {
                    // Only the ACL exception is caught. Any other exception leaves this method.
                    response.CommLines = new();
                }

                return response;
            }
        }

        /// <summary>
        /// Validates an add or update request for a communication line. On success the parsed type
        /// goes back through the ref parameter; on failure the response is filled and false is
        /// returned. The checks run in this order: type, name, keyword/value shape, connection
        /// string per type, connection string already used by another line, and finally the V9Plus
        /// protocol against the controllers already on the line.
        /// </summary>
        private bool CheckCommunicationLineChangeRequest(HardwareServiceRequest request, ref HardwareServiceResponse response, ref CommType type)
        {

            using (LockManager.Locker.ReadLock())
            {
                // Id is reset first so a rejected request never echoes an id back to the client.
                response.Id = 0;

                // check for valid type
                try
                {
                    // Parsing ignores case. Enum.Parse also accepts numeric strings, so "7" parses
                    // even when no member has that value; such a type then falls to the default
                    // branch of the switch below and is rejected there. A null or unknown name
                    // throws and is caught.
                    type = (CommType)Enum.Parse(typeof(CommType), request.Type, true);
                }
                catch (Exception e)
                {
                    // The client gets translation keys with Translated = false and translates them
                    // itself; only the connection conflict message below is translated on the
                    // server.
                    response.Status = (int)ServiceStatusValues.SERVICE_CALL_INVALID_TYPE_OF_COMMUNICATION;
                    response.Message = "csm_invalid_communication_type";
                    response.Translated = false;
                    return false;
                }

                // check for name is not empty
                if (string.IsNullOrEmpty(request.Name))
                {
                    response.Status = (int)ServiceStatusValues.SERVICE_CALL_DATA_COMMUNICATION_MISSING_NAME;
                    response.Translated = false;
                    response.Message = "csm_communication_line_name_is_required";
                    return false;
                }

                // Each condition guards the dictionary built below. Keywords must exist and must
                // not repeat, and Values must have exactly as many entries. ToDictionary would
                // throw on a repeated key, so ["Host","Host"] is rejected here with the
                // invalid-parameters status.
                Dictionary<string, string> keys = new();
                if (request.Keywords != null && request.Keywords.Count > 0 && !request.Keywords.GroupBy(k => k).Any(k => k.Count() > 1) && request.Values != null && request.Keywords.Count == request.Values.Count)
                {
                    // check if keyword, value count matches
                    keys = request.Keywords.Zip(request.Values, (key, value) => new { key, value }).ToDictionary(o => o.key, o => o.value);

                    // check for CommConnectionStr validity
                    string newConnectionStr;
                    // newConnectionStr becomes the identity of the physical connection. Lines of
                    // the same type that share it are treated as the same connection.
                    bool success;
                    switch (type)
                    {
                        case CommType.TCP:
                            success = keys.TryGetValue("Host", out newConnectionStr);
                            if (success)
                            {
                                string str;
                                if (keys.TryGetValue("Port", out str))
                                    newConnectionStr += str;
                                else
                                    success = false;
                            }
                            break;
                        case CommType.Serial:
                            success = keys.TryGetValue("ComPort", out newConnectionStr);
                            break;
                        case CommType.USB:
                            success = keys.TryGetValue("USBSerialNumber", out newConnectionStr);
                            break;
                        default:
                            newConnectionStr = null;
                            success = false;
                            break;
                    }
                    if (success)
                    {
                        // check if not already used by other communication
                        bool conflictingCommunicationFound = false;
                        // Starts empty, and is only read once a conflicting line has been found
                        // and its name stored here.
                        string conflictingCommunicationName = string.Empty;
                        // type is a ref parameter and C# lambdas cannot capture ref parameters, so
                        // the value is copied into a local before the Where filter uses it.
                        CommType requestedType = type;
                        // Only lines of the same type are compared. The line being updated is left
                        // out through c.Id != request.Id, so saving a line with its own unchanged
                        // connection does not count as a conflict.
                        foreach (Communication comm in HardwareRepository.GetAllCommunications().Where(c => c.Id != request.Id && c.Type == requestedType))
                        {
                            string connectionStr;
                            switch (type)
                            {
                                case CommType.TCP:
                                    // A stored parameter that is missing adds nothing to the
                                    // string. A TCP line with a Host but no Port therefore
                                    // compares as its Host alone.
                                    connectionStr = comm.Parameters.FirstOrDefault(p => p.Keyword == "Host")?.Value;
                                    connectionStr += comm.Parameters.FirstOrDefault(p => p.Keyword == "Port")?.Value;
                                    break;
                                case CommType.Serial:
                                    connectionStr = comm.Parameters.FirstOrDefault(p => p.Keyword == "ComPort")?.Value;
                                    break;
                                case CommType.USB:
                                    connectionStr = comm.Parameters.FirstOrDefault(p => p.Keyword == "USBSerialNumber")?.Value;
                                    break;
                                default:
                                    connectionStr = null;
                                    break;
                            }
                            // String == compares ordinally and case-sensitively, so "COM3" and
                            // "com3" do not conflict. The loop stops at the first matching line.
                            conflictingCommunicationFound = connectionStr == newConnectionStr;
                            if (conflictingCommunicationFound)
                            {
                                conflictingCommunicationName = comm.Name;
                                break;
                            }
                        }
                        if (conflictingCommunicationFound)
                        {
                            // Here the message is translated on the server in the session
                            // language, and the conflicting line's name replaces %s1. Example: a
                            // line named "Gate A" gives ...another communication line "Gate A".
                            var session = sessionData;
                            var msg = TranslationManager.Translate("csm_connection_is_being_used"
                                    , "Connection is being used by another communication line \"%s1\".", session.Language);

                            response.Message = msg.Replace("%s1", conflictingCommunicationName);
                            response.Translated = true;
                            response.Status = (int)ServiceStatusValues.SERVICE_CALL_DATA_REQUIRED_FIELD_CONTAINS_INVALID_VALUE;
                            return false;
                        }
                    }
                    else
                    {
                        // Reached when a required connection keyword is missing for the parsed
                        // type, or when the type is not TCP, Serial or USB.
                        response.Status = (int)ServiceStatusValues.SERIVCE_CALL_DATA_COMM_PARAMS_INVALID;
                        response.Message = "csm_invalid_communication_parameters";
                        response.Translated = false;
                        return false;
                    }
                }
                else
                {

                    response.Status = (int)ServiceStatusValues.SERIVCE_CALL_DATA_COMM_PARAMS_INVALID;
                    response.Message = "csm_invalid_communication_parameters";
                    response.Translated = false;
                    return false;
                }

                // check protocol for V7 controllers
                if (keys.ContainsKey("Protocol") && keys["Protocol"] == CommunicationProtocol.V9Plus.ToString())
                {
                    Communication comm = FentevoObjectCollection<Communication>.GetIfSet(request.Id);
                    // Each attached controller must be in V7to9Controllers. The first one that is
                    // not rejects the whole change.
                    if (comm != null)
                        foreach (Controller c in comm.Controllers)
                            if (!FentevoDevices.V7to9Controllers.Contains(c.Type))
                            {
                                response.Status = (int)ServiceStatusValues.COMM_PROP_SETTNG_V9PLUS_ON_V7_CONTROLLER;
                                response.Message = "csm_V7ctrl_onV9_comm";
                                response.Translated = false;
                                return false;
                            }
                }

                // The read lock ends when this method returns. The calling endpoints hold their
                // own write lock around the call.
                return true;
            }
        }


        /// <summary>
        /// Needs the CREA right on the HW_SETTINGS menu. The line is created with its name and
        /// type, and the validated keywords are then stored as its parameters. response.Id carries
        /// the new line id back to the client and to the optional re-initialisation.
        /// </summary>
        [HttpPost]
        [Route("addcommline")]
        public async Task<HardwareServiceResponse> AddCommunicationLine(HardwareServiceRequest request)
        {
            HardwareServiceResponse response = new();
            // The rights check, validation, insert and parameter update all happen under one write
            // lock. No other request can add a line with the same connection between the conflict
            // check and the insert.
            using (LockManager.Locker.WriteLock())
            {
                List<AdminRight> rights = new() {
                   new AdminRight(AdminRight.ObjectTypeEnum.MENU, AdminRight.ActionsEnum.CREA, AdminRight.MenuActions.HW_SETTINGS.ToString())
                };

                if (!checkAdminAnyRights(rights))
                {
                    InsufficientHardwareRights(ref response, AdminRight.ObjectTypeEnum.MENU, AdminRight.ActionsEnum.CREA, AdminRight.MenuActions.HW_SETTINGS.ToString());
                    return response;
                }

                // check if request is present;
                CommType type = CommType.TCP;
                // The initial TCP value of type is overwritten by the validator before it is used.
                if (CheckCommunicationLineChangeRequest(request, ref response, ref type))
                {
                    Communication line = HardwareRepository.AddCommunicationLine(request.Name, type);

                    if (request.Keywords != null && request.Keywords.Count > 0)
                    {
                        // ReplaceParams is handed to the repository as the client sent it.
                        HardwareRepository.UpdateCommunicationParameters(line.Id, request.Keywords, request.Values, request.ReplaceParams);
                    }
                    response.Id = line.Id;
                    SaveTraceMessage(ServiceIds.AddCommunicationLine, TraceAction.CREATE, typeof(Communication), 0, $"Added communication line with id: {line.Id}");
                }
            }

            // This runs after the write lock is released, so the hardware layer re-initialises the
            // line without the configuration lock held. An early rights failure returns before
            // this point.
            if (request.RestartFENVIRO)
                await HardwareManager.Instance.InitCommunication(response.Id);
            return response;
        }

        /// <summary>
        /// Needs both DELT on the HW_SETTINGS menu and DELT on this specific line
        /// (checkAdminAllRights). The line is deleted with no validator, and the re-initialisation
        /// is given the deleted line's id.
        /// </summary>
        [HttpPost]
        [Route("deletecommline")]
        public async Task<HardwareServiceResponse> DeleteCommunicationLine(HardwareServiceRequest request)
        {
            HardwareServiceResponse response = new();
            using (LockManager.Locker.WriteLock())
            {
                List<AdminRight> rights = new()
                {
                   new AdminRight(AdminRight.ObjectTypeEnum.MENU, AdminRight.ActionsEnum.DELT, AdminRight.MenuActions.HW_SETTINGS.ToString()),
                   new AdminRight(AdminRight.ObjectTypeEnum.COMM_LINE, AdminRight.ActionsEnum.DELT, request.Id.ToString())
                };

                // "All" semantics: lacking the line-level right fails the call, even for an admin
                // who holds the menu right.
                if (!checkAdminAllRights(rights))
                {
                    InsufficientHardwareRights(ref response, AdminRight.ObjectTypeEnum.MENU, AdminRight.ActionsEnum.DELT, AdminRight.MenuActions.HW_SETTINGS.ToString());
                    return response;
                }

                HardwareRepository.DeleteCommunicationLine(request.Id);
                SaveTraceMessage(ServiceIds.DeleteCommunicationLine, TraceAction.DELETE, typeof(Communication), request.Id, $"Removed communication line with id: {request.Id}");
            }

            if (request.RestartFENVIRO)
                await HardwareManager.Instance.InitCommunication(request.Id);
            return response;
        }

        /// <summary>
        /// Needs EDIT on the HW_SETTINGS menu and on the line itself. The validator excludes this
        /// line from the connection conflict check. Name and type are always written; parameters
        /// and the trace message only when keywords are present.
        /// </summary>
        [HttpPost]
        [Route("updatecommline")]
        public async Task<HardwareServiceResponse> UpdateCommunicationLine(HardwareServiceRequest request)
        {
            HardwareServiceResponse response = new HardwareServiceResponse();
            using (LockManager.Locker.WriteLock())
            {
                List<AdminRight> rights = new() {
                   new AdminRight(AdminRight.ObjectTypeEnum.MENU, AdminRight.ActionsEnum.EDIT, AdminRight.MenuActions.HW_SETTINGS.ToString()),
                   new AdminRight(AdminRight.ObjectTypeEnum.COMM_LINE, AdminRight.ActionsEnum.EDIT, request.Id.ToString())
                };

                if (!checkAdminAllRights(rights))
                {
                    InsufficientHardwareRights(ref response, AdminRight.ObjectTypeEnum.MENU, AdminRight.ActionsEnum.EDIT, AdminRight.MenuActions.HW_SETTINGS.ToString());
                    return response;
                }

                // check if request is present;
                CommType type = CommType.TCP;
                if (CheckCommunicationLineChangeRequest(request, ref response, ref type))
                {
                    HardwareRepository.UpdateCommunicationLine(request.Id, request.Name, type);

                    if (request.Keywords != null && request.Keywords.Count > 0)
                    {
                        HardwareRepository.UpdateCommunicationParameters(request.Id, request.Keywords, request.Values, request.ReplaceParams);
                        SaveTraceMessage(ServiceIds.UpdateCommunicationLine, TraceAction.UPDATE, typeof(Communication), request.Id, $"Updated communication paramaters of line with id: {request.Id}");
                    }
                    // Id is echoed only on success, since the validator reset it to 0.
                    response.Id = request.Id;
                }
            }

            if (request.RestartFENVIRO)
                await HardwareManager.Instance.InitCommunication(request.Id);
            return response;
        }

        /// <summary>
        /// Validates a controller add (isUpdate false, request.Id is the parent line) or update
        /// (isUpdate true, request.Id is the controller). The checks cover type, name, ids, keyword
        /// shape, address range and uniqueness, line protocol, Time* values and external reader
        /// addresses from ConnectedPassages. Some failures fill ClientMessage parts and others a
        /// Message key.
        /// </summary>
        private bool CheckControllerChangeRequest(HardwareServiceRequest request, ref HardwareServiceResponse response, bool isUpdate)
        {
            // Only reads happen here. The calling endpoint already holds the write lock.
            using (LockManager.Locker.ReadLock())
            {
                // check for valid type
                if (!Enum.TryParse(request.Type, out ControllerType controllerType))
                {
                    // Enum.TryParse without ignoreCase is case-sensitive here, while AddController
                    // and UpdateController later parse with ignoreCase. A type must therefore
                    // match a member name exactly to get through.
                    response.Status = (int)ServiceStatusValues.SERVICE_CALL_INVALID_TYPE_OF_CONTROLLER;
                    response.ClientMessage = new();
                    response.AddMessagePart(new("csh_invalid_controller_type"));
                    return false;
                }

                // check for name not empty
                if (string.IsNullOrEmpty(request.Name))
                {
                    response.Status = (int)ServiceStatusValues.SERVICE_CALL_DATA_CONTROLLER_MISSING_NAME;
                    response.ClientMessage = new();
                    response.AddMessagePart(new("csh_controller_name_is_not_set"));
                    return false;
                }

                // check for valid id's in update requests
                if (isUpdate && (request.Id < 1 || FentevoObjectCollection<Controller>.GetIfSet(request.Id) == null))
                {
                    // Update requests need a positive id that resolves to a stored controller.
                    response.Status = (int)ServiceStatusValues.CONTROLLER_NO_SUCH_CONTROLLER_FOR_CONTROLLER_DATA_UPDATE;
                    response.ClientMessage = new();
                    response.AddMessagePart(new("csh_cant_find_controller_with_id"));
                    response.AddMessagePart(new(": ", true));
                    response.AddMessagePart(new(request.Id.ToString()));
                    return false;
                }

                // check for valid id in creation requests
                if (!isUpdate && FentevoObjectCollection<Communication>.GetIfSet(request.Id) == null)
                {
                    // Creation requests need request.Id to name an existing communication line;
                    // the new controller will hang under it.
                    response.Status = (int)ServiceStatusValues.CONTROLLER_NO_SUCH_COMMUNICATION_FOR_CONTROLLER_DATA_CREATE;
                    response.ClientMessage = new();
                    response.AddMessagePart(new("csh_parent_communication_id_is_not_set_correctly"));
                    return false;
                }

                // check if keyword, value count matches
                if (request.Keywords == null ||
                    request.Keywords.Count == 0 ||
                    request.Keywords.GroupBy(k => k).Any(k => k.Count() > 1) ||
                    request.Values == null ||
                    request.Keywords.Count != request.Values.Count)
                {
                    // Same shape rule as for lines: non-empty, no repeated keyword, and one value
                    // per keyword. It keeps the ToDictionary call below from throwing.
                    response.Status = (int)ServiceStatusValues.SERVICE_CALL_INVALID_CONTROLLER_PARAMETERS;
                    response.Message = "csm_invalid_controller_parameters";
                    response.Translated = false;
                    return false;
                }

                Dictionary<string, string> keys = request.Keywords.Zip(request.Values, (key, value) => new { key, value }).ToDictionary(o => o.key, o => o.value);

                // check for address (can't be 0)
                string address = string.Empty;

                // Address must be present as a keyword.
                if (!keys.TryGetValue("Address", out address))
                {
                    response.Status = (int)ServiceStatusValues.SERVICE_CALL_INVALID_CONTROLLER_PARAMETERS;
                    response.Message = "csm_invalid_controller_address";
                    response.Translated = false;
                    return false;
                }

                // The address must parse as ushort, be non-zero and be below 65280. Every type
                // except Toncek32Tag is further limited to 1–249 or exactly 255. Example: 250 and
                // 300 are rejected for an ordinary controller, 255 passes, and 300 passes for
                // Toncek32Tag.
                ushort ctrlAddress = 0;
                if (!ushort.TryParse(address, out ctrlAddress) || ctrlAddress == 0 || ctrlAddress >= 65280 || ((ctrlAddress >= 250 && ctrlAddress <= 254 || ctrlAddress > 255) && controllerType != ControllerType.Toncek32Tag))
                {
                    response.Status = (int)ServiceStatusValues.SERVICE_CALL_INVALID_CONTROLLER_ADDRESS;
                    response.ClientMessage = new();
                    response.AddMessagePart(new("csm_invalid_controller_address"));
                    response.AddMessagePart(new("csm_allowed_ctrl_addresses"));
                    return false;
                }

                // check if address is not in use
                Controller ctrl;
                Communication comm;
                // For an update the controller is loaded and its parent line is used; for an add
                // the line comes straight from request.Id.
                if (isUpdate)
                {
                    ctrl = HardwareRepository.GetControllerById(request.Id);
                    comm = HardwareRepository.GetCommunicationById(ctrl.Parent);
                }
                else
                {
                    ctrl = null;
                    comm = HardwareRepository.GetCommunicationById(request.Id);
                }

                // The line, the parsed address and the controller being edited (null on add) go to
                // CheckAddress. A false result means the address is taken on that line.
                if (!HardwareRepository.CheckAddress(comm, ctrlAddress, ctrl))
                {
                    response.Status = (int)ServiceStatusValues.SERVICE_CALL_INVALID_CONTROLLER_ADDRESS;
                    response.Message = "csm_controller_address_is_in_use";
                    response.Translated = false;
                    return false;
                }

                // check protocol for V7 controllers
                if (!FentevoDevices.V7to9Controllers.Contains(controllerType)
                    && controllerType != ControllerType.EncoderV7
                    && controllerType != ControllerType.GeneralV7)
                {
                    // Types that are neither in V7to9Controllers nor EncoderV7/GeneralV7 need the
                    // line's Protocol parameter to equal the declared name of V7. A line without a
                    // Protocol parameter fails this comparison.
                    if (comm.GetParameterValue("Protocol") != CommunicationProtocol.V7.DeclaredName())
                    {
                        response.Status = (int)ServiceStatusValues.COMM_PROP_SETTNG_V7_ON_V9_CONTROLLER;
                        response.Message = "csm_V7ctrl_onV9_comm";
                        response.Translated = false;
                        return false;
                    }
                }

                // check time out params 
                foreach (KeyValuePair<string, string> kvp in keys.Where(p => p.Key.StartsWith("Time", StringComparison.Ordinal)))
                {
                    // Every keyword starting with "Time" (ordinal, case-sensitive) is checked.
                    // Keys such as "timeout" in lower case are not.
                    double value;
                    // Only digits and a decimal point are allowed in the invariant culture, with
                    // the value between 0 and 6553.5. "12.5" passes, while "-1", "1,5" and " 3"
                    // fail to parse, and "7000" is out of range.
                    if (!double.TryParse(kvp.Value, System.Globalization.NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out value) || value < 0 || value > 6553.5)
                    {
                        response.Status = (int)ServiceStatusValues.SERVICE_CALL_INVALID_CONTROLLER_PARAMETERS;
                        response.ClientMessage = new();
                        response.AddMessagePart(new("csm_invalid_controller_parameters"));
                        response.AddMessagePart(new(kvp.Key));
                        return false;
                    }
                }

                // check if unique external reader address on controller > address

                HashSet<int> listAddress = new() { ctrlAddress };
                // The set starts with the controller's own address, so no new external reader from
                // ConnectedPassages may reuse it. HashSet.Add returning false catches duplicates
                // among the passages: controller 5 with passage addresses 7 and 7 fails on the
                // second 7, and one passage with 5 fails at once.
                foreach (var passage in (request.ConnectedPassages ?? new List<ConnectedPassage>()).Where(cp => cp.PassageAdd && FentevoDevices.IsExternalReader(cp.ReaderType) && cp.ReaderAddress > 0))
                {
                    // Each address also has to be free among readers on the line. Only passages
                    // being added, of an external reader type and with a positive address, take
                    // part.
                    if (!listAddress.Add(passage.ReaderAddress) || !HardwareRepository.CheckAddress<Reader>(comm, passage.ReaderAddress, null))
                    {
                        response.Status = (int)ServiceStatusValues.SERVICE_CALL_CONTROLLER_ADDRESS_IN_USE;
                        response.Message = "hw_protocol_reader_address_in_use";
                        response.Translated = false;
                        return false;
                    }
                }
            }
            // Reached only after every check above passed.
            return true;
        }

        /// <summary>
        /// Creates a controller under the line in request.Id. Needs EDIT on the HW_SETTINGS menu
        /// and on that line, and the request must pass the validator. The controller is created,
        /// its parameters and event macros are stored, readers are created from ConnectedPassages,
        /// and the controller is optionally initialised.
        /// </summary>
        [HttpPost]
        [Route("addcontroller")]
        public async Task<HardwareServiceResponse> AddController(HardwareServiceRequest request)
        {
            HardwareServiceResponse response = new();
            using (LockManager.Locker.WriteLock())
            {
                List<AdminRight> rights = new() {
                   new AdminRight(AdminRight.ObjectTypeEnum.MENU, AdminRight.ActionsEnum.EDIT, AdminRight.MenuActions.HW_SETTINGS.ToString()),
                   new AdminRight(AdminRight.ObjectTypeEnum.COMM_LINE, AdminRight.ActionsEnum.EDIT, request.Id.ToString())
                };

                if (!checkAdminAllRights(rights))
                {
                    InsufficientHardwareRights(ref response, AdminRight.ObjectTypeEnum.MENU, AdminRight.ActionsEnum.EDIT, AdminRight.MenuActions.HW_SETTINGS.ToString());
                    return response;
                }

                if (!CheckControllerChangeRequest(request, ref response, false))
                {
                    return response;
                }

                // The same list object goes to AddController and later to
                // UpdateControllerParameters.
                List<ControllerParameter> controllerParameters = new();

                // Parsing with ignoreCase cannot throw here, because the validator already
                // accepted the exact-case name.
                Controller controller = HardwareRepository.AddController(request.Id, request.Name, (ControllerType)Enum.Parse(typeof(ControllerType), request.Type, true), controllerParameters);

                // Request keywords are split in two. Entries containing "EventMacro_" become macro
                // bindings; all others are stored as controller parameters.
                List<string> filteredKeywords = new();
                List<string> filteredValues = new();
                List<MacroController> eventMacros = new();
                if (request.Keywords != null && request.Keywords.Count > 0)
                {
                    // The validator guarantees Values has one entry per keyword, so indexing
                    // Values by i stays in range.
                    for (int i = 0, n = request.Keywords.Count; i < n; i++)
                    {
                        string keyword = request.Keywords[i];
                        string value = request.Values[i];

                        // Contains, not StartsWith, selects the macro entries. The Substring below
                        // still assumes the marker begins the keyword.
                        if (!keyword.Contains("EventMacro_"))
                        {
                            filteredKeywords.Add(keyword);
                            filteredValues.Add(value);
                        }
                        else
                        {
                            int.TryParse(value, out int macroId);
                            // 11 is the length of "EventMacro_", so the rest of the keyword is the
                            // event type id. Example: "EventMacro_12" with value "3" gives event
                            // type 12 bound to macro 3.
                            int.TryParse(keyword.Substring(11), out int eventTypeId);
                            // Failed TryParse calls leave 0, so entries with non-numeric or zero
                            // ids are dropped without an error.
                            if (eventTypeId > 0 && macroId > 0)
                            {
                                eventMacros.Add(new() { Controller = controller.Id, EventTypeId = eventTypeId, Macro = macroId });
                            }
                        }
                    }
                    HardwareRepository.UpdateControllerParameters(controller.Id, filteredKeywords, filteredValues, request.ReplaceParams, controllerParameters);
                    // Called with every macro binding collected, which may be an empty list when
                    // none of the keywords were macros.
                    MacrosRepository.UpdateControllerEventMacros(controller.Id, eventMacros);
                }

                // The new controller object goes in, so readers created from the passages get the
                // new controller id as Parent and its line as CommLineId where that applies.
                ConnectReadersWithPassages(controller, request.ConnectedPassages, request.AddAllReaders);


                response.Id = controller.Id;
                // Readers are read from the controller object after ConnectReadersWithPassages has
                // run.
                response.Readers = controller.Readers;
                SaveTraceMessage(ServiceIds.AddController, TraceAction.CREATE, typeof(Controller), request.Id, $"Created controller with id: {request.Id}");
            }

            // InitController gets the new controller id from response.Id, after the write lock is
            // released.
            if (request.RestartFENVIRO)
                await HardwareManager.Instance.InitController(response.Id);
            return response;
        }

        /// <summary>
        /// Needs DELT on the HW_SETTINGS menu and EDIT on the controller's parent line. The line is
        /// found through the stored controller, so that lookup happens before the rights check.
        /// </summary>
        [HttpPost]
        [Route("deletecontroller")]
        public async Task<HardwareServiceResponse> DeleteController(HardwareServiceRequest request)
        {
            HardwareServiceResponse response = new();
            using (LockManager.Locker.WriteLock())
            {
                // Get is used without a null check, and the Parent of the result is read at once.
                Controller ctrl = FentevoObjectCollection<Controller>.Get(request.Id);
                List<AdminRight> rights = new()
                {
                   new AdminRight(AdminRight.ObjectTypeEnum.MENU, AdminRight.ActionsEnum.DELT, AdminRight.MenuActions.HW_SETTINGS.ToString()),
                   new AdminRight(AdminRight.ObjectTypeEnum.COMM_LINE, AdminRight.ActionsEnum.EDIT, FentevoObjectCollection<Communication>.Get(ctrl.Parent).Id.ToString())
                };

                if (!checkAdminAllRights(rights))
                {
                    InsufficientHardwareRights(ref response, AdminRight.ObjectTypeEnum.MENU, AdminRight.ActionsEnum.DELT, AdminRight.MenuActions.HW_SETTINGS.ToString());
                    return response;
                }
                // Id is set before the delete, so the client gets back the id it asked to remove.
                response.Id = request.Id;
                HardwareRepository.DeleteController(request.Id);

                SaveTraceMessage(ServiceIds.DeleteController, TraceAction.DELETE, typeof(Controller), request.Id, $"Deleted controller with id: {request.Id}");
            }

            // The controller is initialised again with its deleted id once the lock is released.
            if (request.RestartFENVIRO)
                await HardwareManager.Instance.InitController(request.Id);
            return response;
        }

        /// <summary>
        /// Needs EDIT on the HW_SETTINGS menu and on the controller's line, and the request must
        /// pass the validator in update mode. The name and type are written, then the keywords are
        /// split into parameters and EventMacro_ bindings as in AddController, with a keypad check
        /// on the way. KeypadModified is set when the keypad setup changes on types without the two
        /// listed colour screens.
        /// </summary>
        [HttpPost]
        [Route("updatecontroller")]
        public async Task<HardwareServiceResponse> UpdateController(HardwareServiceRequest request)
        {
            HardwareServiceResponse response = new();
            using (LockManager.Locker.WriteLock())
            {
                Controller ctrl = FentevoObjectCollection<Controller>.Get(request.Id);
                List<AdminRight> rights = new() {
                   new AdminRight(AdminRight.ObjectTypeEnum.MENU, AdminRight.ActionsEnum.EDIT, AdminRight.MenuActions.HW_SETTINGS.ToString()),
                   new AdminRight(AdminRight.ObjectTypeEnum.COMM_LINE, AdminRight.ActionsEnum.EDIT, FentevoObjectCollection<Communication>.Get(ctrl.Parent).Id.ToString())
                };

                if (!checkAdminAllRights(rights))
                {
                    InsufficientHardwareRights(ref response, AdminRight.ObjectTypeEnum.MENU, AdminRight.ActionsEnum.EDIT, AdminRight.MenuActions.HW_SETTINGS.ToString());
                    return response;
                }

                if (!CheckControllerChangeRequest(request, ref response, true))
                {
                    return response;
                }
                // The last argument is passed as string.Empty.
                HardwareRepository.UpdateController(request.Id, request.Name, (ControllerType)Enum.Parse(typeof(ControllerType), request.Type, true), string.Empty);

                List<string> filteredKeywords = new();
                List<string> filteredValues = new();
                List<MacroController> eventMacros = new();
                if (request.Keywords != null && request.Keywords.Count > 0)
                {
                    if (request.Keywords.Count == request.Values.Count)
                    {
                        // The three keypad values are taken from the request in the same pass that
                        // filters the keywords. A keyword the request omits stays null.
                        string KeypadModel = null, CustomKeypadId = null, CustomKeypadFile = null;
                        for (int i = 0, n = request.Keywords.Count; i < n; i++)
                        {
                            string keyword = request.Keywords[i];
                            string value = request.Values[i];
                            switch (keyword)
                            {
                                case "KeypadModel": KeypadModel = value; break;
                                case "CustomKeypadId": CustomKeypadId = value; break;
                                case "CustomKeypadFile": CustomKeypadFile = value; break;
                            }

                            if (!keyword.Contains("EventMacro_"))
                            {
                                filteredKeywords.Add(keyword);
                                filteredValues.Add(value);
                            }
                            else
                            {
                                int.TryParse(value, out int macroId);
                                int.TryParse(keyword.Substring(11), out int eventTypeId);
                                if (eventTypeId > 0 && macroId > 0)
                                {
                                    eventMacros.Add(new() { Controller = request.Id, EventTypeId = eventTypeId, Macro = macroId });
                                }
                            }
                        }

                        // Model value "9" with CustomKeypadId "-1" needs a non-empty
                        // CustomKeypadFile. Otherwise the call stops with Status 1 and a literal
                        // English message, which is flagged as already translated.
                        if (KeypadModel == "9" && CustomKeypadId == "-1" && string.IsNullOrEmpty(CustomKeypadFile))
                        {
                            response.Status = 1;
                            response.Message = "Custom keypad name is not selected!";
                            response.Translated = true;
                            return response;
                        }

                        List<ControllerParameter> parameters = ctrl.Parameters;
                        // Stored values are read before any parameter is written, so the
                        // comparison below is old against requested.
                        string model = ctrl.GetParameterValue("KeypadModel");
                        string keypadId = ctrl.GetParameterValue("CustomKeypadId");
                        string keypadFile = ctrl.GetParameterValue("CustomKeypadFile");
                        // Despite its name, this flag only says that the controller type supports
                        // neither COLOR_480x320 nor COLOR_1280X800. Controllers with either screen
                        // never get KeypadModified from this method.
                        bool keypadModelChanged = !FentevoDevices.CheckScreenResoluton(ctrl.Type, ScreenResoluton.COLOR_480x320) &&
                                                  !FentevoDevices.CheckScreenResoluton(ctrl.Type, ScreenResoluton.COLOR_1280X800);
                        // KeypadModified is set when the model moves into or out of "9", or the
                        // custom id or file changes. "9"→"3" sets it and "2"→"3" does not. Keys
                        // omitted from the request count as null, so leaving out CustomKeypadId
                        // while one is stored counts as a change.
                        if (
                            keypadModelChanged &&
                            (
                            model != KeypadModel && (model == "9" || KeypadModel == "9") ||
                            keypadId != CustomKeypadId ||
                            keypadFile != CustomKeypadFile
                            )
                            )
                        {
                            HardwareRepository.UpdateControllerParameter(ctrl.Id, "KeypadModified", "true");
                        }
                        // ReplaceParams is passed through. The macro bindings are stored right
                        // after.
                        HardwareRepository.UpdateControllerParameters(request.Id, filteredKeywords, filteredValues, request.ReplaceParams);
                        MacrosRepository.UpdateControllerEventMacros(request.Id, eventMacros);
                        SaveTraceMessage(ServiceIds.UpdateController, TraceAction.UPDATE, typeof(Controller), request.Id, $"Updated parameters of controller with id: {request.Id}");
                    }
                    else
                    {
                        // Status 1 with a literal message, the same form as the keypad rejection
                        // above.
                        response.Status = 1;
                        response.Message = "Number of keywords and values in parameters does not match!";
                        response.Translated = true;
                        return response;
                    }
                }

            }

            // InitController runs with the controller id after the write lock is released, unless
            // an early return above skipped it.
            if (request.RestartFENVIRO)
                await HardwareManager.Instance.InitController(request.Id);
            return response;
        }


        /// <summary>
        /// request.Id is a place id. The controller with a fingerprint reader on that place is
        /// found first, so a place without one returns CONTROLLER_NO_SUCH_CONTROLLER_IN_PLACE
        /// before any rights check. Rights are then RETR on the HW_SETTINGS menu and on that
        /// controller's line.
        /// </summary>
        [HttpPost]
        [Route("getfingercontrollerdataonplace")] // LocId
        public HardwareFingerprintResponse GetFingerControllerDataOnPlace(HardwareServiceRequest request)
        {
            // This read endpoint takes the write lock rather than a read lock.
            using (LockManager.Locker.WriteLock())
            {
                HardwareFingerprintResponse response = new HardwareFingerprintResponse();

                // try to find the controller with fingerprint reader ->
                Controller fingerController = HardwareManager.Instance.GetFingerControllerOnPlace(request.Id);
                if (fingerController == null)
                {
                    response.Status = (int)ServiceStatusValues.CONTROLLER_NO_SUCH_CONTROLLER_IN_PLACE;
                    return response;
                }

                // The place is used only for its name in the trace message.
                Place place = PlacesRepository.GetPlace(request.Id);

                List<AdminRight> rights = new()
                {
                   new AdminRight(AdminRight.ObjectTypeEnum.MENU, AdminRight.ActionsEnum.RETR, AdminRight.MenuActions.HW_SETTINGS.ToString()),
                   new AdminRight(AdminRight.ObjectTypeEnum.COMM_LINE, AdminRight.ActionsEnum.RETR, FentevoObjectCollection<Communication>.Get(fingerController.Parent).Id.ToString())
                };

                if (!checkAdminAllRights(rights))
                {
                    // The rights message is built in a HardwareServiceResponse and its Status,
                    // Message and Translated are copied into the fingerprint response.
                    HardwareServiceResponse errorResponse = new();
                    InsufficientHardwareRights(ref errorResponse, AdminRight.ObjectTypeEnum.MENU, AdminRight.ActionsEnum.RETR, AdminRight.MenuActions.HW_SETTINGS.ToString());
                    response.Status = errorResponse.Status;
                    response.Message = errorResponse.Message;
                    response.Translated = errorResponse.Translated;
                    return response;
                }

                response.FingerController = fingerController;
                // The settings are built from the controller's top-level device, the controller
                // itself and its readers, with false as the last flag. They are then flattened to
                // a data item list.
                response.FullFingerControllerData = HardwareManager.Instance.GetControllerSettings(fingerController.GetTopLevel(), fingerController, fingerController.Readers, false).ToDataItemList();

                SaveTraceMessage(ServiceIds.GetFingerControllerDataOnPlace, TraceAction.RETRIEVE, typeof(Controller), fingerController.Id,
                    $"Get finger controller for place: {place.Name}");
                return response;
            }
        }

        /// <summary>
        /// Rights are checked under a read lock in CheckControllerEditRights. The disconnect itself
        /// is called after that lock is released.
        /// </summary>
        [HttpPost]
        [Route("tempcontrollerdisconnect")]
        public ServiceResponseBase TempControllerDisconnect(HardwareServiceRequest request)
        {
            ServiceResponseBase response = new();
            if (!CheckControllerEditRights(request.Id, response))
            {
                return response;
            }
            // This only calls HardwareManager; no configuration repository is changed here.
            HardwareManager.Instance.TempControllerDisconnect(request.Id);
            SaveTraceMessage(ServiceIds.TempControllerDisconnect, TraceAction.EXECUTE, typeof(Controller), request.Id, "Temporary disconnect controller");
            return response;
        }

        [HttpPost]
        [Route("reconnectcontroller")]
        public ServiceResponseBase ReconnectController(HardwareServiceRequest request)
        {
            ServiceResponseBase response = new();
            if (!CheckControllerEditRights(request.Id, response))
            {
                return response;
            }
            // Same flow as TempControllerDisconnect: rights first, then the call outside the lock.
            HardwareManager.Instance.ReconnectController(request.Id);
            SaveTraceMessage(ServiceIds.ReconnectController, TraceAction.EXECUTE, typeof(Controller), request.Id, "Reconnect controller");
            return response;
        }

        /// <summary>
        /// Checks EDIT on the HW_SETTINGS menu and on the controller's line. The response is a
        /// ServiceResponseBase, and the InsufficientHardwareRights overloads take only the two
        /// derived response types by ref. The message is therefore built in a temporary
        /// HardwareServiceResponse and its three fields copied over.
        /// </summary>
        private bool CheckControllerEditRights(int controllerId, ServiceResponseBase response)
        {
            using (LockManager.Locker.ReadLock())
            {
                // Get is used without a null check, and its Parent leads to the line in the right.
                Controller ctrl = FentevoObjectCollection<Controller>.Get(controllerId);
                List<AdminRight> rights = new() {
                   new AdminRight(AdminRight.ObjectTypeEnum.MENU, AdminRight.ActionsEnum.EDIT, AdminRight.MenuActions.HW_SETTINGS.ToString()),
                   new AdminRight(AdminRight.ObjectTypeEnum.COMM_LINE, AdminRight.ActionsEnum.EDIT, FentevoObjectCollection<Communication>.Get(ctrl.Parent).Id.ToString())
                };
                if (checkAdminAllRights(rights))
                {
                    return true;
                }
            }
            // This runs after the read lock is released, since it only fills response objects.
            HardwareServiceResponse errorResponse = new();
            InsufficientHardwareRights(ref errorResponse, AdminRight.ObjectTypeEnum.MENU, AdminRight.ActionsEnum.EDIT, AdminRight.MenuActions.HW_SETTINGS.ToString());
            response.Status = errorResponse.Status;
            response.Message = errorResponse.Message;
            response.Translated = errorResponse.Translated;
            return false;
        }

        /// <summary>
        /// Validates a reader add (isUpdate false, request.Id is the parent controller) or update
        /// (isUpdate true, request.Id is the reader). The checks cover type, name, device number,
        /// ids and keyword shape, then number uniqueness on the controller, then addresses of
        /// external readers. Without at least one valid keyword the request is rejected.
        /// </summary>
        private bool CheckReaderChangeRequest(HardwareServiceRequest request, ref HardwareServiceResponse response, bool isUpdate)
        {
            using (LockManager.Locker.ReadLock())
            {
                // check for valid type
                if (!Enum.TryParse(request.Type, out ReaderType readerType))
                {
                    // Case-sensitive parse, as for controllers; the endpoints parse again with
                    // ignoreCase only after this check.
                    response.Status = (int)ServiceStatusValues.SERVICE_CALL_INVALID_TYPE_OF_READER;
                    response.Message = "csm_invalid_reader_type";
                    response.Translated = false;
                    return false;
                }

                // check for name not empty
                if (string.IsNullOrEmpty(request.Name))
                {
                    response.Status = (int)ServiceStatusValues.SERVICE_CALL_DATA_READER_MISSING_NAME;
                    response.Message = "csm_reader_name_is_not_set";
                    response.Translated = false;
                    return false;
                }

                // check for valid device number
                if (request.DeviceNumber == 0)
                {
                    // A device number of 0 is rejected here with the missing-name status value.
                    // The endpoints later also enforce an upper bound.
                    response.Status = (int)ServiceStatusValues.SERVICE_CALL_DATA_READER_MISSING_NAME;
                    response.Message = "csm_reader_number_0_is_not_valid";
                    response.Translated = false;
                    return false;
                }

                // check for valid id's in creation requests
                if (!isUpdate && (request.Id < 1 || FentevoObjectCollection<Controller>.GetIfSet(request.Id) == null))
                {
                    response.Status = (int)ServiceStatusValues.READER_NO_SUCH_CONTROLLER_FOR_READER_DATA_CREATE;
                    response.Message = "csm_parent_controller_id_is_not_set_correctly";
                    response.Translated = false;
                    return false;
                }

                // check for valid id's in update requests
                if (isUpdate && (request.Id < 1 || FentevoObjectCollection<Reader>.GetIfSet(request.Id) == null))
                {
                    // Message keeps the key with the id appended, while ClientMessage carries the
                    // key, " = " and the id as separate parts.
                    response.Status = (int)ServiceStatusValues.READER_NO_SUCH_READER_FOR_READER_DATA_UPDATE;
                    response.Message = "csm_can_t_find_reader_with_id" + request.Id.ToString();
                    response.ClientMessage = new();
                    response.AddMessagePart(new("csm_can_t_find_reader_with_id"));
                    response.AddMessagePart(new(" = ", true));
                    response.AddMessagePart(new(request.Id.ToString(), true));
                    return false;
                }

                // check if keyword, value count matches
                if (request.Keywords != null &&
                    request.Keywords.Count > 0 &&
                    !request.Keywords.GroupBy(k => k).Any(k => k.Count() > 1) &&
                    request.Values != null &&
                    request.Keywords.Count == request.Values.Count)
                {

                    // For an update, the reader and its controller are loaded. For an add there is
                    // no reader yet and the controller comes from request.Id.
                    Reader reader;
                    Controller controller;
                    if (isUpdate)
                    {
                        reader = HardwareRepository.GetReaderById(request.Id);
                        controller = HardwareRepository.GetControllerById(reader.Parent);
                    }
                    else
                    {
                        reader = null;
                        controller = HardwareRepository.GetControllerById(request.Id);
                    }

                    // check if reader with same number is not present (exceptions for I/O)
                    if (controller.Readers.Any(r =>
                    {
                        // On update the reader is not compared with itself, so keeping its own
                        // number is allowed.
                        if (isUpdate && r.Id == request.Id) return false;
                        if (r.ReaderNumber != request.DeviceNumber) return false;
                        // Numbers clash only within the same class: IO readers with IO readers,
                        // and non-IO with non-IO. An IO reader 2 and a Wiegand reader 2 can both
                        // exist on one controller; two Wiegand readers numbered 2 cannot.
                        if ((readerType == ReaderType.IO && r.Type == ReaderType.IO) ||
                            (readerType != ReaderType.IO && r.Type != ReaderType.IO)) return true;
                        return false;
                    }))
                    {
                        response.Status = (int)ServiceStatusValues.SERVICE_CALL_DATA_PASSAGE_NUMBER_IN_USE;
                        response.Message = "csm_reader_number_is_in_use";
                        response.Translated = false;
                        return false;
                    }

                    // check for address of client readers
                    if (FentevoDevices.IsExternalReader(readerType))
                    {
                        // Address checks run against the controller's own line by default.
                        Communication comm = HardwareRepository.GetCommunicationById(controller.Parent);
                        // On update only the reader's own address parameter is checked. On add
                        // only the ConnectedPassages addresses are checked, not a Tag or
                        // CommAddress sent in the keywords.
                        if (isUpdate)
                        {
                            switch (readerType)
                            {
                                case ReaderType.Wiegand:
                                case ReaderType.OSDP:
                                case ReaderType.wOSDP:
                                    // Wiegand, OSDP and wOSDP use the Tag parameter as address
                                    int address = request.GetValue("Tag")?.ConvertOrDefault<int>() ?? 0;
                                    // A missing or unconvertible Tag becomes 0 before it reaches
                                    // CheckAddress. The reader being updated goes in as well.
                                    if (!HardwareRepository.CheckAddress(comm, address, reader))
                                    {
                                        response.Status = (int)ServiceStatusValues.SERVICE_CALL_CONTROLLER_ADDRESS_IN_USE;
                                        response.Message = "hw_protocol_reader_address_in_use";
                                        response.Translated = false;
                                        return false;
                                    }
                                    break;
                                case ReaderType.SecardNetworked:
                                case ReaderType.SecardNetworked_v8:
                                case ReaderType.EC10:
                                case ReaderType.EC10wkSlave:
                                    // networked readers are addressed on their own communication line
                                    int HMid = request.GetValue("CommLineId")?.ConvertOrDefault<int>() ?? 0;
                                    // CommLineId and CommAddress fall back to 0. A positive
                                    // CommLineId moves the check onto that other line, so a
                                    // networked reader is compared with devices on the line it
                                    // talks through.
                                    int commAddress = request.GetValue("CommAddress")?.ConvertOrDefault<int>() ?? 0;
                                    Communication commLine = comm;
                                    if (HMid > 0)
                                    {
                                        commLine = HardwareRepository.GetCommunicationById(HMid);
                                    }
                                    if (!HardwareRepository.CheckAddress(commLine, commAddress, reader))
                                    {
                                        response.Status = (int)ServiceStatusValues.SERVICE_CALL_CONTROLLER_ADDRESS_IN_USE;
                                        response.Message = "hw_protocol_reader_address_in_use";
                                        response.Translated = false;
                                        return false;
                                    }
                                    break;
                            }
                        }
                        else
                        {
                            // Unlike the controller check, this set starts empty, so only
                            // duplicates among the passages themselves and clashes with readers
                            // already on the line are found.
                            HashSet<int> listAddress = new();
                            foreach (var passage in (request.ConnectedPassages ?? new List<ConnectedPassage>()).Where(cp => cp.PassageAdd && FentevoDevices.IsExternalReader(cp.ReaderType) && cp.ReaderAddress > 0))
                            {
                                if (!listAddress.Add(passage.ReaderAddress) || !HardwareRepository.CheckAddress<Reader>(comm, passage.ReaderAddress, null))
                                {
                                    response.Status = (int)ServiceStatusValues.SERVICE_CALL_CONTROLLER_ADDRESS_IN_USE;
                                    response.Message = "hw_protocol_reader_address_in_use";
                                    response.Translated = false;
                                    return false;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Covers missing, repeated or mismatched keywords and values.
                    response.Status = (int)ServiceStatusValues.SERVICE_CALL_INVALID_READER_PARAMETERS;
                    response.Message = "csm_invalid_reader_parameters";
                    response.Translated = false;
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Needs EDIT on the HW_SETTINGS menu and on the reader's line, and the request must pass
        /// the validator in update mode. The device number is then range-checked, and the name,
        /// type, number and, when present, parameters are written. The reader, not the controller,
        /// is initialised afterwards.
        /// </summary>
        [HttpPost]
        [Route("updatereader")]
        public async Task<HardwareServiceResponse> UpdateReader(HardwareServiceRequest request)
        {
            HardwareServiceResponse response = new();
            using (LockManager.Locker.WriteLock())
            {
                // Reader and controller are loaded with Get before the rights check, without null
                // checks.
                Reader rdr = FentevoObjectCollection<Reader>.Get(request.Id);
                Controller ctrl = FentevoObjectCollection<Controller>.Get(rdr.Parent);
                List<AdminRight> rights = new()
                {
                   new AdminRight(AdminRight.ObjectTypeEnum.MENU, AdminRight.ActionsEnum.EDIT, AdminRight.MenuActions.HW_SETTINGS.ToString()),
                   new AdminRight(AdminRight.ObjectTypeEnum.COMM_LINE, AdminRight.ActionsEnum.EDIT, FentevoObjectCollection<Communication>.Get(ctrl.Parent).Id.ToString())
                };

                if (!checkAdminAllRights(rights))
                {
                    InsufficientHardwareRights(ref response, AdminRight.ObjectTypeEnum.MENU, AdminRight.ActionsEnum.EDIT, AdminRight.MenuActions.HW_SETTINGS.ToString());
                    return response;
                }

                if (!CheckReaderChangeRequest(request, ref response, true))
                {
                    return response;
                }

                // The comparison is case-sensitive against the member name, matching the
                // case-sensitive TryParse in the validator.
                if (request.Type == ReaderType.IO.ToString())
                {
                    // if type is IO we may modify only one in and out pair
                    var devDescriptor = FentevoDevices.GetByControllerType(ctrl.Type);
                    // IO numbers are limited by maxOutputs of the controller type's descriptor.
                    // With maxOutputs 4, number 5 is rejected and the client gets the parts
                    // hw_alert_invalid_reader_number and "1 - 4".
                    if (request.DeviceNumber <= 0 || request.DeviceNumber > devDescriptor.maxOutputs)
                    {
                        response.Status = (int)ServiceStatusValues.SERVICE_CALL_INVALID_INPUT_PARAM;
                        response.ClientMessage = new();
                        response.AddMessagePart(new("hw_alert_invalid_reader_number"));
                        response.AddMessagePart(new("1 - " + devDescriptor.maxOutputs.ToString(), true));
                        return response;
                    }
                }
                else
                {
                    // Non-IO readers are limited to 1–30 whatever the controller type.
                    if (request.DeviceNumber <= 0 || request.DeviceNumber > 30)
                    {
                        response.Status = (int)ServiceStatusValues.SERVICE_CALL_INVALID_INPUT_PARAM;
                        response.ClientMessage = new();
                        response.AddMessagePart(new("hw_alert_invalid_reader_number"));
                        response.AddMessagePart(new("1 - " + 30.ToString(), true));
                        return response;
                    }
                }

                // Parsing with ignoreCase cannot fail here, because the validator already accepted
                // the name.
                HardwareRepository.UpdateReader(request.Id, request.Name, (ReaderType)Enum.Parse(typeof(ReaderType), request.Type, true), request.DeviceNumber);

                // ReplaceParams is passed through. Without keywords nothing is traced, although
                // the reader row was already updated.
                if (request.Keywords != null && request.Keywords.Count > 0)
                {
                    HardwareRepository.UpdateReaderParameters(request.Id, request.Keywords, request.Values, request.ReplaceParams);
                    SaveTraceMessage(ServiceIds.UpdateReader, TraceAction.UPDATE, typeof(Reader), request.Id, $"Updated parameters of reader with id: {request.Id}");
                }

            }

            if (request.RestartFENVIRO)
                await HardwareManager.Instance.InitReader(request.Id);
            return response;
        }

        /// <summary>
        /// request.Id is the controller id. A missing controller is reported before the rights
        /// check. After rights, validation and the number range check, either one reader is built
        /// from the request, or readers are built from ConnectedPassages and the request's own
        /// name, type and number are not used to create one.
        /// </summary>
        [HttpPost]
        [Route("addreader")]
        public async Task<HardwareServiceResponse> AddReader(HardwareServiceRequest request)
        {
            HardwareServiceResponse response = new();

            using (LockManager.Locker.WriteLock())
            {
                // Unlike the other endpoints here, the controller is fetched through
                // HardwareRepository.GetController and checked for null.
                Controller controller = HardwareRepository.GetController(request.Id);
                if (controller == null)
                {
                    response.Status = (int)ServiceStatusValues.SERVICE_CALL_NO_SUCH_CONTROLLER;
                    response.ClientMessage = new();
                    response.AddMessagePart(new("csh_cant_find_controller_with_id"));
                    response.AddMessagePart(new(": ", true));
                    response.AddMessagePart(new(request.Id.ToString()));
                    return response;
                }

                // Rights are EDIT on the HW_SETTINGS menu and on the controller's line.
                List<AdminRight> rights = new() {
                   new AdminRight(AdminRight.ObjectTypeEnum.MENU, AdminRight.ActionsEnum.EDIT, AdminRight.MenuActions.HW_SETTINGS.ToString()),
                   new AdminRight(AdminRight.ObjectTypeEnum.COMM_LINE, AdminRight.ActionsEnum.EDIT, FentevoObjectCollection<Communication>.Get(controller.Parent).Id.ToString())
                };

                if (!checkAdminAllRights(rights))
                {
                    InsufficientHardwareRights(ref response, AdminRight.ObjectTypeEnum.MENU, AdminRight.ActionsEnum.EDIT, AdminRight.MenuActions.HW_SETTINGS.ToString());
                    return response;
                }

                if (!CheckReaderChangeRequest(request, ref response, false))
                {
                    return response;
                }

                if (request.Type == ReaderType.IO.ToString())
                {
                    // if type is IO we may modify only one in and out pair
                    var devDescriptor = FentevoDevices.GetByControllerType(controller.Type);
                    if (request.DeviceNumber <= 0 || request.DeviceNumber > devDescriptor.maxOutputs)
                    {
                        response.Status = (int)ServiceStatusValues.SERVICE_CALL_INVALID_INPUT_PARAM;
                        response.ClientMessage = new();
                        response.AddMessagePart(new("hw_alert_invalid_reader_number"));
                        response.AddMessagePart(new("1 - " + devDescriptor.maxOutputs.ToString(), true));
                        return response;
                    }
                }
                else
                {
                    if (request.DeviceNumber <= 0 || request.DeviceNumber > 30)
                    {
                        response.Status = (int)ServiceStatusValues.SERVICE_CALL_INVALID_INPUT_PARAM;
                        response.ClientMessage = new();
                        response.AddMessagePart(new("hw_alert_invalid_reader_number"));
                        response.AddMessagePart(new("1 - " + 30.ToString(), true));
                        return response;
                    }
                }

                // A passage list in which no entry has PassageAdd counts as absent, so the
                // single-reader path is taken.
                if (request.ConnectedPassages == null || request.ConnectedPassages.Count(p => p.PassageAdd) == 0)
                {
                    // The type is parsed again with ignoreCase; the validator has already made
                    // sure the name parses.
                    Reader rdr = HardwareRepository.AddReader(request.Id, (ReaderType)Enum.Parse(typeof(ReaderType), request.Type, true), request.Name, request.DeviceNumber);

                    if (request.Keywords != null && request.Keywords.Count > 0)
                    {
                        // New readers always store their parameters with replace set to false,
                        // whatever ReplaceParams says.
                        HardwareRepository.UpdateReaderParameters(rdr.Id, request.Keywords, request.Values, false);
                        SaveTraceMessage(ServiceIds.AddReader, TraceAction.CREATE, typeof(Reader), request.Id, $"Added reader with id: {rdr.Id}, to controller with id: {request.Id}");
                    }

                    // Only this path returns the new reader id. The passage path leaves Id at 0,
                    // and the client learns the new readers some other way.
                    response.Id = rdr.Id;
                }
                else
                {
                    ConnectReadersWithPassages(controller, request.ConnectedPassages, request.AddAllReaders);
                }
            }

            // The controller in request.Id is initialised, not a single reader, since one call may
            // have created several readers.
            if (request.RestartFENVIRO)
                await HardwareManager.Instance.InitController(request.Id);
            return response;
        }

        /// <summary>
        /// Needs EDIT on the HW_SETTINGS menu and on the reader's line. The rights message still
        /// names DELT. The reader and its controller are loaded before the rights check, and the
        /// controller id is kept for the trace text.
        /// </summary>
        [HttpPost]
        [Route("deletereader")]
        public async Task<HardwareServiceResponse> DeleteReader(HardwareServiceRequest request)
        {
            HardwareServiceResponse response = new();
            using (LockManager.Locker.WriteLock())
            {
                Reader rdr = FentevoObjectCollection<Reader>.Get(request.Id);
                Controller ctrl = FentevoObjectCollection<Controller>.Get(rdr.Parent);
                List<AdminRight> rights = new() {
                   new AdminRight(AdminRight.ObjectTypeEnum.MENU, AdminRight.ActionsEnum.EDIT, AdminRight.MenuActions.HW_SETTINGS.ToString()),
                   new AdminRight(AdminRight.ObjectTypeEnum.COMM_LINE, AdminRight.ActionsEnum.EDIT, FentevoObjectCollection<Communication>.Get(ctrl.Parent).Id.ToString())
                };

                if (!checkAdminAllRights(rights))
                {
                    InsufficientHardwareRights(ref response, AdminRight.ObjectTypeEnum.MENU, AdminRight.ActionsEnum.DELT, AdminRight.MenuActions.HW_SETTINGS.ToString());
                    return response;
                }

                // Deleted without a validator.
                HardwareRepository.DeleteReader(request.Id);

                SaveTraceMessage(ServiceIds.DeleteReader, TraceAction.DELETE, typeof(Reader), request.Id, $"Deleted reader with id: {request.Id}, on controller with id: {ctrl.Id}");
            }

            // InitReader gets the deleted reader's id after the lock is released.
            if (request.RestartFENVIRO)
                await HardwareManager.Instance.InitReader(request.Id);

            return response;
        }

        /// <summary>
        /// With a single right in the list, "any" is the same as requiring RETR on the HW_SETTINGS
        /// menu.
        /// </summary>
        [HttpPost]
        [Route("freereaders")]
        public HardwareServiceResponse GetFreeReaders(HardwareServiceRequest request)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                HardwareServiceResponse response = new();

                List<AdminRight> rights = new()
                {
                    new AdminRight(AdminRight.ObjectTypeEnum.MENU, AdminRight.ActionsEnum.RETR, AdminRight.MenuActions.HW_SETTINGS.ToString())
                };

                if (!checkAdminAnyRights(rights))
                {
                    InsufficientHardwareRights(ref response, AdminRight.ObjectTypeEnum.MENU, AdminRight.ActionsEnum.RETR, AdminRight.MenuActions.HW_SETTINGS.ToString());
                    return response;
                }

                List<Reader> readers = new();
                // The list comes straight from the repository; the empty list assigned above is
                // replaced.
                readers = HardwareRepository.GetFreeReaders();

                response.Readers = readers;
                SaveTraceMessage(ServiceIds.GetFreeReaders, TraceAction.RETRIEVE, typeof(Reader), 0, $"Got free readers");
                return response;
            }
        }

        /// <summary>
        /// Needs EDIT on the HW_SETTINGS menu and on the line. Unlike updatecommline, the
        /// parameters go to the repository without CheckCommunicationLineChangeRequest, so
        /// connection conflicts, keyword shape and the V9Plus rule are not checked.
        /// </summary>
        [HttpPost]
        [Route("updatecommparameters")]
        public async Task<HardwareServiceResponse> UpdateCommunicationParameters(HardwareServiceRequest request)
        {
            HardwareServiceResponse response = new();
            using (LockManager.Locker.WriteLock())
            {
                List<AdminRight> rights = new() {
                   new AdminRight(AdminRight.ObjectTypeEnum.MENU, AdminRight.ActionsEnum.EDIT, AdminRight.MenuActions.HW_SETTINGS.ToString()),
                   new AdminRight(AdminRight.ObjectTypeEnum.COMM_LINE, AdminRight.ActionsEnum.EDIT, request.Id.ToString())
                };

                if (!checkAdminAllRights(rights))
                {
                    InsufficientHardwareRights(ref response, AdminRight.ObjectTypeEnum.MENU, AdminRight.ActionsEnum.EDIT, AdminRight.MenuActions.HW_SETTINGS.ToString());
                    return response;
                }

                HardwareRepository.UpdateCommunicationParameters(request.Id, request.Keywords, request.Values, request.ReplaceParams);
                SaveTraceMessage(ServiceIds.UpdateCommParameters, TraceAction.UPDATE, typeof(Communication), request.Id, $"Updated parameters for communcation line with id: {request.Id}");
            }

            if (request.RestartFENVIRO)
                await HardwareManager.Instance.InitCommunication(request.Id);
            return response;
        }

        /// <summary>
        /// Needs RETR on the menu and on the line. This read endpoint holds the write lock for the
        /// whole call.
        /// </summary>
        [HttpPost]
        [Route("readcommparameters")]
        public HardwareServiceResponse ReadCommunicationParameters(HardwareServiceRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                HardwareServiceResponse response = new();

                List<AdminRight> rights = new() {
                   new AdminRight(AdminRight.ObjectTypeEnum.MENU, AdminRight.ActionsEnum.RETR, AdminRight.MenuActions.HW_SETTINGS.ToString()),
                   new AdminRight(AdminRight.ObjectTypeEnum.COMM_LINE, AdminRight.ActionsEnum.RETR, request.Id.ToString())
                };

                if (!checkAdminAllRights(rights))
                {
                    InsufficientHardwareRights(ref response, AdminRight.ObjectTypeEnum.MENU, AdminRight.ActionsEnum.RETR, AdminRight.MenuActions.HW_SETTINGS.ToString());
                    return response;
                }

                List<CommunicationParameter> parameters = HardwareRepository.ReadCommunicationParameters(request.Id);

                response.Parameters = parameters;
                SaveTraceMessage(ServiceIds.ReadCommParameters, TraceAction.RETRIEVE, typeof(Communication), request.Id, $"Read parameters for communcation line with id: {request.Id}");
                return response;
            }
        }

        /// <summary>
        /// Meant for user sessions only. It returns an encrypted key only when the session has a
        /// user, the licence check haveLicense(9, 0) passes and both settings flags read here are
        /// true (each defaults to false). The user must also have an active mobile card. In every
        /// other case CustomV9CommunicationKey is empty and a warning is logged. The trace is
        /// written on every path.
        /// </summary>
        [HttpPost]
        [Route("getcustomcommunicationkey")]
        public HardwareServiceResponse GetCustomV9CommunicationKey(HardwareServiceRequest request)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                HardwareServiceResponse response = new();
                try
                {
                    // Every condition must hold. The null checks on sessionData and User come
                    // before their members are read.
                    if (
                        sessionData != null &&
                        sessionData.SessionType == SessionTypes.User &&
                        sessionData.User != null &&
                        CodeksConfigManager.haveLicense(9, 0) &&
                        SettingsRepository.GetValue("UseCustomV9CommKey", false) &&
                        SettingsRepository.GetValue("AllowCodeksMobilityAccess", false)
                        )
                    {
                        // Only the first active card flagged MobileCard matters. Without one the
                        // key stays empty and nothing is logged.
                        var userCard = UserCardsRepository.GetActiveByUserId(sessionData.User.Id).FirstOrDefault(uc => uc.MobileCard);
                        if (userCard == null)
                        {
                            response.CustomV9CommunicationKey = string.Empty;
                        }
                        else
                        {
                            string key = null;
                            // The key is returned Base64-encoded, encrypted through
                            // request.PublicKeyXml, and the out value goes back separately as
                            // EncryptionKey.
                            response.CustomV9CommunicationKey = HardwareManager.Instance.GetBase64EncryptedCommunicationKey(request.PublicKeyXml, out key);
                            response.EncryptionKey = key;
                        }
                    }
                    else
                    {
                        response.CustomV9CommunicationKey = string.Empty;
                        log.LogMessage(Message.jmwMsgWrnScsStr, "Conditions for key retrieval have not been met", "");
                    }
                }
                catch (CodeksACLException ex)
                {
                    // An ACL exception also means an empty key, logged as incorrect session data.
                    response.CustomV9CommunicationKey = string.Empty;
                    log.LogMessage(Message.jmwMsgWrnScsStr, "Incorrect session data", "");
                }
                catch (Exception ex)
                {
                    // Other exceptions are logged with details, and the response keeps whatever
                    // was set before the failure.
                    log.LogMessage(Message.jmwMsgWrnScsStr, "Failed to retrieve V9CommunicationKey", "", nameof(GetCustomV9CommunicationKey), ex);
                }
                SaveTraceMessage(ServiceIds.GetCustomCommunicationKey, TraceAction.RETRIEVE, typeof(Communication), 0);
                return response;
            }
        }

        /// <summary>
        /// Creates one reader on the controller for each passage marked PassageAdd and ties it to a
        /// place. With addAllReaders a new Passage place is created for each reader. Otherwise the
        /// reader is linked to the existing passage in ConnectedPassageId, or to none. Default
        /// parameters for each reader type are loaded and patched from the passage fields. A null
        /// list does nothing.
        /// </summary>
        public static void ConnectReadersWithPassages(Controller controller, List<ConnectedPassage> connectedPassageList, bool addAllReaders = false)
        {
            if (connectedPassageList == null)
                return;
            // The controller's stored parameters are read from the object collection, and the
            // "Place" one gives the place the controller sits on.
            var controllerPlaces = FentevoObjectCollection<ControllerParameter>.GetByPropertyIfSet("Parent", controller.Id);

            ControllerParameter place = controllerPlaces.Find(x => x.Keyword == "Place");
            // New passages go under this parent. It stays 0 when the controller has no Place
            // parameter, when the value is not a positive number, or when the place cannot be
            // found.
            int parentOnWhichControllerIsLocated = 0;
            if (place != null)
            {
                if (int.TryParse(place.Value, out int controllerPlacesId) && controllerPlacesId > 0)
                {
                    Place placeOnWhichControllerIsLocated = PlacesRepository.GetPlace(controllerPlacesId);
                    if (placeOnWhichControllerIsLocated != null)
                    {
                        // A controller placed on a Passage or Kiosk puts its new passages beside
                        // that place, under its parent. Any other place type becomes the parent
                        // itself. Example: a controller on room 12 gives passages under 12, while
                        // one on passage 30 inside room 12 also gives 12.
                        if (placeOnWhichControllerIsLocated.Type == PlaceTypes.Passage || placeOnWhichControllerIsLocated.Type == PlaceTypes.Kiosk) 
                        {
                            parentOnWhichControllerIsLocated = placeOnWhichControllerIsLocated.Parent;
                        }
                        else
                        {
                            parentOnWhichControllerIsLocated = placeOnWhichControllerIsLocated.Id;
                        } 
                    }
                }
            }

            foreach (ConnectedPassage cp in connectedPassageList.Where(cp => cp.PassageAdd))
            {
                // A fresh Place is created for every passage. In the linking branch it is only
                // replaced when the existing passage is found, and the later Id > 0 checks decide
                // whether any place is attached.
                Place usedPlace = new();
                if (addAllReaders)
                {
                    // create new place that is linked to reader; 
                    usedPlace.Name = cp.PassageName;
                    usedPlace.isTimeAttendance = cp.PassageIsTA;
                    usedPlace.Type = PlaceTypes.Passage;
                    usedPlace.Parent = parentOnWhichControllerIsLocated;
                    if (cp.hasBluetooth)                      
                    {
                        usedPlace.HasBluetooth = true;
                        usedPlace.BluetoothDeviceName = cp.BluetoothDeviceName;
                    }
                    // The new place is added before the reader exists. The reader link is written
                    // afterwards through UpdatePlace.
                    PlacesRepository.Add(usedPlace);
                }
                else // user selected existing passage to be linked with, update that passage and hardware
                {
                    // Zero or negative ids, and ids that do not resolve to a place, leave the
                    // reader unlinked.
                    if (cp.ConnectedPassageId > 0)
                        usedPlace = PlacesRepository.GetPlace(cp.ConnectedPassageId) ?? usedPlace;
                }

                // in xml default values, replace parameters with connectedpassage values
                List<ReaderParameter> readerParameterDefaults = HardwareDefaultsRepository.GetDefaultReaderParametersList(cp.ReaderType);
                // Each default parameter is patched in place, and the patched list is the one
                // stored with the reader below.
                foreach (ReaderParameter rp in readerParameterDefaults)
                {
                    // Place is set only when a place with a positive id was resolved; otherwise
                    // the default stays.
                    if (rp.Keyword == "Place" && usedPlace.Id > 0) rp.Value = usedPlace.Id.ToString();
                    if (rp.Keyword == "Invert" && cp.ReaderInvert) rp.Value = "true";
                    // The door and input numbers select the keyword: ReaderDoor 2 sets "Door2",
                    // and ReaderInput 3 sets both Blocked and "UnblockSourceI3" to "true". A
                    // negative ReaderInput leaves Blocked at its default.
                    if (rp.Keyword == "Door" + cp.ReaderDoor.ToString()) rp.Value = "true";
                    if (rp.Keyword == "Blocked" && cp.ReaderInput >= 0) rp.Value = "true";
                    if (rp.Keyword == "UnblockSourceI" + cp.ReaderInput.ToString()) rp.Value = "true";
                    // Direction is always overwritten with the numeric value of the passage's
                    // direction.
                    if (rp.Keyword == "Direction") rp.Value = ((int)cp.ReaderDirection).ToString();
                    switch (cp.ReaderType)
                    {
                        case ReaderType.Wiegand:
                        case ReaderType.OSDP:
                        case ReaderType.wOSDP:
                            // Tag takes the passage address only when it is 0–249 or exactly 255.
                            // Example: 252 keeps the default Tag.
                            if (rp.Keyword == "Tag" && cp.ReaderAddress >= 0 && (cp.ReaderAddress < 250 || cp.ReaderAddress == 255)) rp.Value = cp.ReaderAddress.ToString();
                            break;
                        case ReaderType.SecardNetworked:
                        case ReaderType.SecardNetworked_v8:
                        case ReaderType.EC10:
                            if (rp.Keyword == "CommAddress" && cp.ReaderAddress >= 0 && (cp.ReaderAddress < 250 || cp.ReaderAddress == 255)) rp.Value = cp.ReaderAddress.ToString();
                            // Networked readers get the controller's line as their CommLineId.
                            if (rp.Keyword == "CommLineId") rp.Value = controller.Parent.ToString();
                            break;
                        case ReaderType.EC10wkSlave:
                            if (rp.Keyword == "CommAddress" && cp.ReaderAddress >= 0 && (cp.ReaderAddress < 250 || cp.ReaderAddress == 255)) rp.Value = cp.ReaderAddress.ToString();
                            // EC10wkSlave gets the controller's line and device type EC10Slave
                            // only under an EC10 controller. Under any other controller it gets
                            // CommLineId "0" and EC10TwoDoorWireLess.
                            if (rp.Keyword == "CommLineId")
                            {
                                if (controller.Type == ControllerType.EC10)
                                    rp.Value = controller.Parent.ToString();
                                else
                                    rp.Value = "0";
                            }
                            if (rp.Keyword == "CommDeviceType")
                            {
                                if (controller.Type == ControllerType.EC10)
                                    rp.Value = ((int)ControllerDeviceType.EC10Slave).ToString();
                                else
                                    rp.Value = ((int)ControllerDeviceType.EC10TwoDoorWireLess).ToString();
                            }
                            break;
                        case ReaderType.Modbus:
                        case ReaderType.ModbusInput:
                        case ReaderType.ModbusOutput:
                        case ReaderType.ModbusRelay:
                            // Modbus types take Tag and Parameter from ReaderParameter0 and
                            // ReaderParameter1 when each is 0–255.
                            if (rp.Keyword == "Tag" && cp.ReaderParameter0 >= 0 && cp.ReaderParameter0 <= 255) rp.Value = cp.ReaderParameter0.ToString();
                            if (rp.Keyword == "Parameter" && cp.ReaderParameter1 >= 0 && cp.ReaderParameter1 <= 255) rp.Value = cp.ReaderParameter1.ToString();
                            break;
                        default:
                            break;
                    }
                }

                Reader ctrlRdr = new Reader();
                // Without a name the reader is called "Reader" plus its number, e.g. "Reader3".
                ctrlRdr.Name = (cp.ReaderName == null) ? "Reader" + cp.ReaderNumber.ToString() : cp.ReaderName;
                ctrlRdr.Type = cp.ReaderType;
                ctrlRdr.Parent = controller.Id;
                ctrlRdr.ReaderNumber = cp.ReaderNumber;
                // ConnectedPlace is set on the reader only for newly created places; existing
                // passages are linked through UpdateReaders below.
                if (addAllReaders && usedPlace.Id > 0)
                {
                    ctrlRdr.ConnectedPlace = usedPlace.Id;
                }

                // ctrlRdr.Id is read after this call to link the place.
                HardwareRepository.AddReader(ctrlRdr, readerParameterDefaults);

                if (usedPlace.Id > 0)
                {
                    if (addAllReaders)
                    {
                        // connect Id of reader
                        usedPlace.ConnectedReader = ctrlRdr.Id;
                        // The new place records the reader id and is saved together with the
                        // reader.
                        PlacesRepository.UpdatePlace(usedPlace, ctrlRdr);
                    }
                    else
                    {
                        // link the existing passage with the new reader
                        PlacesRepository.UpdateReaders(usedPlace.Id, ctrlRdr.Id);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the image captured by the session's current enrollment task as Base64 text, with
        /// response caching switched off. Without the FINGERPRINTS EDIT right, without an image, or
        /// on any exception, an empty string is returned. A State that is not an enrollment
        /// operation fails the cast, and that is caught here.
        /// </summary>
        [HttpPost]
        [Route("getfingerimage")]
        [ResponseCache(Duration = 0, Location = ResponseCacheLocation.None, NoStore = true)]
        public string GetFingerImage()
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                string imageData = "";
                List<AdminRight> rights = new() { new AdminRight(AdminRight.ObjectTypeEnum.MENU, AdminRight.ActionsEnum.EDIT, AdminRight.MenuActions.FINGERPRINTS.ToString()) };
                if (!checkAdminAnyRights(rights))
                {
                    return imageData;
                }

                try
                {
                    FentevoOperationEnrollFinger fingerOperation = (FentevoOperationEnrollFinger)sessionData.FingerEnrollTask.State;
                    // Only a non-null operation whose template holds an image produces data.
                    // Otherwise the failure is logged and "" is returned.
                    if (fingerOperation != null && fingerOperation.Template.TemplateImage != null)
                    {
                        using (MemoryStream ms = new())
                        {
                            // The result is the raw image bytes in Base64. The trace and success
                            // log are written only on this path.
                            imageData = Convert.ToBase64String(fingerOperation.Template.TemplateImage);
                            SaveTraceMessage(ServiceIds.GetFingerImage, TraceAction.RETRIEVE, typeof(FingerTemplate), 0);
                            log.LogMessage(Message.jmwMsgScsScsStr, "Retrieved finger image.", "", nameof(GetFingerImage));
                        }
                    }
                    else
                    {
                        log.LogMessage(Message.jmwMsgFlrScsStr, "Finger image not available.", "", nameof(GetFingerImage));
                    }
                }
                catch (Exception ex)
                {
                    log.LogMessage(Message.jmwMsgFlrScsStr, "Error retrieving finger image.", "", nameof(GetFingerImage), ex);
                }
                return imageData;
            }
        }

        /// <summary>
        /// Starts an enrollment for the session. The place is the first entry of PlaceIdList, or
        /// the DefaultFingerEnrollmentPlace setting when the list is empty. With no place from
        /// either source the call ends with SERVICE_CALL_NO_SUCH_CONTROLLER. Two checks guard the
        /// start: no unfinished fingerprint task may use the same controller, and this session's
        /// previous task must be done.
        /// </summary>
        [HttpPost]
        [Route("startfingerenroll")]
        public HardwareFingerprintResponse StartFingerEnroll(HardwareFingerprintRequest request)
        {
            // The response starts from the request's template and gets a TaskId once the task is
            // started.
            HardwareFingerprintResponse result = new(request.Template);
            using (LockManager.Locker.UpgradableReadLock())
            {
                List<AdminRight> rights = new()
                {
                    new AdminRight(AdminRight.ObjectTypeEnum.MENU, AdminRight.ActionsEnum.EDIT, AdminRight.MenuActions.FINGERPRINTS.ToString())
                };
                if (!checkAdminAnyRights(rights))
                {
                    InsufficientHardwareRights(ref result, AdminRight.ObjectTypeEnum.MENU, AdminRight.ActionsEnum.EDIT, AdminRight.MenuActions.FINGERPRINTS.ToString());
                    return result;
                }

                int placeId = 0;
                if (request.PlaceIdList == null || request.PlaceIdList.Count == 0)
                {
                    placeId = SettingsRepository.GetValue("DefaultFingerEnrollmentPlace", 0);
                    if (placeId == 0)
                    {
                        result.Status = (int)ServiceStatusValues.SERVICE_CALL_INVALID_LOGIN_CREDENTIALS;
                    }
                }
                else
                {
                    // Only the first place of the list is used; any further ids are ignored.
                    placeId = request.PlaceIdList[0];
                }

                if (placeId > 0)
                {
                    // The place must have a controller with a fingerprint reader.
                    Controller controller = HardwareManager.Instance.GetFingerControllerOnPlace(placeId);
                    if (controller == null)
                    {
                        result.Status = (int)ServiceStatusValues.SERVICE_CALL_NO_SUCH_CONTROLLER;
                        return result;
                    }

                    // This check covers every background task, not only this session's, so two
                    // sessions cannot enroll on one controller at the same time.
                    if (BackgroundTaskManager.GetTasks().Any(t => t.IsDone == false
                                && t.State is FentevoFingerOperations fingerOperation
                                && fingerOperation.ControllerId == controller.Id))
                    {
                        result.Status = (int)ServiceStatusValues.SERVICE_CALL_CAPTURE_ONLY_ONE;
                        return result;
                    }

                    // Locking the session's current task object serialises the IsDone check and
                    // the replacement, so two parallel calls from one session cannot both start a
                    // task.
                    lock (sessionData.FingerEnrollTask)
                    {
                        if (!sessionData.FingerEnrollTask.IsDone)
                        {
                            result.Status = (int)ServiceStatusValues.SERVICE_CALL_CAPTURE_ONLY_ONE;
                            return result;
                        }
                        // The new task replaces the session's task, and later calls to
                        // getfingerimage, savefingertemplate and cancelenrollfinger work on it.
                        sessionData.FingerEnrollTask = HardwareManager.Instance.StartEnrollFinger(placeId, request.Template, sessionData.Owner);
                        result.TaskId = sessionData.FingerEnrollTask.Id;
                    }

                    SaveTraceMessage(ServiceIds.StartFingerEnroll, TraceAction.EXECUTE, typeof(FingerTemplate), 0);
                    log.LogMessage(Message.jmwMsgScsScsStr, "Finger enrollment started", "", nameof(StartFingerEnroll));
                }
                else
                {
                    result.Status = (int)ServiceStatusValues.SERVICE_CALL_NO_SUCH_CONTROLLER;
                    return result;
                }
            }
            return result;
        }

        [HttpPost]
        [Route("savefingertemplate")]
        public HardwareFingerprintResponse SaveFingerTemplate(HardwareFingerprintRequest request)
        {
            // Needs FINGERPRINTS EDIT. The request template's Id is forced to 0 and wrapped in the
            // result. The template to save comes either from the session's finished enrollment
            // task or, for client enrollment, from the request. A server enrollment is saved only
            // when its user, finger and template type match the request; otherwise nothing is
            // saved and the result keeps its defaults.
            FingerTemplate tpl = request.Template;
            tpl.Id = 0;

            HardwareFingerprintResponse result = new HardwareFingerprintResponse(tpl);

            using (LockManager.Locker.WriteLock())
            {
                List<AdminRight> rights = new()
                {
                    new AdminRight(AdminRight.ObjectTypeEnum.MENU, AdminRight.ActionsEnum.EDIT, AdminRight.MenuActions.FINGERPRINTS.ToString())
                };
                if (!checkAdminAnyRights(rights))
                {
                    InsufficientHardwareRights(ref result, AdminRight.ObjectTypeEnum.MENU, AdminRight.ActionsEnum.EDIT, AdminRight.MenuActions.FINGERPRINTS.ToString());
                    return result;
                }

                FingerTemplate template = null;
                if (!request.isClientEnroll)
                {
                    FentevoOperationEnrollFinger fingerOperation = null;
                    // Saving is refused while the session's enrollment task is still running. The
                    // task's State is read under the same lock.
                    lock (sessionData.FingerEnrollTask)
                    {
                        if (!sessionData.FingerEnrollTask.IsDone)
                        {
                            result.Status = (int)ServiceStatusValues.SERVICE_CALL_CAPTURE_ONLY_ONE;
                            return result;
                        }

                        fingerOperation = (FentevoOperationEnrollFinger)sessionData.FingerEnrollTask.State;
                    }

                    // A new template record is built from the captured data. TemplatePosition
                    // becomes FingerTemplateNumber, the captured Template fills both Template and
                    // TemplateStr, Changed is true and both validity bounds are DateTime.MinValue.
                    template = new FingerTemplate();
                    template.Id = 0;
                    template.Deleted = false;
                    template.FingerTemplateNumber = fingerOperation.Template.TemplatePosition;
                    template.UserId = fingerOperation.Template.UserId;
                    template.Finger = fingerOperation.Template.Finger;
                    template.Template = fingerOperation.Template.Template;
                    template.TemplateStr = fingerOperation.Template.Template;
                    template.TemplateSize = fingerOperation.Template.TemplateSize;
                    template.Quality = fingerOperation.Template.Quality;
                    template.Content = fingerOperation.Template.Content;
                    template.Changed = true;
                    template.ValidFrom = DateTime.MinValue;
                    template.ValidTill = DateTime.MinValue;
                    template.Validator = null;
                    template.TemplateType = fingerOperation.Template.TemplateType;

                    // Validator is filled only at DebugLevel 10 or above and only when an image
                    // was captured. It holds the image encrypted with the key and IV byte arrays
                    // built here, in Base64; otherwise it stays null as set above.
                    if (CodeksConfigManager.DebugLevel >= 10 && fingerOperation.Template.TemplateImage != null)
                    {
                        byte[] cryptString = Encoding.ASCII.GetBytes("AES_KEY_PLACEHOLDER_0123456789AB");
                        byte[] initVector = Encoding.ASCII.GetBytes("IV_PLACEHOLDER__");
                        byte[] encryptedImage = FentevoLib.Utils.Crypto.JEncryptAES(fingerOperation.Template.TemplateImage, cryptString, initVector);
                        template.Validator = Convert.ToBase64String(encryptedImage);
                    }
                }
                else
                {
                    // A client enrollment stores the request template itself, with TemplateStr
                    // copied into Template.
                    template = tpl;
                    template.Template = tpl.TemplateStr;
                }


                int res = 0;
                // For client enrollment this is always true. For a server enrollment the session's
                // capture must match the request's user, finger and template type, so a capture
                // for another user or finger is not saved under this request.
                if (request.isClientEnroll || (template.UserId == tpl.UserId && template.Finger == tpl.Finger && template.TemplateType == tpl.TemplateType))
                {
                    // The user is looked up only to name them in the duplicate message.
                    User tplUser = UsersRepository.GetUserIfSet(template.UserId);
                    // A result of 0 or less is reported as an already existing fingerprint, and
                    // Template.Id comes back as -1. A positive result is the new template id.
                    if ((res = FingerTemplatesRepository.Save(template)) <= 0)
                    {
                        string userName = "";
                        if (tplUser != null) userName = tplUser.LastAndFirstName;
                        result.Template.Id = -1;
                        result.Status = (int)ServiceStatusValues.SERVICE_CALL_FINGERPRINT_EXISTS;
                        result.Message = "csm_already_exist";
                        result.ClientMessage = new();
                        result.AddMessagePart(new("csm_fingerprint_for"));
                        result.AddMessagePart(new(userName, true));
                        result.AddMessagePart(new(tpl.Finger.ToString()));
                        result.AddMessagePart(new("csm_already_exist"));
                        log.LogMessage(Message.jmwMsgScsScsStr, "Fingerprint already exists", "", nameof(SaveFingerTemplate));
                    }
                    else
                    {
                        result.Template.Id = res;
                        SaveTraceMessage(ServiceIds.SaveFingerTemplate, TraceAction.CREATE, typeof(FingerTemplate), result.Template.Id);
                        log.LogMessage(Message.jmwMsgScsScsStr, "Finger template saved", "", nameof(SaveFingerTemplate));
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Needs FINGERPRINTS EDIT. The template is found by user id, template type and finger. It
        /// is removed from the repository first and then through HardwareManager with the session
        /// owner. Two trace entries record the template and its locations under the same id.
        /// </summary>
        [HttpPost]
        [Route("deletefingertemplate")]
        public HardwareFingerprintResponse DeleteFingerTemplate(HardwareFingerprintRequest request)
        {
            HardwareFingerprintResponse result = new();

            using (LockManager.Locker.WriteLock())
            {
                List<AdminRight> rights = new()
                {
                    new AdminRight(AdminRight.ObjectTypeEnum.MENU, AdminRight.ActionsEnum.EDIT, AdminRight.MenuActions.FINGERPRINTS.ToString())
                };
                if (!checkAdminAnyRights(rights))
                {
                    InsufficientHardwareRights(ref result, AdminRight.ObjectTypeEnum.MENU, AdminRight.ActionsEnum.EDIT, AdminRight.MenuActions.FINGERPRINTS.ToString());
                    return result;
                }

                FingerTemplate template =
                    FingerTemplatesRepository.GetByUserId(request.Template.UserId, request.Template.TemplateType, request.Template.Finger);
                if (template != null)
                {
                    FingerTemplatesRepository.Delete(template);
                    HardwareManager.Instance.DeleteFingerTemplate(template.Id, sessionData.Owner);
                    SaveTraceMessage(ServiceIds.DeleteFingerTemplate, TraceAction.DELETE, typeof(FingerTemplate), template.Id);
                    SaveTraceMessage(ServiceIds.DeleteFingerTemplate, TraceAction.DELETE, typeof(FingerTemplateLocation), template.Id);
                    log.LogMessage(Message.jmwMsgScsScsStr, "Finger template and locations deleted", "[templateid=" + template.Id + "]", nameof(DeleteFingerTemplate));
                }
                else
                {
                    // A missing template is logged with the three search values and reported as
                    // SERVICE_CALL_NO_SUCH_FINGERPRINT.
                    log.LogMessage(Message.jmwMsgScsScsStr, "Finger template not found", "[userid=" + request.Template.UserId + "] [finger=" + request.Template.Finger + "] [templatetype=" + request.Template.TemplateType + "]", nameof(DeleteFingerTemplate));
                    result.Status = (int)ServiceStatusValues.SERVICE_CALL_NO_SUCH_FINGERPRINT;
                    result.Message = "csm_no_such_fingerprint";
                    result.Translated = false;
                    return result;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns nothing in every case. Missing rights and an already finished task both end the
        /// call without an error.
        /// </summary>
        [HttpPost]
        [Route("cancelenrollfinger")]
        public void CancelEnrollFinger()
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                List<AdminRight> rights = new()
                {
                    new AdminRight(AdminRight.ObjectTypeEnum.MENU, AdminRight.ActionsEnum.EDIT, AdminRight.MenuActions.FINGERPRINTS.ToString())
                };
                if (!checkAdminAnyRights(rights))
                {
                    return;
                }

                // The same per-session lock as in StartFingerEnroll, so cancel and start never act
                // on the task at the same moment.
                lock (sessionData.FingerEnrollTask)
                {
                    if (sessionData.FingerEnrollTask.IsDone)
                    {
                        return;
                    }
                    sessionData.FingerEnrollTask.Cancel();
                }

                SaveTraceMessage(ServiceIds.CancelEnrollFinger, TraceAction.EXECUTE, typeof(FingerTemplate), 0);
                log.LogMessage(Message.jmwMsgScsScsStr, "Finger enrollment canceled", "", nameof(CancelEnrollFinger));
            }
        }

        /// <summary>
        /// Needs EDIT on the HW_SETTINGS menu and on the controller's line. Unlike updatecontroller
        /// there is no validator and no EventMacro_ split: every keyword, including EventMacro_
        /// ones, is stored as a plain controller parameter.
        /// </summary>
        [HttpPost]
        [Route("updatecontrollerparameters")]
        public async Task<HardwareServiceResponse> UpdateControllerParameters(HardwareServiceRequest request)
        {
            HardwareServiceResponse response = new();
            using (LockManager.Locker.WriteLock())
            {
                Controller c = FentevoObjectCollection<Controller>.Get(request.Id);
                List<AdminRight> rights = new() {
                   new AdminRight(AdminRight.ObjectTypeEnum.MENU, AdminRight.ActionsEnum.EDIT, AdminRight.MenuActions.HW_SETTINGS.ToString()),
                   new AdminRight(AdminRight.ObjectTypeEnum.COMM_LINE, AdminRight.ActionsEnum.EDIT, FentevoObjectCollection<Communication>.Get(c.Parent).Id.ToString())
                };

                if (!checkAdminAllRights(rights))
                {
                    InsufficientHardwareRights(ref response, AdminRight.ObjectTypeEnum.MENU, AdminRight.ActionsEnum.EDIT, AdminRight.MenuActions.HW_SETTINGS.ToString());
                    return response;
                }


                HardwareRepository.UpdateControllerParameters(request.Id, request.Keywords, request.Values, request.ReplaceParams);
                SaveTraceMessage(ServiceIds.UpdateControllerParameters, TraceAction.UPDATE, typeof(Controller), c.Id);
            }

            if (request.RestartFENVIRO)
                await HardwareManager.Instance.InitController(request.Id);
            return response;
        }

        /// <summary>
        /// Needs RETR on the menu and on the controller's line. Event macro bindings are added to
        /// the stored parameters as "EventMacro_&lt;event type&gt;" entries, the same form
        /// AddController and UpdateController parse. Example: event 12 bound to macro 3 comes back
        /// as EventMacro_12 = "3".
        /// </summary>
        [HttpPost]
        [Route("readcontrollerparameters")]
        public HardwareServiceResponse ReadControllerParameters(HardwareServiceRequest request)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                HardwareServiceResponse response = new();
                Controller controller = FentevoObjectCollection<Controller>.Get(request.Id);

                List<AdminRight> rights = new() {
                   new AdminRight(AdminRight.ObjectTypeEnum.MENU, AdminRight.ActionsEnum.RETR, AdminRight.MenuActions.HW_SETTINGS.ToString()),
                   new AdminRight(AdminRight.ObjectTypeEnum.COMM_LINE, AdminRight.ActionsEnum.RETR, FentevoObjectCollection<Communication>.Get(controller.Parent).Id.ToString())
                };

                if (!checkAdminAllRights(rights))
                {
                    InsufficientHardwareRights(ref response, AdminRight.ObjectTypeEnum.MENU, AdminRight.ActionsEnum.RETR, AdminRight.MenuActions.HW_SETTINGS.ToString());
                    return response;
                }

                // The returned list is extended in place with the macro entries.
                List<ControllerParameter> parameters = HardwareRepository.ReadControllerParameters(request.Id);
                List<MacroController> eventMacros = MacrosRepository.GetEventMacrosForController(request.Id);
                foreach (MacroController evtMac in eventMacros)
                {
                    parameters.Add(new() { Keyword = "EventMacro_" + evtMac.EventTypeId.ToString(), Value = evtMac.Macro.ToString() });
                }

                response.ControllerParameters = parameters;
                SaveTraceMessage(ServiceIds.ReadControllerParameters, TraceAction.RETRIEVE, typeof(Controller), controller.Id);
                return response;
            }
        }

        /// <summary>
        /// Needs EDIT on the HW_SETTINGS menu and on the reader's line, and writes the parameters
        /// without CheckReaderChangeRequest. When requested, the reader is initialised after the
        /// lock is released.
        /// </summary>
        [HttpPost]
        [Route("updatereaderparameters")]
        public async Task<HardwareServiceResponse> UpdateReaderParameters(HardwareServiceRequest request)
        {
            HardwareServiceResponse response = new();
            using (LockManager.Locker.WriteLock())
            {
                Reader rdr = FentevoObjectCollection<Reader>.Get(request.Id);
                Controller c = FentevoObjectCollection<Controller>.Get(rdr.Parent);
                List<AdminRight> rights = new() {
                   new AdminRight(AdminRight.ObjectTypeEnum.MENU, AdminRight.ActionsEnum.EDIT, AdminRight.MenuActions.HW_SETTINGS.ToString()),
                   new AdminRight(AdminRight.ObjectTypeEnum.COMM_LINE, AdminRight.ActionsEnum.EDIT, FentevoObjectCollection<Communication>.Get(c.Parent).Id.ToString())
                };

                if (!checkAdminAllRights(rights))
                {
                    InsufficientHardwareRights(ref response, AdminRight.ObjectTypeEnum.MENU, AdminRight.ActionsEnum.EDIT, AdminRight.MenuActions.HW_SETTINGS.ToString());
                    return response;
                }

                HardwareRepository.UpdateReaderParameters(request.Id, request.Keywords, request.Values, request.ReplaceParams);
                SaveTraceMessage(ServiceIds.UpdateReaderParameters, TraceAction.UPDATE, typeof(Reader), rdr.Id);
            }

            if (request.RestartFENVIRO) await HardwareManager.Instance.InitReader(request.Id);
            return response;
        }

        /// <summary>
        /// Needs RETR on the menu and on the reader's line, and returns the stored reader
        /// parameters as they are.
        /// </summary>
        [HttpPost]
        [Route("readreaderparameters")]
        public HardwareServiceResponse ReadReaderParameters(HardwareServiceRequest request)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                HardwareServiceResponse response = new();
                Reader reader = FentevoObjectCollection<Reader>.Get(request.Id);
                Controller ctrl = FentevoObjectCollection<Controller>.Get(reader.Parent);
                List<AdminRight> rights = new() {
                   new AdminRight(AdminRight.ObjectTypeEnum.MENU, AdminRight.ActionsEnum.RETR, AdminRight.MenuActions.HW_SETTINGS.ToString()),
                   new AdminRight(AdminRight.ObjectTypeEnum.COMM_LINE, AdminRight.ActionsEnum.RETR, FentevoObjectCollection<Communication>.Get(ctrl.Parent).Id.ToString())
                };

                if (!checkAdminAllRights(rights))
                {
                    InsufficientHardwareRights(ref response, AdminRight.ObjectTypeEnum.MENU, AdminRight.ActionsEnum.RETR, AdminRight.MenuActions.HW_SETTINGS.ToString());
                    return response;
                }

                // get all reader params
                List<ReaderParameter> parameters = HardwareRepository.ReadReaderParameters(request.Id);

                response.ReaderParameters = parameters;
                SaveTraceMessage(ServiceIds.ReadReaderParameters, TraceAction.RETRIEVE, typeof(Reader), reader.Id);
                return response;
            }
        }

        /// <summary>
        /// Needs EDIT on the HW_SETTINGS menu. The request type is parsed ignoring case. A missing
        /// or unparsable type passes an empty array to FindCommunicationLines; a valid one passes a
        /// one-element array.
        /// </summary>
        [HttpPost]
        [Route("discovercommlines")]
        public HardwareServiceResponse DiscoverCommLines(HardwareServiceRequest request)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                HardwareServiceResponse response = new();

                List<AdminRight> rights = new() {
                   new AdminRight(AdminRight.ObjectTypeEnum.MENU, AdminRight.ActionsEnum.EDIT, AdminRight.MenuActions.HW_SETTINGS.ToString())
                };

                if (!checkAdminAnyRights(rights))
                {
                    InsufficientHardwareRights(ref response, AdminRight.ObjectTypeEnum.MENU, AdminRight.ActionsEnum.EDIT, AdminRight.MenuActions.HW_SETTINGS.ToString());
                    return response;
                }

                List<CommType> types = new();
                if (Enum.TryParse(request.Type, true, out CommType type))
                    types.Add(type);


                response.DiscoveredCommLines = HardwareManager.Instance.FENVIRO.FindCommunicationLines((CommType[])types.ToArray());
                SaveTraceMessage(ServiceIds.DiscoverCommLines, TraceAction.RETRIEVE, typeof(Communication), 0);
                return response;
            }
        }

        /// <summary>
        /// request.Id is the line to scan. Needs EDIT on the menu and on that line.
        /// </summary>
        [HttpPost]
        [Route("discovercontrollers")]
        public HardwareServiceResponse DiscoverControllers(HardwareServiceRequest request)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                HardwareServiceResponse response = new();

                List<AdminRight> rights = new() {
                   new AdminRight(AdminRight.ObjectTypeEnum.MENU, AdminRight.ActionsEnum.EDIT, AdminRight.MenuActions.HW_SETTINGS.ToString()),
                   new AdminRight(AdminRight.ObjectTypeEnum.COMM_LINE, AdminRight.ActionsEnum.EDIT, request.Id.ToString())
                };

                if (!checkAdminAllRights(rights))
                {
                    InsufficientHardwareRights(ref response, AdminRight.ObjectTypeEnum.MENU, AdminRight.ActionsEnum.EDIT, AdminRight.MenuActions.HW_SETTINGS.ToString());
                    return response;
                }


                response.DiscoveredControllers = HardwareManager.Instance.DiscoverControllers(request.Id);

                SaveTraceMessage(ServiceIds.DiscoverControllers, TraceAction.RETRIEVE, typeof(Communication), request.Id);
                return response;
            }
        }

        /// <summary>
        /// request.Id is again a line id. The result goes into DiscoveredControllers and is traced
        /// under ServiceIds.DiscoverControllers.
        /// </summary>
        [HttpPost]
        [Route("discoverreaders")]
        public HardwareServiceResponse DiscoverReaders(HardwareServiceRequest request)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                HardwareServiceResponse response = new();

                List<AdminRight> rights = new() {
                   new AdminRight(AdminRight.ObjectTypeEnum.MENU, AdminRight.ActionsEnum.EDIT, AdminRight.MenuActions.HW_SETTINGS.ToString()),
                   new AdminRight(AdminRight.ObjectTypeEnum.COMM_LINE, AdminRight.ActionsEnum.EDIT, request.Id.ToString())
                };

                if (!checkAdminAllRights(rights))
                {
                    InsufficientHardwareRights(ref response, AdminRight.ObjectTypeEnum.MENU, AdminRight.ActionsEnum.EDIT, AdminRight.MenuActions.HW_SETTINGS.ToString());
                    return response;
                }


                response.DiscoveredControllers = HardwareManager.Instance.DiscoverReaders(request.Id);

                SaveTraceMessage(ServiceIds.DiscoverControllers, TraceAction.RETRIEVE, typeof(Communication), request.Id);
                return response;
            }
        }

        /// <summary>
        /// Needs RETR on the HW_SETTINGS menu. This response type has no InsufficientHardwareRights
        /// overload, so the same message is built inline. Every descriptor for every supported
        /// controller type is collected and sorted by the declared name of its controllerType;
        /// OrderBy is stable, so descriptors of one type keep their order.
        /// </summary>
        [HttpPost]
        [Route("getsupportedcontrollertypes")]
        public HardwareServiceControllerTypesResponse GetSupportedControllersList()
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                HardwareServiceControllerTypesResponse response = new HardwareServiceControllerTypesResponse();

                List<AdminRight> rights = new() {
                   new AdminRight(AdminRight.ObjectTypeEnum.MENU, AdminRight.ActionsEnum.RETR, AdminRight.MenuActions.HW_SETTINGS.ToString())
                };

                if (!checkAdminAnyRights(rights))
                {
                    response.Status = (int)ServiceStatusValues.SERVICE_CALL_INSUFFICIENT_RIGHTS;
                    response.Message = "User does not have required right " + AdminRight.ActionsEnum.RETR.ToString()
                        + " on object " + AdminRight.ObjectTypeEnum.MENU.ToString()
                        + " [" + AdminRight.MenuActions.HW_SETTINGS.ToString() + "]";
                    response.Translated = true;
                    return response;
                }

                List<ControllerType> types = HardwareDefaultsRepository.GetSupportedControllerTypes();

                response.SupportedControllerTypes = new();
                foreach (var type in types)
                {
                    // One controller type can give several descriptors, and all of them are
                    // listed.
                    response.SupportedControllerTypes.AddRange(FentevoDevices.GetAllForControllerType(type));
                }
                response.SupportedControllerTypes = response.SupportedControllerTypes.OrderBy(sct => sct.controllerType.DeclaredName()).ToList();

                SaveTraceMessage(ServiceIds.GetSupportedControllerTypes, TraceAction.RETRIEVE, typeof(Communication), 0);
                return response;
            }
        }

        /// <summary>
        /// Needs RETR on the HW_SETTINGS menu. Enum.Parse with ignoreCase throws on a missing or
        /// unknown Type, and this method does not catch it.
        /// </summary>
        [HttpPost]
        [Route("getsupportedreadertypes")]
        public HardwareServiceReaderTypesResponse GetSupportedReadersList(HardwareServiceRequest request)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                HardwareServiceReaderTypesResponse response = new();

                List<AdminRight> rights = new() {
                   new AdminRight(AdminRight.ObjectTypeEnum.MENU, AdminRight.ActionsEnum.RETR, AdminRight.MenuActions.HW_SETTINGS.ToString())
                };

                if (!checkAdminAnyRights(rights))
                {
                    response.Status = (int)ServiceStatusValues.SERVICE_CALL_INSUFFICIENT_RIGHTS;
                    response.Message = "User does not have required right " + AdminRight.ActionsEnum.RETR.ToString()
                        + " on object " + AdminRight.ObjectTypeEnum.MENU.ToString()
                        + " [" + AdminRight.MenuActions.HW_SETTINGS.ToString() + "]";
                    response.Translated = true;
                    return response;
                }

                ControllerType type = (ControllerType)Enum.Parse(typeof(ControllerType), request.Type, true);

                response.SupportedReaderTypes = HardwareDefaultsRepository.GetSupportedReaderTypes(type);

                SaveTraceMessage(ServiceIds.GetSupportedReaderTypes, TraceAction.RETRIEVE, typeof(Communication), 0);
                return response;
            }
        }

        /// <summary>
        /// Needs RETR on the HW_SETTINGS menu. DeviceType must be exactly "communication",
        /// "controller" or "reader". Any other value returns no defaults with default status, and
        /// the call is still traced. In each case the type is parsed case-sensitively.
        /// </summary>
        [HttpPost]
        [Route("getdevicedefaultparameterlist")]
        public HardwareServiceDeviceDefaultParametersResponse GetDeviceDefaultParameterList(HardwareServiceRequest request)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                HardwareServiceDeviceDefaultParametersResponse response = new HardwareServiceDeviceDefaultParametersResponse();

                List<AdminRight> rights = new() {
                   new AdminRight(AdminRight.ObjectTypeEnum.MENU, AdminRight.ActionsEnum.RETR, AdminRight.MenuActions.HW_SETTINGS.ToString())
                };

                if (!checkAdminAnyRights(rights))
                {
                    response.Status = (int)ServiceStatusValues.SERVICE_CALL_INSUFFICIENT_RIGHTS;
                    response.Message = "User does not have required right " + AdminRight.ActionsEnum.RETR.ToString()
                        + " on object " + AdminRight.ObjectTypeEnum.MENU.ToString()
                        + " [" + AdminRight.MenuActions.HW_SETTINGS.ToString() + "]";
                    response.Translated = true;
                    return response;
                }

                // Get device parameter by type
                switch (request.DeviceType)
                {
                    case "communication":
                        if (Enum.TryParse(request.Type, false, out CommType commType))
                        {
                            response.DeviceDefaultParameters = PelmeRia.ParameterDefaults.GetDefaultCommunicationParametersXML(commType);
                        }
                        else
                        {
                            response.Status = (int)ServiceStatusValues.SERVICE_CALL_INVALID_TYPE_OF_COMMUNICATION;
                            response.Message = "csm_invalid_communication_type";
                            response.Translated = false;
                            return response;
                        }
                        break;
                    case "controller":
                        if (Enum.TryParse(request.Type, false, out ControllerType crtlType))
                        {
                            // BasicSettings is passed through when loading the controller
                            // template.
                            XmlDocument xmlDocument = HardwareDefaultsRepository.GetDefaultControllerParameters(crtlType, request.BasicSettings);
                            int controllerId = request.Id;
                            // A positive Id asks for the live controller, whose commercial name
                            // may lower the output count in the template.
                            if (controllerId > 0)
                            {
                                var controller = HardwareManager.Instance.FENVIRO.GetController(controllerId);
                                if (controller != null)
                                {
                                    // Only a controller whose runtime type is exactly
                                    // FentevoV9Controller matches; a subclass does not.
                                    switch (controller.GetType())
                                    {
                                        case System.Type t when t == typeof(FentevoV9Controller):
                                            FentevoV9Controller v9Controller = (FentevoV9Controller)controller;
                                            if (v9Controller.HasCommercialName())
                                            {
                                                int maxOutputs = v9Controller.GetCommercialNameMaxOutputs();
                                                // -1 means the commercial name gives no output
                                                // limit, and the template's maximum outputs stay as
                                                // loaded.
                                                if (maxOutputs != -1)
                                                {
                                                    HardwareDefaultsRepository.SetControllerMaxOutputs(ref xmlDocument, maxOutputs);
                                                }
                                            }
                                            break;
                                    }
                                }
                            }
                            response.DeviceDefaultParameters = xmlDocument;
                        }
                        else
                        {
                            response.Status = (int)ServiceStatusValues.SERVICE_CALL_INVALID_TYPE_OF_CONTROLLER;
                            response.Message = "csm_invalid_controller_type";
                            response.Translated = false;
                            return response;
                        }
                        break;
                    case "reader":
                        if (Enum.TryParse(request.Type, false, out ReaderType readerType))
                        {
                            // Reader defaults also depend on the session passed in.
                            response.DeviceDefaultParameters = HardwareDefaultsRepository.GetDefaultReaderParameters(readerType, sessionData);
                        }
                        else
                        {
                            response.Status = (int)ServiceStatusValues.SERVICE_CALL_INVALID_TYPE_OF_READER;
                            response.Message = "csm_invalid_reader_type";
                            response.Translated = false;
                            return response;
                        }
                        break;
                }

                SaveTraceMessage(ServiceIds.GetDevicesDefaultParameters, TraceAction.RETRIEVE, typeof(Communication), 0);
                return response;
            }
        }

        /// <summary>
        /// Fills the response with an insufficient rights message; the client translates the message parts.
        /// </summary>
        /// <param name="r"></param>
        /// <param name="type"></param>
        /// <param name="action"></param>
        /// <param name="id"></param>
        private void InsufficientHardwareRights(ref HardwareServiceResponse r, AdminRight.ObjectTypeEnum type, AdminRight.ActionsEnum action, string id)
        {
            // Every caller in this class passes a MenuActions name as id. The resulting English
            // text is flagged as translated so the client shows it as is.
            r.Status = (int)ServiceStatusValues.SERVICE_CALL_INSUFFICIENT_RIGHTS;
            string msg = "User does not have required right " + action.ToString() + " on object " + type.ToString() + " [" + id + "]";
            r.Message = msg;
            r.Translated = true;
        }

        /// <summary>
        /// Same status and message as the overload above, for fingerprint responses.
        /// </summary>
        private void InsufficientHardwareRights(ref HardwareFingerprintResponse r, AdminRight.ObjectTypeEnum type, AdminRight.ActionsEnum action, string id)
        {
            r.Status = (int)ServiceStatusValues.SERVICE_CALL_INSUFFICIENT_RIGHTS;
            string msg = "User does not have required right " + action.ToString() + " on object " + type.ToString() + " [" + id + "]";
            r.Message = msg;
            r.Translated = true;
        }
    }
}
