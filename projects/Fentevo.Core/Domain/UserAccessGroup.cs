/*
 * One UserAccessGroup row linking a Uid, an Aid, a card number and an access revision id, each
 * declared with its own index, plus a deleted flag declared with default 0. Copy and Clone
 * duplicate every field except Id.
 */
using System;
using System.Xml.Serialization;
using Fentevo.DomainMapper;

namespace Fentevo.Domain
{
	[XmlRoot("useraccessgroup")]
	[DBTable(Table = "UserAccessGroup")]
	public class UserAccessGroup
	{
		
		[PrimaryKey, XmlAttribute("id")]
		public Int32 Id { get; set; }
		
		[XmlAttribute("deleted"), Property(Default = "0")]
		public bool Deleted { get; set; }
		
		[Property("codeksuid", Index="IX_UserAccessGroup_codeksuid")]
		public Int32 Uid { get; set; }
		
		[Property("aid", Index="IX_UserAccessGroup_aid")]
		public Int32 Aid { get; set; }
		
		[Property(Index="IX_UserAccessGroup_CardNumber")]
		public String CardNumber { get; set; }
		
		[Property(Index="IX_UserAccessGroup_RevisionId")]
		public Int32 AccessRevisionId { get; set; }
		
		
		/// <summary>
		/// Each string equals the name of the property it refers to.
		/// </summary>
		public static String FK_USER = "Uid";
		public static String FK_ACCESS_COLLECTION = "Aid";
		public static String FK_CARD_NUMBER = "CardNumber";
		public static String FK_ACCESS_REVISION = "AccessRevisionId";
		

		/// <summary>
		/// Overwrites this instance's fields from userGroup but leaves Id unchanged, then returns
		/// this so calls can chain; a null userGroup throws NullReferenceException.
		/// </summary>
		public UserAccessGroup Copy(UserAccessGroup userGroup) {

			Deleted = userGroup.Deleted;
			Uid = userGroup.Uid;
			Aid = userGroup.Aid;
			CardNumber = userGroup.CardNumber;
			AccessRevisionId = userGroup.AccessRevisionId;
			return this;
		}
		/// <summary>
		/// The new instance keeps Id at the int default 0, so the clone carries the source's values
		/// without its key.
		/// </summary>
		public UserAccessGroup Clone() { return new UserAccessGroup().Copy(this); }
	}
}
