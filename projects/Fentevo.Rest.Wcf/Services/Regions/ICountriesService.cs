/*
 * Declares create, read, update and delete endpoints for countries. Each is a POST answering in
 * JSON with CountriesResponse through the default data contract serializer. GetAllCountries takes
 * no parameter, while the other three take a CountriesRequest body.
 */
using System.ServiceModel;
using System.ServiceModel.Web;

namespace Fentevo.Rest.Services.Regions
{
    [ServiceContract]
    interface ICountriesService
    {
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/Regions/GetAllCountries", ResponseFormat = WebMessageFormat.Json)]
        CountriesResponse GetAllCountries();

        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/Regions/CreateCountry", ResponseFormat = WebMessageFormat.Json)]
        CountriesResponse CreateCountry(CountriesRequest request);

        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/Regions/UpdateCountry", ResponseFormat = WebMessageFormat.Json)]
        CountriesResponse UpdateCountry(CountriesRequest request);

        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/Regions/DeleteCountry", ResponseFormat = WebMessageFormat.Json)]
        CountriesResponse DeleteCountry(CountriesRequest request);
    }
}
