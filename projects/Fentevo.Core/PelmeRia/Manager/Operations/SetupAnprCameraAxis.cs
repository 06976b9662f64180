/*
 * Points a camera at a controller by posting an XML configuration to the camera's HTTP service
 * with Digest credentials. The constructor only stores the camera address, the credentials and the
 * trimmed controller address and port. Do reports 0 progress and then blocks on SetConfig until
 * the POST has finished. SetConfig logs the attempt, builds the XML with the controller as
 * address:port, posts it, and marks Progress complete on a success status code or failed on an
 * error status or any exception, returning true only on success.
 */
using Fentevo.FentevoLib.Logger;
using System;
using System.Net;
using System.Text;
using System.Net.Http;
using System.Threading.Tasks;

namespace PelmeRia.Manager.Operations
{
    public class SetupAnprCameraAxis : FentevoOperationBase
    {
        string cameraIp = null;
        string cameraUsername = null;
        string cameraPassword = null;
        string controllerIp = null;
        string controllerPort = null;
        MessageLogger logger = null;
        HttpClient client = null;

        public SetupAnprCameraAxis(string cameraIpAddress, string username, string password, string controllerIpAddress, string controllerTcpPort)
        {
            cameraIp = cameraIpAddress;
            cameraUsername = username;
            cameraPassword = password;
            // Only the controller values are trimmed; they are joined into the cloud_url text. A
            // null controller address or port makes Trim throw here.
            controllerIp = controllerIpAddress.Trim();
            controllerPort = controllerTcpPort.Trim();
            logger = new MessageLogger(typeof(SetupAnprCameraAxis));
        }

        public override object Do(IFentevoController controller)
        {
            Progress.Report(0, null);
            // Wait blocks the calling thread. SetConfig catches its own exceptions and reports the
            // outcome through Progress, and its bool result is not used here.
            SetConfig().Wait();

            return "DONE! - " + Message;
        }

        public async Task<bool> SetConfig()
        {
            logger.LogMessage(Fentevo.FentevoLib.Logger.Message.P2P_INFORMATION, "Configuring camera " + cameraIp + " for controller " + controllerIp, "", "SetConfig");
                    
            // Values are inserted as-is, with no XML escaping. Example: controller host H and port
            // P give <cloud_url>H:P</cloud_url>.
            string requestData = "<?xml version=\"1.0\" encoding=\"UTF-8\" ?>" +
                    "<cloud_config>" +
                        "<cloud_url>" + controllerIp+":"+controllerPort + "</cloud_url>" +
                        "<sensorProviderID>defaultID</sensorProviderID>" +
                        "<protocol>0</protocol>" +
                        "<enable>true</enable>" +
                    "</cloud_config>";

            string cameraUrl = "http://" + cameraIp;
            string serviceUrl = cameraUrl + "/local/fflprapp/cloud.cgi";

            try
            {
                // The credential is registered for the camera's base URI with the Digest scheme;
                // that prefix also covers the service path below it, so the handler can answer a
                // Digest challenge on the POST.
                CredentialCache credCache = new CredentialCache();
                credCache.Add(
                    new Uri(cameraUrl), "Digest",
                    new NetworkCredential(cameraUsername, cameraPassword)
                );

                var requestHandler = new HttpClientHandler() { Credentials = credCache };
                HttpClient client = new HttpClient(requestHandler);

                ByteArrayContent requestContent = GetByteArrayContent(requestData);
                HttpResponseMessage responseMessage = await client.PostAsync(new Uri(serviceUrl), requestContent);
                // The body is read before the status check so that it can be included in the error
                // log on failure.
                var responseContent = await responseMessage.Content.ReadAsStringAsync();

                if (responseMessage.IsSuccessStatusCode)
                {
                    logger.LogMessage(Fentevo.FentevoLib.Logger.Message.P2P_INFORMATION, "Successfuly configured camera " + cameraIp, "", "SetConfig", null, 10);
                    Progress.Complete("csm_success");

                    return true;
                }
                else
                {
                    logger.LogMessage(Fentevo.FentevoLib.Logger.Message.P2P_ERROR, "Failed to configure camera " + cameraIp + " result code: " + responseMessage.StatusCode + " response message: " + responseContent, "", "SetConfig");
                    Progress.Fail("Failed to configure camera " + cameraIp + " result code: " + responseMessage.StatusCode);
                }
            }
            catch(Exception e)
            {
                logger.LogMessage(Fentevo.FentevoLib.Logger.Message.P2P_ERROR, "Failed to configure camera " + cameraIp + "  with unexpected exception :" + e.Message, "", "SetConfig");
                Progress.Fail("Failed to configure camera " + cameraIp + " with unexpected exception " + e.Message);
            }

            return false;
        }

        private ByteArrayContent GetByteArrayContent(string str)
        {
            // ASCIIEncoding turns any character outside ASCII into '?', so non-ASCII text in the
            // controller values would reach the camera altered. The content is labelled text/xml.
            ASCIIEncoding encoding = new ASCIIEncoding();
            byte[] bytes = encoding.GetBytes(str);
            ByteArrayContent content = new ByteArrayContent(bytes);
            content.Headers.Add("Content-Type", "text/xml");
            return content;
        }
    }
}
