/*
 * Talks to an FS300 face reader over its HTTP API. Add stores the credentials and builds the
 * device's base URL, Login posts the credentials to authentication.psp, and APICall sends each
 * request as a form POST and reads the outcome from response headers. Every request carries the
 * same CookieContainer created in the constructor, so cookies the device sets during Login go out
 * with later calls. Add must run before Login or APICall, because both rely on the URL and
 * credentials it stores. The status header is compared with ACCU_FACE_RESULT_OK, and any other
 * value is logged together with the device's message.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using PelmeRia.Definitions;
using System.Text;
using SkiaSharp;
using System.Net;
using Fentevo.FentevoLib.Utils;
using System.Net.Sockets;
using Fentevo.FentevoLib.Definitions;
using System.Web;
using Fentevo.FentevoLib.Logger;
using Fentevo.Models;
using Fentevo.SDK.V9;

namespace PelmeRia.Controllers.FaceAPI
{
    /// <summary>
    /// Class provides FS300 face reader integration.
    /// </summary>
    /// <remarks>
    /// For more details see:
    /// FS300 Server API Manual_V1.1.20.pdf
    /// </remarks>
    public class FS300
    {
        /// <summary>
        /// Value of the X-PSPStatus response header that APICall and Login treat as success; any
        /// other value is logged as an error.
        /// </summary>
        public const string ACCU_FACE_RESULT_OK = "000";
        /// <summary>
        /// Starting result of APICall, replaced by the status header once a response arrives.
        /// </summary>
        public const string ACCU_FACE_UNKNOWN_ERROR = "EEE";
        public const string ACCU_FACE_ENROLL_MODE_ENROLLING = "ENROLLING";
        public const string ACCU_FACE_ENROLL_MODE_SELECTING = "SELECTING";
        public const string ACCU_FACE_ENROLL_MODE_CANCELING = "CANCELING";
        public const string ACCU_FACE_ENROLL_MODE_TIMEOUT = "TIMEOUT";
        public const string ACCU_FACE_ENROLL_MODE_WRITING = "WRITING";
        public const string ACCU_FACE_ENROLL_MODE_NONE = "NONE";
        public const string ACCU_FACE_USER_LIST_DELIM = "\r\n";

        private int Id;
        /// <summary>
        /// Built from Id as "c" plus the number, so id 7 gives "c7"; Log uses it as the device
        /// label when no other device is given.
        /// </summary>
        private string DeviceId;

        /// <summary>
        /// One container is shared by every request, so cookies set by one call are sent with the
        /// next.
        /// </summary>
        private CookieContainer cookie;
        private FentevoData InitSettings;
        private FentevoData Settings;

        private string PSPusername;
        private string PSPpassword;
        private string PSPAddress;
        private string PSPDeviceUrl;
        /// <summary>
        /// Text of the X-PSPMessage header from the most recent APICall, logged next to a failing
        /// status.
        /// </summary>
        private string PSPLastMessage;

        /// <summary>
        /// Created on first use by Log.
        /// </summary>
        private IMessageLog logger = null;

        public FS300(int id)
        {
            Id = id;
            DeviceId = "c" + Id.ToString();
            cookie = new CookieContainer();
        }
        private void Log(Message msgLevel, string msg)
        {
            Log(msgLevel, msg, "", DeviceId);
        }
        /// <summary>
        /// Fetches the logger lazily and prefixes each message with "Device: " and the device
        /// label, falling back to DeviceId when device is blank.
        /// </summary>
        private void Log(Message msgLevel, string msg, string function, string device, int dbgLevel = 10, Exception e = null)
        {
            if (logger == null) logger = MessageLogFactory.GetMessageLogger();
            if (string.IsNullOrWhiteSpace(device)) device = DeviceId;
            logger.LogMessage(msgLevel, "Device: " + device + " " + msg, "", function, e, dbgLevel);
        }

        public void Add(FentevoData settings)
        {
            InitSettings = settings;

            PSPusername = settings.Get("Username");
            PSPpassword = settings.Get("Password");
            PSPAddress = settings.Get("ControllerHost");

            PSPDeviceUrl = "http://" + PSPAddress.Trim() + "/pspapi/";
            PSPLastMessage = string.Empty;
        }

        /// <summary>
        /// Reads the stream line by line in the "Unicode" encoding from JUtils and returns the text
        /// after header on the first line where header appears past the first character. Returns an
        /// empty string when no line matches.
        /// </summary>
        private string CheckPSPResponseHeaders(string header, Stream data)
        {
            Encoding s = JUtils.GetEncoding("Unicode");
            StreamReader sr = new StreamReader(data, s);
            string sLine = string.Empty;

            while (!sr.EndOfStream)
            {
                sLine = sr.ReadLine();
                if (sLine.IndexOf(header) > 0)
                {
                    var headerPosition = sLine.IndexOf(header);
                    return sLine.Substring(headerPosition + header.Length);
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns the named header's value from the collection, or null when the header is absent.
        /// </summary>
        private string CheckPSPResponseHeaders(WebHeaderCollection Headers, string HeaderName)
        {
            return Headers[HeaderName];
        }

        /// <summary>
        /// Posts to PSPDeviceUrl plus the trimmed API name, with the action and parameters in an
        /// ASCII form body. Parameter values are escaped with Uri.EscapeDataString, and a null
        /// value is sent as empty. Returns the X-PSPStatus header; when the device omits that
        /// header the result is null, which is then logged as an error.
        /// </summary>
        private string APICall(string PSPApi, string PSPAction = "", NameValueCollection PSPparameters = null)
        {
            HttpWebRequest httpWebRequest;

            string httpUrl;
            string result = ACCU_FACE_UNKNOWN_ERROR;
            string parameters = string.Empty;

            if (PSPAction != string.Empty)
            {
                parameters += "Action=" + PSPAction;
            }

            if (PSPparameters != null)
            {
                var delimiter = string.Empty;
                foreach (var key in PSPparameters.Keys)
                {
                    parameters += delimiter + key + "=" + Uri.EscapeDataString(PSPparameters.Get((string)key) ?? string.Empty);
                    delimiter = "&";
                }
            }

            httpUrl = PSPDeviceUrl + PSPApi.Trim();

            httpWebRequest = (HttpWebRequest)WebRequest.Create(httpUrl);

            // With Expect100Continue off, the body is sent with the headers instead of waiting for
            // a 100 Continue reply.
            httpWebRequest.ServicePoint.Expect100Continue = false;
            httpWebRequest.CookieContainer = cookie;//ложим в запрос кукиес
            httpWebRequest.ContentType = string.Empty;
            httpWebRequest.Method = "POST";

            // With no action and no parameters, the POST goes out with no body and an empty
            // content type.
            if (parameters != string.Empty)
            {
                // data for request
                var encoding = new ASCIIEncoding();
                byte[] bytes = encoding.GetBytes(parameters);
                // Set the content type of the data being posted.
                httpWebRequest.ContentLength = bytes.Length;
                httpWebRequest.ContentType = "application/x-www-form-urlencoded";
                // get request stream
                var newStream = httpWebRequest.GetRequestStream();
                newStream.Write(bytes, 0, bytes.Length);
                newStream.Close();

            }

            // получаем ответ от сервера
            var httpResponse = httpWebRequest.GetResponse();
            // GetResponse above throws WebException on HTTP error statuses, so only responses with
            // a success status reach the header checks below.
            var httpStream = httpResponse.GetResponseStream();

            // The outcome travels in headers, not in the body: X-PSPStatus holds the code and
            // X-PSPMessage holds the text.
            result = httpResponse.Headers["X-PSPStatus"];

            PSPLastMessage = httpResponse.Headers["X-PSPMessage"];

            if (result != ACCU_FACE_RESULT_OK)
            {
                Log(Message.Error, "FS-300 API Error: " + result, "APICall", PSPAddress);
                Log(Message.Error, "FS-300 API Error message: " + PSPLastMessage, "APICall", PSPAddress);
                Log(Message.Error, "FS-300 API: " + PSPApi + " Action: " + PSPAction, "APICall", PSPAddress);
            }

            httpResponse.Close();

            return result;
        }

        /// <summary>
        /// Sends the username and password as plain form fields, with AUTH_Encrypt set to PLAIN.
        /// Returns true only when the status is ACCU_FACE_RESULT_OK. Any cookie the device sets
        /// stays in the shared container for later calls.
        /// </summary>
        public bool Login()
        {
            System.Collections.Specialized.NameValueCollection p = new System.Collections.Specialized.NameValueCollection();
            p["AUTH_Username"] = PSPusername;
            p["AUTH_Password"] = PSPpassword;
            p["AUTH_Encrypt"] = "PLAIN";

            var result = APICall("authentication.psp", "", p);
            if (result == ACCU_FACE_RESULT_OK)
            {
                return true;
            }
            else
            {
                return false;
            }
        }


        private static bool SetUseUnsafeHeaderParsing(bool b)
        {
            return true;
        }
    }
}
