/*
 * Stores a notification for a recipient, with timestamps and flags for showing and confirming it.
 * Its message code is exposed to JSON by name rather than by number.
 */
using Fentevo.DomainMapper;
using System;
using System.Runtime.Serialization;
using System.Text.Json.Serialization;
using Fentevo.FentevoLib.Definitions;

namespace Fentevo.Domain;

/// <summary>
/// Notification does not derive from FentevoObject, so it declares its own primary key.
/// </summary>
[DataContract]
[DBTable]
public class Notification
{
    [PrimaryKey]
    public int Id { get; set; }

    [Property]
    public int RecipientId { get; set; }

    [Property]
    public DateTime TimeGenerated { get; set; }

    [Property]
    public DateTime TimeShown { get; set; }

    [Property]
    public DateTime TimeConfirmed { get; set; }

    [Property]
    public int ConfirmedById { get; set; }

    [Property]
    public bool Shown { get; set; }

    [Property]
    public bool Confirmed { get; set; }

    [Property]
    public string Message { get; set; }

    [Property]
    public ServiceCallerTypes RecipientType { get; set; }

    [JsonIgnore]
    [Property]
    public NotificationMessages MessageCode { get; set; }

    [Property(Default = "0")]
    public ServiceCallerTypes ConfirmerType { get; set; }

    /// <summary>
    /// Replaces the ignored MessageCode in JSON under the same name. The getter writes the enum
    /// name. The setter uses case-sensitive Enum.Parse, which also accepts a numeric string and
    /// throws on an unknown name or on null.
    /// </summary>
    [JsonPropertyName("MessageCode")]
    public string MessageCodeJSON
    {
        get
        {
            return MessageCode.ToString();
        }
        set
        {
            MessageCode = (NotificationMessages)Enum.Parse(typeof(NotificationMessages), value);
        }
    }
}
