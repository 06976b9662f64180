/*
 * Data contracts for a query over several user ids and a date range, and for its reply listing
 * TAChangeInfo entries with failure codes of its own. Here -3 means UserDoNotHaveRight, while
 * TAEventsEditorResponse gives that name -8.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;
using Fentevo.Rest.Shared.Responses;
using Fentevo.Models;

namespace Fentevo.Rest.Services.TA.TaTrace
{
  [DataContract]
  public class TATraceRequest
  {
    [DataMember]
    public List<int> UserIds { get; set; }
    [IgnoreDataMember]
    public DateTime DateFrom { get; set; }
    /// <summary>
    /// Only this text form travels, in the "s" pattern (yyyy-MM-ddTHH:mm:ss), so fractions of a
    /// second are dropped. Text that DateTime.Parse rejects throws on read.
    /// </summary>
    [DataMember(Name = "DateFrom")]
    public string DateFromJSON
    {
      get { return this.DateFrom.ToString("s"); }
      set { this.DateFrom = DateTime.Parse(value); }
    }
    [IgnoreDataMember]
    public DateTime DateTo { get; set; }
    [DataMember(Name = "DateTo")]
    public string DateToJSON
    {
      get { return this.DateTo.ToString("s"); }
      set { this.DateTo = DateTime.Parse(value); }
    }
  }

  public class TATraceResponse : ServiceResponseBase
  {
    public const int UnknownUser = -2;
    public const int UserDoNotHaveRight = -3;

    public List<TAChangeInfo> ChangeInfo { get; set; }
  }
}
