/*
 * Turns every stored setting into a key/value pair, reads license serials from those pairs, and
 * derives license information from them. It then writes a small XML document holding the executing
 * assembly's version, the current local time and the updates expiry date. The document is saved as
 * CodeksInfo.xml, a relative path, so it lands in the process's current directory and replaces any
 * existing file there.
 */
using Fentevo.DomainMapper;
using Fentevo.DomainMaps;
using System;
using System.Collections.Generic;
using System.Linq;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using System.Reflection;
using System.Xml;

namespace Fentevo.Tools.DbMaintenanceConsole.MaintanenceServices
{
	internal class WriteUpdatesExpiryDateToFile : IDbMaintenanceService
	{
		private IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(WriteUpdatesExpiryDateToFile), "");

		public DbMaintenanceCommands GetProcessingCommandType()
		{
			return DbMaintenanceCommands.WriteUpdatesExpiryDateToFile;
		}

		public void Execute(string[] args)
		{
			log.LogMessage(Message.GENERAL_INFORMATION, "IN", "", "Execute");

			FentevoObjectCollection<Domain.ActivatedMobileCard>.ClearAll();

			List<LicenseData> licensesData;

			var settings = SettingMap.SelectAll(false);
			var cfg = settings.Select(s => new pair{key = s.Key, value = s.Value}).ToList();

			licensesData = new Check().GetAllSerials(cfg, true);

			LicenseInfo info = new LicenseInfo();
			info.GetLicenseInfo(licensesData);

			var codeksVersion = Assembly.GetExecutingAssembly()?.GetName()?.Version?.ToString() ?? "1.0.0.0";

			string xmlPath = "CodeksInfo.xml";
			var doc = new XmlDocument();

			XmlElement root = doc.CreateElement("CodeksInfo");
			doc.AppendChild(root);

			XmlElement codeksVersionCtrl = doc.CreateElement("CodeksVersion");
			codeksVersionCtrl.InnerText = codeksVersion;
			root.AppendChild(codeksVersionCtrl);

			XmlElement timestamp = doc.CreateElement("Timestamp");
			// The "s" format gives a sortable year-to-seconds stamp in local time, with no time
			// zone offset.
			timestamp.InnerText = DateTime.Now.ToString("s");
			root.AppendChild(timestamp);

			XmlElement updatesExpireDate = doc.CreateElement("UpdatesExpireDate");
			// Only the date part of the expiry is written, as four-digit year, month and day.
			updatesExpireDate.InnerText = info.UpdatesExpiryDate.ToString("yyyy-MM-dd");
			root.AppendChild(updatesExpireDate);

			doc.Save(xmlPath);
		}
	}
}
