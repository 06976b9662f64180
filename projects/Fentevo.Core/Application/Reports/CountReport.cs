/*
 * Counts each user's hardware events per location, filtered by places, event types and time
 * ranges, and writes them to a spreadsheet. Each user gets a summary row, followed by one row per
 * location whose count is above MaxPasses, and a grand total row comes last. GenerateReport reads
 * the licences first, then builds the worksheet, header, footer and column headings. It fills the
 * data only after that, because CreateColumnHeaders may shift the column index fields that
 * AddUserData then uses. Both methods move the shared currentWsRow cursor, and the file is saved
 * in the requested format.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Fentevo.Domain;
using GemBox.Spreadsheet;
using Fentevo.Application.Managers;
using Fentevo.FentevoLib.Translations;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Utils;
using Fentevo.DomainMapper;

namespace Fentevo.Application.Reports {
	public class CountReport : ReportBase {
		private const string reportName = "CountReport";
		private string reportHeaderTitle;

		/// <summary>
		/// Set to landscape only at the end of a successful GenerateReport, so the landscape check
		/// only takes effect on a later call to the same instance.
		/// </summary>
		PageOrientation pageOrientation;
		FileFormat exportFormat;

		bool hasTA = false;
		bool hasTAKit = false;
		bool hasAC = false;

		IMessageLog log = MessageLogFactory.GetMessageLogger();

		#region Attributes

		int currentWsRow = 0;

		#region Columns

		/// <summary>
		/// Default column positions with the external ID first. CreateColumnHeaders lowers the
		/// other four by one when the external ID is hidden, and the change stays on the instance.
		/// </summary>
		int EXTERNALID_COLUMN = 0; //External ID
		int USER_COLUMN = 1; //User
		int DEPARTMENT_COLUMN = 2; //Department
		int LOCATION_COLUMN = 3; //Location
		int COUNT_COLUMN = 4; //Count

		#endregion

		double[] columnPercentage = { 0.14, 0.18, 0.18, 0.37, 0.12 };
		/// <summary>
		/// Replaced in GenerateReport by the page width in points minus 2.
		/// </summary>
		double maxTableWidth = 170;
		bool isPDF = false;

		#endregion //End of attributes

		#region Constructor
		public CountReport(ReportCreatorInfo creatorInfo) :
			base(creatorInfo) {
		}
		#endregion //End of constructor


		#region Public methods

		/// <summary>
		/// Creates appropriate design of report and saves it on disk
		/// </summary>
		/// <param name="Users">List of report users</param>
		/// <param name="FilterByListId">Filtering by specified User list</param>
		/// <param name="PlaceIds">Optional parameters for filtering report</param>
		/// <param name="FromTime">Optional parameters for filtering report</param>
		/// <param name="ToTime">Optional parameters for filtering report</param>
		/// <param name="EventTypes">Optional parameters for filtering report</param>
		/// <param name="BetweenFromTime">Optional parameters for filtering report</param>
		/// <param name="BetweenToTime">Optional parameters for filtering report</param>
		/// <param name="OutputFormat">Output file format</param>
		/// <returns>String - name of generated report</returns>
		public string GenerateReport(List<User> Users, int FilterByListId, List<int> PlaceIds, DateTime FromTime, DateTime ToTime,
			List<int> EventTypes, int BetweenFromTime, int BetweenToTime, FileFormat OutputFormat, int MaxPasses = 0) {

			// Licence 5 or licence 6 decides whether the external ID column is kept.
			hasTA = CodeksConfigManager.haveLicense(5, 0);
			hasTAKit = CodeksConfigManager.haveLicense(6, 0);
			hasAC = CodeksConfigManager.haveLicense(4, 0);

			Log(Message.UIGeneratingReport, reportName, "Generate start", null);

			this.exportFormat = OutputFormat; //set this.exportFormat

			string outputFileName = string.Empty;
			reportHeaderTitle = TranslationManager.Translate("report_count", "Count report", reportLang);

			try {
				workSheet = spreadsheetDoc.Worksheets.Add(TranslatedStrings.Report.Translate(this.reportLang));
				workSheet.PrintOptions.PrintGridlines = false;
				workSheet.PrintOptions.LeftMargin = 0.35;
				workSheet.PrintOptions.RightMargin = 0.35;
				maxTableWidth = LengthUnitConverter.Convert(workSheet.PrintOptions.PageWidth, LengthUnit.Centimeter, LengthUnit.Point) - 2; //-2 points for border

				if (exportFormat.Equals(FileFormat.pdf)) {
					this.isPDF = true;
					workSheet.DefaultRowHeight = 10; //10 is minimum row height which generates good looking PDFs otherwise table is broken.
					workSheet.Cells.Style.WrapText = true;
				}

				spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Title] = TranslationManager.Translate("report_count", "Count report", reportLang);
				spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Company] = CodeksConfigManager.CompanyName;

				if (pageOrientation == PageOrientation.landscape)
					workSheet.PrintOptions.Portrait = false;

				this.CreateHeader();
				this.CreateFooter();

				this.CreateColumnHeaders();

				//Filter users by UserFilter
				if (FilterByListId > 0) {
					// Members of the user list are appended to the users passed in, whether or not
					// that list was empty.
					var UserIds = DomainMapper.FentevoObjectCollection<UserListMember>.GetAll().Where(userlm => userlm.UserListId == FilterByListId).Select(ulm => ulm.UserId).ToList();
					Users.AddRange(UserIds.Select(id => DomainMapper.FentevoObjectCollection<User>.Get(id)));
				}
				this.AddUserData(Users, PlaceIds, FromTime, ToTime, EventTypes, BetweenFromTime, BetweenToTime, MaxPasses);

				if (isPDF) {
					for (int i = 0; i < columnPercentage.Length; i++) {
						// Each column gets its fraction of maxTableWidth; for example, a 560-point
						// table gives the location column 0.37 * 560 = 207.2 points.
						workSheet.Columns[i].SetWidth(maxTableWidth * columnPercentage[i], LengthUnit.Point);
					}
					workSheet.PrintOptions.FitWorksheetWidthToPages = 1;

				}

				outputFileName = "CountReport" + "_" + DateTime.Now.Year + "_" + DateTime.Now.Month + "_" + DateTimeUtils.GetUTCTimeInMiliseconds() + "." + OutputFormat.ToString();
				try {
					this.Save(outputFileName, OutputFormat);
					this.Log(Message.UIGeneratingReport, reportName, "Generation successfully finished", null);
				}
				catch (Exception e) {
					this.Log(Message.UIAppError, reportName, "Error saving report: " + e.Message, e);
					return null;
				}
			}
			catch (Exception e) {
				this.Log(Message.UIAppError, reportName, e.Message, e);
				return null;
			}

			pageOrientation = PageOrientation.landscape;

			return outputFileName;
		}
		#endregion //End of public methods

		#region Format methods

		/// <summary>
		/// Creates Column Headers in worksheet
		/// </summary>
		private void CreateColumnHeaders() {

			int currentRow = currentWsRow;

			// Without the external ID the widths are spread over four columns instead of five.
			if (hasTA || hasTAKit) {
				WriteData(TranslationManager.Translate("takit_externalid", "External ID", reportLang), currentRow, EXTERNALID_COLUMN, 0);
			}
			else {
				USER_COLUMN--;
				DEPARTMENT_COLUMN--;
				LOCATION_COLUMN--;
				COUNT_COLUMN--;
				columnPercentage = new double[] { 0.215, 0.215, 0.405, 0.155 };
			}

			WriteData(TranslationManager.Translate("mm_user", "User", reportLang), currentRow, USER_COLUMN, 0);
			WriteData(TranslationManager.Translate("mm_department", "Department", reportLang), currentRow, DEPARTMENT_COLUMN, 0);
			WriteData(TranslationManager.Translate("mm_place", "Location", reportLang), currentRow, LOCATION_COLUMN, 0);
			WriteData(TranslationManager.Translate("mm_repeat_count", "Repeat count", reportLang), currentRow, COUNT_COLUMN, 0);

			if (isPDF) {
				SetTableHeaderStyle(workSheet.Rows[currentRow], columnPercentage.Length);
			}

			currentWsRow++;
		}

		/// <summary>
		/// Method for adding data for Users
		/// </summary>
		/// <param name="users">List of worksheet Users</param>
		/// <param name="PlaceIds">Optional parameter for filtering report</param>
		/// <param name="FromTime">Optional parameter for filtering report</param>
		/// <param name="ToTime">Optional parameter for filtering report</param>
		/// <param name="EventTypes">Optional parameter for filtering report</param>
		/// <param name="BetweenFromTime">Optional parameter for filtering report</param>
		/// <param name="BetweenToTime">Optional parameter for filtering report</param>
		/// <param name="maxpass">Optional parameter for filtering report</param>
		private void AddUserData(List<User> users, List<int> PlaceIds, DateTime FromTime, DateTime ToTime,
								List<int> EventTypes, int BetweenFromTime, int BetweenToTime, int maxpass) {

			int currentRow = currentWsRow;
			int total = 0;

			int totalRowCount = 0; //Total count of events
			// Events for the whole filter are fetched in one call, with 500000 as the last
			// argument, and are then split per user in memory.
			List<HardwareEvent> ht = Repositories.HardwareEventsRepository.FindEvents(FromTime, ToTime, PlaceIds, EventTypes, null, null, null, ref totalRowCount,
				BetweenFromTime, BetweenToTime, true, null, false, 0, 500000);

			// Users are processed in card order; users with no matching events add no rows.
			foreach (User u in users.OrderBy(u => u.Card)) {
				List<HardwareEvent> query = ht.Where(ev => ev.UserId == u.Id).ToList();

				if (query.Count == 0)
					continue;

				string dep = Repositories.DepartmentsRepository.GetName(u.DepartmentId);

				// EXTERNALID_COLUMN stays 0 even when the external ID column is hidden;
				// USER_COLUMN is then also 0, so the name written next overwrites this cell.
				WriteData(u.ExternalId, currentRow, EXTERNALID_COLUMN, 0); //External id
				WriteData(u.LastAndFirstName, currentRow, USER_COLUMN, 0);
				WriteData(dep, currentRow, DEPARTMENT_COLUMN, 0);
				// The user's total event count goes on the summary row only when maxpass is 0.
				if (maxpass == 0) WriteData(query.Count, currentRow, COUNT_COLUMN, 0);

				int firstRowUser = currentRow;
				bool addUserToResult = false;

				if (isPDF) {
					// The summary row is shaded grey at 11 points, and its count cell is bold
					// (weight 700).
					workSheet.Rows[currentRow].Style.FillPattern.SetSolid(SpreadsheetColor.FromArgb(220, 220, 220));
					workSheet.Rows[currentRow].Style.Font.Size = 11 * 20;
					workSheet.Cells[currentRow, COUNT_COLUMN].Style.Font.Weight = 700;
				}

				currentRow++;

				// Groups the user's events by place into (placeId, count) pairs.
				foreach (var dls in (from ev in query group ev by ev.PlaceId into g select new Tuple<int, int>(g.Key, g.Count()))) {

					int placeId = dls.Item1;
					int repeatCount = dls.Item2;

					// Only places visited more than maxpass times are listed. With maxpass 2, a
					// place with 3 events is shown and a place with 2 is skipped.
					if (repeatCount <= maxpass) {
						continue;
					}
					addUserToResult = true;

					//place name
					Place plac = Repositories.PlacesRepository.GetPlace(placeId);

					if (isPDF) {
						workSheet.Rows[currentRow].Style.Font.Size = 10 * 20;
						workSheet.Rows[currentRow].AutoFit();
					}

					if (plac != null) {
						// When the place is not found, the name stored on one of its events is
						// used instead.
						WriteData(plac.GetFullName(), currentRow, LOCATION_COLUMN, 0);
					}
					else {
						HardwareEvent evPlaceDeleted = query.First(ue => ue.PlaceId == placeId);
						if (evPlaceDeleted != null) {
							WriteData(evPlaceDeleted.PlaceName, currentRow, LOCATION_COLUMN, 0);

						}
						else {
							WriteData(string.Empty, currentRow, LOCATION_COLUMN, 0);
						}
					}

					// The post-increment moves the cursor to the next row for the following place.
					WriteData(repeatCount, currentRow++, COUNT_COLUMN, 0); //repeat count
					// The grand total adds up only the listed place counts, so places at or below
					// maxpass are left out.
					total += repeatCount;

				}
				if (!addUserToResult) {
					// If no place passed the threshold, the user's summary row is removed and its
					// row index is reused for the next user.
					workSheet.Rows.Remove(firstRowUser);
					currentRow = firstRowUser;
				}

			}

			// The "Total" label goes in the column just left of the count, which is the location
			// column.
			WriteData(TranslationManager.Translate("ta_total", "Total", reportLang), currentRow, COUNT_COLUMN - 1, 0);
			WriteData(total, currentRow, COUNT_COLUMN, 0); //number of all attendances


			if (isPDF) {
				workSheet.Rows[currentRow].Style.Borders.SetBorders(MultipleBorders.Top, SpreadsheetColor.FromArgb(0, 0, 0), LineStyle.Thin);
				workSheet.Rows[currentRow].Style.Font.Weight = 700;

				workSheet.Cells[currentRow, COUNT_COLUMN - 1].Style.HorizontalAlignment = HorizontalAlignmentStyle.Right; //text align to right
			}

			// The cursor is left on the total row itself.
			currentWsRow = currentRow;
		}

		#endregion //End of format

	}
}
