/*
 * Declares XML-over-HTTP operations under the /ta/ route prefix. They save leave and overtime
 * values, reset saldo values, and reset or save initial fond values, and each one returns
 * UsersSaldoServiceResponse.
 */
using Fentevo.Rest.Services.UsersSaldo;
using System;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.ServiceModel.Web;

namespace Fentevo.Rest.Services.UsersSaldo
{
    [ServiceContract]
    interface IUsersSaldoService
    {

        /// <summary>
        /// Both save operations take a UsersSaldoServiceRequest as their XML body.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/ta/userssaldo/saveusersleave")]
        UsersSaldoServiceResponse SaveUsersLeave(UsersSaldoServiceRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/ta/userssaldo/saveusersovertimeplus")]
        UsersSaldoServiceResponse SaveUsersOvertimePlus(UsersSaldoServiceRequest request);

        /// <summary>
        /// Reset takes its own UsersSaldoServiceResetRequest rather than the shared save request,
        /// and its route (resetsaldovalue) differs from the method name, so clients must call the
        /// URI template.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/ta/userssaldo/resetsaldovalue")]
        UsersSaldoServiceResponse ResetUsersSaldo(UsersSaldoServiceResetRequest request);

        /// <summary>
        /// Both fond operations share UserSaldoServiceFondRequest. Note that saveinitialfondvalue
        /// maps to the plural SaveInitialFondValues.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/ta/userssaldo/resetinitialfondvalue")]
        UsersSaldoServiceResponse ResetInitialFondValue(UserSaldoServiceFondRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/ta/userssaldo/saveinitialfondvalue")]
        UsersSaldoServiceResponse SaveInitialFondValues(UserSaldoServiceFondRequest request);
    }
}
