/*
 * Carries optional text filters for trace log columns, one string per column, from date and time
 * through to message.
 */
namespace Fentevo.Application.Services.DataTypes
{
    public class TraceFilters
    {
        public string Date { get; set; }
        public string Time { get; set; }
        public string User { get; set; }
        public string Service { get; set; }
        public string Action { get; set; }
        public string ObjectType { get; set; }
        public string Object { get; set; }
        public string Message { get; set; }
    }
}
