/*
 * Returns the controller functions with each one's Allowed flag set from the admin's EXECUTE right
 * on that function's id. On request, it appends a set-counter function that is always allowed. No
 * lock is taken.
 */
using Fentevo.Application.Repositories;
using Fentevo.Domain;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.Rest.Shared.Responses;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Fentevo.Rest.Services.ControllerFunctions
{
    public class ControllerFunctionsService : ServiceBase, IControllerFunctionsService
    {
        public ControllerFunctionsServiceResponse GetAllControllerFunctions(ControllerFunctionsServiceRequest request)
        {
            var response = new ControllerFunctionsServiceResponse();
            var items = ControllerFunctionsRepository.GetAllControllerFunctions();

            foreach (var item in items)
            {
                item.Allowed = ACL.HasRight(AdminRight.ObjectTypeEnum.ControllerFunctions, AdminRight.ActionsEnum.EXECUTE, item.Id.ToString());
            }

            if (request.AddSetCounter)
            {
                // Expects at least one listed function, since Max throws on an empty sequence.
                // With ids 1 to 40, the added function gets 41.
                var newFunctionId = items.Select(f => f.Id).Max() + 1;
                var setCounterFunction = new ControllerFunction
                {
                    Id = newFunctionId,
                    HardwareNumber = 35,
                    Class = "setcounter",
                    Name = "ac_set_counter_value",
                    Allowed = true
                };
                items.Add(setCounterFunction);
            }

            response.items = items;

            return response;
        }
    }
}
