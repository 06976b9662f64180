/*
 * Returns every controller function from ControllerFunctionsRepository with Allowed set from the
 * caller's ACL, and can append one extra set-counter entry to the list. The endpoint runs without
 * a rights check or lock of its own.
 */
using Fentevo.Application.Repositories;
using Fentevo.Domain;
using Fentevo.FentevoLib.Definitions;
using Fentevo.Rest.Controllers;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System.Linq;
using static Fentevo.Domain.AdminRight;

namespace Fentevo.Rest.Services.ControllerFunctions
{
    [ApiController]
    [Route("access/controllerfunctions")]
    public class ControllerFunctionController : FentevoWebApiControllerBase
    {
        public ControllerFunctionController(IHttpContextAccessor httpContextAccessor) : base(typeof(ControllerFunctionController), httpContextAccessor)
        { }

        [HttpPost]
        [Route("getallcontrollerfunctions")]
        public ControllerFunctionsServiceResponse GetAllControllerFunctions(ControllerFunctionsServiceRequest request)
        {
            ControllerFunctionsServiceResponse response = new ControllerFunctionsServiceResponse();
            var fnData = ControllerFunctionsRepository.GetAllControllerFunctions();
            foreach (var f in fnData)
            {
                // Each function's id, as a string, is the object id checked for the Functions
                // right on ControllerFunction.
                f.Allowed = ACL.HasRight(ObjectTypeEnum.ControllerFunction, ActionsEnum.Functions, f.Id.ToString());
            }

            if (request.AddSetCounter)
            {
                // The new id is one above the largest, e.g. ids 3, 7 and 12 give 13. Max throws
                // InvalidOperationException if the repository returned no functions.
                int newId = fnData.Select(f => f.Id).Max() + 1;
                // This entry is marked Allowed without an ACL check, and its fields are fixed
                // values.
                var setCounter = new Fentevo.FentevoLib.Definitions.ControllerFunction
                {
                    Id = newId,
                    HardwareNumber = 35,
                    Class = "setcounter",
                    Name = "ac_set_counter_value",
                    Allowed = true
                };
                fnData.Add(setCounter);
            }
            response.items = fnData;
            return response;
        }
    }
}
