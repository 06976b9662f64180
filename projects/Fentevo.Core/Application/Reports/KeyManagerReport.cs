/*
 * Builds a key manager report in which each reader of a qualifying controller is a key slot
 * showing its last recorded key event and, optionally, its live status. GenerateReport turns the
 * requested time into an event time, and GetKeyManagerControllers collects controller and reader
 * data into KeyManagerController objects. CreateHeader and CreateBody then lay that data out as
 * grids in a single A4 section. GetKeyManagerControllers must run before CreateBody, because the
 * body only renders the list it is given. When checkStatus is set, status requests are sent to the
 * hardware and the method sleeps before reading status events, so that the controllers have time
 * to report.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Domain;
using Fentevo.FentevoLib.Translations;
using PelmeRia;
using Siberix.Graphics;
using Siberix.Graphics.Fonts;
using Siberix.Report;
using Siberix.Report.Grid;
using Siberix.Report.Section;
using Siberix.Report.Text;
using Fentevo.DomainMapper;

namespace Fentevo.Application.Reports
{
	public class KeyManagerReport : ReportBase
	{
		/// <summary>
		/// Shared static cell styles. Colour follows the key state: green for returned, orange for
		/// taken and red for break-in or no data.
		/// </summary>
		private static Style cellTextRegular = new Style(new Arial(8), Brushes.Black);
		private static Style cellTextGreen = new Style(new Arial(8), Brushes.Green);
		private static Style cellTextRed = new Style(new Arial(8), Brushes.Red);
		private static Style cellTextOrange = new Style(new Arial(8), Brushes.Orange);
		private static Style cellTextBold = new Style(new ArialBold(8), Brushes.Black);
		private static Style cellTextRegularGray = new Style(new Arial(6), Brushes.Gray);
		private static Style cellTextBoldGray = new Style(new ArialBold(6), Brushes.Gray);

		/// <summary>
		/// Controllers qualify when their Type is one of the two listed values and, if placeIds is
		/// non-empty, at least one of their readers is connected to a listed place. An empty
		/// placeIds list means no place filter.
		/// </summary>
		public static List<KeyManagerController> GetKeyManagerControllers(List<int> placeIds, DateTime eventTime, bool checkStatus)
		{
			List<KeyManagerController> controllers = new List<KeyManagerController>();

			// Card values of users whose card type is Key. Events carrying one of these tokens are
			// dropped from chronoEvents below.
			HashSet<string> keys = new HashSet<string>(from u in UsersRepository.GetUsers()
													   where u.CardType == UserCardType.Key
													   select u.Card);

			Controller[] allControllers = (from c in FentevoObjectCollection<Controller>.GetAll()
										   where (c.Type == (ControllerType)19 ||
												  c.Type == (ControllerType)35) &&
												 (placeIds.Count == 0 || (from r in c.Readers
																		  select r.ConnectedPlaceId).Intersect(placeIds).Any())
										   select c).ToArray();

			if (checkStatus)
			{
				foreach (Controller controller in allControllers)
				{
					// Sends a status request to every qualifying controller before waiting, so the
					// waits do not add up one controller at a time.
					HardwareManager.Instance.ExecuteFunction(22, 1, 0, controller.Id);
				}

				// Waits two seconds per controller, for example six seconds for three controllers,
				// so that status events can be recorded before they are queried.
				Thread.Sleep(2000 * allControllers.Length);
			}

			foreach (Controller controller2 in allControllers)
			{
				// The reader capacity comes from the device type. A reader whose number has no
				// matching slot in Readers is skipped below.
				var keyManagerController = new KeyManagerController(FentevoDevices.GetByControllerType(controller2.Type).maxReaders);
				keyManagerController.ControllerName = controller2.Name;

				// A numeric "Place" parameter that resolves to a known place replaces the
				// controller's name and sets its sort position. Otherwise the controller's own
				// name is kept.
				ControllerParameter controllerParameter = controller2.Parameters.FirstOrDefault((ControllerParameter p) => p.Keyword == "Place");
				if (controllerParameter != null && int.TryParse(controllerParameter.Value, out int placeId))
				{
					Place place = FentevoObjectCollection<Place>.GetIfSet(placeId);
					if (place != null)
					{
						keyManagerController.ControllerPosition = place.Position;
						keyManagerController.ControllerName = place.Name;
					}
				}

				// Events from non-key tokens on this controller, used to credit key events that
				// carry no user to the person who presented a token.
				HardwareEvent[] chronoEvents = (from e in HardwareEventsRepository.GetEventsOnReader(controller2.Id, 1, checkEventMasking: true, eventTime, new int[1] { 3 })
												where !keys.Contains(e.UserToken)
												select e).ToArray();

				foreach (Reader reader in controller2.Readers)
				{
					KeyManagerReader keyManagerReader = keyManagerController.Readers.FirstOrDefault((KeyManagerReader r) => r.ReaderNumber == reader.ReaderNumber);
					if (keyManagerReader != null)
					{
						Place place2 = FentevoObjectCollection<Place>.GetIfSet(reader.ConnectedPlaceId);
						if (place2 != null)
						{
							keyManagerReader.ReaderName = place2.Name;
						}
						else
						{
							keyManagerReader.ReaderName = reader.Name;
						}

						// Takes the latest key event on this reader at or before eventTime. Event
						// 48 is treated as a break-in, 52 as key in and any other as key out.
						HardwareEvent lastEventOnReader = HardwareEventsRepository.GetLastEventOnReader(controller2.Id, reader.ReaderNumber, checkForMasked: false, eventTime, new int[3] { 52, 53, 48 });
						if (lastEventOnReader != null)
						{
							if (lastEventOnReader.EventId == 48)
							{
								keyManagerReader.EventTime = lastEventOnReader.EventTime;
								keyManagerReader.EventStatus = KeyManagerStatus.UnauthorizedPullOut;
								keyManagerReader.CurrentStatus = keyManagerReader.EventStatus;
							}
							else if (lastEventOnReader.User == null)
							{
								// For a key event without a user, takes the first non-key event in
								// chronoEvents whose time is not later than the key event. Its
								// time and user are shown. If there is no such event, the reader
								// keeps its defaults.
								HardwareEvent chronoEvent = chronoEvents.FirstOrDefault((HardwareEvent e) => e.EventTime <= lastEventOnReader.EventTime);
								if (chronoEvent != null)
								{
									keyManagerReader.EventTime = chronoEvent.EventTime;
									keyManagerReader.EventStatus = ((lastEventOnReader.EventId == 52) ? KeyManagerStatus.KeyIn : KeyManagerStatus.KeyOut);
									keyManagerReader.CurrentStatus = keyManagerReader.EventStatus;
									keyManagerReader.UserName = ((chronoEvent.User != null) ? chronoEvent.User.LastAndFirstName : string.Empty);
								}
							}
							else
							{
								keyManagerReader.EventTime = lastEventOnReader.EventTime;
								keyManagerReader.EventStatus = ((lastEventOnReader.EventId == 52) ? KeyManagerStatus.KeyIn : KeyManagerStatus.KeyOut);
								keyManagerReader.CurrentStatus = keyManagerReader.EventStatus;
								keyManagerReader.UserName = ((lastEventOnReader.User != null) ? lastEventOnReader.User.LastAndFirstName : string.Empty);
							}
						}

						// Without a status check, CurrentStatus stays equal to the event status
						// set above.
						if (!checkStatus)
						{
							continue;
						}

						HardwareEvent statusEvent = HardwareEventsRepository.GetLastEventOnReader(controller2.Id, reader.ReaderNumber, checkForMasked: false, eventTime, new int[3] { 56, 57, 48 });
						// A status event counts only if it lies within one minute before
						// eventTime. For example, with eventTime 10:00:00, a status at 09:59:30 is
						// fresh and one at 09:58:50 makes the reader Not connected.
						if (statusEvent != null && statusEvent.EventTime.AddMinutes(1.0) > eventTime)
						{
							// One fresh reader is enough to mark the whole controller as
							// connected.
							keyManagerController.Connected = true;
							if (statusEvent.EventId == 56)
							{
								keyManagerReader.CurrentStatus = KeyManagerStatus.KeyIn;
							}
							else if (statusEvent.EventId == 57)
							{
								keyManagerReader.CurrentStatus = KeyManagerStatus.KeyOut;
							}
							else if (statusEvent.EventId == 48)
							{
								keyManagerReader.CurrentStatus = KeyManagerStatus.UnauthorizedPullOut;
							}
						}
						else
						{
							keyManagerReader.CurrentStatus = KeyManagerStatus.NotConnected;
						}
					}
				}

				controllers.Add(keyManagerController);
			}

			return controllers;
		}

		/// <summary>
		/// A null or empty lang falls back to the DefaultLanguage setting, and to "en" when that
		/// setting is null.
		/// </summary>
		public KeyManagerReport(string lang)
		{
			if (string.IsNullOrEmpty(lang) == true)
				reportLang = SettingsRepository.GetValue("DefaultLanguage") ?? "en";
			else
				reportLang = lang;
		}

		public string GenerateReport(List<int> placeIds, DateTime fromTime, DateTime toTime)
		{
			// A fromTime with no time-of-day part means "now". The report then uses the current
			// time and polls live status. Any other fromTime is used as a historical point, and no
			// hardware is contacted.
			bool toNow = fromTime == fromTime.Date;
			DateTime eventTime = (toNow) ? DateTime.Now : fromTime;

			Report report = new Report();
			report.Info.Title = TranslationManager.Translate("report_key_manager", "Key manager report", reportLang);
			report.Info.Creator = "Fentevo Codeks";
			report.Info.Copyright = "©2012 Fentevo d.o.o.";
			// The creation time is the event time, so a historical report carries its requested
			// time rather than the time it was generated.
			report.Info.Created = eventTime;

			ISection section = report.AddSection();
			section.Size = PageSize.A4;
			section.Alignment.Horizontal = HorizontalAlignment.Center;
			section.Orientation = Orientation.Portrait;
			section.Spacings.All = 15;

			// toNow doubles as checkStatus, so the status wait and the status rows happen only for
			// "now" reports.
			List<KeyManagerController> controllers = GetKeyManagerControllers(placeIds, eventTime, toNow);

			CreateHeader(section, eventTime);

			CreateBody(section, controllers, toNow);

			CreateFooter(section);

			return PublishReport(report, "KeyManagerReport");
		}

		private void CreateHeader(ISection section, DateTime eventTime)
		{
			Siberix.Report.Section.IHeader header = section.AddHeader();
			// Printed only once rather than on every page.
			header.Repeat = false;

			Image image = new Image("Assets/codeks.png");
			IImage imageObject = header.AddImage(image, 0, 0);

			Brush backgroundColor = Brushes.White;

			// Right-aligned title and time block, placed at a fixed offset beside the logo and
			// taking half the page width.
			IGrid headerGrid = header.AddGrid(281, 20);
			headerGrid.Width = new RelativeWidth(50);
			headerGrid.AddColumn();

			CreateCell(headerGrid.AddRow(), TranslationManager.Translate("report_key_manager", "Key manager report", reportLang), HorizontalAlignment.Right, sectionHeaderStyle, backgroundColor, 3);
			CreateCell(headerGrid.AddRow(), eventTime.ToString(), HorizontalAlignment.Right, sectionHeaderInfoStyle, backgroundColor, 3);

		}


		/// <summary>
		/// Renders one title row and one row of reader cells per controller. Each reader cell holds
		/// its own bordered one-column grid.
		/// </summary>
		private void CreateBody(ISection section, List<KeyManagerController> controllers, bool checkStatus)
		{
			IGrid body = section.AddGrid();

			if (controllers.Count > 0)
			{
				// Uses as many columns as the largest reader count. For example, controllers with
				// 4 and 8 readers give 8 columns. An empty list adds no columns.
				int maxCount = controllers.Select((c) => c.Readers.Count).Max();
				for (int m = 0; m < maxCount; m++)
				{
					body.AddColumn();
				}
			}

			string returnedByMsg = TranslationManager.Translate("report_key_returned_by", "Key returned by:", reportLang);
			string takenByMsg = TranslationManager.Translate("report_key_taken_by", "Key taken by:", reportLang);
			string dateMsg = TranslationManager.Translate("mm_date", "Date", reportLang);
			string timeMsg = TranslationManager.Translate("mm_time", "Time", reportLang);
			string statusNotConnectedMsg = TranslationManager.Translate("csm_not_connected", "Not connected", reportLang);
			string statusKeyInMsg = TranslationManager.Translate("csm_status_key_in", "Key in", reportLang);
			string statusKeyOutMsg = TranslationManager.Translate("csm_status_key_out", "Key out", reportLang);
			string statusUnauthPullOut = TranslationManager.Translate("mm_break_in", "Break in", reportLang);

			// Controllers are sorted by place position, then by name.
			foreach (KeyManagerController controller in (from c in controllers
														 orderby c.ControllerPosition, c.ControllerName
														 select c))
			{
				string controllerRow = controller.ControllerName;
				if (controller.Connected == false)
				{
					controllerRow += " ("+ statusNotConnectedMsg + ")";
				}
				CreateCell(body.AddRow(), controller.ControllerName, HorizontalAlignment.Center, ArialBold8White, HeaderSolidBrush, 0, 10);

				IRow deviceRow = body.AddRow();
				deviceRow.Spacings.Bottom = 8;

				foreach (KeyManagerReader reader in controller.Readers)
				{
					ICell deviceCell = deviceRow.AddCell();
					IGrid keyGrid = deviceCell.AddGrid();

					keyGrid.Spacings.Horizontal = 2;
					keyGrid.Spacings.Vertical = 4;
					keyGrid.Borders = new Siberix.Report.Borders(Pens.LightGray);

					keyGrid.AddColumn();

					CreateCell(keyGrid.AddRow(), reader.ReaderName, HorizontalAlignment.Center, ArialBold8White, HeaderSolidBrush, 2);

					// The coloured label describes the last key event: who returned the key, who
					// took it, or a break-in.
					switch (reader.EventStatus)
					{
						case KeyManagerStatus.NotConnected:
							CreateCell(keyGrid.AddRow(), "/", HorizontalAlignment.Left, cellTextRed, Brushes.White, 2);
							break;
						case KeyManagerStatus.KeyIn:
							CreateCell(keyGrid.AddRow(), returnedByMsg, HorizontalAlignment.Left, cellTextGreen, Brushes.White, 2);
							break;
						case KeyManagerStatus.KeyOut:
							CreateCell(keyGrid.AddRow(), takenByMsg, HorizontalAlignment.Left, cellTextOrange, Brushes.White, 2);
							break;
						case KeyManagerStatus.UnauthorizedPullOut:
							CreateCell(keyGrid.AddRow(), statusUnauthPullOut, HorizontalAlignment.Left, cellTextRed, Brushes.White, 2);
							break;
					}

					// A break-in has no user line. Other states show the user name, or "/" when
					// there is none.
					if (reader.EventStatus != KeyManagerStatus.UnauthorizedPullOut)
					{
						CreateCell(keyGrid.AddRow(), (!string.IsNullOrEmpty(reader.UserName)) ? reader.UserName : "/", HorizontalAlignment.Left, cellTextRegular, Brushes.White, 2);
					}

					// Date and time rows are printed for every reader, whatever its status.
					CreateCell(keyGrid.AddRow(), dateMsg + ": " + reader.EventTime.ToShortDateString(), HorizontalAlignment.Left, cellTextRegular, Brushes.White, 2);
					CreateCell(keyGrid.AddRow(), timeMsg + ": " + reader.EventTime.ToLongTimeString(), HorizontalAlignment.Left, cellTextRegular, Brushes.White, 2);

					// The live status badge appears only when status was polled. Otherwise
					// CurrentStatus would merely repeat EventStatus.
					if (checkStatus == true)
					{
						switch (reader.CurrentStatus)
						{
							case KeyManagerStatus.NotConnected:
								CreateCell(keyGrid.AddRow(), statusNotConnectedMsg, HorizontalAlignment.Center, ArialBold8White, Brushes.Red, 2);
								break;
							case KeyManagerStatus.KeyIn:
								CreateCell(keyGrid.AddRow(), statusKeyInMsg, HorizontalAlignment.Center, ArialBold8White, Brushes.Green, 2);
								break;
							case KeyManagerStatus.KeyOut:
								CreateCell(keyGrid.AddRow(), statusKeyOutMsg, HorizontalAlignment.Center, ArialBold8White, Brushes.Orange, 2);
								break;
							case KeyManagerStatus.UnauthorizedPullOut:
								CreateCell(keyGrid.AddRow(), statusUnauthPullOut, HorizontalAlignment.Center, ArialBold8White, Brushes.Red, 2);
								break;
						}
					}
				}
			}
		}
	}
}
