/*
 * Stores a visitor with name, picture, identity document, address, birth date, host, company and
 * comments, plus front desk, lunch guest and hotel guest flags declared with default 0. Every
 * property is declared both as a column and as an XML attribute.
 */
using System;
using System.Xml.Serialization;
using Fentevo.DomainMapper;

namespace Fentevo.Domain
{
	[DBTable, XmlRoot("visitor")]
	public class Visitor : FentevoObject
	{
		public Visitor()
		{
		}

		[Property, XmlAttribute("lastname")]
		public String Lastname { get; set; }
		
		[Property, XmlAttribute("firstname")]
		public String Firstname { get; set; }
		
		[Property, XmlAttribute("picture")]
		public String Picture { get; set; }

		[Property, XmlAttribute("documentnumber")]
		public String DocumentNumber { get; set; }
		
		[Property, XmlAttribute("document")]
		public DocumentType Document { get; set; }

		[Property, XmlAttribute("address")]
		public String Address { get; set; }
		
		[Property, XmlAttribute("city")]
		public String City { get; set; }
		
		[Property, XmlAttribute("postcode")]
		public String PostCode { get; set; }
		
		[Property, XmlAttribute("country")]
		public String Country { get; set; }

		[Property, XmlAttribute("birthdate")]
		public DateTime BirthDate { get; set; }

		/// <summary>
		/// The property is spelled visitoid while its XML attribute is visittoid, so code must use
		/// the property name as declared.
		/// </summary>
		[Property, XmlAttribute("visittoid")]
		public Int32 visitoid { get; set; }
		
		[Property, XmlAttribute("visitto")]
		public String visitto { get; set; }

		[Property, XmlAttribute("company")]
		public String Company { get; set; }

		[Property, XmlAttribute("comments")]
		public String Comments { get; set; }

        [Property(Default = "0"), XmlAttribute]
        public bool IsFrontDeskVisitor { get; set; }

        [Property(Default = "0"), XmlAttribute]
        public bool IsLunchGuestVisitor { get; set; }

		[Property(Default = "0"), XmlAttribute]
		public bool IsHotelGuest { get; set; }
	}
}
