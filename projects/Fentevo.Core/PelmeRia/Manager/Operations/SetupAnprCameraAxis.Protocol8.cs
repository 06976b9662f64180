/*
 * Configures a camera over HTTP so that it reports to a controller. It posts an XML cloud
 * configuration to the camera's cloud.cgi endpoint, authenticating with Digest credentials. The
 * XML names the controller address and port, protocol 8 and enable true. Do reports 0 progress and
 * blocks on SetConfig, which logs the outcome and completes or fails the progress; the controller
 * argument is not used. Exceptions raised by the request are turned into a failed progress and a
 * false result.
 */
using Fentevo;
using Fentevo.FentevoLib.Logger;
using PelmeRia.Manager;
using System.Net;
using System.Net.Http.Headers;
using System.Text;

namespace PelmeRia.Manager.Operations
{
    public class SetupAnprCameraAxis : FentevoOperationBase
    {
        private MessageLogger logger;
        private string cameraIp;
        private string cameraUsername;
        private string cameraPassword;
        private string controllerIp;
        private string controllerPort;
        private HttpClient? client;
        
        public SetupAnprCameraAxis(string cameraIpAddress, string username, string password, string controllerIpAddress, string controllerTcpPort) : base()
        {
            cameraIp = cameraIpAddress;
            cameraUsername = username;
            cameraPassword = password;
            // Only the controller address and port are trimmed. They are joined as host:port
            // inside cloud_url, so any whitespace left in them would land in that value.
            controllerIp = controllerIpAddress.Trim();
            controllerPort = controllerTcpPort.Trim();
            logger = new(typeof(SetupAnprCameraAxis));
        }

        public override object Do(IFentevoController controller)
        {
            Progress.Report(0);

            // Wait blocks the calling thread until the HTTP exchange ends. SetConfig catches
            // request errors itself, so the bool it returns is dropped here, and success or
            // failure shows only through Progress.
            SetConfig().Wait();
            return ("DONE! - " + Message);
        }

        public async Task<bool> SetConfig()
        {
            logger.LogMessage(Fentevo.FentevoLib.Logger.Message.FENVIRO_MANAGER_SET_CAMERA_AXIS, $"Configuring camera {cameraIp} for controller {controllerIp}");
            string requestData = $"<?xml version=\"1.0\" encoding=\"UTF-8\" ?><cloud_config><cloud_url>{controllerIp}:{controllerPort}</cloud_url><sensorProviderID>defaultID</sensorProviderID><protocol>8</protocol><enable>true</enable></cloud_config>";


            string cameraUrl = $"http://{cameraIp}";
            string serviceUrl = $"{cameraUrl}/local/fflprapp/cloud.cgi";
            try
            {
                var credCache = new CredentialCache();
                // The credential is registered for the camera's base URI with the Digest scheme,
                // so it also matches the cloud.cgi path beneath that prefix.
                credCache.Add(new Uri(cameraUrl), "Digest", new NetworkCredential(cameraUsername, cameraPassword));
                var client = new HttpClient(new HttpClientHandler { Credentials = credCache });
                ByteArrayContent requestContent = GetByteArrayContent(requestData);
                var responseMessage = await client.PostAsync(new Uri(serviceUrl), requestContent);
                // The body is read before the status check so it can be included in the failure
                // log.
                string responseContent = await responseMessage.Content.ReadAsStringAsync();
                
                // Any non-success status counts as failure, and the status code goes into both the
                // log and the progress failure text.
                if (responseMessage.IsSuccessStatusCode )
                {
                    logger.LogMessage(Fentevo.FentevoLib.Logger.Message.FENVIRO_MANAGER_SET_CAMERA_AXIS, $"Successfuly configured camera {cameraIp}", "", nameof(SetConfig), null, 10);
                    Progress.Complete("csm_success");
                    return true;
                }
                else
                {
                    logger.LogMessage(Fentevo.FentevoLib.Logger.Message.FENVIRO_MANAGER_ERROR, $"Failed to configure camera {cameraIp} result code: {responseMessage.StatusCode} response message: {responseContent}");
                    Progress.Fail($"Failed to configure camera {cameraIp} result code: {responseMessage.StatusCode}");
                    return false;
                }
            }
            catch (Exception e)
            {
                logger.LogMessage(Fentevo.FentevoLib.Logger.Message.FENVIRO_MANAGER_ERROR, $"Failed to configure camera {cameraIp}  with unexpected exception :{e.Message}");
                Progress.Fail($"Failed to configure camera {cameraIp} with unexpected exception {e.Message}");
                return false;
            }
        }

        private ByteArrayContent GetByteArrayContent(string str)
        {
            var asciiEncoding = new ASCIIEncoding();
            // ASCIIEncoding replaces each non-ASCII character with '?', so such characters in the
            // address or port would not reach the camera unchanged.
            byte[] bytes = asciiEncoding.GetBytes(str);

            var byteArrayContent = new ByteArrayContent(bytes);
            // Added on the content headers, this gives text/xml with no charset parameter.
            byteArrayContent.Headers.Add("Content-Type", "text/xml");
            return byteArrayContent;
        }
    }
}
