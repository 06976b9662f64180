/*
 * Response holding a list of LunchMenu items; the constructor creates the list empty, so callers
 * can add to it without a null check.
 */
using System.Collections.Generic;

using Fentevo.Domain;
using Fentevo.Domain.Lunch;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.Apps.Lunch
{
    public class LunchGetMenuesResponse : ServiceResponseBase
    {
        public LunchGetMenuesResponse()
        {
            Menus = new List<LunchMenu>();
        }

        public List<LunchMenu> Menus { get; set; }
    }
}
