/*
 * Builds a fixed catalogue of hardware kits and provides a string-keyed settings bag with typed
 * accessors. Each kit has a master controller and, for some kits, one extra reader. Their device
 * descriptors are found by matching controller type, model, card type, case, family and
 * communication type against FentevoDevices.CommercialNameDescriptors. HardwareKits and
 * FentevoDataItem carry XmlSerializer attributes for storage. FentevoData stores every value as a
 * string: its Add overloads encode ints, decimals, bools, enums, byte arrays and colours, and its
 * Get overloads parse them back, falling back to a default when the key or text is unusable.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Xml.Serialization;
using static PelmeRia.FentevoDevices;

namespace PelmeRia
{
	/// <summary>
	/// Builds the fixed kit catalogue once, in the static constructor.
	/// FentevoDevices.CommercialNameDescriptors must already be filled when this runs, or every
	/// descriptor lookup below finds nothing.
	/// </summary>
	public static class PelmeRiaKits
	{
		/// <summary>
		/// Each kit field is assigned once in the static constructor and is the same instance held
		/// in FentevoHotelKits, so changing a kit through either route changes both.
		/// </summary>
		public static HardwareKits kit1;
		public static HardwareKits kit2;
		public static HardwareKits kit3;
		public static HardwareKits kit4;
		public static HardwareKits rexV9;
		public static HardwareKits populusK;
		public static HardwareKits kit5;
		public static HardwareKits kit6;
		public static HardwareKits kit7;
		public static HardwareKits kit8;
		public static HardwareKits kit9;
		public static HardwareKits kit10;
		public static HardwareKits kit11;
		public static HardwareKits kit12;
		public static HardwareKits gumbiG2;
		public static HardwareKits gumbiG3;

		/// <summary>
		/// In these initializers, FirstOrDefault leaves ComNameDesc null when no descriptor
		/// matches. The two GUMBI kits use First, which throws InvalidOperationException instead;
		/// thrown here, it surfaces as TypeInitializationException and leaves the whole class
		/// unusable.
		/// </summary>
		static PelmeRiaKits()
		{
			#region Initialization of kit configuration, devices, etc.
			// The kit Id values run 1 to 16 in declaration order and do not follow the field
			// names: kit5 has Id 7. Device Ids are reused across kits and are not unique keys.
			kit1 = new HardwareKits
			{
				Id = 1,
				Name = "REX K-3-H-4BNx (2019)",
				HasCommunication = true,
				MasterCtrl = new HardwareKitDevice
				{
					Id = 1,
					Name = "REX K-3-H-4BNx",
					ReaderNo = 1,
					ComNameDesc = CommercialNameDescriptors.FirstOrDefault(cnd =>
												  cnd.ControllerType == ControllerType.RexV9 &&
												  cnd.ControllerModel == "2Y4" &&
												  cnd.CardType == CnCardTypes.Mifare &&
												  cnd.CommercialType == CnCaseType.K &&
												  cnd.CommercialFamily == CnCommercialFamilies.H &&
												  cnd.CommunicationType == CnCommunicationType.RS485NETBT)
				}
			};

			// Matches the same descriptor as kit1 except for the RS485NETBTWiFi communication
			// type, yet HasCommunication is false here while it is true on kit1.
			kit2 = new HardwareKits
			{
				Id = 2,
				Name = "REX K-3-H-4BNW (2019)",
				HasCommunication = false,
				MasterCtrl = new HardwareKitDevice
				{
					Id = 2,
					Name = "REX K-3-H-4BNW",
					ReaderNo = 1,
					ComNameDesc = CommercialNameDescriptors.FirstOrDefault(cnd =>
												  cnd.ControllerType == ControllerType.RexV9 &&
												  cnd.ControllerModel == "2Y4" &&
												  cnd.CardType == CnCardTypes.Mifare &&
												  cnd.CommercialType == CnCaseType.K &&
												  cnd.CommercialFamily == CnCommercialFamilies.H &&
												  cnd.CommunicationType == CnCommunicationType.RS485NETBTWiFi)
				}
			};

			// A two-device kit: the master is an X-case controller on reader 1, and a separate
			// ProtocolReader of model 9Y1 sits on reader 2.
			kit3 = new HardwareKits
			{
				Id = 3,
				Name = "KIT H1-3-4BNx (2019)",
				HasCommunication = false,
				MasterCtrl = new HardwareKitDevice
				{
					Id = 1,
					Name = "REX X-3-H-4xNx",
					ReaderNo = 1,
					ComNameDesc = CommercialNameDescriptors.FirstOrDefault(cnd =>
												  cnd.ControllerType == ControllerType.RexV9 &&
												  cnd.ControllerModel == "2Y4" &&
												  cnd.CardType == CnCardTypes.Mifare &&
												  cnd.CommercialType == CnCaseType.X &&
												  cnd.CommercialFamily == CnCommercialFamilies.H &&
												  cnd.CommunicationType == CnCommunicationType.RS485NET)
				},
				KitDevices = new List<HardwareKitDevice>
				{
					new HardwareKitDevice
					{
						// The extra reader has device Id 1, the same as the master, so within a
						// kit only ReaderNo (1 for the master, 2 here) tells the devices apart.
						Id = 1,
						Name = "READER K-3-H-4Bxx",
						ReaderNo = 2,
						ComNameDesc = CommercialNameDescriptors.FirstOrDefault(cnd =>
												   cnd.ControllerType == ControllerType.ProtocolReader &&
												   cnd.ControllerModel == "9Y1" &&
												   cnd.CardType == CnCardTypes.Mifare &&
												   cnd.CommercialType == CnCaseType.K &&
												   cnd.CommercialFamily == CnCommercialFamilies.H &&
												   cnd.CommunicationType == CnCommunicationType.RS485BT)
					}
				}
			};

			// Same layout as kit3, but the master matches the RS485NETWIFI communication type and
			// HasCommunication is true.
			kit4 = new HardwareKits
			{
				Id = 4,
				Name = "KIT H1-3-4BNW (2019)",
				HasCommunication = true,
				MasterCtrl = new HardwareKitDevice
				{
					Id = 1,
					Name = "REX X-3-H-4xNW",
					ReaderNo = 1,
					ComNameDesc = CommercialNameDescriptors.FirstOrDefault(cnd =>
												  cnd.ControllerType == ControllerType.RexV9 &&
												  cnd.ControllerModel == "2Y4" &&
												  cnd.CardType == CnCardTypes.Mifare &&
												  cnd.CommercialType == CnCaseType.X &&
												  cnd.CommercialFamily == CnCommercialFamilies.H &&
												  cnd.CommunicationType == CnCommunicationType.RS485NETWIFI)
				},
				KitDevices = new List<HardwareKitDevice>
				{
					new HardwareKitDevice
					{
						Id = 1,
						Name = "READER K-3-H-4Bxx",
						ReaderNo = 2,
						ComNameDesc = CommercialNameDescriptors.FirstOrDefault(cnd =>
												   cnd.ControllerType == ControllerType.ProtocolReader &&
												   cnd.ControllerModel == "9Y1" &&
												   cnd.CardType == CnCardTypes.Mifare &&
												   cnd.CommercialType == CnCaseType.K &&
												   cnd.CommercialFamily == CnCommercialFamilies.H &&
												   cnd.CommunicationType == CnCommunicationType.RS485BT)
					}
				}
			};
			// The only kit with neither MasterCtrl nor KitDevices; both stay null, so code reading
			// a kit's devices must handle null here.
			rexV9 = new HardwareKits
			{
				Id = 5,
				Name = "REX Black line",
				HasCommunication = false
			};
			// This predicate has no CommunicationType condition, so the first PopulusK 1K4
			// descriptor with the other fields matching is taken. Which one that is depends on the
			// order of CommercialNameDescriptors.
			populusK = new HardwareKits
			{
				Id = 6,
				Name = "POPULUS K-3-A",
				HasCommunication = true,
				MasterCtrl = new HardwareKitDevice
				{
					Id = 1,
					Name = "POPULUS K-3-A",
					ReaderNo = 1,
					ComNameDesc = CommercialNameDescriptors.FirstOrDefault(cnd =>
												  cnd.ControllerType == ControllerType.PopulusK &&
												  cnd.ControllerModel == "1K4" &&
												  cnd.CardType == CnCardTypes.Mifare &&
												  cnd.CommercialType == CnCaseType.K &&
												  cnd.CommercialFamily == CnCommercialFamilies.A)
							}
			};
			// Same as kit1 but with case O.
			kit5 = new HardwareKits
			{
				Id = 7,
				Name = "REX O-3-H-4BNx (2019)",
				HasCommunication = true,
				MasterCtrl = new HardwareKitDevice
				{
					Id = 1,
					Name = "REX O-3-H-4BNx",
					ReaderNo = 1,
					ComNameDesc = CommercialNameDescriptors.FirstOrDefault(cnd =>
												  cnd.ControllerType == ControllerType.RexV9 &&
												  cnd.ControllerModel == "2Y4" &&
												  cnd.CardType == CnCardTypes.Mifare &&
												  cnd.CommercialType == CnCaseType.O &&
												  cnd.CommercialFamily == CnCommercialFamilies.H &&
												  cnd.CommunicationType == CnCommunicationType.RS485NETBT)
				}
			};
			// The master matches exactly as in kit3; only the extra reader differs, being matched
			// with case O instead of K.
			kit6 = new HardwareKits
			{
				Id = 8,
				Name = "KIT H2-3-4BNx (2019)",
				HasCommunication = true,
				MasterCtrl = new HardwareKitDevice
				{
					Id = 1,
					Name = "REX X-3-H-4xNx",
					ReaderNo = 1,
					ComNameDesc = CommercialNameDescriptors.FirstOrDefault(cnd =>
												  cnd.ControllerType == ControllerType.RexV9 &&
												  cnd.ControllerModel == "2Y4" &&
												  cnd.CardType == CnCardTypes.Mifare &&
												  cnd.CommercialType == CnCaseType.X &&
												  cnd.CommercialFamily == CnCommercialFamilies.H &&
												  cnd.CommunicationType == CnCommunicationType.RS485NET)
				},
				KitDevices = new List<HardwareKitDevice>
				{
					new HardwareKitDevice
					{
						Id = 1,
						Name = "READER O-3-H-4Bxx",
						ReaderNo = 2,
						ComNameDesc = CommercialNameDescriptors.FirstOrDefault(cnd =>
												   cnd.ControllerType == ControllerType.ProtocolReader &&
												   cnd.ControllerModel == "9Y1" &&
												   cnd.CardType == CnCardTypes.Mifare &&
												   cnd.CommercialType == CnCaseType.O &&
												   cnd.CommercialFamily == CnCommercialFamilies.H &&
												   cnd.CommunicationType == CnCommunicationType.RS485BT)
					}
				}
			};
			// kit7 to kit12 repeat kit1, kit2, kit3, kit4, kit5 and kit6 in that order, with the
			// same HasCommunication flags. The master model is 2Y5 instead of 2Y4, and the reader
			// model is 9Y2 instead of 9Y1.
			kit7 = new HardwareKits
			{
				Id = 9,
				Name = "REX K-3-H-4BNx",
				HasCommunication = true,
				MasterCtrl = new HardwareKitDevice
				{
					Id = 1,
					Name = "REX K-3-H-4BNx",
					ReaderNo = 1,
					ComNameDesc = CommercialNameDescriptors.FirstOrDefault(cnd =>
												  cnd.ControllerType == ControllerType.RexV9 &&
												  cnd.ControllerModel == "2Y5" &&
												  cnd.CardType == CnCardTypes.Mifare &&
												  cnd.CommercialType == CnCaseType.K &&
												  cnd.CommercialFamily == CnCommercialFamilies.H &&
												  cnd.CommunicationType == CnCommunicationType.RS485NETBT)
				}
			};
			kit8 = new HardwareKits
			{
				Id = 10,
				Name = "REX K-3-H-4BNW",
				HasCommunication = false,
				MasterCtrl = new HardwareKitDevice
				{
					Id = 2,
					Name = "REX K-3-H-4BNW",
					ReaderNo = 1,
					ComNameDesc = CommercialNameDescriptors.FirstOrDefault(cnd =>
												  cnd.ControllerType == ControllerType.RexV9 &&
												  cnd.ControllerModel == "2Y5" &&
												  cnd.CardType == CnCardTypes.Mifare &&
												  cnd.CommercialType == CnCaseType.K &&
												  cnd.CommercialFamily == CnCommercialFamilies.H &&
												  cnd.CommunicationType == CnCommunicationType.RS485NETBTWiFi)
				}
			};
			kit9 = new HardwareKits
			{
				Id = 11,
				Name = "KIT H1-3-4BNx",
				HasCommunication = false,
				MasterCtrl = new HardwareKitDevice
				{
					Id = 1,
					Name = "REX X-3-H-4xNx",
					ReaderNo = 1,
					ComNameDesc = CommercialNameDescriptors.FirstOrDefault(cnd =>
												  cnd.ControllerType == ControllerType.RexV9 &&
												  cnd.ControllerModel == "2Y5" &&
												  cnd.CardType == CnCardTypes.Mifare &&
												  cnd.CommercialType == CnCaseType.X &&
												  cnd.CommercialFamily == CnCommercialFamilies.H &&
												  cnd.CommunicationType == CnCommunicationType.RS485NET)
				},
				KitDevices = new List<HardwareKitDevice>
				{
					new HardwareKitDevice
					{
						Id = 1,
						Name = "READER K-3-H-4Bxx",
						ReaderNo = 2,
						ComNameDesc = CommercialNameDescriptors.FirstOrDefault(cnd =>
												   cnd.ControllerType == ControllerType.ProtocolReader &&
												   cnd.ControllerModel == "9Y2" &&
												   cnd.CardType == CnCardTypes.Mifare &&
												   cnd.CommercialType == CnCaseType.K &&
												   cnd.CommercialFamily == CnCommercialFamilies.H &&
												   cnd.CommunicationType == CnCommunicationType.RS485BT)
					}
				}
			};
			// Counterpart of kit4 with model 2Y5 on the master and 9Y2 on the reader.
			kit10 = new HardwareKits
			{
				Id = 12,
				Name = "KIT H1-3-4BNW",
				HasCommunication = true,
				MasterCtrl = new HardwareKitDevice
				{
					Id = 1,
					Name = "REX X-3-H-4xNW",
					ReaderNo = 1,
					ComNameDesc = CommercialNameDescriptors.FirstOrDefault(cnd =>
												  cnd.ControllerType == ControllerType.RexV9 &&
												  cnd.ControllerModel == "2Y5" &&
												  cnd.CardType == CnCardTypes.Mifare &&
												  cnd.CommercialType == CnCaseType.X &&
												  cnd.CommercialFamily == CnCommercialFamilies.H &&
												  cnd.CommunicationType == CnCommunicationType.RS485NETWIFI)
				},
				KitDevices = new List<HardwareKitDevice>
				{
					new HardwareKitDevice
					{
						Id = 1,
						Name = "READER K-3-H-4Bxx",
						ReaderNo = 2,
						ComNameDesc = CommercialNameDescriptors.FirstOrDefault(cnd =>
												   cnd.ControllerType == ControllerType.ProtocolReader &&
												   cnd.ControllerModel == "9Y2" &&
												   cnd.CardType == CnCardTypes.Mifare &&
												   cnd.CommercialType == CnCaseType.K &&
												   cnd.CommercialFamily == CnCommercialFamilies.H &&
												   cnd.CommunicationType == CnCommunicationType.RS485BT)
					}
				}
			};
			kit11 = new HardwareKits
			{
				Id = 13,
				Name = "REX O-3-H-4BNx",
				HasCommunication = true,
				MasterCtrl = new HardwareKitDevice
				{
					Id = 1,
					Name = "REX O-3-H-4BNx",
					ReaderNo = 1,
					ComNameDesc = CommercialNameDescriptors.FirstOrDefault(cnd =>
												  cnd.ControllerType == ControllerType.RexV9 &&
												  cnd.ControllerModel == "2Y5" &&
												  cnd.CardType == CnCardTypes.Mifare &&
												  cnd.CommercialType == CnCaseType.O &&
												  cnd.CommercialFamily == CnCommercialFamilies.H &&
												  cnd.CommunicationType == CnCommunicationType.RS485NETBT)
				}
			};
			// Counterpart of kit6: an X-case master plus an O-case reader with model 9Y2.
			kit12 = new HardwareKits
			{
				Id = 14,
				Name = "KIT H2-3-4BNx",
				HasCommunication = true,
				MasterCtrl = new HardwareKitDevice
				{
					Id = 1,
					Name = "REX X-3-H-4xNx",
					ReaderNo = 1,
					ComNameDesc = CommercialNameDescriptors.FirstOrDefault(cnd =>
												  cnd.ControllerType == ControllerType.RexV9 &&
												  cnd.ControllerModel == "2Y5" &&
												  cnd.CardType == CnCardTypes.Mifare &&
												  cnd.CommercialType == CnCaseType.X &&
												  cnd.CommercialFamily == CnCommercialFamilies.H &&
												  cnd.CommunicationType == CnCommunicationType.RS485NET)
				},
				KitDevices = new List<HardwareKitDevice>
				{
					new HardwareKitDevice
					{
						Id = 1,
						Name = "READER O-3-H-4Bxx",
						ReaderNo = 2,
						ComNameDesc = CommercialNameDescriptors.FirstOrDefault(cnd =>
												   cnd.ControllerType == ControllerType.ProtocolReader &&
												   cnd.ControllerModel == "9Y2" &&
												   cnd.CardType == CnCardTypes.Mifare &&
												   cnd.CommercialType == CnCaseType.O &&
												   cnd.CommercialFamily == CnCommercialFamilies.H &&
												   cnd.CommunicationType == CnCommunicationType.RS485BT)
					}
				}
			};
			// Uses First rather than FirstOrDefault, so a missing G-2-A descriptor stops type
			// initialization instead of leaving ComNameDesc null.
			gumbiG2 = new HardwareKits
			{
				Id = 15,
				Name = "GUMBI G-2-A",
				HasCommunication = false,
				MasterCtrl = new HardwareKitDevice
				{
					Id = 1,
					Name = "GUMBI G-2-A",
					ReaderNo = 1,
					ComNameDesc = CommercialNameDescriptors.First(cnd =>
												  cnd.ControllerType == ControllerType.GumbiG &&
												  cnd.ControllerModel == "3G4" &&
												  cnd.CardType == CnCardTypes.Mifare &&
												  cnd.CommercialType == CnCaseType.G &&
												  cnd.CommercialFamily == CnCommercialFamilies.A &&
												  cnd.CommunicationType == CnCommunicationType.RS485BT)
				}
			};
			// Differs from gumbiG2 only in the commercial family, H instead of A.
			gumbiG3 = new HardwareKits
			{
				Id = 16,
				Name = "GUMBI G-3-H",
				HasCommunication = false,
				MasterCtrl = new HardwareKitDevice
				{
					Id = 1,
					Name = "GUMBI G-3-H",
					ReaderNo = 1,
					ComNameDesc = CommercialNameDescriptors.First(cnd =>
												  cnd.ControllerType == ControllerType.GumbiG &&
												  cnd.ControllerModel == "3G4" &&
												  cnd.CardType == CnCardTypes.Mifare &&
												  cnd.CommercialType == CnCaseType.G &&
												  cnd.CommercialFamily == CnCommercialFamilies.H &&
												  cnd.CommunicationType == CnCommunicationType.RS485BT)
				}
			};
			#endregion Initialization of kit configuration, devices, etc.

			// The list order matches the Id order, so the entry at index i has Id i + 1; for
			// example, index 4 is rexV9 with Id 5.
			FentevoHotelKits = new List<HardwareKits>
			{
				kit1,
				kit2,
				kit3,
				kit4,
				rexV9,
				populusK,
				kit5,
				kit6,
				kit7,
				kit8,
				kit9,
				kit10,
				kit11,
				kit12,
				gumbiG2,
				gumbiG3
			};
		}

		/// <summary>
		/// Has a public setter. Replacing the list does not change the individual kit fields above.
		/// </summary>
		public static List<HardwareKits> FentevoHotelKits { get; set; }
	}

	/// <summary>
	/// Scalars are written as XML attributes. With XmlElement on the list, XmlSerializer writes
	/// each device as a repeated KitDevices element directly under the kit, with no wrapping
	/// element. Null MasterCtrl or KitDevices are left out.
	/// </summary>
	[XmlRoot]
	public class HardwareKits
	{
		[XmlAttribute]
		public int Id { get; set; }
		[XmlAttribute]
		public string Name { get; set; }
		[XmlAttribute]
		public bool HasCommunication { get; set; }

		[XmlElement]
		public HardwareKitDevice MasterCtrl { get; set; }

		[XmlElement]
		public List<HardwareKitDevice> KitDevices { get; set; }
	}

	/// <summary>
	/// The serialized form of one FentevoData entry: a dataitem element with keyword and value
	/// attributes.
	/// </summary>
	[XmlRoot("dataitem")]
	public class FentevoDataItem
	{
		[XmlAttribute("keyword")]
		public string Keyword { get; set; }

		[XmlAttribute("value")]
		public string Value { get; set; }
	}

	/// <summary>
	/// Uses the default string comparer, so keys are case-sensitive and ordinal: "Port" and "port"
	/// are separate entries.
	/// </summary>
	public class FentevoData : Dictionary<string, string>
	{
		public FentevoData()
		{
		}

		/// <summary>
		/// Goes through the hiding Add below, so when the list repeats a keyword the later item's
		/// value wins instead of throwing.
		/// </summary>
		public FentevoData(List<FentevoDataItem> items)
		{
			foreach (var item in items)
			{
				this.Add(item.Keyword, item.Value);
			}
		}

		/// <summary>
		/// The indexer inserts a missing key or overwrites an existing one; this is the single
		/// write path every Add overload ends in.
		/// </summary>
		public void Set(string key, string value)
		{
			this[key] = value;
		}

		/// <summary>
		/// This hides Dictionary.Add and routes to the indexer. A duplicate key therefore
		/// overwrites instead of throwing ArgumentException. The hiding holds only when called
		/// through a FentevoData reference.
		/// </summary>
		public void Add(string key, string value)
		{
			Set(key, value);
		}

		/// <summary>
		/// Formats with the current culture; Get(key, int) parses the same way.
		/// </summary>
		public void Add(string key, int value)
		{
			Add(key, value.ToString());
		}

		/// <summary>
		/// Uses the current culture, so 1.5 becomes "1,5" under a comma-decimal culture. Get(key,
		/// decimal) also parses with CurrentCulture, so the value reads back correctly only when
		/// both sides use the same culture.
		/// </summary>
		public void Add(string key, decimal value)
		{
			Add(key, value.ToString());
		}

		/// <summary>
		/// Stores "255" for true and "0" for false, so reading the key with Get(key, 0) gives 255
		/// or 0.
		/// </summary>
		public void Add (string key, bool value)
		{
			Add(key, value ? "255" : "0");
		}

		/// <summary>
		/// Format "d" writes the numeric value, so a member whose value is 3 is stored as "3", not
		/// as its name.
		/// </summary>
		public void Add<T>(string key, T value = default(T)) where T : struct, Enum
		{
			Add(key, value.ToString("d"));
		}
		/// <summary>
		/// A null array still creates the key, with a null value. Get(key, byte[]) then returns its
		/// default, and ToDataItemList keeps the null.
		/// </summary>
		public void Add(string key, byte[] value)
		{
			string data = null;
			if (value != null)
			{
				data = Convert.ToBase64String(value);
			}
			Add(key, data);
		}

		/// <summary>
		/// Color.FromArgb(0, value) clears the alpha byte, so ToArgb leaves only the RGB bits.
		/// Opaque red becomes 0x00FF0000 and is written "FF0000"; any alpha is lost.
		/// </summary>
		public void Add(string key, Color value)
		{
			int val = Color.FromArgb(0, value).ToArgb();
			Add(key, val.ToString("X6"));
		}

		/// <summary>
		/// Throws FentevoException for a missing key. A key that is present with a null value
		/// returns null.
		/// </summary>
		public string Get(string key)
		{
			return this.Get(key, false);
		}

		/// <summary>
		/// A key that is present but holds null is treated like a missing one and yields
		/// defaultvalue.
		/// </summary>
		public string Get(string key, string defaultvalue)
		{
			string result = Get(key, true);
			if (result == null)
				result = defaultvalue;
			return result;
		}

		/// <summary>
		/// int.TryParse fails on null, so a missing key and non-numeric text both fall back to
		/// defaultvalue.
		/// </summary>
		public int Get(string key, int defaultvalue)
		{
			string strValue = Get(key, true);
			if (!int.TryParse(strValue, out var result))
				result = defaultvalue;
			return result;
		}

		/// <summary>
		/// NumberStyles.Number without AllowThousands accepts a sign, surrounding whitespace and a
		/// decimal separator, but rejects group separators. Under en-US, "1,234.5" fails and yields
		/// defaultvalue.
		/// </summary>
		public decimal Get(string key, decimal defaultvalue)
		{
			string strValue = Get(key, true);
			if (!decimal.TryParse(strValue, NumberStyles.Number & ~NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out var result))
				result = defaultvalue;
			return result;
		}

		/// <summary>
		/// Clamps only parsed values: with a range of 1 to 10, "25" gives 10 and "-3" gives 1.
		/// Unparseable text returns defaultvalue without clamping, even if it lies outside the
		/// range.
		/// </summary>
		public int Get(string key, int defaultvalue, int minValue, int maxValue)
		{
			string strValue = Get(key, true);
			if (!int.TryParse(strValue, out var result))
				return defaultvalue;
			else if (result < minValue)
				return minValue;
			else if (result > maxValue)
				return maxValue;
			else
				return result;
		}

		/// <summary>
		/// Enum.TryParse accepts both member names (case-sensitive) and numeric strings. IsDefined
		/// then rejects numbers with no matching member, so a combined flag value such as 3, with
		/// no member equal to 3, returns defaultValue.
		/// </summary>
		public T Get<T>(string key, T defaultValue = default(T)) where T : struct, Enum
		{
			string strValue = Get(key, true);
			if (!Enum.TryParse(strValue, out T result))
				return defaultValue;
			if (!Enum.IsDefined(typeof(T), result))
				return defaultValue;
			return result;
		}

		/// <summary>
		/// Unlike the other typed getters, malformed text is not caught: Convert.FromBase64String
		/// throws FormatException instead of returning defaultValue.
		/// </summary>
		public byte[] Get(string key, byte[] defaultValue)
		{
			byte[] result = defaultValue;
			string data = this.Get(key, true);
			if (data != null)
				result = Convert.FromBase64String(data);
			return result;
		}

		/// <summary>
		/// HexNumber reads "FF0000" as 16711680 and takes no "0x" prefix. The outer FromArgb forces
		/// alpha to 255, so the colour comes back opaque whatever alpha the stored digits held.
		/// </summary>
		public Color Get(string key, Color defaultValue)
		{
			string strValue = Get(key, true);
			if (!int.TryParse(strValue, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int value))
				return (defaultValue);
			return Color.FromArgb(255, Color.FromArgb(value));
		}

		/// <summary>
		/// Every typed getter calls this with ignoreMissing true.
		/// </summary>
		public string Get(string key, bool ignoreMissing)
		{
			// With ignoreMissing, a missing key yields null, and the typed getters turn that null
			// into their default. Without it, a missing key throws FentevoException.
			if ((ignoreMissing) && (!ContainsKey(key)))
				return null;
			if (!ContainsKey(key))
			{
				throw new FentevoException("Key " + key + " is not present in FentevoData");
			}
			return this[key];
		}

		/// <summary>
		/// Writes one key=value pair per line, each ending in a newline, in the dictionary's
		/// enumeration order. A null value prints as an empty string after the "=".
		/// </summary>
		public override string ToString()
		{
			string result = "";
			foreach (var item in this)
			{
				result = result + item.Key + "=" + item.Value + "\n";
			}
			return result;
		}

		public List<FentevoDataItem> ToDataItemList()
		{
			List<FentevoDataItem> result = new List<FentevoDataItem>();
			foreach (var item in this)
			{
				var dataItem = new FentevoDataItem();
				dataItem.Keyword = item.Key;
				// NUL characters are removed from values, so a value containing "\0" does not
				// survive a round trip through data items unchanged. Null values stay null.
				dataItem.Value = item.Value?.Replace("\0","");
				result.Add(dataItem);
			}
			return result;
		}

		/// <summary>
		/// Values from data overwrite matching keys and add new ones; keys that exist only in this
		/// instance are kept.
		/// </summary>
		public void Merge(FentevoData data)
		{
			foreach (var key in data.Keys)
			{
				this.Set(key, data[key]);
			}
		}
	}
}
