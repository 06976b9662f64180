/*
 * One membership row linking a user list id to a user id, each column declared with its own index.
 */
using System;
using System.Xml.Serialization;
using Fentevo.DomainMapper;

namespace Fentevo.Domain
{
	[XmlRoot("userlistmember")]
	[DBTable]
	public class UserListMember : FentevoObject
	{
		[XmlAttribute("userlistid"), Property(Index = "IX_UserListMembers_UserListId")]
		public Int32 UserListId { get; set; }
		[XmlAttribute("userid"), Property(Index = "IX_UserListMembers_UserId")]
		public Int32 UserId { get; set; }
	}
}
