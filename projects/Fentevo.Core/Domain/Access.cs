/*
 * Holds one access rule, stored as a row of the Accesses table and serialized as an access
 * element. Each rule ties an owner (an access group when AccessGroup is positive, otherwise a
 * user) to a place and a timetable, and carries either an action code or a macro. The owner kind
 * and the readable description are worked out on each call by looking up related objects through
 * FentevoObjectCollection, so they reflect whatever that collection holds at that moment. Copy and
 * Clone duplicate the stored fields but not Id.
 */
using System.Xml.Serialization;
using Fentevo.DomainMapper;

namespace Fentevo.Domain
{
	[XmlRoot("access")]
	[DBTableAttribute(Table = "Accesses", UsedInMobile = true)]
	public class Access
	{
		public Access() { }

		/// <summary>
		/// These string constants match the names of the foreign-key properties below, such as
		/// Place, Timetable, Macro, UserId, AccessGroup and AccessRevisionId.
		/// </summary>
		public static string FK_PLACE = "Place";
		public static string FK_TIMETABLE = "Timetable";
		public static string FK_MACRO = "Macro";
		public static string FK_USER = "UserId";
		public static string FK_ACCESS_COLLECTION = "AccessGroup";
		public static string FK_ACCESS_REVISION = "AccessRevisionId";

		/// <summary>
		/// Values of Action the event processors test: 1 opens (grants) the passage, as GetActionName names it.
		/// </summary>
		public enum Actions
		{
			Allow = 1,
			GRANTING = Allow,
		}

		[PrimaryKey]
		[XmlAttribute("id")]
		public int Id { get; set; }

		[XmlAttribute("deleted")]
		[PropertyAttribute(Default = "0")]
		public bool Deleted { get; set; }

		/// <summary>
		/// The XML attribute place is read and written through this alias, which forwards to the
		/// Place column. TimetableId does the same for Timetable.
		/// </summary>
		[XmlAttribute("place")]
		public int PlaceId { get => Place; set => Place = value; }

		[XmlAttribute("time")]
		public int TimetableId { get => Timetable; set => Timetable = value; }

		/// <summary>
		/// Action holds a numeric action code, and GetActionName turns it into a label. ToString
		/// shows that label only when Macro is 0.
		/// </summary>
		[XmlAttribute("action")]
		[PropertyAttribute()]
		public int Action { get; set; }

		[XmlAttribute("macro")]
		[PropertyAttribute(Index = "IX_Accesses_Macro")]
		public int Macro { get; set; }

		[XmlIgnoreElement]
		[PropertyAttribute(Index = "IX_Accesses_Place")]
		public int Place { get; set; }

		[XmlIgnoreElement]
		[PropertyAttribute(Index = "IX_Accesses_Timetable")]
		public int Timetable { get; set; }

		[XmlAttribute("group")]
		[PropertyAttribute(Index = "IX_Accesses_AccessGroup")]
		public int AccessGroup { get; set; }

		[XmlAttribute("user")]
		[PropertyAttribute(Index = "IX_Accesses_UserId")]
		public int UserId { get; set; }

		[XmlAttribute("disable")]
		[PropertyAttribute(Default = "0")]
		public bool DisableAccess { get; set; }

		[XmlAttribute("dynamicaccess")]
		[PropertyAttribute(Default = "0")]
		public int DynamicAccess { get; set; }

		[XmlAttribute("cleardynamicaccess")]
		[PropertyAttribute(Default = "0")]
		public bool ClearDynamicAccess { get; set; }

		/// <summary>
		/// These fields define a second action and macro, used alongside the enable flag.
		/// </summary>
		[XmlAttribute()]
		[PropertyAttribute()]
		public bool EnableAlternativeAction { get; set; }

		[XmlAttribute()]
		[PropertyAttribute()]
		public int AlternativeAction { get; set; }

		[XmlAttribute()]
		[PropertyAttribute(Index = "IX_Accesses_AlternativeMacro")]
		public int AlternativeMacro { get; set; }

		[XmlAttribute()]
		[PropertyAttribute(Index = "IX_Accesses_AccessRevisionId")]
		public int AccessRevisionId { get; set; }

		/// <summary>
		/// What the access is given to: a group, or a user, which is a key manager's key tag when
		/// its card is one (the key tag's own access to its slot).
		/// </summary>
		public ObjectType AccessObjectType =>
			AccessGroup > 0 ? ObjectType.AccessGroup
			: FentevoObjectCollection<User>.GetIfSet(UserId)?.CardType == UserCardType.KeyManagerKeyTag ? ObjectType.KeyManagerKeyTag
			: ObjectType.User;

		/// <summary>
		/// Overwrites every stored field of this instance from access, except Id, and returns this
		/// instance so calls can be chained.
		/// </summary>
		public Access Copy(Access access)
		{
			this.Deleted = access.Deleted;
			this.Action = access.Action;
			this.Macro = access.Macro;
			this.Place = access.Place;
			this.Timetable = access.Timetable;
			this.AccessGroup = access.AccessGroup;
			this.UserId = access.UserId;
			this.DisableAccess = access.DisableAccess;
			this.DynamicAccess = access.DynamicAccess;
			this.ClearDynamicAccess = access.ClearDynamicAccess;
			this.EnableAlternativeAction = access.EnableAlternativeAction;
			this.AlternativeAction = access.AlternativeAction;
			this.AlternativeMacro = access.AlternativeMacro;
			this.AccessRevisionId = access.AccessRevisionId;

			return this;
		}

		/// <summary>
		/// The clone keeps the default Id of 0 because Copy skips Id. It therefore never shares a
		/// key with its source.
		/// </summary>
		public Access Clone()
		{
			return new Access().Copy(this);
		}

		/// <summary>
		/// Builds a description of the form "owner &gt; place &gt; timetable &gt; action". Either
		/// skip flag drops the owner part or the place part.
		/// </summary>
		public string ToString(bool skipOwner, bool skipPlace)
		{
			string str = "";

			if (skipOwner == false)
			{
				// A positive AccessGroup takes precedence over UserId. If both are 0, no owner
				// text is written.
				if (this.AccessGroup > 0) str = FentevoObjectCollection<AccessesCollection>.Get(this.AccessGroup).Name + " > ";
				else if (this.UserId > 0)
				{
					User usr = FentevoObjectCollection<User>.Get(this.UserId);
					str = usr.Lastname + " " + usr.Firstname + " > ";
				}
			}

			if (skipPlace == false)
				str += FentevoObjectCollection<Place>.Get(this.Place).GetFullName() + " > ";

			// GetIfSet may give null, and then the timetable name is left blank. The separator is
			// still appended, for example "Main > > Open".
			var tt = FentevoObjectCollection<Timetable>.GetIfSet(Timetable);
			if (tt != null) str += tt.Name;
			str += " > ";

			// A non-zero Macro replaces the action label with the macro's name.
			if (Macro == 0) str += GetActionName(this.Action);
			else str += FentevoObjectCollection<Macro>.Get(Macro).Name;

			return str;
		}

		/// <summary>
		/// Maps an action code to a fixed English label. For example, GetActionName(2) returns
		/// "Unlock".
		/// </summary>
		public static string GetActionName(int aid)
		{
			var str = aid.ToString();

			switch (aid)
			{
				case 0:
					str = "None";
					break;
				case 1:
					str = "Open";
					break;
				case 3:
					str = "Lock";
					break;
				case 2:
					str = "Unlock";
					break;
				case 4:
					str = "Toggle";
					break;
				case 7:
					str = "EnableReader";
					break;
				case 8:
					str = "DisableReader";
					break;
				case 9:
					str = "UnblockReader";
					break;
				case 18:
					str = "DisablePIN";
					break;
				case 19:
					str = "EnablePIN";
					break;
				// Codes 5 and 6, and any code not listed, keep their numeric text, so
				// GetActionName(5) returns "5".
				case 5:
				case 6:
				default:
					break;
			}

			return str;
		}
	}

	/// <summary>
	/// The kinds of owner an access has (Access.AccessObjectType).
	/// </summary>
	public enum ObjectType
	{
		AccessGroup,
		User,
		KeyManagerKeyTag,
	}
}
