/*
 * Fills report placeholders on demand: the report engine calls OnInjector with a placeholder name,
 * and the "HardwareEvents" and "HardwareSysEvents" groups get a grid filled from
 * HardwareEventsRepository.FindEvents using the public filter fields, which must be set before
 * rendering. Text placeholders get translated titles, and ResolvePath places asset paths under the
 * working directory. Progress and failure go through one shared OperationProgress object handed to
 * the OnProgress delegate. A caught exception sets ExitCode to -1, and the final report keeps that
 * value instead of replacing it with 0.
 */
using System;
using System.Linq;
using Siberix.Report;
using Siberix.Report.Text;
using Siberix.Report.Grid;
using Siberix.Report.Barcode;
using Siberix.Report.Image;
using Siberix.Report.Html;
using System.Collections.Generic;
using Siberix.Report.Charts;
using Fentevo.Domain;
using Fentevo.DomainMapper;
using Siberix.Report.XR;
using Siberix.Graphics;
using Siberix.Graphics.Fonts;
using Fentevo.FentevoLib.Logger;
using Fentevo.Domain;
using Fentevo.Application.Repositories;
using Fentevo.FentevoLib.Utils;
using Fentevo.FentevoLib.Translations;

namespace Fentevo.Application.Reports
{
	public class EventsCallback : ReportBase, ICallback
	{
		public List<int> Passages;
		public List<int> GroupIds;
		public List<int> UserIds;
		public List<int> EventCodes;
		public DateTime StartDate;
		public DateTime StopDate;
		public int BetweenFromTime;
		public int BetweenToTime;
		/// <summary>
		/// Zero means no list filter. A positive value replaces UserIds with the members of that
		/// user list before the hardware events query runs.
		/// </summary>
		public int FilterByListId = 0;

		OperationProgress operationProgress;
		public new OperationProgress.OnProgress OnProgress;
		/// <summary>
		/// 20 is only a starting value; each grid recomputes it from its own row count before its
		/// loop.
		/// </summary>
		private int updateProgress = 20; // call OnProgress function every 'updateProgress' lines

		private IMessageLog log = MessageLogFactory.GetMessageLogger();

		public EventsCallback() { }

		/// <summary>
		/// A missing op is replaced by a fresh OperationProgress so the callbacks have an object to
		/// update. A null onProgress turns off all progress reporting.
		/// </summary>
		public EventsCallback(string lang, OperationProgress op = null, OperationProgress.OnProgress onProgress = null) : base(lang)
		{
			if (op != null)
				this.operationProgress = op;
			else
				this.operationProgress = new OperationProgress();

			this.OnProgress = onProgress;
		}

		#region ICallback 

		public void OnInjector(string name, ICanvas canvas)
		{
			throw new NotImplementedException();
		}

		public void OnInjector(string name, ISite site)
		{
			throw new NotImplementedException();
		}

		public void OnInjector(string name, IGroup group)
		{
			if (name.Equals("HardwareEvents"))
			{
				// Seven column widths in header order (User, Card, Passage, Date/time, Event,
				// Button, Time Attendance); they sum to 100.
				var grid = CreateGrid(group, 7, new int[] { 13, 9, 25, 14, 9, 6, 24 });
				var gridStyle = new Siberix.Report.Text.Style(new Arial(6), Brushes.Black);

				var header = CreateHeader(grid);
				var row = header.AddRow();
				AddCellToHeader(row, TranslationManager.Translate("mm_user", "User", reportLang));
				AddCellToHeader(row, TranslationManager.Translate("blk_card", "Card", reportLang));
				AddCellToHeader (row, TranslationManager.Translate ("am_stat_passage", "Passage", reportLang));
				AddCellToHeader(row, TranslationManager.Translate("takit_date_and_time", "Date/time", reportLang));
				AddCellToHeader(row, TranslationManager.Translate("mm_event", "Event", reportLang));
				AddCellToHeader(row, TranslationManager.Translate("mm_button", "Button", reportLang));
				AddCellToHeader(row, TranslationManager.Translate("takit_time_and_attendance", "Time Attendance", reportLang));

				try {
					int rowIndex = 0;
					User[] users = new User[] { };

					try {
						if (FilterByListId > 0) {
							// This overwrites whatever UserIds the caller set, and the change
							// stays on the object for later calls.
							UserIds = (from userlm in FentevoObjectCollection<UserListMember>.GetAll() where userlm.UserListId == FilterByListId select userlm.UserId).ToList();
						}

						int totalCount = 0;
						var hes = HardwareEventsRepository.FindEvents(
							StartDate,
							StopDate,
							Passages,
							GroupIds,
							EventCodes,
							UserIds,
							null,
							null,
							ref totalCount,
							BetweenFromTime,
							BetweenToTime,
							true,
							null,
							onlyWithPersonalDetails: false
						);

						// The interval targets about a hundred updates. For 5000 events, 5000 /
						// 100 = 50, so progress is sent every 50 rows. For 300 events, 300 / 100 =
						// 3, which is raised to the floor of 10.
						updateProgress = Math.Max(10, hes.Count / 100);

						foreach (var he in hes)
						{
							string userName = "";

							// Gives "Lastname Username", or just Username when no last name is
							// stored.
							userName = (string.IsNullOrEmpty(he.UserLastname) ? "" : he.UserLastname + " ") + he.Username;

							// A confirming administrator is added on a second line and marked
							// "(A)". Nothing is added if GetIfSet returns null.
							if (he.ConfirmedByAdminId > 0) {
								var adm = FentevoObjectCollection<Administrator>.GetIfSet (he.ConfirmedByAdminId);

								if (adm != null) {
									userName += "\r" + adm.Lastname + " " + adm.Name + "  (A)";
								}
							}

							row = grid.AddRow();

							AddCellToRow(row, rowIndex, userName, HorizontalAlignment.Left, VerticalAlignment.Top, gridStyle);
							AddCellToRow(row, rowIndex, he.UserTokenProtected, HorizontalAlignment.Left, VerticalAlignment.Top, gridStyle);
							AddCellToRow(row, rowIndex, he.PlaceName, HorizontalAlignment.Left, VerticalAlignment.Top, gridStyle);
							AddCellToRow(row, rowIndex, he.EventTime.ToString(), HorizontalAlignment.Left, VerticalAlignment.Top, gridStyle);
							AddCellToRow (row, rowIndex, EventTypesRepository.GetEventNameFromCode(he.EventId, true), HorizontalAlignment.Left, VerticalAlignment.Top, gridStyle);
							AddCellToRow(row, rowIndex, he.Button.ToString(), HorizontalAlignment.Left, VerticalAlignment.Top, gridStyle);
							AddCellToRow(row, rowIndex, he.Notes, HorizontalAlignment.Left, VerticalAlignment.Top, gridStyle);

							rowIndex++;

							if (OnProgress != null && (rowIndex % updateProgress) == 0)
							{
								// Multiplying by a float first avoids integer division to zero.
								// For row 50 of 5000, 100 × 50 / 5000 = 1, which is cast to 1.
								operationProgress.Progress = (int) (100f * rowIndex / hes.Count);
								OnProgress(operationProgress);
							}
						}
					}
					catch (Exception ex)
					{
						// Rows added before the failure stay in the grid. ExitCode -1 keeps the
						// final status marked as failed.
						log.LogMessage(Message.Error, "EventsCallback", ex);
						Console.WriteLine(ex.Message);
						operationProgress.ExitCode = -1;
					}
				}
				catch (Exception ex)
				{
					log.LogMessage(Message.Error, "EventsCallback", ex);
					Console.WriteLine(ex.Message);
					// Only failures outside the inner try reach this handler; it also marks the run
					// as failed.
					operationProgress.ExitCode = -1;
				}
			}

			// This is a separate if rather than an else; each name matches at most one branch.
			if (name.Equals("HardwareSysEvents"))
			{
				// Five column widths in header order (Passage, Button, Event, Time, User); they
				// also sum to 100.
				var grid = CreateGrid (group, 5, new int[]{ 35, 15, 15, 20, 15 });

				var header = CreateHeader (grid);
				var row = header.AddRow ();
				AddCellToHeader (row, TranslationManager.Translate ("am_stat_passage", "Passage", reportLang));
				AddCellToHeader (row, TranslationManager.Translate ("mm_button", "Button", reportLang));
				AddCellToHeader (row, TranslationManager.Translate ("mm_event", "Event", reportLang));
				AddCellToHeader (row, TranslationManager.Translate ("mm_time", "Time", reportLang));
				AddCellToHeader (row, TranslationManager.Translate ("mm_user", "User", reportLang));

				try
				{
					int aCount = 0;
					// Uses the same filters as the hardware grid but does not consult
					// FilterByListId. UserIds is used as it stands.
					var events = HardwareEventsRepository.FindEvents(StartDate, StopDate, Passages, GroupIds, EventCodes, UserIds, null, null, ref aCount, BetweenFromTime, BetweenToTime, true, null, onlyWithPersonalDetails: false);
					updateProgress = Math.Max(10, events.Count / 100);
					int counter = 0;

					foreach (var he in events)
					{
						string subscriber = "";
						// This column shows UserToken, whereas the hardware grid uses
						// UserTokenProtected.
						subscriber = he.UserToken;

						row = grid.AddRow();

						// This overload passes no alignment or style, so the cells take the base
						// class defaults.
						AddCellToRow (row, counter, he.PlaceName);
						AddCellToRow(row, counter, he.Button.ToString());
						AddCellToRow (row, counter, EventTypesRepository.GetEventNameFromCode(he.EventId, true));
						AddCellToRow(row, counter, he.EventTime.ToString());
						AddCellToRow(row, counter, subscriber);

						counter++;

						if (OnProgress != null && (counter % updateProgress) == 0)
						{
							operationProgress.Progress = (int) (100f * counter / events.Count);
							OnProgress(operationProgress);
						}
					}
				}
				catch (Exception ex)
				{
					log.LogMessage(Message.Error, "EventsCallback", ex);
					Console.WriteLine(ex.Message);
					operationProgress.ExitCode = -1;
				}
			}

			// This runs after every group name, including ones neither branch handles, and reports
			// 100.
			if (OnProgress != null)
			{
				operationProgress.Progress = 100;
				// Keeps a -1 set by any catch block; otherwise the run is marked successful.
				if (operationProgress.ExitCode != -1)
					operationProgress.ExitCode = 0;
				OnProgress(operationProgress);
			}
		}

		public void OnInjector(string name, IText text, Siberix.Report.Text.Style style, Siberix.Report.Text.Hyperlink hyperlink)
		{
			// Null or empty names are ignored. Names not matched below add no content.
			if (string.IsNullOrEmpty(name))
				return;

			if (name.Equals("EventsTitle"))
				text.AddContent(TranslationManager.Translate("report_events", "Event report", reportLang));
			if (name.Equals("SystemEvent"))
				text.AddContent(TranslationManager.Translate("csm_hardware_events", "Hardware events", reportLang));
		}

		public string OnMergeCode(string name)
		{
			throw new System.NotImplementedException();
		}

		public string ResolvePath(string path)
		{
			// Builds the path by concatenation: "logo.png" becomes CurrentDirectory +
			// "//Assets//logo.png". The result depends on the process working directory.
			return Environment.CurrentDirectory + "//Assets//" + path;
		}

		#endregion ICallback
	}
}
