/*
 * Key and value preference stored per UserId, with the value declared as a StringClob of length
 * 8192.
 */
using Fentevo.DomainMapper;
using System.Runtime.Serialization;
using VeloceRezije.DynamicEnumerations.Types;

namespace Fentevo.Domain
{
	[DBTable]
	[DataContract]
	public class UserPreference : FentevoObject
	{
		[DataMember]
		[Property]
		public int UserId { get; set; }

		[DataMember]
		[Property]
		public string PreferenceKey { get; set; }

		[DataMember]
		[Property(ColumnType = DBTypes.StringClob, Length = 8192)]
		public string PreferenceValue { get; set; }
	}
}
