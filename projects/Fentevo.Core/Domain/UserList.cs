/*
 * Names and describes a list of users with an owner id and list type; member user ids travel in
 * XML as repeated userid elements. The owner's display name is looked up from the administrator
 * collection each time it is read.
 */
using System;
using System.Xml.Serialization;
using System.ComponentModel;
using Fentevo.DomainMapper;
using System.Collections.Generic;

namespace Fentevo.Domain
{
	[XmlRoot("userlist")]
	[DBTable]
	public class UserList : FentevoObject
	{
		public UserList() { Id = 0; UsersId=null; }
		public UserList(String name, String description, UserListType type, int owner) {
			Name = name;
			Description=description;
			ListType=type;
			Owner=owner;
		}

		[XmlAttribute("name"), Property]
		public String Name { get; set; }
		[XmlAttribute("description"), Property]
		public String Description { get; set; }
		[XmlAttribute("owner"), Property]
		public Int32 Owner { get; set; }
		[XmlAttribute("listtype"), Property]
		public UserListType ListType { get; set; }
		
		[XmlAttribute("ownername")]
		public String OwnerName { 
			get {
				// An Owner with no matching administrator gives an empty string; otherwise
				// lastname and name are joined by one space.
				var ownerName = "";
				var owner = FentevoObjectCollection<Administrator>.GetIfSet(Owner);
				if (owner != null) {
					ownerName = owner.Lastname + " " + owner.Name;
				}
				return ownerName;
			}
			// XmlSerializer writes only read/write properties, so this empty setter keeps
			// ownername in the output and drops any value read back.
			set {}
		}

		[XmlElement("userid")]
		public List<int> UsersId { get; set; }

		public override string ToString() { 
			return Name + " [" + Id.ToString() + "]"; 
		}
	}
}
