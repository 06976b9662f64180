/*
 * Serializable time-zone request holding an id, a name, an integer UTC offset and a DST delta. The
 * DST start and end are each given as month, week, day and time integers.
 */
using System.Runtime.Serialization;

namespace Fentevo.Rest.Services.Regions
{
	[DataContract()]
	public class TimeZonesRequest
	{
		#region Properties

		[DataMember()]
		public int Id { get; set; }
		[DataMember()]
		public string Name { get; set; }
		[DataMember()]
		public int UTCOffset { get; set; }
		[DataMember()]
		public int DSTDelta { get; set; }
		[DataMember()]
		public int DSTStartMonth { get; set; }
		[DataMember()]
		public int DSTStartWeek { get; set; }
		[DataMember()]
		public int DSTStartDay { get; set; }
		[DataMember()]
		public int DSTStartTime { get; set; }
		[DataMember()]
		public int DSTEndMonth { get; set; }
		[DataMember()]
		public int DSTEndWeek { get; set; }
		[DataMember()]
		public int DSTEndDay { get; set; }
		[DataMember()]
		public int DSTEndTime { get; set; }
		#endregion
	}
}
