/*
 * Declares the asynchronous operations for adding, editing, deleting and downloading hardware and
 * smart-home items: communication lines, controllers, readers, devices, places, timetables,
 * intervals, users, controls, layouts, routines, variables, palettes and groups. Most operations
 * take the item or its id together with a feedbackTopic string, and a few user and download calls
 * also take a responseTopic. Calls returning Task<bool> give the caller a success flag, while
 * those returning plain Task give none, so the chosen return type decides whether a caller can
 * react to the outcome.
 */
using Fentevo.Application.Exports;
using Fentevo.Domain;
using Fentevo.Domain.Shared;
using Fentevo.FentevoLib.Utils;
using Fentevo.Models.Cloud;
using Fentevo.Models.Cloud.SmartHouse;
using Fentevo.Models.DTO;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Fentevo.Models.Interfaces
{
    /// <summary>
    /// Each operation sends a change to the cloud, with progress reported on feedbackTopic.
    /// </summary>
    public interface IHardwareDataCloudService
    {
        /// <summary>
        /// Adding a communication line takes no parameter list, while the edit call further down
        /// takes a CommunicationParameter list.
        /// </summary>
        Task<bool> AddCommunicationLineAsync(Communication c, string feedbackTopic);
        /// <summary>
        /// The controller and its ControllerParameter list are passed as separate arguments.
        /// </summary>
        Task<bool> AddControllerAsync(Controller c, List<ControllerParameter> parameters, string feedbackTopic);
        /// <summary>
        /// Devices come wrapped in FentevoImportWrapper, the same type the device edit call takes.
        /// </summary>
        Task<bool> AddDeviceAsync(FentevoImportWrapper deviceInfo, string feedbackTopic);
        Task<bool> AddReaderAsync(Reader r, List<ReaderParameter> parameters, string feedbackTopic);
        Task<bool> AddPlaceAsync(Place place, string feedbackTopic);
        /// <summary>
        /// selectedIntervalTemplate is passed as an int alongside the timetable, and no success
        /// flag is returned.
        /// </summary>
        Task AddTimetableAsync(Timetable timetable, int selectedIntervalTemplate, string feedbackTopic);
        /// <summary>
        /// The timetable to duplicate is identified by its id alone.
        /// </summary>
        Task DuplicateTimetableAsync(int timetableId, string feedbackTopic);
        /// <summary>
        /// User calls also take responseTopic for the result.
        /// </summary>
        Task<bool> AddUserAsync(AddHubUserRequest user, string feedbackTopic, string responseTopic);
        Task<bool> AddControlAsync(SmartDeviceControl sdc, string feedbackTopic);
        Task<bool> AddIntervalAsync(Interval interval, string feedbackTopic);
        /// <summary>
        /// layoutImage is optional and null by default.
        /// </summary>
        Task AddLayoutAsync(View layout, List<ViewObject> viewObjects, string feedbackTopic, string layoutImage = null);
        /// <summary>
        /// Trace messages take no feedback topic and return no result.
        /// </summary>
        Task AddTraceMessageAsync(TraceMessage traceMessage);
        /// <summary>
        /// View objects are added and edited without a feedback topic; only the add returns a
        /// success flag.
        /// </summary>
        Task<bool> AddViewObjectAsync(ViewObject viewObject);
        Task AddRoutineAsync(SmartRoutine smartRoutine, string feedbackTopic);
        Task AddVariableAsync(SmartVariable smartVariable, string feedbackTopic);
        Task AddPaletteAsync(Fentevo.Domain.Setting setting, string feedbackTopic);
        /// <summary>
        /// Palettes and groups are both carried in a Setting.
        /// </summary>
        Task AddGroupsAsync(Fentevo.Domain.Setting setting, string feedbackTopic);

        /// <summary>
        /// Unlike adding a line, editing one also takes its CommunicationParameter list.
        /// </summary>
        Task EditCommunicationLineAsync(Communication c, List<CommunicationParameter> parameters, string feedbackTopic);
        Task EditControllerAsync(Controller c, List<ControllerParameter> parameters, string feedbackTopic);
        Task EditDeviceAsync(FentevoImportWrapper deviceInfo, string feedbackTopic);
        Task EditReaderAsync(Reader r, List<ReaderParameter> parameters, string feedbackTopic);
        Task EditPlaceAsync(Place place, string feedbackTopic);
        Task EditTimetableAsync(Timetable timetable, string feedbackTopic);
        /// <summary>
        /// Like adding a user, editing one takes both a feedback topic and a response topic.
        /// </summary>
        Task<bool> EditUserAsync(EditHubUserRequest user, string feedbackTopic, string responseTopic);
        Task<bool> EditControlAsync(SmartDeviceControl sdc, string feedbackTopic);
        Task EditIntervalAsync(Interval interval, string feedbackTopic);
        /// <summary>
        /// layoutImage is optional here too, as in AddLayoutAsync.
        /// </summary>
        Task EditLayoutAsync(View layout, List<ViewObject> viewObjects, string feedbackTopic, string layoutImage = null);
        Task EditViewObjectAsync(ViewObject viewObject);
        Task EditRoutineAsync(SmartRoutine smartRoutine, string feedbackTopic);
        /// <summary>
        /// Position edits are passed as request objects; of these, only the place edit returns a
        /// success flag.
        /// </summary>
        Task<bool> EditPlacesPositionAsync(EditPlacesPositionRequest epp, string feedbackTopic);
        Task EditControlsPositionAsync(EditSmartDeviceControlPositionRequest epp, string feedbackTopic);
        Task EditControlsIsChartVisibleAsync(EditSmartDeviceControlIsChartVisibleRequest eccv, string feedbackTopic);
        Task EditRoutinesPositionAsync(EditSmartRoutinePositionRequest epp, string feedbackTopic);
        Task EditVariableAsync(SmartVariable smartVariable, string feedbackTopic);
        Task EditPaletteAsync(Fentevo.Domain.Setting setting, string feedbackTopic);
        Task EditGroupsAsync(Fentevo.Domain.Setting setting, string feedbackTopic);
        /// <summary>
        /// Pause/pulse timer and party time changes are also passed as request objects.
        /// </summary>
        Task EditControlPausePulseTimerAsync(EditPausePulseTimerRequest eppt, string feedbackTopic);
        Task EditControlPartyTimeAsync(EditPartyTimeRequest editPartyTimeRequest, string feedbackTopic);



        /// <summary>
        /// Most deletes below identify the item by an integer id.
        /// </summary>
        Task DeleteTimetableAsync(int timetableId, string feedbackTopic);
        /// <summary>
        /// Controls are deleted by passing the whole SmartDeviceControl rather than an id.
        /// </summary>
        Task DeleteControlAsync(SmartDeviceControl sdc, string feedbackTopic);
        /// <summary>
        /// Unlike most deletes, this one and the reader delete take no feedback topic.
        /// </summary>
        Task DeleteCommunicationLineAsync(int communicationId);
        /// <summary>
        /// Extension controller ids are passed together with the main controller.
        /// </summary>
        Task DeleteControllerAsync(int controllerId, List<int> extensionControllersId, string feedbackTopic);
        Task DeleteReaderAsync(int readerId);
        Task DeletePlaceAsync(int placeId, string feedbackTopic);
        Task DeleteUserAsync(int userId, string feedbackTopic);
        /// <summary>
        /// Bulk interval deletion takes a list of ids, whereas the bulk update below takes full
        /// Interval objects.
        /// </summary>
        Task DeleteMultipleIntervalsAsync(List<int> intervalIds, string feedbackTopic);
        Task UpdateMultipleIntervalsAsync(List<Interval> intervalsToUpdate, string feedbackTopic);
        Task DeleteIntervalAsync(int intervalId, string feedbackTopic);
        Task DeleteLayoutAsync(int layoutId, string feedbackTopic);
        Task DeleteRoutineAsync(int routineId, string feedbackTopic);
        Task DeleteVariableAsync(int variableId, string feedbackTopic);
        /// <summary>
        /// Palette and group ids are strings, not integers.
        /// </summary>
        Task DeletePaletteAsync(string paletteId, string feedbackTopic);
        Task DeleteGroupAsync(string groupId, string feedbackTopic);
        /// <summary>
        /// Resetting palettes takes no id, only the feedback topic.
        /// </summary>
        Task ResetPaletteAsync( string feedbackTopic);



        /// <summary>
        /// These download calls return a result flag and reply on responseTopic.
        /// </summary>
        Task <bool> DownloadCameraImage(int smartDeviceControlId, bool repetable, string feedbackTopic, string responseTopic);
        /// <summary>
        /// Layout images are requested for a list of view ids in one call.
        /// </summary>
        Task <bool> DownloadLayoutImages(List<int> viewIds, string feedbackTopic, string responseTopic);
        /// <summary>
        /// The sensor data range is given by dateTimeFrom and dateTimeTo.
        /// </summary>
        Task <bool> DownloadSensorData(int SmartDeviceControlId, int placeId, PelmeRia.MeasuringQuantities measuringQuantities, DateTime dateTimeFrom, DateTime dateTimeTo, string feedbackTopic, string responseTopic);
    }
}
