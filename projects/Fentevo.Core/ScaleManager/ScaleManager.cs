/*
 * Asks the scale for a weight reading and turns the reply into a ScaleResponseReadWeight. The
 * constructor builds the TCP connector from the connection parameters. It also copies the decimal
 * separator and date format into ScaleResponse's static settings, so every response parsed
 * afterwards in the process uses them. GetWeight sends the read command up to twice and returns
 * the first reply that parses. Otherwise it returns the last response, with any communication
 * exception attached.
 */
using System;
using System.Collections.Generic;
using Fentevo.FentevoLib.Logger;
using System.Linq;
using System.Text;
using Fentevo.FentevoLib;

namespace Fentevo.ScaleManager
{
    public class ScaleManager
    {
        #region PRIVATE
        /// <summary>
        /// Appended to the command name, so the read command becomes "&lt;RN1&gt;".
        /// </summary>
        private const string ScaleNo = "1";

        private ScaleConnectorNet connector;
        private IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(ScaleManager));

        /// <summary>
        /// Total number of attempts GetWeight makes, counting both parse failures and exceptions.
        /// </summary>
        int maxScaleGetWaightErrors = 2;
        #endregion

        #region CONSTRUCTORS
        /// <summary>
        /// Main scale constructor
        /// </summary>
        /// <param name="connectionParameters">Scale connection parameters</param>
        public ScaleManager(Dictionary<string, string> connectionParameters)
        {
            log.LogMessage(Message.Debug, "IN", "", "ScalesManager", null, 10);
            connector = new ScaleConnectorNet(connectionParameters);
            // The indexer throws KeyNotFoundException when either key is missing; the connector is
            // created first, so its ArgumentException for host or port comes before that.
            ScaleResponse.nfi.NumberDecimalSeparator = connectionParameters["ScaleTrapDecimalSeparator"];
            ScaleResponse.scaleDateFormat = connectionParameters["ScaleTrapDateFormat"];
        }
        #endregion

        #region PUBLIC

        /// <summary>
        /// Gets weight from the scale
        /// </summary>
        /// <returns>Scale weight response</returns>
        public ScaleResponseReadWeight GetWeight()
        {
            string command = "<" + ScaleCommands.RN.ToString() + ScaleNo + ">";
            int length = 0;
            // Placeholder with Undefined status, returned with the communication flags set if the
            // first attempt throws before a reply is parsed.
            ScaleResponseReadWeight response = new ScaleResponseReadWeight();

            for (int i = 0; i < maxScaleGetWaightErrors; )
            {
                try
                {
                    // Incremented at the start of the try block so an attempt that throws still
                    // counts; with a maximum of 2, the loop runs twice at most.
                    i++;
                    byte[] responseArray = connector.SendCommand(command, ref length);
                    // Only the bytes actually received are decoded, not the rest of the 256-byte
                    // buffer.
                    string responseText = Encoding.ASCII.GetString(responseArray, 0, length);

                    response = new ScaleResponseReadWeight(responseText);
                    if (response.ResultStatus == ReadScaleResponseResultCodes.Success)
                    {
                        log.LogMessage(Message.Debug, "Got weight: " + response.Gross.ToString(), "", nameof(GetWeight), null, 10);
                        return response;
                    }
                    log.LogMessage(Message.Debug, "Failed to get weight from scale, attempt " + i.ToString(), "", nameof(GetWeight), null, 10);
                }
                catch (Exception ex)
                {
                    // Flags are set on whichever response is current: the placeholder, or the
                    // reply parsed in an earlier attempt if this attempt threw.
                    response.CommunicationException = ex;
                    response.CommunicationError = true;
                    log.LogMessage(Message.ConnectionFailed, "Exception while communicating with scale, attempt " + i.ToString(), ex);
                }
            }

            // Reached only when no attempt succeeded, so IsSuccessfull on the returned object is
            // false.
            return response;
        }

        #endregion
    }
}
