/*
 * Named transport type that holds only a Name.
 */
using Fentevo.DomainMapper;
using System.Runtime.Serialization;

namespace Fentevo.Domain
{
	[DBTable]
	[DataContract]
	public class TransportType : FentevoObject
	{
		[Property]
		[DataMember]
		public string Name { get; set; }
	}
}
