/*
 * Holds the date and the currency code, both as plain strings, for an exchange-rate lookup.
 */
using Fentevo.Domain;

namespace Fentevo.Rest.Shared.TravelOrders
{
    public class ExchangeRateRequest
    {
        public string ExchangeDate {set; get;}
        public string CurrencyCode {set; get;}
    }
}
