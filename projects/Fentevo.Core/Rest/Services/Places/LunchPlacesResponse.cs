/*
 * Returns places in a shared-base response.
 */
using System.Collections.Generic;

using Fentevo.Domain;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.Places
{
    public class LunchPlacesResponse : ServiceResponseBase
    {
        public LunchPlacesResponse()
        {
            // Starts empty rather than null, so callers can enumerate directly.
            Places = new List<Place>();
        }
        public List<Place> Places { get; set; }
    }
}
