using Serilog.Core;
using Serilog.Events;

namespace Fentevo.FentevoLib.Logger
{
    /// <summary>
    /// Holds a property name and maximum length, and cuts that property of each log event to the length.
    /// </summary>
    public class FentevoLogEncricher : ILogEventEnricher
    {
        readonly string propertyName;
        readonly int maxLength;

        public FentevoLogEncricher(string propertyName, int maxLength)
        {
            this.propertyName = propertyName;
            this.maxLength = maxLength;
        }

        /// <summary>
        /// Cuts the text of the named property to maxLength characters.
        /// </summary>
        public void Enrich(LogEvent logEvent, ILogEventPropertyFactory propertyFactory)
        {
            if (logEvent.Properties.TryGetValue(propertyName, out var value) && value is ScalarValue { Value: string text } && text.Length > maxLength)
                logEvent.AddOrUpdateProperty(propertyFactory.CreateProperty(propertyName, text.Substring(0, maxLength)));
        }
    }
}
