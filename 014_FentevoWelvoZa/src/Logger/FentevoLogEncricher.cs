using Serilog.Core;
using Serilog.Events;

namespace Fentevo.FentevoLib.Logger
{
    /// <summary>
    /// Holds a property name and maximum length; the shown code only stores them.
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
    }
}
