/*
 * Carries eight independent string criteria for trace lookups, each settable by callers.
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

		/// <summary>
		/// Sets nothing, so every criterion starts null, not empty.
		/// </summary>
		public TraceFilters()
		{
		}
	}
}
