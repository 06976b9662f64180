using FentevoDAL;
using Fentevo.Domain;
using Fentevo.Dtos;
using Fentevo.Definitions;
using Fentevo.Dtos.Facade;
using Fentevo.Rest.Controllers;
using Fentevo.FentevoCore;
using Fentevo.Rest.Services.TA.TAEventsEditor;
using Fentevo.Dtos.TA;
using Fentevo.FentevoLib;
using Fentevo.Registers;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Formatters;

namespace Fentevo.Rest.Services.TA.TAEventsEditor {
  public partial class TAEventsEditorController : FentevoWebApiControllerBase{
  }
}
