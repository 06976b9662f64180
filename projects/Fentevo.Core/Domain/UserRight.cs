/*
 * Stores one right of a user on an object as object type, action, object id and user id, using the
 * enums of AdminRight.
 */
using System;
using System.Xml.Serialization;
using Fentevo.DomainMapper;

namespace Fentevo.Domain
{
	[XmlRoot("userright")]
	[DBTable]
	public class UserRight : FentevoObject
	{
		public const String FK_USER = "UserId";
		
		[XmlAttribute("objecttype"), Property]
		public AdminRight.ObjectTypeEnum ObjectType { get; set; }
		
		[XmlAttribute("action"), Property]
		public AdminRight.ActionsEnum Action { get; set; }
		
		/// <summary>
		/// State has an XML attribute but no Property attribute, so unlike its neighbours it is not
		/// declared as a column.
		/// </summary>
		[XmlAttribute("state")]
		public AdminRight.StateEnum State { get; set; }
		
		[XmlAttribute("objectid"), Property(Index="IX_UserRights_ObjectId")]
		public String ObjectId { get; set; }
		
		[XmlAttribute("userid"), Property(Index="IX_UserRights_UserId")]
		public Int32 UserId { get; set; }
	}
}
