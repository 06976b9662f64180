using PelmeRia;

namespace PelmeRia
{
    /// <summary>
    /// Class represents possible answers as status of every executed command.
    /// </summary>
    public class FentevoCommandStatus
    {
        /// <summary>
        /// Numeric status of an executed command; any int is accepted, no range or set of values is
        /// enforced.
        /// </summary>
        private int _Code;

        public int Code
        {
            get { return _Code; }
            set { _Code = value; }
        }
    }
}
