/*
 * Base type for parsed scale replies, holding the status fields shared by every reply and the
 * settings used to read numbers and dates. The static constructor sets default settings, which
 * ScaleManager's constructor overwrites for all responses. ParseResponse checks that a reply is at
 * least 64 characters long and reads its two-character error code. Subclasses call it first, then
 * read their own fields and set ResultStatus to Success themselves. IsSuccessfull combines the
 * scale's error code, the parse result and the communication flag.
 */
using Fentevo.FentevoLib;
using Fentevo.FentevoLib.Logger;
using System;
using System.Globalization;

namespace Fentevo.ScaleManager
{
    public abstract class ScaleResponse
    {
        #region PUBLIC PROPERTIES
        public ScaleErrorCodes ScaleErrorCode { get; set; }
        /// <summary>
        /// Scale response status
        /// </summary>
        public ReadScaleResponseResultCodes ResultStatus { get; set; }
        /// <summary>
        /// Scale communication error indicator.
        /// </summary>
        public bool CommunicationError { get; set; }
        /// <summary>
        /// Response is successful indicator
        /// </summary>
        public bool IsSuccessfull
        {
            // True only when all three agree; a reply that parsed fine but carries an error code
            // such as ScaleInMotion is not successful.
            get { return ScaleErrorCode == ScaleErrorCodes.NoError && ResultStatus == ReadScaleResponseResultCodes.Success && !CommunicationError; }
        }

        public Exception CommunicationException { get; set; }
        #endregion

        #region INTERNAL
        /// <summary>
        /// Static, so a value set by one ScaleManager applies to every response in the process,
        /// including those from other managers.
        /// </summary>
        internal static string scaleDateFormat;
        internal static NumberFormatInfo nfi;
        #endregion

        static ScaleResponse()
        {
            scaleDateFormat = "dd.MM.yy";
            // A new NumberFormatInfo uses "." as decimal separator until ScaleManager replaces it.
            nfi = new NumberFormatInfo();
        }

        IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(ScaleResponse));

        /// <summary>
        /// Virtual constructor
        /// </summary>
        public ScaleResponse()
        {
            // Both stay Undefined until a parse sets them, which lets callers tell an unparsed
            // response from a failed one.
            ScaleErrorCode = ScaleErrorCodes.Undefined;
            ResultStatus = ReadScaleResponseResultCodes.Undefined;
        }

        /// <summary>
        /// Parses scale response
        /// </summary>
        /// <param name="response">Scale response text</param>
        /// <returns>Parsing status</returns>
        internal bool ParseResponse(string response)
        {
            try
            {
                if (response == null)
                {
                    log.LogMessage(Message.TestMessage, "Unable to parse, null response", null, nameof(ParseResponse));
                    ResultStatus = ReadScaleResponseResultCodes.ParseFailed;
                    return false;
                }
                // 64 characters is the shortest reply accepted, which keeps every fixed-position
                // slice read by subclasses in range.
                if (response.Length < 64)
                {
                    log.LogMessage(Message.TestMessage, "Unable to parse, response to short", null, nameof(ParseResponse));
                    ResultStatus = ReadScaleResponseResultCodes.ParseFailed;
                    return false;
                }
                // The code is the two characters at index 1 and 2; for example "13" parses to
                // ScaleInMotion.
                string errorCodeReceived = response.Substring(1, 2);
                ScaleErrorCodes errorCode;
                // A numeric code not listed in ScaleErrorCodes still parses and is stored as that
                // number. Text that is not numeric is only logged: ScaleErrorCode keeps its
                // earlier value and the method still returns true.
                if (Enum.TryParse<ScaleErrorCodes>(errorCodeReceived, out errorCode))
                    ScaleErrorCode = errorCode;
                else
                    log.LogMessage(Message.TestMessage, "Failed to parse response", null, nameof(ParseResponse));
            }
            catch (Exception ex)
            {
                log.LogMessage(Message.ConnectionFailed, "Exception while parsing basic scale response", ex);
                ResultStatus = ReadScaleResponseResultCodes.ParseFailed;
                return false;
            }
            return true;

        }
    }
}
