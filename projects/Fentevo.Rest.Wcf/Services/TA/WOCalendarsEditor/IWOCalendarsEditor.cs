/*
 * A WCF REST contract under /ta/wocalendarseditor/ for listing, creating, updating, deleting and
 * copying calendars. All five operations share WOCalendarsEditorRequest and
 * WOCalendarsEditorResponse and use XmlSerializerFormat with the default XML formats. The route
 * alone tells the implementation what a posted body is for. Adding a member to the request type
 * changes the XML that every one of these endpoints accepts.
 */
using System.ServiceModel;
using System.ServiceModel.Web;

namespace Fentevo.Rest.Services.TA.WOCalendarsEditor
{
    [ServiceContract]
    internal interface IWOCalendarsEditor
    {

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/ta/wocalendarseditor/getcalendars")]
        WOCalendarsEditorResponse GetCalendars(WOCalendarsEditorRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/ta/wocalendarseditor/createcalendar")]
        WOCalendarsEditorResponse CreateCalendar(WOCalendarsEditorRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/ta/wocalendarseditor/updatecalendar")]
        WOCalendarsEditorResponse UpdateCalendar(WOCalendarsEditorRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/ta/wocalendarseditor/deletecalendar")]
        WOCalendarsEditorResponse DeleteCalendar(WOCalendarsEditorRequest request);

        /// <summary>
        /// CopyCalendar has the same types as CreateCalendar, so a body valid for one also
        /// deserializes for the other.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/ta/wocalendarseditor/copycalendar")]
        WOCalendarsEditorResponse CopyCalendar(WOCalendarsEditorRequest request);
    }
}
