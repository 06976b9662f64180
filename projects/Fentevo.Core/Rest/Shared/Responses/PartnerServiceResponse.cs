/*
 * Returns partners with the three paging counters and codes -2 to -4, plus a separate list of
 * search hits in which each SearchResult pairs a table name, a row id and its search string.
 */
using Fentevo.Domain.Crm;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Fentevo.Rest.Shared.Responses
{
  public class PartnerServiceResponse : ServiceResponseBase
  {
      public PartnerServiceResponse()
      {
        Partners = new List<Partner>();
      }

      public const int StatusInvalidLicense = -2;

      public const int StatusNoRight = -3;

      public const int StatusTransactionError = -4;

      [DataMember]
      public int iTotalRecords { get; set; }

      [DataMember]
      public int iTotalDisplayRecords { get; set; }

      [DataMember]
      public int sEcho { get; set; }

      [DataMember]
      public List<Partner> Partners { get; set; }

      /// <summary>
      /// Unlike Partners, this list is not created in the constructor, so it is null until
      /// assigned.
      /// </summary>
      public List<SearchResult> Results { get; set; }

      public static int DoesNotExist = -1;
  }

    public class SearchResult
    {
        public string Table { get; set; }
        public int Id { get; set; }
        public string InternalSearchString { get; set; }
    }
}
