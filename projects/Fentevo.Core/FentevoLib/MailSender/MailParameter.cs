/*
 * Pairs a keyword with a value of any type, both held in public fields set by the constructor.
 */
namespace Fentevo.FentevoLib.MailSender
{
    public class MailParameter
    {
        public string Keyword;
        public object Value;

        public MailParameter(string keyword, object value)
        {
            Keyword = keyword;
            Value = value;
        }
    }
}
