using Fentevo.Domain;
using Fentevo.Definitions;
using Fentevo.Rest.Controllers;
using Fentevo.Rest.Services.TA.TAEventsEditor;
using Fentevo.FentevoLib;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Formatters;

namespace Fentevo.Rest.Services.TA.TAEventsEditor {
  public partial class TAEventsEditorController : FentevoWebApiControllerBase{
  }
}
