using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using Fentevo.FentevoLib.Logger;

namespace Fentevo.Rest
{
    /// <summary>
    /// Hosts two WCF services, Access and CodeksWebAPI. Both hosts share one CustomBehavior, so
    /// message inspectors are attached to the endpoints of both.
    /// </summary>
    public class RestInitializer
    {
        public String appLicationNumber = "";
        IMessageLog log = MessageLogFactory.GetMessageLogger();
        ServiceHost sh = null;
        ServiceHost shJason = null;
        CustomBehavior xmlLogBeh = new CustomBehavior();

        public Boolean isRunning = false;

        /// <summary>
        /// Errors during construction are logged and written to the console but not rethrown. The
        /// object therefore exists even when a host could not be created.
        /// </summary>
        public RestInitializer(int Port)
        {

            try
            {
                sh = new ServiceHost(typeof(Access));
                shJason = new ServiceHost(typeof(CodeksWebAPI));
                // One behaviour instance can serve both hosts because ApplyDispatchBehavior runs
                // once per host and keeps no state of its own.
                sh.Description.Behaviors.Add(xmlLogBeh);
                shJason.Description.Behaviors.Add(xmlLogBeh);
            }
            catch (Exception e)
            {
                log.LogMessage(Message.EX1002, "RestInitializer", e);
                Console.WriteLine(e.ToString());
            }
        }

        public void StartService()
        {

            Boolean success = false;
            try
            {
                // If either Open throws, success stays false and the finally block aborts sh. The
                // state check below then reports a failure.
                sh.Open();
                shJason.Open();

                success = true;
            }
            catch (Exception e)
            {
                log.LogMessage(Message.EX1002, "StartService", e);
                Console.WriteLine(e.ToString());
            }
            finally
            {
                if (!success)
                    sh.Abort();
            }
            // isRunning follows only the state of sh.
            if (sh.State == CommunicationState.Opened)
            {
                isRunning = true;
                Console.WriteLine("Service is running ...!");
            }
            else
            {
                isRunning = false;
                Console.WriteLine("Service failed to open!");
            }
        }

        public void StopService()
        {

            Boolean success = false;
            try
            {
                // The background tasks and the hardware manager are stopped before the host
                // closes. The two-second pause between the two steps gives them time before the
                // host stops.
                Application.Managers.BackgroundTaskManager.Shutdown();
                Application.Managers.HardwareManager.Instance.Shutdown();
                System.Threading.Thread.Sleep(2000);
                sh.Close();
                shJason.Close();
                success = true;
                isRunning = false;

            }
            catch (Exception e)
            {
                log.LogMessage(Message.EX1002, "StopService", e);
                Console.WriteLine(e.ToString());
            }
            finally
            {
                // Abort tears the host down without waiting for calls in progress. It runs only
                // after a failed stop.
                if (!success)
                {
                    sh.Abort();
                    shJason.Abort();
                }
            }
        }
    }

    /// <summary>
    /// Class for configurating a custom message inspector
    /// </summary>
    public class CustomBehavior : IServiceBehavior
    {
        /// <summary>
        /// Implement to pass data at runtime to bindings to support custom behavior.
        /// </summary>
        /// <param name="serviceDescription">The service description.</param>
        /// <param name="serviceHostBase">The host of the service.</param>
        /// <param name="endpoints">The service endpoints.</param>
        /// <param name="bindingParameters">Custom objects to which binding elements have access.</param>
        public void AddBindingParameters(
            ServiceDescription serviceDescription,
            ServiceHostBase serviceHostBase,
            System.Collections.ObjectModel.Collection<ServiceEndpoint> endpoints,
            System.ServiceModel.Channels.BindingParameterCollection bindingParameters
            )
        {
        }

        /// <summary>
        /// Implements the ApplyDispatchBehavior method of the IServiceBehavior class.
        /// Accepts run-time data and modify property values or insert custom extension objects.
        ///Adds the events to Inspector class to intercept the messages for later logging.
        /// </summary>
        /// <param name="serviceDescription">The service description.</param>
        /// <param name="serviceHostBase">The host of the service.</param>
        public void ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
            // Adds a new Inspector to every endpoint, so each endpoint keeps its own DocDict and
            // its own Request and Response fields. ToList is needed because ForEach exists only on
            // List.
            foreach (ChannelDispatcher dispatcher in serviceHostBase.ChannelDispatchers)
            {
                dispatcher.Endpoints.ToList()
                      .ForEach(x => x.DispatchRuntime.MessageInspectors
                          .Add(new Inspector()));
            }
        }

        /// <summary>
        /// Implement to confirm that the endpoint meets some intended criteria.
        /// </summary>
        /// <param name="serviceDescription">The service description.</param>
        /// <param name="serviceHostBase">The host of the service.</param>
        public void Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
        }
    }
}
