/*
 * Holds the external processor's reply. It has a status with error text, an action and a sound, a
 * flag to show a message with an optional duration, and six lines of paired left and right text.
 */
namespace Fentevo.Application.EventProcessors
{
  internal class ExternalEventProcessorResponse
  {
    public string Status { get; set; }
    public string ErrorMsg { get; set; }


    public string Action { get; set; }
    public string Sound { get; set; }
    public bool ShowMessage { get; set; }
    /// <summary>
    /// This is nullable, so a missing duration can be told apart from zero.
    /// </summary>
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
