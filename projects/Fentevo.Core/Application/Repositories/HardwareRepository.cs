/*
 * Reads and writes the hardware tree through FentevoObjectCollection: communication lines, the
 * controllers on each line and the readers on each controller, each with keyword/value parameter
 * rows linked by their Parent id. Adds take default parameters from HardwareDefaultsRepository
 * when none are given. Deletes cascade from a line to its controllers, then to their readers and
 * parameters. Most writes stamp LastHardwareChange up the chain through UpdateLastHardwareChange
 * and then bump the config manager's hardware change time. Negative controller ids stand for
 * virtual controllers built from geo-location places. Other methods convert lines and offline
 * commands for the device library, and gather a wide data export that is serialized to XML and
 * published over MQTT.
 */
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.DomainMapper;
using PelmeRia.Definitions;
using Fentevo.FentevoLib.Logger;
using System;
using System.Collections.Generic;
using System.Linq;
using Fentevo.FentevoLib;
using Fentevo.FentevoLib.Definitions;
using PelmeRia;
using Fentevo.Application.Managers;
using Fentevo.Application.Exports;
using System.Drawing;
using System.Data;
using Fentevo.FentevoLib.ExtentionMethods;
using System.Xml.Serialization;
using System.IO;
using System.Threading.Tasks;
using Region = Fentevo.Domain.Region;

namespace Fentevo.Application.Repositories
{
	/// <summary>
	/// Repository for read, write on hardware tables
	/// </summary>
	public class HardwareRepository
	{
		/// <summary>
		/// Shared static logger used by the delete, parameter-update, cloud publish and export
		/// methods.
		/// </summary>
		private static IMessageLog log = MessageLogFactory.GetMessageLogger();


		/***************** COMMUNICATION LINES *****************/

		public static List<Communication> GetHardware()
		{
			// Loads every communication line. The nested loop then sets each controller's
			// MaxReaders, which is computed here from the controller type through
			// GetControllerMaxReaders.
			List<Communication> hardware = FentevoObjectCollection<Communication>.GetAll();

			foreach (Communication communication in hardware)
				foreach (Controller controller in communication.Controllers)
					controller.MaxReaders = GetControllerMaxReaders(controller);

			return hardware;
		}


		public static List<Controller> GetControllers()
		{
			return FentevoObjectCollection<Controller>.GetAll();
		}


		public static List<Controller> GetActiveControllers()
		{
			// Active controllers are the stored ones flagged IsInUse plus the virtual geo-location
			// controllers. The virtual list is empty when the geo registration license is absent.
			List<Controller> activeHardware = GetControllers().FindAll(c => c.IsInUse);
			List<Controller> virtualControllers = GetVirtualControllers();
			activeHardware.AddRange(virtualControllers);
			return activeHardware;
		}


		public static List<Controller> GetVirtualControllers()
		{
			if (!CodeksConfigManager.hasGeoRegistationLicense) return new List<Controller>();    // Return empty list

			List<Place> geoLocations = PlacesRepository.GetGeoLocations();
			// Every geo-location place becomes a Controller through ToVirtualController. These
			// objects are built in memory and are not saved by this method.
			List<Controller> virtualControllers = geoLocations.Select(p => p.ToVirtualController()).ToList();

			return virtualControllers;
		}


		public static Controller GetController(int id)
		{
			return FentevoObjectCollection<Controller>.GetIfSet(id);
		}


		public static Controller GetActiveController(int id)
		{
			// Example: id -12 resolves through GetVirtualController(12). Zero and positive ids go
			// to the stored controller table.
			if (id < 0) return GetVirtualController(-id);   // virtual controller - get place with given id as Controller

			Controller controller = GetController(id);
			if (controller == null) return null;
			if (!controller.IsInUse) return null;           // If not in use, return null
			return controller;
		}


		public static Controller GetVirtualController(int placeId)
		{
			if (!CodeksConfigManager.hasGeoRegistationLicense) return null; // This should not happen - we need geo license to create geo location

			// A controller is returned only when the license is present, the place exists and the
			// place has EnableGeoLocation set. Any failed check yields null, the same result as an
			// unknown id.
			Place place = PlacesRepository.GetPlace(placeId);
			if (place == null) return null;
			if (!place.EnableGeoLocation) return null;                      // Not a geo location controller

			Controller controller = place.ToVirtualController();

			return controller;
		}


		public static List<ControllerParameter> GetControllerParameters(int controllerId)
		{
			// Controller parameters are child rows whose Parent column holds the controller id.
			// Reader and communication parameters below follow the same pattern.
			return FentevoObjectCollection<ControllerParameter>.GetByPropertyIfSet("Parent", controllerId);
		}


		public static ControllerParameter GetControllerParameter(int controllerId, string keyword)
		{
			// Returns the first parameter whose keyword matches exactly, case-sensitively, or null
			// when the controller has none.
			return GetControllerParameters(controllerId).FirstOrDefault(p => p.Keyword == keyword);
		}


		public static List<Reader> GetReaders()
		{
			return FentevoObjectCollection<Reader>.GetAll();
		}


		public static List<Reader> GetReaders(int controllerId)
		{
			return FentevoObjectCollection<Reader>.GetByPropertyIfSet("Parent", controllerId);
		}


		public static int GetSmartMasterControllerId(int controllerId)
		{
			// Keeps the given id unless the controller's Role parameter is Slave. In that case
			// every controller on the same line is checked, and the last one whose Role is Master
			// wins. Example: controller 7 is Slave and controller 3 on its line is Master, so 3 is
			// returned; with no Master found, 7 is returned. The controller and its line must
			// exist, because both are dereferenced without null checks.
			int masterControllerId = controllerId;
			Controller controller = GetControllerById(controllerId);
			List<ControllerParameter> controllerParameters = GetControllerParameters(controller.Id);

			Communication communication = GetCommunicationById(controller.Parent);
			List<CommunicationParameter> commParameters = GetCommunicationParameters(communication.Id);
			ControllerParameter controllerRoleSlaveParameter = controllerParameters.FirstOrDefault(cp => cp.Keyword.Equals("Role"));
			if (controllerRoleSlaveParameter != null)
			{
				if (controllerRoleSlaveParameter.Value.Equals("Slave"))
				{
					foreach (Controller c in communication.Controllers)
					{
						List<ControllerParameter> innerControllerParameters = GetControllerParameters(c.Id);
						ControllerParameter innerControllerRoleMasterParameter = innerControllerParameters.FirstOrDefault(cp => cp.Keyword.Equals("Role"));
						if (innerControllerRoleMasterParameter != null && innerControllerRoleMasterParameter.Value.Equals("Master")) masterControllerId = c.Id;
					}
				}
			}

			return masterControllerId;
		}


		public static List<Controller> GetSmartSlaveControllers(Controller controller)
		{
			// Returns every Smart-type controller on the same communication line as the given one,
			// including the given controller itself when it is Smart.
			return FentevoObjectCollection<Controller>.GetAll().Where(c => c.Parent == controller.Parent && c.Type == ControllerType.Smart).ToList();
		}


		public static Reader GetReader(int id)
		{
			return FentevoObjectCollection<Reader>.GetIfSet(id);
		}


		public static List<ReaderParameter> GetReaderParameters(int readerId)
		{
			return FentevoObjectCollection<ReaderParameter>.GetByPropertyIfSet("Parent", readerId);
		}

		public static ReaderParameter GetReaderParameter(int readerId, string keyword)
		{
			return GetReaderParameters(readerId).FirstOrDefault(p => p.Keyword == keyword);
		}


		/// <summary>
		/// Adds communication line to database
		/// </summary>
		/// <returns> COmmunication </returns>
		public static Communication AddCommunicationLine(string name, CommType type, List<CommunicationParameter> commParameters = null)
		{
			// The line is saved first so that it has an Id, which is used both to stamp it and as
			// the Parent of its parameters.
			Communication comm = new Communication();
			comm.Name = name;
			comm.Type = type;

			FentevoObjectCollection<Communication>.Save(comm);

			UpdateLastHardwareChange(0, 0, comm.Id);

			// A null list means the defaults for the line type. An empty list is taken as given
			// and adds no parameters.
			if (commParameters == null)
				commParameters = HardwareDefaultsRepository.GetDefaultCommunicationParametersList(type);

			foreach (CommunicationParameter cp in commParameters)
			{
				// Id is set to 0 and Parent to the new line, so rows taken from defaults or copied
				// from another line are attached to this one.
				cp.Id = 0;
				cp.Parent = comm.Id;
				FentevoObjectCollection<CommunicationParameter>.Save(cp);
			}

			CodeksConfigManager.UpdateLastDbChangeForHardware();

			return comm;
		}


		public static bool DeleteCommunicationLine(int commLineId)
		{
			Communication comm = FentevoObjectCollection<Communication>.Get(commLineId);

			// Cascade order: each controller goes through DeleteController, which removes its
			// readers, smart controls, macros and parameters. Only then are the line's own
			// parameters and the line itself deleted. The method always returns true.
			foreach (Controller c in comm.Controllers)
			{
				DeleteController(c.Id);
			}

			FentevoObjectCollection<CommunicationParameter>.Delete(comm.Parameters);
			FentevoObjectCollection<Communication>.Delete(comm);

			CodeksConfigManager.UpdateLastDbChangeForHardware();

			return true;
		}


		public static Controller FindControllerById(int ParentId, ControllerType type, int address)
		{
			Communication comm = FentevoObjectCollection<Communication>.Get(ParentId);

			foreach (Controller c in comm.Controllers)
			{
				// Scans the line's controllers for the first one whose type matches and whose
				// Address parameter converts to the given number. Returns null when none matches.
				int adr = Convert.ToInt16(c.GetParameterValue("Address"));
				if (c.Type == type && adr == address)
				{
					return c;
				}
			}

			return null;
		}


		public static int AddController(Controller controller, List<ControllerParameter> ctrlParameters = null)
		{
			// Id is set to 0 before Save. The Id the object carries after Save is used as the
			// Parent of the parameters and is also the return value.
			controller.Id = 0;
			FentevoObjectCollection<Controller>.Save(controller);

			UpdateLastHardwareChange(0, controller.Id, 0);

			// A null list is replaced by the defaults for the type. An empty list has the defaults
			// added into it, so the caller's list holds them afterwards.
			if (ctrlParameters == null)
			{
				ctrlParameters = HardwareDefaultsRepository.GetDefaultControllerParameters(controller.Id, controller.Type);
			}
			else if (ctrlParameters.Count == 0)
			{
				ctrlParameters.AddRange(HardwareDefaultsRepository.GetDefaultControllerParameters(controller.Id, controller.Type));
			}

			foreach (ControllerParameter cp in ctrlParameters)
			{
				// Parameters whose keyword contains EventMacro_ are skipped and never saved by
				// this method.
				if (!cp.Keyword.Contains("EventMacro_"))
				{
					cp.Id = 0;
					cp.Parent = controller.Id;
					FentevoObjectCollection<ControllerParameter>.Save(cp);
				}
			}

			CodeksConfigManager.UpdateLastDbChangeForHardware();

			return controller.Id;
		}


		public static Controller AddController(int ParentId, string name, ControllerType type, List<ControllerParameter> controllerParameters = null)
		{
			// Builds the controller from parent, name and type. The returned object carries the Id
			// set by the other overload.
			Controller controller = new Controller();

			controller.Parent = ParentId;
			controller.Name = name;
			controller.Type = type;

			AddController(controller, controllerParameters);

			return controller;
		}


		/// <summary>
		/// Update method for Communication line.
		/// </summary>
		/// <returns>true is always true</returns>
		public static bool UpdateCommunicationLine(int commLineId, string name, CommType commType)
		{
			// A single timestamp is used for the line's LastHardwareChange and for the config
			// manager, so both record the same instant.
			DateTime updateTime = DateTime.Now;

			Communication comm = FentevoObjectCollection<Communication>.Get(commLineId);

			comm.Name = name;
			comm.Type = commType;
			comm.LastHardwareChange = updateTime;

			FentevoObjectCollection<Communication>.Save(comm);
			CodeksConfigManager.UpdateLastDbChangeForHardware(updateTime);
			return true;
		}


		/// <summary>
		/// Update method for Communication line.
		/// </summary>
		/// <returns>true is always true</returns>
		public static bool UpdateCommunicationLine(Communication communication)
		{
			DateTime updateTime = DateTime.Now;

			// Copies only Name and Type from the passed object onto the stored line. Its
			// parameters and controllers are left as stored.
			Communication comm = FentevoObjectCollection<Communication>.Get(communication.Id);

			comm.Name = communication.Name;
			comm.Type = communication.Type;
			comm.LastHardwareChange = updateTime;

			FentevoObjectCollection<Communication>.Save(comm);
			CodeksConfigManager.UpdateLastDbChangeForHardware(updateTime);
			return true;
		}


		public static bool UpdateController(int controllerId, string name, ControllerType type, string placeId = "")
		{
			// Only Name and Type are written. UpdateLastHardwareChange then stamps the controller
			// and, through its Parent, the communication line, and bumps the config time.
			Controller controller = FentevoObjectCollection<Controller>.Get(controllerId);

			controller.Name = name;
			controller.Type = type;

			FentevoObjectCollection<Controller>.Save(controller);

			UpdateLastHardwareChange(0, controller.Id, 0);

			return true;
		}


		public static bool UpdateController(Controller controller)
		{
			Controller c = FentevoObjectCollection<Controller>.Get(controller.Id);

			c.Name = controller.Name;
			c.Type = controller.Type;

			FentevoObjectCollection<Controller>.Save(c);

			// This overload stamps only the parent communication line, not the controller row, and
			// then bumps the hardware change time again.
			UpdateLastHardwareChange(0, 0, c.Parent);

			CodeksConfigManager.UpdateLastDbChangeForHardware();

			return true;
		}


		public static int AddReader(Reader r, List<ReaderParameter> readerParameters = null)
		{
			// The reader is saved before its parameters so that r.Id exists to serve as their
			// Parent. A null list means the defaults for the reader type.
			FentevoObjectCollection<Reader>.Save(r);

			if (readerParameters == null) readerParameters = HardwareDefaultsRepository.GetDefaultReaderParametersList(r.Type);
			foreach (ReaderParameter rp in readerParameters)
			{
				rp.Id = 0;
				rp.Parent = r.Id;
				// Saved through SaveReaderParameter without the encryption flag, so values are
				// stored exactly as given.
				SaveReaderParameter(rp);
			}

			// Stamping the reader also stamps its controller and that controller's communication
			// line.
			UpdateLastHardwareChange(r.Id, 0, 0);

			CodeksConfigManager.UpdateLastDbChangeForHardware();

			return r.Id;
		}


		public static Reader AddReader(int ParentId, ReaderType type, string name, int deviceNumber, List<ReaderParameter> readerParameters = null)
		{
			Controller c = FentevoObjectCollection<Controller>.Get(ParentId);

			Reader r = new Reader();
			// A null name becomes Reader followed by the device number, so device 3 gives Reader3.
			// An empty string is kept as it is.
			r.Name = name == null ? "Reader" + deviceNumber.ToString() : name;
			r.Type = type;
			r.Parent = c.Id;
			r.ReaderNumber = deviceNumber;
			r.LastHardwareChange = DateTime.Now;
			r.LastTableSend = DateTime.MinValue;

			AddReader(r, readerParameters);

			return r;
		}


		public static void DeleteReader(int readerId)
		{
			DateTime updateTime = DateTime.Now;

			Reader r = FentevoObjectCollection<Reader>.Get(readerId);

			// For a reader linked to a place, the place's ConnectedReader is set to 0 first, so
			// the place no longer points at the reader being deleted.
			if (r.ConnectedPlace != 0)
			{
				// Delete connection to place
				Place p = FentevoObjectCollection<Place>.Get(r.ConnectedPlace);
				p.ConnectedReader = 0;
				FentevoObjectCollection<Place>.Save(p);
			}

			r.ConnectedPlace = 0;
			r.LastHardwareChange = updateTime;

			// Stamps the parent controller and, through it, the controller's line.
			UpdateLastHardwareChange(0, r.Parent, 0);

			// The reader's parameter rows are deleted before the reader row.
			FentevoObjectCollection<ReaderParameter>.Delete(r.Parameters);
			FentevoObjectCollection<Reader>.Delete(r);

			CodeksConfigManager.UpdateLastDbChangeForHardware();
		}


		public static bool UpdateReader(Reader reader)
		{
			DateTime updateTime = DateTime.Now;

			// Copies the reader number, name, type, place link, parent and time-attendance flag
			// from the passed reader onto the stored one.
			Reader r = FentevoObjectCollection<Reader>.Get(reader.Id);

			r.ReaderNumber = reader.ReaderNumber;
			r.Name = reader.Name;
			r.Type = reader.Type;
			r.ConnectedPlace = reader.ConnectedPlace;
			r.Parent = reader.Parent;
			r.isTimeAttendance = reader.isTimeAttendance;
			r.LastHardwareChange = updateTime;

			FentevoObjectCollection<Reader>.Save(reader);

			UpdateLastHardwareChange(0, reader.Parent, 0);

			CodeksConfigManager.UpdateLastDbChangeForHardware();

			return true;
		}


		public static bool UpdateReader(int readerId, string name, ReaderType type, int deviceNumber)
		{
			DateTime updateTime = DateTime.Now;

			// Writes the name, type and number. UpdateLastHardwareChange then stamps the reader,
			// its controller and the line.
			Reader r = FentevoObjectCollection<Reader>.Get(readerId);

			r.Name = name;
			r.Type = type;
			r.ReaderNumber = deviceNumber;
			r.LastHardwareChange = updateTime;

			FentevoObjectCollection<Reader>.Save(r);

			UpdateLastHardwareChange(r.Id, 0, 0);

			return true;
		}


		public static bool UpdateReaderName(int readerId, string name)
		{
			DateTime updateTime = DateTime.Now;
			Reader r = FentevoObjectCollection<Reader>.Get(readerId);

			r.Name = name;
			FentevoObjectCollection<Reader>.Save(r);

			UpdateLastHardwareChange(r.Id, 0, 0);

			return true;
		}


		public static bool DeleteController(int controllerId)
		{
			// The entry and exit debug messages carry the current time, bracketing the whole
			// cascade.
			log.LogMessage(Message.MT_DEBUG_HARDWARE, "DeleteController in: " + DateTime.Now.ToString(), "");

			DateTime updateTime = DateTime.Now;

			Controller c = FentevoObjectCollection<Controller>.Get(controllerId);

			c.LastHardwareChange = updateTime;

			// Each reader is removed through DeleteReader, which also clears its place link and
			// stamps this controller.
			foreach (Reader r in c.Readers)
			{
				DeleteReader(r.Id);
			}



			// Smart device controls and Macro2 rows are found by their ControllerId column and
			// removed through their own repositories before the controller row goes.
			List<SmartDeviceControl> smartDeviceControls = FentevoObjectCollection<SmartDeviceControl>.GetAllByProperty("ControllerId", controllerId);
			SmartDeviceControlRepository.DeleteMany(smartDeviceControls, true);

			List<Macro2> macros2 = FentevoObjectCollection<Macro2>.GetAllByProperty("ControllerId", controllerId);
			Macro2Repository.DeleteMany(macros2, true);

			// The parent line is stamped before the controller's parameters and the controller
			// itself are deleted.
			UpdateLastHardwareChange(0, 0, c.Parent);

			FentevoObjectCollection<ControllerParameter>.Delete(c.Parameters);
			FentevoObjectCollection<Controller>.Delete(c);

			CodeksConfigManager.UpdateLastDbChangeForHardware();

			log.LogMessage(Message.MT_DEBUG_HARDWARE, "DeleteController out: " + DateTime.Now.ToString(), "");

			return true;
		}


		public static List<Reader> GetFreeReaders()
		{
			// A ConnectedPlace of 0 means no place is linked, so those readers are the ones
			// returned as free.
			List<Reader> free = new List<Reader>();
			List<Reader> all = FentevoObjectCollection<Reader>.GetAll();

			all.ForEach(r =>
			{
				if (r.ConnectedPlace == 0)
				{
					free.Add(r);
				}
			});

			return free;
		}


		public static bool AddCommunicationParameter(int commId, string keyword, string value)
		{
			// Adding shares its path with updating, because UpdateCommunicationParameter creates
			// the row when the keyword is absent. The method always returns true.
			UpdateCommunicationParameter(commId, keyword, value);
			return true;
		}


		public static bool UpdateCommunicationParameter(int commId, string paramName, string value)
		{
			// Upserts one row under the given line by exact keyword match. Only that row is
			// written; no hardware change time is stamped here.
			List<CommunicationParameter> parameters = FentevoObjectCollection<CommunicationParameter>.GetByPropertyIfSet("Parent", commId);
			CommunicationParameter param = parameters.Find(cp => cp.Keyword == paramName);

			if (param == null)
			{
				param = new CommunicationParameter(commId, paramName, value);
			}
			else
			{
				param.Value = value;
			}

			FentevoObjectCollection<CommunicationParameter>.Save(param);

			return true;
		}


		public static List<CommunicationParameter> GetCommunicationParameters(int commId)
		{
			return FentevoObjectCollection<CommunicationParameter>.GetByPropertyIfSet("Parent", commId);
		}


		public static bool UpdateCommunicationParameters(int commId, List<string> keywords, List<string> values, bool replace = false)
		{
			List<CommunicationParameter> parameters = GetCommunicationParameters(commId);

			// keywords and values are paired by index, so values needs at least as many entries as
			// keywords. With replace, every stored row is deleted first; without it, stored
			// keywords missing from the list stay untouched.
			if (replace)
			{
				FentevoObjectCollection<CommunicationParameter>.Delete(parameters, true);
			}


			for (int i = 0; i < keywords.Count; i++)
			{
				CommunicationParameter param = null;
				foreach (CommunicationParameter p in parameters)
				{
					if (p.Keyword == keywords[i])
					{
						param = p;
						break;
					}
				}

				// Under replace, param can still refer to a row deleted above, so a new row is
				// always created for each keyword. Otherwise the matched row's value is
				// overwritten, or a new row is created when there is no match.
				if (replace || param == null)
				{
					CommunicationParameter cp = new CommunicationParameter(commId, keywords[i], values[i]);
					FentevoObjectCollection<CommunicationParameter>.Save(cp);
				}
				else
				{
					param.Value = values[i];
					FentevoObjectCollection<CommunicationParameter>.Save(param);
				}
			}

			return true;
		}


		public static void UpdateCommunicationParameters(int commId, List<CommunicationParameter> communicationParameters)
		{
			// Upserts each given parameter by keyword. Only keyword and value are copied into
			// stored or new rows; the passed objects are not saved themselves. The hardware change
			// time is bumped after each save.
			List<CommunicationParameter> cpList = GetCommunicationParameters(commId);

			foreach (CommunicationParameter cp in communicationParameters)
			{
				CommunicationParameter param = cpList.Find(x => x.Keyword == cp.Keyword);
				if (param != null)
				{
					param.Keyword = cp.Keyword;
					param.Value = cp.Value;
				}
				else
					param = new CommunicationParameter(commId, cp.Keyword, cp.Value);

				FentevoObjectCollection<CommunicationParameter>.Save(param);

				CodeksConfigManager.UpdateLastDbChangeForHardware();
			}
		}




		public static List<CommunicationParameter> ReadCommunicationParameters(int commId)
		{
			List<CommunicationParameter> parameters = FentevoObjectCollection<CommunicationParameter>.GetByPropertyIfSet("Parent", commId);
			return parameters;
		}

		public static List<ControllerParameter> ReadControllerParameters(int controllerId)
		{
			List<ControllerParameter> parameters = FentevoObjectCollection<ControllerParameter>.GetByPropertyIfSet("Parent", controllerId);
			return parameters;
		}

		public static bool UpdateControllerParameter(int controllerId, string paramName, string value)
		{
			// Same upsert-by-keyword as the communication version, applied to controller parameter
			// rows.
			List<ControllerParameter> parameters = FentevoObjectCollection<ControllerParameter>.GetByPropertyIfSet("Parent", controllerId);
			ControllerParameter param = parameters.Find(cp => cp.Keyword == paramName);

			if (param == null)
			{
				param = new ControllerParameter(controllerId, paramName, value);
			}
			else
			{
				param.Value = value;
			}

			FentevoObjectCollection<ControllerParameter>.Save(param);

			return true;
		}


		public static bool UpdateControllerParameters(int controllerId, List<string> keywords, List<string> values, bool replace, List<ControllerParameter> oldControllerParameters = null)
		{
			// A caller can pass rows it has already loaded in oldControllerParameters to skip the
			// lookup. They then serve as the stored set, both for matching and for deletion under
			// replace.
			List<ControllerParameter> parameters = oldControllerParameters ?? FentevoObjectCollection<ControllerParameter>.GetByPropertyIfSet("Parent", controllerId);
			if (replace)
			{
				FentevoObjectCollection<ControllerParameter>.Delete(parameters, true);
			}

			bool result = false;

			Controller cModel = FentevoObjectCollection<Controller>.GetIfSet(controllerId);
			int index = 0;
			if (cModel != null)
			{
				// OSDP master and slave V1 controllers always get DeviceType set to the string 5.
				// A supplied value is overwritten, or the pair is appended when absent; either way
				// the caller's keywords and values lists change.
				if (cModel.Type == ControllerType.OSDP_slave_V1 || cModel.Type == ControllerType.OSDP_master_V1)
				{
					index = keywords.FindIndex(srcKeyW => srcKeyW == "DeviceType");
					if (index >= 0)
					{
						values[index] = "5";
					}
					else
					{
						keywords.Add("DeviceType");
						values.Add("5");
					}
				}

				// CommBaud is removed from the input and any stored CommBaud row is deleted. After
				// the call the controller has no CommBaud parameter.
				index = keywords.IndexOf("CommBaud");
				if (index >= 0)
				{
					keywords.RemoveAt(index);
					values.RemoveAt(index);
				}

				index = parameters.FindIndex(cp => cp.Keyword == "CommBaud");
				if (index >= 0)
				{
					FentevoObjectCollection<ControllerParameter>.Delete(parameters[index], true);
					parameters.RemoveAt(index);
				}

				// Pairs keywords with values by index. Under replace every keyword becomes a new
				// row; otherwise a matching stored row is updated and a missing keyword is
				// created.
				for (int i = 0; i < keywords.Count; i++)
				{
					ControllerParameter param = null;
					foreach (ControllerParameter p in parameters)
					{
						if (p.Keyword == keywords[i])
						{
							param = p;
							break;
						}
					}

					if (replace || param == null)
					{
						ControllerParameter cp = new ControllerParameter(controllerId, keywords[i], values[i]);
						FentevoObjectCollection<ControllerParameter>.Save(cp);
					}
					else
					{
						param.Value = values[i];
						FentevoObjectCollection<ControllerParameter>.Save(param);
					}
					if (keywords[i] == "Address")
					{
						if (param != null)
							Console.WriteLine("p.Value = " + param.Value + ", values[" + i + "] = " + values[i]);
						else
							Console.WriteLine("p = null, values[" + i + "] = " + values[i]);
					}
				}

				// Returns true only when the controller exists. The hardware change time is bumped
				// once, after all rows are written.
				result = true;
				CodeksConfigManager.UpdateLastDbChangeForHardware();
			}
			else
			{
				result = false;
				// An unknown controller id is logged as an error and the method returns false.
				log.LogMessage(Message.MT_ERR_HARDWARE_NOT_FOUND,
							"Can't find controller with address: " + controllerId, "");
			}

			return result;
		}


		public static void SaveReaderParameter(ReaderParameter parameter, bool encryptParameterValueToBase64 = false)
		{
			// With the flag set, a null or empty value is stored as an empty string, and any other
			// value is replaced on the passed object by its encrypted Base64 form before saving.
			// Without the flag the value is saved as given.
			if (encryptParameterValueToBase64)
			{
				string plainTextPassword = parameter.Value;
				if (string.IsNullOrEmpty(plainTextPassword))
				{
					parameter.Value = string.Empty;
				}
				else
				{
					string encryptedAnprPassword = FentevoLib.Utils.Crypto.encryptPlainTextToBase64String(plainTextPassword);
					parameter.Value = encryptedAnprPassword;
				}
			}

			FentevoObjectCollection<ReaderParameter>.Save(parameter);
		}

		public static bool UpdateReaderParameter(int readerId, string paramName, string value)
		{
			List<ReaderParameter> parameters = FentevoObjectCollection<ReaderParameter>.GetByPropertyIfSet("Parent", readerId);
			// Upserts by exact keyword without encryption, then bumps the config manager's
			// hardware change time.
			ReaderParameter param = parameters.Find(cp => cp.Keyword == paramName);

			if (param == null)
			{
				param = new ReaderParameter(readerId, paramName, value);
			}
			else
			{
				param.Value = value;
			}

			SaveReaderParameter(param);

			CodeksConfigManager.UpdateLastDbChangeForHardware();

			return true;
		}


		public static bool RemoveReaderParameterIfPresent(int readerId, string paramName)
		{
			// Deletes the first row with that keyword, if there is one. Returns true whether or
			// not a row existed.
			List<ReaderParameter> parameters = FentevoObjectCollection<ReaderParameter>.GetByPropertyIfSet("Parent", readerId);
			ReaderParameter param = parameters.Find(cp => cp.Keyword == paramName);

			if (param != null)
			{
				FentevoObjectCollection<ReaderParameter>.Delete(param, true);
			}

			return true;
		}


		public static bool UpdateReaderParameters(int readerId, List<string> keywords, List<string> values, bool replace)
		{
			// The default parameter list for the reader type decides which keywords are stored.
			// Each default keyword gets the supplied value when one is given, and its default
			// value otherwise. Supplied keywords with no default are ignored apart from
			// ReaderNumber. Stored rows whose keyword has no default are deleted at the end. The
			// reader and its controller must exist, because both are dereferenced.
			Reader r = FentevoObjectCollection<Reader>.Get(readerId);
			Controller c = r.GetParent();

			List<ReaderParameter> parameters = FentevoObjectCollection<ReaderParameter>.GetByPropertyIfSet("Parent", readerId);
			List<ReaderParameter> defaultParams = HardwareDefaultsRepository.GetDefaultReaderParametersList(r.Type);

			if (replace)
			{
				FentevoObjectCollection<ReaderParameter>.Delete(parameters, true);
			}

			// For ANPR readers, the default CommLineId becomes the controller's line id. For
			// Wiegand OSDP readers, an OSDP slave V1 controller gives its line id and the OSDP_CP
			// device type; any other controller gives 0 and the Wiegand device type.
			switch (r.Type)
			{
				case ReaderType.TcpAnpr:
				case ReaderType.TcpAnpr_In:
				case ReaderType.TcpAnpr_Out:
					foreach (ReaderParameter rp in defaultParams.FindAll(rp => rp.Keyword == "CommLineId"))
					{
						rp.Value = c.Parent.ToString();
					}
					break;
				case ReaderType.WiegandOsdp:
					foreach (ReaderParameter rp in defaultParams.FindAll(rp => rp.Keyword == "CommLineId"))
					{
						if (c.Type == ControllerType.OSDP_slave_V1)
							rp.Value = c.Parent.ToString();
						else
							rp.Value = "0";
					}
					// device type
					foreach (ReaderParameter rp in defaultParams.FindAll(rp => rp.Keyword == "CommDeviceType"))
					{
						if (c.Type == ControllerType.OSDP_slave_V1)
							rp.Value = ((int)ControllerDeviceType.OSDP_CP).ToString("d");
						else
							rp.Value = ((int)ControllerDeviceType.Wiegand).ToString("d");
					}
					break;
			}

			foreach (ReaderParameter rp in defaultParams)
			{
				ReaderParameter param = null;
				// Example: with keywords [A, B] and defaults [A, C], A gets the supplied value, C
				// keeps its default and B is skipped. A keyword that repeats takes the value at
				// its first index.
				int keyIndex = keywords.Contains(rp.Keyword) ? keywords.IndexOf(rp.Keyword): -1;
				string value = keywords.Contains(rp.Keyword) ? values[keyIndex] : rp.Value;


				foreach (ReaderParameter p in parameters)
				{
					if (p.Keyword == rp.Keyword)
					{
						param = p;
						break;
					}
				}

				if (replace || param == null)
				{
					ReaderParameter newRp = new ReaderParameter(readerId, rp.Keyword, value);
					// AnprPassword is encrypted only when there was no stored row, or when the
					// supplied value differs from the stored one. An unchanged value is the stored
					// encrypted text, so it is saved without being encrypted again. Under replace,
					// param still refers to the deleted row, so the comparison uses the old stored
					// value.
					SaveReaderParameter(newRp, rp.Keyword == "AnprPassword" && (param == null || value != param.Value));
				}
				else
				{
					// Every parameter except AnprPassword is overwritten and saved plainly. The
					// password is re-encrypted only when the supplied value differs from the
					// stored row.
					if(param.Keyword != "AnprPassword")
					{
						param.Value = value;
						SaveReaderParameter(param);
					}
					else
					{
						if (value != parameters.FirstOrDefault(p => p.Keyword == "AnprPassword").Value)
						{
							param.Value = value;
							SaveReaderParameter(param, true);
						}
						else
						{
							SaveReaderParameter(param);
						}
					}
				}
			}

			// ReaderNumber is written to the reader row itself, not as a parameter, and then
			// stamped. If the value fails to convert, the empty catch swallows the error and the
			// reader keeps its current number.
			foreach (string keyword in keywords)
			{
				switch (keyword)
				{
					case "ReaderNumber":
						try
						{
							int index = keywords.IndexOf(keyword);
							int readerNumber = Convert.ToInt32(values[index]);
							r.ReaderNumber = readerNumber;
							FentevoObjectCollection<Reader>.Save(r);
							UpdateLastHardwareChange(r.Id, 0, 0);
						}
						catch (Exception)
						{
						}
						break;
				}
			}

			// Remove unsupported ReaderParameters
			List<ReaderParameter> deleteParameters = new List<ReaderParameter>();

			// keys holds the distinct default keywords. Stored rows with any other keyword are
			// collected and deleted together.
			List<string> keys = new List<string>();
			foreach (ReaderParameter val in defaultParams)
			{
				keys.Add(val.Keyword);
			}
			keys = keys.Distinct().ToList();

			foreach (ReaderParameter param in parameters)
			{
				if (!keys.Contains(param.Keyword))
				{
					deleteParameters.Add(param);
				}
			}

			if (deleteParameters.Count > 0)
			{
				FentevoObjectCollection<ReaderParameter>.Delete(deleteParameters, true);
			}

			CodeksConfigManager.UpdateLastDbChangeForHardware();

			return true;
		}


		public static List<ReaderParameter> ReadReaderParameters(int readerId)
		{
			List<ReaderParameter> parameters = FentevoObjectCollection<ReaderParameter>.GetByPropertyIfSet("Parent", readerId);
			return parameters;
		}


		public static bool CheckAddress<T>(Communication communication, int address, T device = null) where T : FentevoObject
		{
			// Returns true when the address can be used on the line. A null line fails, and
			// address 0 always passes. An address that FentevoDevices rejects for smart
			// controllers fails. Otherwise the address fails on the first device on the same line
			// already using it. The device being edited is passed as device so that its own rows
			// are skipped.
			if (communication == null) return false;

			if (address == 0) return true;

			if (!FentevoDevices.CheckAddress(ControllerKind.SmartController, address)) return false;

			string addressStr = address.ToString();

			// Check Controller
			List<ControllerParameter> controllerParameters = FentevoObjectCollection<ControllerParameter>.GetByPropertyIfSet("Keyword", "Address");
			// Controllers are matched by their Address parameter as text. Address 12 matches only
			// the string 12, not 012.
			foreach (ControllerParameter cp in controllerParameters)
			{
				if (device is Controller && device.Id == cp.Parent)
				{
					continue;       // don't need to check
				}

				if (cp.Value != addressStr)
				{
					continue;       // not a match
				}

				Controller c = HardwareRepository.GetControllerById(cp.Parent);

				if (c == null)
				{
					continue;       // orphan?
				}

				if (c.Parent != communication.Id)
				{
					continue;       // not on the same communication
				}

				return false;       // duplicate!
			}


			// Check Readers
			List<ReaderParameter> readerParameters = FentevoObjectCollection<ReaderParameter>.GetByPropertyIfSet("Keyword", "Tag");
			// A reader counts as a clash only when its Tag equals the address, its type is a
			// protocol reader and its controller sits on the same line.
			foreach (ReaderParameter rp in readerParameters)
			{
				if (device is Reader && device.Id == rp.Parent)
				{
					continue;       // don't need to check
				}

				if (rp.Value != addressStr)
				{
					continue;       // not a match
				}

				Reader r = HardwareRepository.GetReaderById(rp.Parent);

				if (r == null)
				{
					continue;       // orphan?
				}

				if (!FentevoDevices.IsProtocolReader(r.Type))
				{
					continue;
				}

				Controller c = HardwareRepository.GetControllerById(r.Parent);

				if (c == null)
				{
					continue;       // orphan?
				}

				if (c.Parent != communication.Id)
				{
					continue;       // not on the same communication
				}

				return false;       // duplicate!
			}

			// Check controller as reader too
			readerParameters = FentevoObjectCollection<ReaderParameter>.GetByPropertyIfSet("Keyword", "CommAddress");
			// Controller-as-reader types keep the address in CommAddress. Their line is taken from
			// the CommLineId parameter, or from the controller's own line when that parameter
			// yields 0.
			foreach (ReaderParameter rp in readerParameters)
			{
				if (device is Reader && device.Id == rp.Parent)
				{
					continue;       // don't need to check
				}

				if (rp.Value != addressStr)
				{
					continue;       // not a match
				}

				Reader r = HardwareRepository.GetReaderById(rp.Parent);

				if (r == null)
				{
					continue;       // orphan?
				}

				if (!FentevoDevices.IsControllerAsReader(r.Type))
				{
					continue;
				}

				Controller c = HardwareRepository.GetControllerById(r.Parent);

				if (c == null)
				{
					continue;       // orphan?
				}

				int commLineId = r.GetParameterValue("CommLineId").ConvertOrDefault(0);
				if (commLineId == 0) commLineId = c.Parent;
				if (commLineId != communication.Id)
				{
					continue;       // not on the same communication
				}

				return false;       // duplicate!
			}

			return true;        // no duplicates found
		}


		public static int? GetAddress(Reader reader)
		{
			// A null reader switches on null and falls through to the final return null. Wiegand,
			// WiegandOut and WiegandExp read Tag; the V2 and OSDP types read CommAddress; every
			// other type has no address.
			switch (reader?.Type)
			{
				case ReaderType.Wiegand:
				case ReaderType.WiegandOut:
				case ReaderType.WiegandExp:
					return reader.GetParameterValue("Tag").ConvertOrDefault<int?>(null);
				case ReaderType.WiegandV2:
				case ReaderType.WiegandV2Out:
				case ReaderType.WiegandV2Exp:
				case ReaderType.WiegandOsdp:
					return reader.GetParameterValue("CommAddress").ConvertOrDefault<int?>(null);
			}
			return null;
		}

		public static int? GetAddress(Controller controller)
		{
			// A null controller or a missing Address parameter gives null. Otherwise the value is
			// converted with null as the default.
			return controller?.GetParameterValue("Address")?.ConvertOrDefault<int?>(null);
		}


		public static Communication GetCommunicationById(int communicationId)
		{
			return FentevoObjectCollection<Communication>.GetIfSet(communicationId);
		}


		public static Controller GetControllerById(int controllerId)
		{
			return FentevoObjectCollection<Controller>.GetIfSet(controllerId);
		}


		public static Reader GetReaderById(int readerId)
		{
			return FentevoObjectCollection<Reader>.GetIfSet(readerId);
		}


		public static List<Communication> GetAllCommunications()
		{
			return FentevoObjectCollection<Communication>.GetAll();
		}


		public static List<Controller> GetAllControllersOnCommunication(int communicationId)
		{
			Communication comm = GetCommunicationById(communicationId);
			// The line must exist, because its Controllers property is read without a null check.
			return comm.Controllers;
		}


		public static Reader GetReaderOnController(int cid, int readerIndex)
		{
			List<Reader> readrs = FentevoObjectCollection<Reader>.GetByPropertyIfSet("Parent", cid);

			// Returns the first reader with that number whose type is not ReaderV1, or null when
			// there is none.
			return readrs.FirstOrDefault(r => r.ReaderNumber == readerIndex && r.Type != ReaderType.ReaderV1);

		}


		public static ControllerType GetControllerTypeFromModel(string model)
		{
			var device = FentevoDevices.GetByControllerModel(model);
			return device.controllerType;
		}


		public static PelmeRia.Manager.PelmeRiaDiscoveryCommunicationLine CommunicationToDiscovery(Communication communication)
		{
			// Settings are built in layers: fixed retry defaults of 3 and 50, then transport
			// timeout and delay, then protocol port and payload size. Last, any stored parameter
			// that parses overrides these values.
			PelmeRia.Manager.PelmeRiaDiscoveryCommunicationLine j = new PelmeRia.Manager.PelmeRiaDiscoveryCommunicationLine
			{
				Name = communication.Name,
				Transport = communication.Type,
				PacketRetryCount = 3,
				PacketRetryDelay = 50
			};

			// Serial and USB use timeout 200 and delay 2, and Ethernet uses timeout 2000 and delay
			// 0. Other transports set neither value here.
			switch (communication.Type)
			{
				case CommType.Serial:
					j.ComPort = communication.GetParameterValue("ComPort");
					j.Timeout = 200;
					j.Delay = 2;
					break;
				case CommType.Ethernet:
					j.IP = communication.GetParameterValue("Host");
					j.Timeout = 2000;
					j.Delay = 0;
					break;
				case CommType.USB:
					j.UsbSerial = communication.GetParameterValue("USBSerialNumber");
					j.Timeout = 200;
					j.Delay = 2;
					break;
			}

			// A missing or unknown Protocol parameter falls back to PROG. For example, PROG gives
			// port 100 and payload 128, while PROG_TT gives port 1001 and payload 256.
			if (!Enum.TryParse(communication.GetParameterValue("Protocol"), out j.Protocol)) j.Protocol = CommunicationProtocol.PROG;
			switch (j.Protocol)
			{
				case CommunicationProtocol.PROG:
					j.Port = 100;
					j.MaximumPayloadSize = 128;
					break;
				case CommunicationProtocol.PROG_TT:
					j.Port = 1001;
					j.MaximumPayloadSize = 256;
					break;
				case CommunicationProtocol.ZKTECO:
					j.Port = 4370;
					break;
			}

			// Example: ZKTECO sets port 4370 and a stored Port of 5000 replaces it. A value
			// outside 0 to 65535 does not parse as ushort, so 4370 stays.
			if (ushort.TryParse(communication.GetParameterValue("Port"), out var port)) j.Port = port;

			if (uint.TryParse(communication.GetParameterValue("ComCommunicationTimeout"), out var timeout)) j.Timeout = timeout;
			if (uint.TryParse(communication.GetParameterValue("ComDelay"), out var delay)) j.Delay = delay;
			// A stored 0 (the parameter's default) leaves the protocol's packet size, as a value that
			// does not parse does.
			if (uint.TryParse(communication.GetParameterValue("MaximumPayloadSize"), out var maximumPayloadSize) && maximumPayloadSize > 0)
				j.MaximumPayloadSize = maximumPayloadSize;

			// Retry count and retry delay override the 3 and 50 defaults only when they parse as
			// int.
			if (int.TryParse(communication.GetParameterValue("PacketRetryCount"), out var packetRetryCount))
				j.PacketRetryCount = packetRetryCount;
			if (int.TryParse(communication.GetParameterValue("PacketRetryDelay"), out var packetRetryDelay))
				j.PacketRetryDelay = packetRetryDelay;

			return j;
		}


		public static PelmeRiaOfflineCommand OfflineCommandToPelmeRiaOfflineCommand(OfflineCommand ocd)
		{
			// A card number that does not parse as an unsigned integer becomes 0.
			ulong cardNumber = 0;
			if (!ulong.TryParse(ocd.CardNumber, out cardNumber))
			{
				cardNumber = 0;
			}

			bool private0;
			bool private1;
			bool isFailure;
			// isFailure is true for PROGRESS, EXECUTE, NONEXISTENT, TIMEOUT and any unknown
			// status. It is false only for SUCCESS and FAIL. private1 is set only for SUCCESS with
			// a nonzero returned address, and private0 is always false.
			switch (ocd.Status)
			{
				case OfflineCommandStatus.PROGRESS:
				case OfflineCommandStatus.EXECUTE:
					private0 = false;
					private1 = false;
					isFailure = true;
					break;
				case OfflineCommandStatus.SUCCESS:
					private0 = false;
					private1 = ocd.ReturnedAddress == 0 ? false : true;
					isFailure = false;
					break;
				case OfflineCommandStatus.FAIL:
					private0 = false;
					private1 = false;
					isFailure = false;
					break;
				case OfflineCommandStatus.NONEXISTENT:
				case OfflineCommandStatus.TIMEOUT:
				default:
					private0 = false;
					private1 = false;
					isFailure = true;
					break;
			}

			int communicationAddress = ocd.CommunicationAddress;
			int controllerAddress = ocd.ControllerAddress;
			if (controllerAddress > 255)
			{
				communicationAddress = controllerAddress >> 8;
			}

			// Line addresses must stay within 0 to 254. Larger ones throw here, so the byte cast
			// below never receives them.
			if (communicationAddress > 254)
			{
				throw new ApplicationException("Communication offline address " + communicationAddress + " > 254!");
			}

			return new PelmeRiaOfflineCommand(
				ocd.Id, (uint)ocd.CommandId, (byte)ocd.Type, private0, private1, isFailure,
				(byte)communicationAddress, (byte)controllerAddress,
				(uint)ocd.NewSystemId, 0, (byte)ocd.FunctionNumber, cardNumber);
		}


		public static int GetControllerMaxReaders(Controller c)
		{
			// A null controller returns 0. Otherwise the result is maxReaders from the device
			// table entry for the controller type.
			if (c != null)
			{
				return FentevoDevices.GetByControllerType(c.Type).maxReaders;
			}
			return 0;
		}


		public static Controller GetControllerForPlace(int placeId)
		{
			// Loads every controller parameter and keeps those with keyword Place. The first row
			// whose value equals the place id as text gives the controller through its Parent;
			// null when no row matches.
			List<ControllerParameter> cps = FentevoObjectCollection<ControllerParameter>.GetAll().Where(cp => cp.Keyword == "Place").ToList();

			ControllerParameter place = cps.FirstOrDefault(cp => cp.Value == placeId.ToString());

			if (place != null)
			{
				return GetController(place.Parent);
			}

			return null;
		}


		public static string GetControllerRegionLanguage(Controller controller)
		{
			// check first readers
			List<Reader> readers = FentevoObjectCollection<Reader>.GetByPropertyIfSet("Parent", controller.Id);

			// Readers are tried in stored order, skipping readers without a place or with an
			// unknown place. The first place that has a region ends the search: its trimmed
			// language is returned if set, otherwise the default language.
			foreach (Reader reader in readers)
			{
				if (reader.ConnectedPlace == 0) continue;

				Place place = PlacesRepository.GetPlace(reader.ConnectedPlace);
				if (place == null) continue;

				if (place.RegionId > 0)
				{
					Region region = RegionsRepository.Get(place.RegionId);
					if (region != null && !string.IsNullOrWhiteSpace(region.Language)) return region.Language.Trim();

					break; // prevents the case when only reader 1 has a connected place with a region
				}
			}

			// If nothing found, then try and find default language
			return CodeksConfigManager.codeksDefaultLanguage;
		}





		/// <summary>
		/// Updates LastHardwareChange on reader, controller and communication object if set as parameter and if any of those equals 0, it updates the next one in the chain only. 
		/// </summary>
		/// <param name="readerId">Reader ID</param>
		/// <param name="controllerId">Controller ID</param>
		/// <param name="communicationId">Communication ID</param>
		public static void UpdateLastHardwareChange(int readerId, int controllerId, int communicationId)
		{
			DateTime updateTime = DateTime.Now;

			if (readerId > 0)
			{
				Reader reader = FentevoObjectCollection<Reader>.GetIfSet(readerId);
				if (reader != null)
				{
					reader.LastHardwareChange = updateTime;
					FentevoObjectCollection<Reader>.Save(reader);
					if (reader.Parent > 0 && controllerId == 0) controllerId = reader.Parent;

				}
			}

			if (controllerId > 0)
			{
				Controller controller = FentevoObjectCollection<Controller>.GetIfSet(controllerId);
				if (controller != null)
				{
					controller.LastHardwareChange = updateTime;
					FentevoObjectCollection<Controller>.Save(controller);
					if (controller.Parent > 0 && communicationId == 0) communicationId = controller.Parent;
				}
			}

			if (communicationId > 0)
			{
				Communication communication = FentevoObjectCollection<Communication>.GetIfSet(communicationId);
				if (communication != null)
				{
					communication.LastHardwareChange = updateTime;
					FentevoObjectCollection<Communication>.Save(communication);
				}
			}

			CodeksConfigManager.UpdateLastDbChangeForHardware(updateTime);
		}

		public static DateTime GetLastHardwareChangeTime()
		{
			// Returns the latest LastHardwareChange across all lines, controllers and readers, or
			// DateTime.MinValue when there are none.
			DateTime lastHwChangeTime = DateTime.MinValue;
			List<Communication> communications = GetAllCommunications();
			List<Controller> controllers = GetControllers();
			List<Reader> readers = GetReaders();
			foreach (Communication c in communications)
			{
				DateTime t = c.LastHardwareChange;
				if (c.LastHardwareChange > lastHwChangeTime) lastHwChangeTime = c.LastHardwareChange;
			}
			foreach (Controller c in controllers)
			{
				DateTime t = c.LastHardwareChange;
				if (c.LastHardwareChange > lastHwChangeTime) lastHwChangeTime = c.LastHardwareChange;
			}
			foreach (Reader r in readers)
			{
				DateTime t = r.LastHardwareChange;
				if (r.LastHardwareChange > lastHwChangeTime) lastHwChangeTime = r.LastHardwareChange;
			}

			return lastHwChangeTime;
		}

		public static async Task MqttPublishLastHardwareChangeDateAsync()
		{
			log.LogMessage(Message.MT_DEBUG_CLOUD, "IN", "", nameof(MqttPublishLastHardwareChangeDateAsync));

			// Publishes one message per unique active MQTT session, to /app/ followed by the
			// user's external id, passing that session's UsersRsa. The payload is the hardware
			// change time in the sortable s format, yyyy-MM-ddTHH:mm:ss. Sessions are awaited one
			// after another.
			foreach (var session in SessionManager.UniqueActiveMqttSessions)
			{
				var data = new Models.Cloud.CloudRequest()
				{
					MessageType = Models.Cloud.CloudMessageTypes.LastHardwareChange,
					Payload = CodeksConfigManager.LastDbChangeForHardware.ToString("s"),

				};

				await Listeners.MqttListener.Instance.PublishAsync($"/app/{session.User.ExternalId}", data, session.UsersRsa);
			}
		}

		public static async Task MqttPublishDatabaseExport(string topic, FentevoLib.Utils.RSAHelper usersPublicKey)
		{
			log.LogMessage(Message.MT_DEBUG_CLOUD, "IN", "", nameof(MqttPublishDatabaseExport));

			// Serialization leaves the stream positioned at its end, so it is rewound before being
			// read.
			var exportStream = await GetExportDataXmlStreamAsync();
			exportStream.Position = 0;

			var reader = new StreamReader(exportStream);
			var request = new Models.Cloud.CloudRequest()
			{
				MessageType = Models.Cloud.CloudMessageTypes.DatabaseExportData,
				Payload = reader.ReadToEnd()
			};

			// A failed serialization leaves the stream empty. An empty payload is therefore logged
			// as an error and nothing is published.
			if (string.IsNullOrEmpty(request.Payload))
			{
				log.LogMessage(Message.MT_ERR_CLOUD_DATA, "Missing export data", "", nameof(MqttPublishDatabaseExport));
				return;
			}

			await Listeners.MqttListener.Instance.PublishAsync(topic, request, usersPublicKey);
			log.LogMessage(Message.MT_DEBUG_CLOUD, "OUT", "", nameof(MqttPublishDatabaseExport));
		}

		public static async Task<Fentevo.Application.Exports.FentevoImportWrapper> GetExportDataWrapperAsync()
		{
			log.LogMessage(Message.MT_DEBUG_CLOUD, "IN", "", nameof(GetExportDataWrapperAsync));

			var fentevoExport = new Fentevo.Application.Exports.FentevoImportWrapper();

			// All collection runs inside a single Task.Run, so the synchronous repository calls
			// execute on the thread pool and the awaiting caller is not blocked.
			var task = Task.Run(() =>
			{
				//----------------HARDWARE-------------------
				fentevoExport.CommunicationsWrapper.listCommunications = HardwareRepository.GetAllCommunications();
				foreach (Communication communication in fentevoExport.CommunicationsWrapper.listCommunications)
				{
					List<CommunicationParameter> cParams = HardwareRepository.GetCommunicationParameters(communication.Id);
					if (cParams != null && cParams.Count > 0)
					{
						fentevoExport.CommunicationParametersWrapper.listCommunicationParameters.AddRange(cParams);
					}
				}

				fentevoExport.ControllersWrapper.listControllers = HardwareRepository.GetControllers();
				foreach (Controller controller in fentevoExport.ControllersWrapper.listControllers)
				{
					List<ControllerParameter> cparams = HardwareRepository.GetControllerParameters(controller.Id);
					if (cparams != null && cparams.Count > 0)
					{
						fentevoExport.ControllerParametersWrapper.listControllerParameters.AddRange(cparams);
					}

					// Readers are taken per controller through controller.Readers, so only readers
					// under an exported controller are exported, together with their parameters.
					fentevoExport.ReadersWrapper.listReader.AddRange(controller.Readers);
					foreach (Reader reader in controller.Readers)
					{
						List<ReaderParameter> rParams = HardwareRepository.GetReaderParameters(reader.Id);
						fentevoExport.ReaderParametersWrapper.listReaderParameters.AddRange(rParams);
					}
				}

				//----------------PLACES-------------------
				fentevoExport.PlacesWrapper.listPlaces = PlacesRepository.All();


				//----------------SMART-HOUSE-------------------

				fentevoExport.SmartDeviceControlsWrapper.listSmartDeviceControls = SmartDeviceControlRepository.GetAll();

				// For each SmartControl add SmartDeviceMacro2 and Macro instance
				foreach (SmartDeviceControl control in fentevoExport.SmartDeviceControlsWrapper.listSmartDeviceControls)
				{
					if (control.Macro2s != null && control.Macro2s.Count > 0)
					{
						// Each link and its Macro are both added. A macro linked from several
						// controls therefore appears once per link.
						foreach (SmartDeviceMacro2Id idLink in control.Macro2s)
						{
							fentevoExport.SmartDeviceMacro2IdsWrapper.listSmartDeviceMacro2Ids.Add(idLink);
							fentevoExport.Macro2sWrapper.listMacro2s.Add(idLink.Macro);
						}
					}
				}

				fentevoExport.SmartControlTimetableWrapper.listSmartControlTimetable = SmartControTimetableRepository.GetAll();

				fentevoExport.SettingsWrapper.listSettings = new List<Setting>();
				foreach (Setting setting in SettingsRepository.All())
				{
					// Only settings whose key starts with the smart house palette or group name
					// prefixes are exported.
					if (setting.Key.StartsWith("SmartHousePaletteName-") || setting.Key.StartsWith("SmartHouseGroupsName-"))
					{
						fentevoExport.SettingsWrapper.listSettings.Add(setting);
					}
				}


				//----------------TIME-SLOTS-------------------

				// For each TimeTable we add also TimeTableInterval instances
				List<Timetable> tts = TimetablesRepository.All();
				List<TimetableInterval> tis = new List<TimetableInterval>();
				// Intervals are gathered per exported timetable, so the interval list matches the
				// timetables in the export.
				foreach (Timetable tt in tts)
				{
					List<TimetableInterval> tts2 = TimetablesRepository.GetIntervalsForTimetable(tt.Id);
					tis.AddRange(tts2);
				}

				fentevoExport.TimetablesWrapper.listTimetables = tts;
				fentevoExport.TimetableIntervalsWrapper.listTimetableIntervals = tis;

				fentevoExport.IntervalsWrapper.listIntervals = IntervalsRepository.All();

				//----------------VIEWS-------------------
				fentevoExport.ViewsWrapper.listViews = ViewsRepository.ReadViews();
				fentevoExport.ViewObjectsWrapper.listViewObjects = ViewObjectsRepository.ReadViewObjects();



				//----------------SMART-CONTROL-IO-PLACES-------------------
				fentevoExport.SmartControlIoPlacesWrapper.listSmartControlIoPlaces = SmartControlIoPlaceRepository.All();


				//----------------USERS-------------------

				fentevoExport.UsersWrapper.listUsers = UsersRepository.GetAllUsers();
				fentevoExport.UserCardsWrapper.listUserCards = UsersRepository.GetAllUserCards();


				//----------------ADMIN-------------------
				fentevoExport.UserRightsWrapper.listUserRights = UserRightsRepository.All();


				//----------------SERVICE-------------------
				List<DAL.DbMapParameter> parameters = new List<DAL.DbMapParameter>()
				{
					new DAL.DbMapParameter()
					{
						Name = "ServiceId",
						ParamType = DbType.Int32,
						Value = ServiceIds.CODEKS_TASK_DatabaseExport
					}
				};

				// Trace messages are limited to the database export service id and ordered newest
				// first, with 200 passed to the sliced select.
				List<TraceMessage> traceMessages = DomainMaps.TraceMessageMap.SlicedSelectAllWhere(
					"WHERE ServiceId = @ServiceId ORDER BY Time DESC",
					parameters, 200);

				fentevoExport.TraceMessagesWrapper.listTraceMessages = traceMessages;

				//----------------SMART-ROUTINES-------------------

				fentevoExport.SmartRoutinesWrapper.listSmartRoutines = SmartRoutineRepository.All();
				fentevoExport.SmartRoutineControlsWrapper.listSmartRoutineControls = SmartRoutineControlRepository.All();
				fentevoExport.SmartVariablesWrapper.ListSmartVariables = SmartVariableRepository.GetAll();
			});

			await task;

			return fentevoExport;
		}

		public static async Task<MemoryStream> GetExportDataXmlStreamAsync()
		{
			log.LogMessage(Message.MT_DEBUG_CLOUD, "IN", "", nameof(GetExportDataXmlStreamAsync));

			var fentevoExport = await GetExportDataWrapperAsync();
			// The serializer uses an empty default namespace, and the namespaces object maps the
			// jnt prefix for the output.
			var serializer = new XmlSerializer(typeof(FentevoImportWrapper), "");
			var stream = new MemoryStream();
			var ns = new XmlSerializerNamespaces();

			ns.Add("jnt", "http://api.fentevo.example/smartexport");

			try
			{
				await Task.Run(() =>
				{
					serializer.Serialize(stream, fentevoExport, ns);
				});
			}
			catch (Exception ex)
			{
				// On failure the stream is truncated to length 0, which MqttPublishDatabaseExport
				// treats as missing data. In both cases the stream is returned without being
				// rewound.
				log.LogMessage(Message.MT_ERR_CLOUD_SERIALIZE, $"Failed to serialize export data", "", nameof(GetExportDataXmlStreamAsync), ex);
				stream.SetLength(0);
			}

			return stream;
		}
	}	// class
}
