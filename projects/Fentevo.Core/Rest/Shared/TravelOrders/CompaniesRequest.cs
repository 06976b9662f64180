/*
 * A flat set of company fields, all strings except the integer Id, with no checks or defaults
 * beyond null strings and a zero Id.
 */
namespace Fentevo.Rest.Shared.TravelOrders
{
  public class CompaniesRequest
  {
      public CompaniesRequest ()
      {
      }

      public int Id { get; set; }

      public string Name { get; set; }

      public string Code { get; set; }

      public string Address1 { get; set; }

      public string Address3 { get; set; }

      public string City { get; set; }

      public string PostCode { get; set; }

      public string Country { get; set; }

      public string VatNumber { get; set; }

      public string RegistrationNumber { get; set; }

  }  
}
