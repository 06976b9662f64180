/*
 * Administrator account record exposed to XML through System.Xml.Serialization attributes. The
 * password goes out only through ProtectedPassword, which masks it unless isExport is set. Rights
 * is looked up by this administrator's Id on every read, while NewRights is a plain list kept on
 * the object.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Fentevo.DomainMapper;

namespace Fentevo.Domain
{
	[XmlRoot("admin")]
	[DBTable]
	public class Administrator : FentevoObject
	{
		[XmlAttribute("name")]
		[Property]
		public string Name {get; set; }
		[XmlAttribute("lastname")]
		[Property]
		public string Lastname {get; set; }
		[XmlAttribute("username")]
		[Property("username")]
		public string Username {get; set; }
		[XmlAttribute("email")]
		[Property]
		public string Email {get; set; }
		[XmlIgnoreIgnore]
		[Property]
		public string Password { get; set; }
		/// <summary>
		/// When isExport is true this returns Password unchanged. Otherwise a null or empty
		/// password gives null, and any other password gives one asterisk per character, so "abc"
		/// reads as "***". Setting it writes straight through to Password.
		/// </summary>
		[XmlAttribute("password")]
		public string ProtectedPassword { get { if (isExport) return Password; else if ((Password==null) || (Password == "")) return null; else return new string('*', Password.Length); } set { Password = value; } }
		
		[XmlAttribute("type")]
		[Property]
		public int Type {get; set; }
		[XmlAttribute("language")]
		[Property]
		public string Language {get; set; }
		[XmlAttribute("memo")]
		[Property]
		public string Memo {get; set; }
		[XmlAttribute("valid")]
		[Property]
		public int ValidFor {get; set; }
		[XmlAttribute("created")]
		[Property]
		public DateTime Created {get; set; }
		[XmlAttribute("lastlogin")]
		[Property]
		public DateTime LastLogin {get; set; }
		[XmlAttribute("superhero")]
		[Property( Default = "0")]
		public bool SuperHero {get; set; }

		[XmlElement("newright")]
		public List<AdminRight> NewRights { get; set; }

		/// <summary>
		/// Each read runs a new lookup of AdminRight objects whose AdminId equals this Id, and any
		/// assigned value is discarded.
		/// </summary>
		[XmlElement("right")]
		public List<AdminRight> Rights { get { return FentevoObjectCollection<AdminRight>.GetByPropertyIfSet("AdminId", Id); } set { } }

		[XmlIgnoreIgnore]
		public bool isExport { get; set; }

		
		/// <summary>
		/// Joins whichever of Lastname and Name are non-empty, last name first with one space: "X"
		/// and "Y" give "X Y", only "X" gives "X", and neither gives an empty string.
		/// </summary>
		public string LastAndFirstname
		{ 
			get 
			{
				bool le = (!String.IsNullOrEmpty(Lastname));
				bool fe = (!String.IsNullOrEmpty(Name));
				if (le && fe)
				{
					return Lastname + " " + Name;
				}
				else if (le && !fe)
				{
					return Lastname;
				}
				else if (!le && fe)
				{
					return Name;		
				}
				else
					return String.Empty;
			}
			set { } 
		}
		
		/// <summary>
		/// Adds the Id in brackets, so an unnamed administrator with Id 5 gives " [5]".
		/// </summary>
		public override string ToString()
		{
			return LastAndFirstname+" ["+Id.ToString()+"]";
		}
	
	}
}
