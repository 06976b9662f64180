/*
 * Reads one weight reply from the scale into typed fields. Constructing it with reply text parses
 * at once. The base class checks the length and error code, then this class reads fixed positions
 * for status, timestamp, ident, scale number, gross, tare and net weight, unit, tare code, range
 * and terminal. ResultStatus becomes Success only when every slice converts; any failure sets
 * ParseFailed. The parameterless constructor leaves everything Undefined and serves as GetWeight's
 * placeholder.
 */
using Fentevo.FentevoLib.Logger;
using System;

namespace Fentevo.ScaleManager
{
    public class ScaleResponseReadWeight : ScaleResponse
    {
        #region PUBLIC PROPERTIES
        public string ScaleStatus { get; set; }
        public DateTime Timestamp { get; set; }
        public string IdentNo { get; set; }
        public string ScaleNo { get; set; }
        public decimal Gross { get; set; }
        public decimal Tare { get; set; }
        public decimal Net { get; set; }
        public string Unit { get; set; }
        public string TareCode { get; set; }
        public string WeighingRange { get; set; }
        public string TerminalNo { get; set; }
        #endregion
        IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(ScaleResponseReadWeight));
        /// <summary>
        /// Virtual constructor
        /// </summary>
        internal ScaleResponseReadWeight() : base()
        {

        }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="response">Weight response</param>
        internal ScaleResponseReadWeight(string response): base()
        {
            // Parsing in the constructor means a new instance already carries its ResultStatus;
            // nothing needs to call ParseResponse afterwards.
            ParseResponse(response);
        }
        /// <summary>
        /// Aligns weight response message to pattern and parses it
        /// </summary>
        /// <param name="response">Response message</param>
        /// <returns></returns>
        internal new bool ParseResponse(string response)
        {
            try
            {
                // ParseResponse is declared with new rather than override, so this method runs
                // only through a ScaleResponseReadWeight reference. On a base failure,
                // ResultStatus is already ParseFailed.
                if (!base.ParseResponse(response))
                    return false;
                ScaleStatus = response.Substring(3, 2);
                // Characters 5 to 12 hold the date in scaleDateFormat and 13 to 17 hold the time
                // as HH:mm, so the date format must produce exactly 8 characters.
                Timestamp = DateTime.ParseExact(response.Substring(5, 8) + " " + response.Substring(13, 5), scaleDateFormat + " HH:mm", System.Globalization.CultureInfo.InvariantCulture);
                IdentNo = response.Substring(18, 4);
                ScaleNo = response.Substring(22, 1);
                // Each weight is an 8-character field read with the configured separator; for
                // example "0012,500" with separator "," gives 12.500.
                Gross = Convert.ToDecimal(response.Substring(23, 8), nfi);
                Tare = Convert.ToDecimal(response.Substring(31, 8), nfi);
                Net = Convert.ToDecimal(response.Substring(39, 8), nfi);
                Unit = response.Substring(47, 2);
                TareCode = response.Substring(49, 2);
                WeighingRange = response.Substring(51, 1);
                // Characters 52 and 56 to 63 are not read.
                TerminalNo = response.Substring(53, 3);

            }
            catch (Exception ex)
            {
                log.LogMessage(Message.ConnectionFailed, "Exception while parsing scale response data", ex);
                // Fields assigned before the failing slice keep their parsed values.
                ResultStatus = ReadScaleResponseResultCodes.ParseFailed;
                return false;
            }
            // Set regardless of ScaleErrorCode; IsSuccessfull is what also checks the error code.
            ResultStatus = ReadScaleResponseResultCodes.Success;
            return true;
        }
    }
}
