using System.Collections.Generic;
using System.Xml.Serialization;
using Fentevo.Domain.TA;

namespace Fentevo.Rest.Services.UsersSaldo
{
	[XmlRoot("usersaldoservicefond_request")]
	public class UserSaldoServiceFondRequest
	{

		/// <summary>
		/// Fond nad kojim se radi
		/// </summary>
		[XmlAttribute]
		public int FondId { get; set; }

		/// <summary>
		/// User koji mijenja
		/// </summary>
		[XmlAttribute]
		public int ForUser { get; set; }

		/// <summary>
		/// Mjesec za koji se pamte statistike
		/// </summary>
		[XmlAttribute]
		public int Month { get; set; }

		/// <summary>
		/// Godina za koju se pamte statistike
		/// </summary>
		[XmlAttribute]
		public int Year { get; set; }

		/// <summary>
		/// Element name defaults to "StatisticSums"; each sum belongs to the FondId, Month and Year
		/// given above.
		/// </summary>
		[XmlElement]
		public List<MonthlyStatisticSum> StatisticSums { get; set; }
	}
}
