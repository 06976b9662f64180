/*
 * Builds a card-issuing sheet with one row per protected card of each user, and blank columns for
 * the administrator signature, the user signature and the date. The constructor reads the licences
 * and translates the title. It also adds the worksheet before any rows are written. GenerateReport
 * then writes the header and footer, the column headings and the user rows in that order, with all
 * writes sharing the currentWsRow cursor. For PDF output it narrows the text, wraps it and sets
 * fixed column widths before saving.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GemBox.Spreadsheet;
using Fentevo.Application.Managers;
using Fentevo.Domain;
using Fentevo.FentevoLib.Definitions;
using Fentevo.Application.Repositories;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Translations;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;

namespace Fentevo.Application.Reports {
	public class CardsIssueReport : ReportBase {
		/// <summary>
		/// Static, so the translated title set by each constructor is shared by every instance.
		/// </summary>
		private static string reportName = "UserCardsReport";
		private double maxTableWidth;

		/// <summary>
		/// Width fractions of the table, one per column; the seven values add up to 1.0.
		/// </summary>
		private double[] columnPercentage = { 0.1, 0.1, 0.16, 0.24, 0.14, 0.14, 0.12 };
		private bool showExternalId;
		private bool isPDF = false;
		private int currentWsRow = 0;

		public CardsIssueReport(FentevoLib.Definitions.ReportCreatorInfo creatorInfo) :
			base(creatorInfo) {

			// The external ID column appears when either licence 5 or licence 6 is held; without
			// it the six-column widths below are used.
			showExternalId = CodeksConfigManager.haveLicense(5, 0) || CodeksConfigManager.haveLicense(6, 0);
			if (!showExternalId) {
				columnPercentage = new double[] { 0.12, 0.2, 0.28, 0.14, 0.14, 0.12 };
			}

			reportName = TranslationManager.Translate("report_cards_issue", "Card issuing", reportLang);

			spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Company] = CodeksConfigManager.CompanyName;
			spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Title] = reportName;

			workSheet = spreadsheetDoc.Worksheets.Add(reportName);
		}

		/// <summary>
		/// Generate card issuing report in output format (pdf, xlsx, ods)
		/// </summary>
		/// <param name="Users"></param>
		/// <param name="FilterByListId"></param>
		/// <param name="OutputFormat"></param>
		/// <returns>File name with extension or null</returns>
		public string GenerateReport(List<User> Users, int FilterByListId, FileFormat OutputFormat) {

			Log(Message.UIGeneratingReport, reportName, "Generate start", null);
			string outputFileName = string.Empty;

			try {
				workSheet.PrintOptions.PrintGridlines = false;
				workSheet.PrintOptions.LeftMargin = 0.35;
				workSheet.PrintOptions.RightMargin = 0.35;

				if (OutputFormat.Equals(FileFormat.pdf)) {
					this.isPDF = true;
					spreadsheetDoc.Styles.Normal.WrapText = true;
					tableDataStyleEven.WrapText = true;
					tableDataStyleOdd.WrapText = true;
					// Font sizes here are in twentieths of a point, so 8 * 20 gives 8-point text
					// in the data rows.
					tableDataStyleEven.Font.Size = 8 * 20;
					tableDataStyleOdd.Font.Size = 8 * 20;
				}

				CreateHeader();
				CreateFooter();

				// The page width minus the right margin, taken as centimeters and converted to
				// points; the PDF column widths are fractions of this.
				maxTableWidth = LengthUnitConverter.Convert(workSheet.PrintOptions.PageWidth - workSheet.PrintOptions.RightMargin, LengthUnit.Centimeter, LengthUnit.Point);

				/* Create table */

				CreateColumnHeaders();

				// Members of the user list are loaded only when no users were passed in. They are
				// appended to the caller's own list.
				if (Users.Count == 0 && FilterByListId > 0) {
					var UserIds = UserListsRepository.GetAll().Where(userlm => userlm.UserListId == FilterByListId).Select(ulm => ulm.UserId).ToList();
					Users.AddRange(UserIds.Select(id => UsersRepository.GetUser(id)));
				}
				AddUserData(Users);

				if (isPDF) {
					for (int i = 0; i < columnPercentage.Length; i++) {
						workSheet.Columns[i].AutoFit();
						// The fixed width set here replaces the auto-fit result. For example, a
						// 500-point table gives the first column 0.1 * 500 = 50 points.
						workSheet.Columns[i].SetWidth(maxTableWidth * columnPercentage[i], LengthUnit.Point);
					}
					workSheet.PrintOptions.FitWorksheetWidthToPages = 1;

				}

				// Spaces in the title become underscores and the month is not zero-padded, giving
				// names like "Card_issuing_2024_3_<ms>.pdf".
				outputFileName = reportName.Replace(" ", "_") + "_" + DateTime.Now.Year + "_" + DateTime.Now.Month + "_" + DateTimeUtils.GetUTCTimeInMiliseconds() + "." + OutputFormat.ToString();
				// A failed save is logged and returns null, as earlier failures do.
				try {
					this.Save(outputFileName, OutputFormat);
					this.Log(Message.UIGeneratingReport, reportName, "Generation successfully finished", null);
				} catch (Exception e) {
					this.Log(Message.UIAppError, reportName, "Error saving report: " + e.Message, e);
					return null;
				}
			} catch (Exception e) {
				this.Log(Message.UIAppError, reportName, e.Message, e);
				return null;
			}

			Log(Message.UIGeneratingReport, reportName, "Generate finished", null);
			return outputFileName;
		}

		public void CreateColumnHeaders() {
			int colMisc = 0;
			// colMisc is incremented after each heading, so when the external ID heading is left
			// out the later headings each shift one column left.
			WriteData(TranslationManager.Translate("mm_card", "Card", reportLang), currentWsRow, colMisc++, 0); //card

			if (showExternalId) {
				WriteData(TranslationManager.Translate("takit_externalid", "External ID", reportLang), currentWsRow, colMisc++, 0); //external id
			}

			WriteData(TranslationManager.Translate("mm_user", "User", reportLang), currentWsRow, colMisc++, 0); //user
			WriteData(TranslationManager.Translate("mm_department", "Department", reportLang), currentWsRow, colMisc++, 0); //department
			WriteData(TranslationManager.Translate("mm_admin_signature", "Administrator signature", reportLang), currentWsRow, colMisc++, 0); //administrator signature
			WriteData(TranslationManager.Translate("mm_user_signature", "User signature", reportLang), currentWsRow, colMisc++, 0); //user signature
			WriteData(TranslationManager.Translate("mm_date", "Date", reportLang), currentWsRow, colMisc++, 0); //date

			//style row
			if (isPDF) {
				SetTableHeaderStyle(workSheet.Rows[currentWsRow], columnPercentage.Length);
			}
			currentWsRow++;
		}

		public void AddUserData(List<User> users) {

			int colMisc = 0;

			foreach (var user in users) {
				// A null external ID is written as an empty cell.
				string ExternalId = (user.ExternalId == null) ? "" : user.ExternalId.ToString();
				string userLine = user.LastAndFirstName;
				string departmentName = DepartmentsRepository.GetName(user.DepartmentId);
				List<string> cards = UsersRepository.GetProtectedCards(user);

				// Each card gets its own row that repeats the user's data, so a user with no
				// protected cards adds no rows.
				foreach (string card in cards) {
					colMisc = 0;
					WriteData(card, currentWsRow, colMisc++, 0); //card
					if (showExternalId) {
						WriteData(ExternalId, currentWsRow, colMisc++, 0); //external id
					}
					WriteData(userLine, currentWsRow, colMisc++, 0);
					WriteData(departmentName, currentWsRow, colMisc++, 0); //department
					// These cells stay empty so they can be filled in by hand on the printed
					// sheet.
					WriteData("", currentWsRow, colMisc++, 0); //administrator signature
					WriteData("", currentWsRow, colMisc++, 0); //user signature
					WriteData("", currentWsRow, colMisc++, 0); //date

					if (isPDF) {
						SetRowDataStyle(workSheet.Rows[currentWsRow], columnPercentage.Length -1);
					}

					currentWsRow++;
				}
			}
		}
	}
}
