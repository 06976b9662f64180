/*
 * Kinds of trace: a user's trace (0) or changes made to users (1).
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.ServiceModel.Web;

namespace Fentevo.Rest.Services.Trace
{

    public enum TraceType
    {
        UserTrace = 0,
        UserChanges = 1
    }
}
