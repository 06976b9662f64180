/*
 * Plain data holder for the reply to an external event: a status and error text, an action and a
 * sound, whether to show a message, an optional LCD message duration that stays null when unset,
 * and six lines of text, each split into a left and a right part.
 */
namespace Fentevo.Rest.Shared.Responses
{
    public class ExternalEventProcessorResponse
    {
        public string Status { get; set; }
        public string ErrorMsg { get; set; }
        public string Action { get; set; }
        public string Sound { get; set; }
        public bool ShowMessage { get; set; }
        public int? LcdMessageDuration { get; set; }
        public string Message1L { get; set; }
        public string Message1R { get; set; }
        public string Message2L { get; set; }
        public string Message2R { get; set; }
        public string Message3L { get; set; }
        public string Message3R { get; set; }
        public string Message4L { get; set; }
        public string Message4R { get; set; }
        public string Message5L { get; set; }
        public string Message5R { get; set; }
        public string Message6L { get; set; }
        public string Message6R { get; set; }
    }
}
