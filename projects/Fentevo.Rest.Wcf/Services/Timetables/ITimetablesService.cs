/*
 * A WCF REST contract that groups timetable, interval, keypad-button, LCD-line and daily-sum
 * settings endpoints into regions. The timetable, interval and most keypad operations use
 * XmlSerializerFormat with default XML bodies under /access/timetables/. Keypad texts, the LCD
 * region and the daily-sum region answer in JSON instead, and the daily-sum routes sit under
 * /Timetables/. Timetables and intervals share TimetablesServiceRequest, while interval listings,
 * type lookups and positions return their own response types. Several operations have no
 * parameters and so read no request body.
 */
using System.ServiceModel;
using System.ServiceModel.Web;

namespace Fentevo.Rest.Services.Timetables
{
    [ServiceContract]
    internal interface ITimetablesService
    {
        #region Timetables
        /// <summary>
        /// A parameterless read that returns TimetablesServiceResponse; reading one timetable goes
        /// through GetTimetable with a request.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/timetables/timetables")]
        TimetablesServiceResponse Timetables();

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/timetables/gettimetable")]
        TimetablesServiceResponse GetTimetable(TimetablesServiceRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/timetables/createtimetable")]
        TimetablesServiceResponse CreateTimetable(TimetablesServiceRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/timetables/copytimetable")]
        TimetablesServiceResponse CopyTimetable(TimetablesServiceRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/timetables/deletetimetable")]
        TimetablesServiceResponse DeleteTimetable(TimetablesServiceRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/timetables/updatetimetable")]
        TimetablesServiceResponse UpdateTimetable(TimetablesServiceRequest request);

        /// <summary>
        /// The route is sortintervals. The method name SortTimetableIntervals is not part of the
        /// path clients call.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/timetables/sortintervals")]
        TimetablesServiceResponse SortTimetableIntervals(TimetablesServiceRequest request);

        /// <summary>
        /// The method is named HideTimetable, but its route is togglehidetimetable, and clients
        /// only see the route.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/timetables/togglehidetimetable")]
        TimetablesServiceResponse HideTimetable(TimetablesServiceRequest request);
        #endregion


        #region Intervals
        /// <summary>
        /// Parameterless like Timetables, but it answers with IntervalsListServiceResponse rather
        /// than TimetablesServiceResponse.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/timetables/getallintervals")]
        IntervalsListServiceResponse GetAllIntervals();

        /// <summary>
        /// Creating an interval and adding one to a timetable are separate routes with the same
        /// request type, so the path decides which the implementation runs.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/timetables/createinterval")]
        TimetablesServiceResponse CreateInterval(TimetablesServiceRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/timetables/addintervaltotimetable")]
        TimetablesServiceResponse AddIntervalToTimetable(TimetablesServiceRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/timetables/deleteinterval")]
        TimetablesServiceResponse DeleteInterval(TimetablesServiceRequest request);

        /// <summary>
        /// RemoveInterval maps to removeintervalfromtimetable, distinct from DeleteInterval at
        /// deleteinterval. Both take the same request, so only the route tells them apart.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/timetables/removeintervalfromtimetable")]
        TimetablesServiceResponse RemoveInterval(TimetablesServiceRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate ="/access/timetables/updateinterval")]
        TimetablesServiceResponse UpdateInterval(TimetablesServiceRequest request);

        /// <summary>
        /// GetIntervalTypes and GetIntervalTextsForUser have different routes but both return
        /// IntervalTypesServiceResponse.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/timetables/getintervaltypes")]
        IntervalTypesServiceResponse GetIntervalTypes(TimetablesServiceRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/timetables/getintervaltextsforuser")]
        IntervalTypesServiceResponse GetIntervalTextsForUser(TimetablesServiceRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/timetables/copyinterval")]
        TimetablesServiceResponse CopyInterval(TimetablesServiceRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/timetables/togglehhideinterval")]
        TimetablesServiceResponse ToggleHideInterval(TimetablesServiceRequest request);
       
        /// <summary>
        /// Uses the one type IntervalPositionRequestAndResponse for both the request body and the
        /// reply.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "Post")]
        [WebInvoke(UriTemplate = "/access/timetables/setintervalsposition")]
        IntervalPositionRequestAndResponse SetIntervalsPositions(IntervalPositionRequestAndResponse request);

        /// <summary>
        /// The read uses the same combined type as its request, so reading positions posts a body
        /// shaped like the one used to set them.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "Post")]
        [WebInvoke(UriTemplate = "/access/timetables/getintervalsposition")]
        IntervalPositionRequestAndResponse GetIntervalsPositions(IntervalPositionRequestAndResponse request);
        #endregion

        #region KeypadButtons

        /// <summary>
        /// KeypadButtonRequest and KeypadButtonResponse serve all five keypad operations. The four
        /// with XmlSerializerFormat exchange XML.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "Post")]
        [WebInvoke(UriTemplate = "/access/timetables/getkeypadbuttons")]
        KeypadButtonResponse GetKeypadButtons(KeypadButtonRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "Post")]
        [WebInvoke(UriTemplate = "/access/timetables/getkeypadbuttonsforuser")]
        KeypadButtonResponse GetKeypadButtonsForUser(KeypadButtonRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "Post")]
        [WebInvoke(UriTemplate = "/access/timetables/savekeypadbutton")]
        KeypadButtonResponse SaveKeypadButton(KeypadButtonRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "Post")]
        [WebInvoke(UriTemplate = "/access/timetables/deletekeypadbutton")]
        KeypadButtonResponse DeleteKeypadButton(KeypadButtonRequest request);

        /// <summary>
        /// The only keypad operation without XmlSerializerFormat. Its response is JSON while the
        /// other keypad responses are XML, so clients need a different parser for this route.
        /// </summary>
        [OperationContract(Action = "Post")]
        [WebInvoke(UriTemplate = "/access/timetables/getkeypadbuttontexts",
            ResponseFormat = WebMessageFormat.Json)]
        KeypadButtonResponse GetKeypadButtonTexts(KeypadButtonRequest request);
        #endregion


        #region Lcd
        /// <summary>
        /// Both LCD reads are parameterless. Only save and delete take LcdLinesContentRequest, and
        /// all four return LcdLinesContentResponse as JSON.
        /// </summary>
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/timetables/GetLcdLineContentOptionsData",
            ResponseFormat = WebMessageFormat.Json)]
        LcdLinesContentResponse GetLcdLineContentOptionsData();

        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/timetables/GetLcdLinesContents",
            ResponseFormat = WebMessageFormat.Json)]
        LcdLinesContentResponse GetLcdLinesContents();

        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/timetables/SaveLcdLinesContent",
            ResponseFormat = WebMessageFormat.Json)]
        LcdLinesContentResponse SaveLcdLinesContent(LcdLinesContentRequest request);

        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/timetables/DeleteLcdLinesContent",
            ResponseFormat = WebMessageFormat.Json)]
        LcdLinesContentResponse DeleteLcdLinesContent(LcdLinesContentRequest request);
        #endregion


        #region Dasymb

        /// <summary>
        /// Daily-sum routes use the /Timetables/ prefix rather than /access/timetables/ like the
        /// rest of this contract, and this read takes no body.
        /// </summary>
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/Timetables/GetTADailySumSettings",
            ResponseFormat = WebMessageFormat.Json)]
        TADailySumSettingsResponse GetTADailySumSettings();

        /// <summary>
        /// The two save and two delete operations in this region all take TADailySumSettingsRequest
        /// and return TADailySumSettingsResponse, so the route alone chooses between the plain and
        /// Timetable-prefixed variants.
        /// </summary>
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/Timetables/SaveTADailySumSetting",
            ResponseFormat = WebMessageFormat.Json)]
        TADailySumSettingsResponse SaveTADailySumSetting(TADailySumSettingsRequest request);

        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/Timetables/DeleteTADailySumSetting",
            ResponseFormat = WebMessageFormat.Json)]
        TADailySumSettingsResponse DeleteTADailySumSetting(TADailySumSettingsRequest request);

        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/Timetables/SaveTimetableTADailySumSetting",
            ResponseFormat = WebMessageFormat.Json)]
        TADailySumSettingsResponse SaveTimetableTADailySumSetting(TADailySumSettingsRequest request);

        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/Timetables/DeleteTimetableTADailySumSetting",
            ResponseFormat = WebMessageFormat.Json)]
        TADailySumSettingsResponse DeleteTimetableTADailySumSetting(TADailySumSettingsRequest request);
        #endregion

    }
}
