/*
 * Response bundling Setting, LunchMenuType and LunchMenuGroup lists; the constructor creates all
 * three empty, so none is null on a newly built reply.
 */
using System.Collections.Generic;

using Fentevo.Domain;
using Fentevo.Domain.Lunch;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.Apps.Lunch
{
    public class LunchLocationSettingsResponse : ServiceResponseBase
    {
        public LunchLocationSettingsResponse()
        {
            Settings = new List<Setting>();
            MenuTypes = new List<LunchMenuType>();
            MenuGrouping = new List<LunchMenuGroup>();
        }

        public List<Setting> Settings { get; set; }
        public List<LunchMenuType> MenuTypes { get; set; }
        public List<LunchMenuGroup> MenuGrouping { get; set; }
    }
}
