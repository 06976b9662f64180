/*
 * Builds a lunch-orders worksheet, optionally laid out for PDF, saves it to a file and returns the
 * file name, or null after logging a failure. GenerateReport loads menus, intervals and users,
 * narrows the meal selections by user type and by the chosen identifier, and walks them place →
 * date → interval → user. PrintUser tallies each order into per-interval totals and, in detailed
 * view, writes a row per person; the interval totals are then folded into per-day totals. All
 * writers share the cursor fields (row, column offset, running page height), and NewRow and
 * AddPageBreak are the only places that advance or reset them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GemBox.Spreadsheet;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.Lunch;
using Fentevo.Domain;
using Fentevo.Domain.Lunch;
using static Fentevo.Domain.Lunch.LunchUserSelectedMeal;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Translations;

namespace Fentevo.Application.Reports.Lunch
{
	/// <summary>
	/// Writes rows top to bottom through the shared cursor fields, so the Write* helpers must be
	/// called in report order, each finishing with NewRow.
	/// </summary>
	public class LunchOrdersReport: ReportBase
	{
		/// <summary>
		/// Receives start, success and failure messages, including the exceptions caught in
		/// GenerateReport.
		/// </summary>
		private IMessageLog log = MessageLogFactory.GetMessageLogger();

		/// <summary>
		/// Used both as the worksheet name and as the prefix of the saved file name.
		/// </summary>
		private string reportName;
		private string reportHeaderTitle;

		/// <summary>
		/// Set only when the requested output format is PDF; gates all styling, spacer rows, column
		/// sizing and real page breaks.
		/// </summary>
		private bool isPDF;
		private bool detailed;
		private bool showPrice;

		/// <summary>
		/// Index of the next worksheet row to write; advanced by NewRow and by AddPageBreak.
		/// </summary>
		private int currentWsRow;
		/// <summary>
		/// Column where the next cell of the current row starts; each writer adds the span of the
		/// cell it just wrote.
		/// </summary>
		private int coloffset;
		/// <summary>
		/// Sum of the heights, in twips, of rows written since the last page break; compared with
		/// maxRowTopOffset to decide when to break.
		/// </summary>
		private int currentRowTopOffset;
		/// <summary>
		/// Height budget per page, in twips, that the running offset plus the rows about to be
		/// written must not exceed.
		/// </summary>
		private int maxRowTopOffset = 12630;

		private string currentPlace;
		private string currentDate;
		private string currentInterval;

		/// <summary>
		/// Oddaljenost datastolpca (razen za glavo) od prvega stolpca
		/// </summary>
		private int headerPlaceColumnMerge = 1;
		/// <summary>
		/// All spans stay 1 for spreadsheet output; the PDF branch in GenerateReport widens some so
		/// each row fills the seven columns.
		/// </summary>
		private int headerTotalLunchColumnMerge = 1;
		private int dataMenuColumnMerge = 1;
		private int dataTotalCountColumnMerge = 1;
		private int dataPriceColumnMerge = 1;
		private int dataTotalPriceColumnMerge = 1;
		private int dataChangesCountColumnMerge = 1;
		private int dataDetailedUserColumnMerge = 1;
		private int dataDetailedDepartmentColumnMerge = 1;
		private int dataDetailedOrderedColumnMerge = 1;
		private int dataDetailedPriceColumnMerge = 1;

		/// <summary>
		/// Title rows are 360 twips high and data rows 320, so the page-fit checks add these per
		/// row they are about to write.
		/// </summary>
		private const int TITLE_ROW_HEIGHT = 360; // twips
		private const int TITLE_FONT_SIZE = 320; // twips
		private const int DATA_ROW_HEIGHT = 320; // twips
		private const int DATA_FONT_SIZE = 260; // twips

		/// <summary>
		/// Packed colour values passed to SpreadsheetColor.FromArgb for fills and borders in PDF
		/// output.
		/// </summary>
		private const int LIGHTER_GRAY = 15132390;
		private const int LIGHT_GRAY = 13158600;
		private const int DARK_GRAY = 6579300;

		/// <summary>
		/// Å tevilo stolpcev vsake skupine
		/// </summary>
		private const int numberOfColumns = 7;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="creatorInfo">Refference to User creator</param>
		public LunchOrdersReport(ReportCreatorInfo creatorInfo) : base(creatorInfo)
		{
		}

		/// <summary>
		/// Generates the report and saves it into a file
		/// </summary>
		/// <param name="dateFrom">Start date</param>
		/// <param name="dateTo">End date</param>
		/// <param name="identifier">Identifier value</param>
		/// <param name="identifierValues">Identifier value values</param>
		/// <param name="includeSubDepartmentData">Include sub departments in the report</param>
		/// <param name="distributers">Get a list of distributors that send messages</param>
		/// <param name="detailedView">Detailed view report, or just totalised report</param>
		/// <param name="showSummary">Summary statisctics on the report</param>
		/// <param name="OutputFormat">Output format</param>
		/// <param name="userTypeFilter">Filter for lunch report. Pay for lunch, free lunch, or both.</param>
		public string GenerateReport(DateTime dateFrom, DateTime dateTo, Dictionary<int, List<int>> PlacesIntervals, int identifier, List<int> identifierValues, bool includeSubDepartmentData, int distributers, bool detailedView, bool showSummary, FileFormat OutputFormat, LunchUserReportUsers userTypeFilter)
		{
			// reportName must be set before the worksheet is created because it becomes the sheet
			// name.
			this.reportName = detailedView ? "OrdersReportDetailed" : "OrdersReport";

			this.log.LogMessage(Message.Run_data_out_Report_Generate_Start, "Generate start");
			// Dropping the time parts makes the range compare on whole days when the selections
			// are fetched.
			dateFrom = dateFrom.Date;
			dateTo = dateTo.Date;

			string fileName = string.Empty;

			// Tole se itak ne bo uporabljalo
			this.reportHeaderTitle = TranslationManager.Translate("lunch_orders_report", "Order report", this.reportLang);

			// Any exception from building the sheet is logged and turns the result into null; the
			// inner try does the same for saving.
			try
			{
				this.workSheet = this.spreadsheetDoc.Worksheets.Add(TranslatedStrings.Report.Translate(this.reportLang));

				this.workSheet.PrintOptions.PrintGridlines = false;

				// Replaces the translated name given when the sheet was added.
				this.workSheet.Name = this.reportName;

				this.spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Title] = TranslationManager.Translate("lunch_orders_report", "Order report", this.reportLang);
				this.spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Category] = CodeksConfigManager.CompanyName;

				if (isPDF) { this.workSheet.Cells.Style.Font.Name = "Arial"; }

				// For PDF the cursor starts at the page top and spans are set so each row totals
				// seven columns: detailed rows 2+1+3+1 and summary rows 3+1+1+1+1.
				if (OutputFormat.Equals(FileFormat.PDF))
				{
					isPDF = true;
					currentRowTopOffset = 0;
					coloffset = 0;

					headerPlaceColumnMerge = numberOfColumns;
					headerTotalLunchColumnMerge = numberOfColumns;

					dataMenuColumnMerge = 3;
					dataTotalCountColumnMerge = 1;
					dataPriceColumnMerge = 1;
					dataTotalPriceColumnMerge = 1;
					dataChangesCountColumnMerge = 1;

					dataDetailedUserColumnMerge = 2;
					dataDetailedDepartmentColumnMerge = 1;
					dataDetailedOrderedColumnMerge = 3;
					dataDetailedPriceColumnMerge = 1;
				}

				// Stored so the page-fit checks in WritePlace, WriteDate and WriteInterval can
				// reserve 2 data rows in detailed view or 4 otherwise.
				detailed = detailedView;

				// Price and total cells are left empty unless this setting is on; column offsets
				// still advance so the layout does not shift.
				showPrice = SettingsRepository.GetValue("showPricesOnReports", false);

				//kreiramo header
				this.CreateHeader(dateFrom, dateTo);

				//kreiramo footer
				this.CreateFooter();

				//naredimo da se pri tiskanju ponavlja header
				this.workSheet.NamedRanges.SetPrintTitles(this.workSheet.Rows[0], 0);

				// Loaded once and searched in memory by PrintUser and the interval lookup, instead
				// of querying per row.
				List<LunchMenu> allMenus = LunchMenuRepository.GetLunchMenus(distributers);

				List<Interval> allIntervals = TimetablesRepository.GetAllIntervals();

				List<User> allUsers = UsersRepository.GetAllUsers();


				// With any other filter value every user is kept.
				if (userTypeFilter == LunchUserReportUsers.OnlyFreeLunch || userTypeFilter == LunchUserReportUsers.OnlyPayLunch)
				{
					List<User> filteredUsers = new List<User>();

					foreach (User u in allUsers)
					{
						// Free-lunch keeps users who do not pay, pay-lunch keeps those who do.
						switch (userTypeFilter)
						{
							case LunchUserReportUsers.OnlyFreeLunch:
								if (!u.PaysForLunch) { filteredUsers.Add(u); }
								break;

							case LunchUserReportUsers.OnlyPayLunch:
								if (u.PaysForLunch) { filteredUsers.Add(u); }
								break;
						}
					}

					allUsers = filteredUsers;
				}

				// we will only print meals for those users
				List<int> ReportUserIds = allUsers.Select(ru => ru.Id).Distinct().ToList();

				List<LunchUserSelectedMeal> selectedMenus;

				// Chooses whose meals are reported: 0 all users at the chosen places, 1 the listed
				// user ids, 2 users in the listed departments, 3 members of the listed user lists.
				switch (identifier)
				{
					case 0:
						// Only this case sorts by date; the per-place date list below is sorted
						// again anyway.
						selectedMenus = LunchUserSelectedMealsRepository.GetAll(dateFrom, dateTo).Where(m => PlacesIntervals.Keys.Contains(m.PlaceId) && ReportUserIds.Contains(m.UserId)).OrderBy(lusm => lusm.Date).ToList();
						break;
					case 1:
						selectedMenus = LunchUserSelectedMealsRepository.GetAll(dateFrom, dateTo).Where(m => identifierValues.Contains(m.UserId) && ReportUserIds.Contains(m.UserId) && PlacesIntervals.Keys.Contains(m.PlaceId)).ToList();
						break;
					case 2:
						if (includeSubDepartmentData)
						{
							// The department ids are replaced by the ids GetAllSubDepartments
							// returns for each, with duplicates removed.
							identifierValues = identifierValues.SelectMany(id => DepartmentsRepository.GetAllSubDepartments(id)).Select(d => d.Id).Distinct().ToList();
						}
						// The join to allUsers supplies each meal's department; place is not
						// filtered here because the loop below selects meals per place.
						selectedMenus = LunchUserSelectedMealsRepository.GetAll(dateFrom, dateTo).Join(allUsers, meal => meal.UserId, users => users.Id, (meal, users) => new { meal, users }).Where(a => identifierValues.Contains(a.users.DepartmentId) && ReportUserIds.Contains(a.meal.UserId)).Select(a => a.meal).ToList();
						break;
					case 3:
						// A joined user is kept when some user-list entry whose list id is among
						// identifierValues names that user.
						selectedMenus = LunchUserSelectedMealsRepository.GetAll(dateFrom, dateTo).Join(allUsers, meal => meal.UserId, users => users.Id, (meal, users) => new { meal, users }).Where(a => UserListsRepository.GetAll().Where(ul => identifierValues.Contains(ul.UserListId)).Select(ul => ul.UserId).Contains(a.users.Id) && ReportUserIds.Contains(a.meal.UserId)).Select(a => a.meal).ToList();
						break;
					default:
						// An unknown identifier yields no places and no meals, so only the header,
						// footer and an empty cell are produced.
						if (isPDF)
						{
							this.WriteData("", 0, 0);
						}
						PlacesIntervals = new Dictionary<int, List<int>>();
						selectedMenus = new List<LunchUserSelectedMeal>();
						break;
				}

				// Print data for all places
				foreach (int placeId in PlacesIntervals.Keys)
				{
					// Get place name
					Fentevo.Domain.Place tempPlace = PlacesRepository.GetPlace(placeId);

					currentPlace = tempPlace.Name;
					WritePlace();

					// Distinct days that have any selection at this place, oldest first.
					List<DateTime> dates = selectedMenus.Where(sm => sm.PlaceId == placeId).Select(sm => sm.Date).Distinct().OrderBy(sm => sm.Date).ToList();

					// For all days in report
					foreach (DateTime date in dates)
					{
						// Define statuses that should not be counted
						List<LunchStatus> ignoredStatuses = new List<LunchStatus> { LunchStatus.SignOff, LunchStatus.Pending };
						// Select orders for the day
						List<LunchUserSelectedMeal> daySelectedMenus = selectedMenus.Where(sm => sm.PlaceId == placeId && sm.Date == date && sm.OrderedMenuId > 0 && PlacesIntervals[placeId].Contains(sm.IntervalId) && ignoredStatuses.Contains(sm.Status) == false).ToList();
						// If no orders chech next date
						if (daySelectedMenus.Count == 0) { continue; }

						//Create temporary container for suming the intervals
						Dictionary<int, LunchData> dateSummation = new Dictionary<int, LunchData>();

						// Print date						
						currentDate = date.ToShortDateString();
						WriteDate();

						// Run along defined intervals in ascending order
						foreach (int intervalId in PlacesIntervals[placeId])
						{
							//Create temporary container for suming the intervals
							Dictionary<int, LunchData> intervalSummation = new Dictionary<int, LunchData>();

							// Guests are stored under their host's user id, so a host appears once
							// here and their guests are printed right after them.
							List<int> userIds = daySelectedMenus.Where(sm => sm.IntervalId == intervalId).Select(sm => sm.UserId).Distinct().ToList();

							Interval interval = allIntervals.FirstOrDefault(i => i.Id == intervalId);

							// If no orders for interval check next interval
							if (userIds.Count == 0 || interval == null) { continue; }

							currentInterval = interval.Name;
							this.WriteInterval();

							if (detailedView)
							{
								this.WriteDetailedDataHeader();
							}

							// Run along all users that have selected menu
							foreach (int userId in userIds)
							{
								User user = UsersRepository.GetUser(userId);

								// Selections for a user that no longer exists are skipped together
								// with that user's guests.
								if (user == null) { continue; }

								MinimalUser temp = new MinimalUser(user.Id, user.Firstname, user.Lastname);
								temp.DepartmentName = DepartmentsRepository.GetName(user.DepartmentId);

								// Writes the host's own order, if any; PrintUser returns without
								// output when the host ordered only for guests.
								this.PrintUser(temp, allMenus, daySelectedMenus, date, intervalId, intervalSummation, detailedView, LunchUserType.Internal);

								// Then print guest users:
								List<int> visitorIds = daySelectedMenus.Where(sm => sm.UserId == userId && sm.Date == date && sm.IntervalId == intervalId && sm.UserType == LunchUserType.Guest).Select(sm => sm.VisitorId).ToList();

								foreach (int visitorId in visitorIds)
								{
									Visitor visitor = LunchGuestsRepository.GetVisitorById(visitorId);

									if (visitor == null) { continue; }

									// The guest row keeps the host's id so PrintUser can find the
									// selection by user id plus visitor id.
									temp = new MinimalUser(user.Id, visitor.Firstname, visitor.Lastname);
									temp.DepartmentName = "";

									this.PrintUser(temp, allMenus, daySelectedMenus, date, intervalId, intervalSummation, detailedView, LunchUserType.Guest, visitor.Id);
								}
							}

							// Reserves the two summary header rows plus one row per menu; e.g.
							// three menus need 320 × 5 = 1600 twips below the current offset.
							if (currentRowTopOffset + (DATA_ROW_HEIGHT) * (2 + intervalSummation.Count) > maxRowTopOffset)
							{
								this.AddPageBreak(false, true);
							}

							//Create summation header
							WriteSummationHeader(TranslationManager.Translate("lunch_lunch_total", "Total lunch", this.reportLang));

							//Print summation of the interval
							List<LunchData> datas = intervalSummation.Values.ToList();
							if (datas != null && datas.Count > 0)
							{
								// Menus are listed by title so the order is stable between
								// intervals and days.
								foreach (LunchData data in datas.OrderBy(sd => sd.Title))
								{
									this.WriteSummationData(data);

									//Day and month summaration
									LunchData prevData;
									// LunchData is a struct, so prevData is a copy and the updated
									// value must be stored back into the dictionary.
									if (dateSummation.TryGetValue(data.Id, out prevData) == true)
									{
										prevData.Count += data.Count;
										prevData.Changes += data.Changes;
									}
									else
									{
										// Copying the interval values starts the day total; e.g. 3
										// of a menu in one interval and 2 in the next give a day
										// count of 5.
										prevData = data;
									}

									dateSummation[data.Id] = prevData;
								}
							}

							// Leaves a short spacer row between intervals in the PDF layout.
							if (isPDF)
							{
								this.workSheet.Rows[this.currentWsRow].SetHeight(0.3, LengthUnit.Centimeter);
								this.NewRow(0);
							}
						}

						// Same fit check as for the interval summary, using the number of distinct
						// menus over the whole day.
						if (currentRowTopOffset + (DATA_ROW_HEIGHT) * (2 + dateSummation.Count) > maxRowTopOffset)
						{
							this.AddPageBreak(false, true);
						}

						// Marks the first row of the day summary so the PDF branch below can shade
						// it as one block.
						string startAddress = this.workSheet.Cells[currentWsRow, 0].Name;

						if (showSummary)
						{
							//Create summation header - day or month
							WriteSummationHeader(TranslationManager.Translate("lunch_day_total", "Total day", this.reportLang));

							//Day and month summation
							List<LunchData> datas = dateSummation.Values.ToList();
							if (datas != null && datas.Count > 0)
							{
								foreach (LunchData data in datas.OrderBy(dsd => dsd.Title))
								{
									this.WriteSummationData(data);
								}
							}

							//remove last 

							if (isPDF && dateSummation.Values.Count > 0) { this.currentWsRow--; }
						}

						if (isPDF)
						{
							// Column 6 is the last of the seven columns, so the shading spans the
							// full width.
							string endAddress = this.workSheet.Cells[currentWsRow, 6].Name;


							this.workSheet.Cells.GetSubrange(startAddress, endAddress).Style.FillPattern.SetSolid(SpreadsheetColor.FromArgb(LIGHTER_GRAY));
							// Moves past the shaded block and inserts a short spacer before the
							// next day.
							this.NewRow();
							this.workSheet.Rows[this.currentWsRow].SetHeight(0.3, LengthUnit.Centimeter);
							this.NewRow();
						}
					}
				}

				//https://sdk.gemboxsoftware.com/help/d5e3faf2-af92-49ba-b64f-f981e67dce65
				if (isPDF)
				{
					// Usable width is page width minus both margins, converted to inches and split
					// evenly over the seven columns.
					double totalWidth = LengthUnitConverter.Convert(this.workSheet.PrintOptions.PageWidth, LengthUnit.Millimeter, LengthUnit.Inch);
					totalWidth -= LengthUnitConverter.Convert(this.workSheet.PrintOptions.LeftMargin + this.workSheet.PrintOptions.RightMargin, LengthUnit.Millimeter, LengthUnit.Inch);

					for (int i = 0; i < numberOfColumns; i++)
					{
						this.workSheet.Columns[i].SetWidth(totalWidth / numberOfColumns, LengthUnit.Inch);
					}


					// Scales the output to one page wide, and cells shrink their text to fit
					// instead of overflowing.
					this.workSheet.PrintOptions.FitWorksheetWidthToPages = 1;
					this.workSheet.Cells.Style.ShrinkToFit = true;
				}
				else
				{
					// Spreadsheet output sizes each column to its content instead.
					for (int j = 0; j < numberOfColumns; j++)
					{
						this.workSheet.Columns[j].AutoFit();
					}
				}

				// Generate file
				fileName = this.reportName + "_" + DateTime.Now.ToString("yyyyMMddHHmmssFF") + "." + OutputFormat;

				// A failed save is logged and the method returns null.
				try
				{
					this.Save(fileName, OutputFormat);
					this.log.LogMessage(Message.Run_data_out_Report_File_Generate, "Generation successfully finished to file: " + fileName);
				}
				catch (Exception fileEx)
				{
					this.log.LogMessage(Message.Run_data_out_Report_Generate, "Error saving report: " + fileEx.Message, fileEx);
					return null;
				}
			}
			catch (Exception ex)
			{
				this.log.LogMessage(Message.Run_data_out_Report_Generate, "Error generating report: " + ex.Message, ex);
				return null;
			}

			// Reached only after a successful save, so a non-null result means the file was
			// written.
			return fileName;
		}

		/// <summary>
		/// Finds the first selection for this person, day and interval, adds one to that menu's
		/// count in intervalSummation and, in detailed view, writes one row; guests are matched by
		/// visitorId as well.
		/// </summary>
		private void PrintUser(MinimalUser user, List<LunchMenu> allMenus, List<LunchUserSelectedMeal> allSelectedMenus, DateTime date, int intervalId, Dictionary<int, LunchData> intervalSummation, bool detailedView, LunchUserType userType, int visitorId = -1)
		{
			int orderedId;
			int actualId;

			string name;

			// Guests are labelled with the translated guest word and the visitor's name in
			// brackets; internal users show last name then first name.
			if (userType == LunchUserType.Guest)
			{
				name = TranslationManager.Translate("lunch_guest", "Guest", this.reportLang) + " (" + user.Lastname + " " + user.Firstname + ")";
			}
			else
			{
				name = user.Lastname + " " + user.Firstname;
			}
			string department = user.DepartmentName;
			string ordered = "";
			string price = "";

			if (userType == LunchUserType.Guest)
			{
				// Guest lookups rely on GenerateReport having taken visitorId from this same day's
				// selections.
				orderedId = allSelectedMenus.FirstOrDefault(sm => sm.UserId == user.Id && sm.Date == date && sm.IntervalId == intervalId && sm.UserType == userType && sm.VisitorId == visitorId).OrderedMenuId;
				actualId = allSelectedMenus.FirstOrDefault(sm => sm.UserId == user.Id && sm.Date == date && sm.IntervalId == intervalId && sm.UserType == userType && sm.VisitorId == visitorId).ActualMenuId;
			}
			else
			{
				// Only the internal selection is looked for here; a host who ordered just for
				// guests returns with no row and no count.
				LunchUserSelectedMeal tempMeal = allSelectedMenus.FirstOrDefault(sm => sm.UserId == user.Id && sm.Date == date && sm.IntervalId == intervalId && sm.UserType == userType);
				if (tempMeal == null)
				{
					return;
				}
						
				orderedId = tempMeal.OrderedMenuId;
				actualId = tempMeal.ActualMenuId;
			}

			// Rows with no ordered menu are skipped here as well.
			if (orderedId == 0)
			{
				//No meal
				return;
			}

			LunchMenu menu = allMenus.FirstOrDefault(m => m.Id == orderedId);
			// An ordered menu missing from the menus loaded for the chosen distributors is neither
			// counted nor printed.
			if (menu == null)
			{
				return;
			}

			ordered = menu.LunchDesc;
			price = string.Format("{0:0.00}", menu.Price);

			//Summation in order to sum the number of orders for menu
			LunchData intervalData;
			// A menu's first order in the interval creates a zeroed entry; later orders reuse it.
			if (intervalSummation.TryGetValue(orderedId, out intervalData) == true)
			{
				//Increase the Data object already in the sum
			}
			else
			{
				//Create the Data object at the first time
				intervalData = new LunchData();
				intervalData.Id = orderedId;
				intervalData.Title = menu.Title;
				intervalData.Menu = menu.LunchDesc;
				intervalData.Count = 0;
				intervalData.Price = menu.Price;
				intervalData.Total = 0;
				intervalData.Changes = 0;
			}

			// Counted even when rows are not printed, so non-detailed reports still get totals.
			intervalData.Count++;


			if (detailedView)
			{
				this.WriteData(name, currentWsRow, this.coloffset, dataDetailedUserColumnMerge);
				this.coloffset += dataDetailedUserColumnMerge;

				this.WriteData(department, currentWsRow, this.coloffset, dataDetailedDepartmentColumnMerge);
				this.coloffset += dataDetailedDepartmentColumnMerge;

				this.WriteData(ordered, currentWsRow, this.coloffset, dataDetailedOrderedColumnMerge);
				this.coloffset += dataDetailedOrderedColumnMerge;

				if (showPrice)
				{
					this.WriteData(price, currentWsRow, this.coloffset, dataDetailedPriceColumnMerge);
				}
				// The offset moves past the price column even when prices are hidden, keeping the
				// row's columns aligned.
				this.coloffset += dataDetailedPriceColumnMerge;

				// In the PDF layout the price lands in column 6, after the 2+1+3 columns of user,
				// department and meal.
				this.workSheet.Cells[currentWsRow, 6].Style.HorizontalAlignment = HorizontalAlignmentStyle.Right;

				this.NewRow(0);
			}

			// Required because LunchData is a struct: the incremented copy exists only here until
			// it is written back.
			intervalSummation[orderedId] = intervalData;
		}

		/// <summary>
		/// Writes the place title row; in PDF it is bordered, shaded and bold at title height.
		/// </summary>
		private void WritePlace()
		{
			if (isPDF)
			{
				// Keeps the place title with the date and interval titles and the first data rows;
				// e.g. at offset 10000, 10000+1080+1280=12360 fits, while at 10300 the sum 12660
				// exceeds 12630 and breaks.
				if (currentRowTopOffset + TITLE_ROW_HEIGHT * 3 + (DATA_ROW_HEIGHT) * (detailed ? 2 : 4) > maxRowTopOffset)
				{
					this.AddPageBreak(false, false);
				}

				// The place title spans all seven columns in PDF and one column otherwise.
				this.WriteData(currentPlace, currentWsRow, 0, headerPlaceColumnMerge);

				// Covers seven columns by one row from column 0 of the current row.
				CellStyle cs = this.workSheet.Cells.GetSubrangeRelative(currentWsRow, 0, 7, 1).Style;
				cs.Borders.SetBorders(MultipleBorders.Outside, SpreadsheetColor.FromArgb(DARK_GRAY), LineStyle.Thin);
				cs.FillPattern.SetSolid(SpreadsheetColor.FromArgb(LIGHT_GRAY));
				cs.Font.Size = TITLE_FONT_SIZE;
				cs.Font.Weight = ExcelFont.BoldWeight;
				this.workSheet.Rows[currentWsRow].SetHeight(TITLE_ROW_HEIGHT, LengthUnit.Twip);
			}
			else
			{
				this.WriteData(currentPlace, currentWsRow, 0, headerPlaceColumnMerge);
			}

			this.NewRow(0);
		}

		private void WriteDate()
		{
			// Same idea as WritePlace, but only the date and interval title rows are reserved
			// ahead of the data.
			if (currentRowTopOffset + TITLE_ROW_HEIGHT * 2 + (DATA_ROW_HEIGHT) * (detailed ? 2 : 4) > maxRowTopOffset)
			{
				this.AddPageBreak(false, false);
			}

			this.WriteData(TranslationManager.Translate("mm_date","Date", this.reportLang) + ": " +currentDate, currentWsRow, 0, headerPlaceColumnMerge);

			if (isPDF)
			{

				CellStyle cs = this.workSheet.Cells.GetSubrangeRelative(currentWsRow, 0, 7, 1).Style;
				cs.FillPattern.SetSolid(SpreadsheetColor.FromArgb(LIGHT_GRAY));
				cs.Font.Size = TITLE_FONT_SIZE;
				cs.Font.Weight = ExcelFont.BoldWeight;
				this.workSheet.Rows[currentWsRow].SetHeight(TITLE_ROW_HEIGHT, LengthUnit.Twip);
			}

			this.NewRow(0);
		}

		private void WriteInterval()
		{
			// On a break the date title is repeated at the top of the new page before the interval
			// title.
			if (currentRowTopOffset + TITLE_ROW_HEIGHT + (DATA_ROW_HEIGHT) * (detailed ? 2 : 4) > maxRowTopOffset)
			{
				this.AddPageBreak(false, true);
			}

			this.WriteData(currentInterval, currentWsRow, 0, headerPlaceColumnMerge);

			if (isPDF)
			{
				CellStyle cs = this.workSheet.Cells.GetSubrangeRelative(currentWsRow, 0, 7, 1).Style;
				cs.Borders.SetBorders(MultipleBorders.Bottom, SpreadsheetColor.FromName(ColorName.DarkGray), LineStyle.Thin);
				cs.FillPattern.SetSolid(SpreadsheetColor.FromArgb(LIGHT_GRAY));
				cs.Font.Size = TITLE_FONT_SIZE;
				cs.Font.Weight = ExcelFont.BoldWeight;
				this.workSheet.Rows[currentWsRow].SetHeight(TITLE_ROW_HEIGHT, LengthUnit.Twip);
			}
			this.NewRow(0);
		}

		private void WriteDetailedDataHeader()
		{
			// Compares only the two header rows with the page budget, not the running offset.
			if ((DATA_ROW_HEIGHT * 2) > maxRowTopOffset)
			{
				this.AddPageBreak(false, false);
			}

			// The header always starts at column 0, matching the user rows PrintUser writes below
			// it.
			this.coloffset = 0;

			this.WriteData(TranslationManager.Translate("mm_user", "User", this.reportLang), currentWsRow, this.coloffset, dataDetailedUserColumnMerge);
			this.coloffset += dataDetailedUserColumnMerge;

			this.WriteData(TranslationManager.Translate("mm_department", "Department", this.reportLang), currentWsRow, this.coloffset, dataDetailedDepartmentColumnMerge);
			this.coloffset += dataDetailedDepartmentColumnMerge;

			this.WriteData(TranslationManager.Translate("lunch_meal", "Meal", this.reportLang), currentWsRow, this.coloffset, dataDetailedOrderedColumnMerge);
			this.coloffset += dataDetailedOrderedColumnMerge;

			if (showPrice)
			{
				this.WriteData(TranslationManager.Translate("csg_products_price", "Price", this.reportLang), currentWsRow, this.coloffset, dataDetailedPriceColumnMerge);
			}
			this.coloffset += dataDetailedPriceColumnMerge;

			if (isPDF)
			{
				CellStyle cs = this.workSheet.Cells.GetSubrangeRelative(currentWsRow, 0, 7, 1).Style;
				cs.Borders.SetBorders(MultipleBorders.Bottom, SpreadsheetColor.FromArgb(LIGHT_GRAY), LineStyle.Thin);
				cs.Font.Size = DATA_FONT_SIZE;
				cs.Font.Weight = ExcelFont.BoldWeight;
				// The header row uses title height though its font is the data size.
				this.workSheet.Rows[currentWsRow].SetHeight(TITLE_ROW_HEIGHT, LengthUnit.Twip);

				// Right-aligns the price heading in column 6, matching the price cells written by
				// PrintUser.
				this.workSheet.Cells[currentWsRow, 6].Style.HorizontalAlignment = HorizontalAlignmentStyle.Right;
			}

			this.NewRow(0);
		}

		/// <summary>
		/// Writes two rows: a title row spanning the header width, then the column labels Meal,
		/// Quantity, Price, Total and Changes.
		/// </summary>
		private void WriteSummationHeader(string title)
		{
			this.WriteData(title, currentWsRow, 0, headerTotalLunchColumnMerge);

			this.coloffset += headerTotalLunchColumnMerge;

			if (isPDF)
			{
				CellStyle cs = this.workSheet.Cells.GetSubrangeRelative(currentWsRow, 0, 7, 1).Style;
				cs.Font.Weight = ExcelFont.BoldWeight;
				cs.Font.Size = DATA_FONT_SIZE;
				this.workSheet.Rows[currentWsRow].SetHeight(DATA_ROW_HEIGHT, LengthUnit.Twip);
			}

			// NewRow resets the column offset to 0, so the labels start at the first column.
			this.NewRow(0);

			this.WriteData(TranslationManager.Translate("lunch_meal", "Meal", this.reportLang), currentWsRow, this.coloffset, dataMenuColumnMerge);
			this.coloffset += dataMenuColumnMerge;

			this.WriteData(TranslationManager.Translate("lunch_quantity", "Quantity", this.reportLang), currentWsRow, this.coloffset, dataTotalCountColumnMerge);
			this.coloffset += dataTotalCountColumnMerge;

			if (showPrice)
			{
				this.WriteData(TranslationManager.Translate("csg_products_price", "Price", this.reportLang), currentWsRow, this.coloffset, dataPriceColumnMerge);
			}
			this.coloffset += dataPriceColumnMerge;

			if (showPrice)
			{
				this.WriteData(TranslationManager.Translate("ta_total", "Total", this.reportLang), currentWsRow, this.coloffset, dataPriceColumnMerge);
			}
			this.coloffset += dataPriceColumnMerge;

			this.WriteData(TranslationManager.Translate("lunch_changes", "Changes", this.reportLang), currentWsRow, this.coloffset, dataPriceColumnMerge);
			this.coloffset += dataPriceColumnMerge;

			if (isPDF)
			{
				CellStyle cs = this.workSheet.Cells.GetSubrangeRelative(currentWsRow, 0, 7, 1).Style;
				cs.Borders.SetBorders(MultipleBorders.Bottom, SpreadsheetColor.FromArgb(LIGHT_GRAY), LineStyle.Thin);
				cs.Font.Size = DATA_FONT_SIZE;
				cs.Font.Weight = ExcelFont.BoldWeight;
				this.workSheet.Rows[currentWsRow].SetHeight(DATA_ROW_HEIGHT, LengthUnit.Twip);

				// In the PDF layout columns 3 to 6 hold quantity, price, total and changes, so
				// their headings align right.
				this.workSheet.Cells[currentWsRow, 6].Style.HorizontalAlignment = HorizontalAlignmentStyle.Right;
				this.workSheet.Cells[currentWsRow, 5].Style.HorizontalAlignment = HorizontalAlignmentStyle.Right;
				this.workSheet.Cells[currentWsRow, 4].Style.HorizontalAlignment = HorizontalAlignmentStyle.Right;
				this.workSheet.Cells[currentWsRow, 3].Style.HorizontalAlignment = HorizontalAlignmentStyle.Right;
			}

			this.NewRow(0);

		}

		/// <summary>
		/// Writes one summary line per menu; the total is count times price, e.g. 4 at 5.50 gives
		/// 22.00, formatted with two decimals.
		/// </summary>
		private void WriteSummationData(LunchData data)
		{
			this.coloffset = 0;

			this.WriteData(data.Menu, currentWsRow, this.coloffset, dataMenuColumnMerge);
			this.coloffset += dataMenuColumnMerge;

			this.WriteData(data.Count, currentWsRow, this.coloffset, dataTotalCountColumnMerge);
			this.coloffset += dataTotalCountColumnMerge;

			if (showPrice)
			{
				this.WriteData(string.Format("{0:0.00}", data.Price), currentWsRow, this.coloffset, dataPriceColumnMerge);
			}
			this.coloffset += dataPriceColumnMerge;

			if (showPrice)
			{
				this.WriteData(string.Format("{0:0.00}", data.Count * data.Price), currentWsRow, this.coloffset, dataTotalPriceColumnMerge);
			}
			this.coloffset += dataTotalPriceColumnMerge;

			this.WriteData(data.Changes, currentWsRow, this.coloffset, dataChangesCountColumnMerge);
			this.coloffset += dataChangesCountColumnMerge;

			if (isPDF)
			{
				// Right-aligns the price and total cells that hold formatted decimals in the PDF
				// layout.
				this.workSheet.Cells[currentWsRow, 5].Style.HorizontalAlignment = HorizontalAlignmentStyle.Right;
				this.workSheet.Cells[currentWsRow, 4].Style.HorizontalAlignment = HorizontalAlignmentStyle.Right;
			}

			this.NewRow(0);
		}

		/// <summary>
		/// Create new row in report.
		/// </summary>
		private void NewRow()
		{
			this.NewRow(0);
		}

		/// <summary>
		/// Create new row in report. No row element is set to left indent.
		/// </summary>
		/// <param name="indent"></param>
		private void NewRow(int indent)
		{
			currentRowTopOffset += this.workSheet.Rows[currentWsRow].Height;
			currentWsRow++;
			coloffset = indent;
		}

		/// <summary>
		/// Holds a menu's totals for one interval or one day; as a value type, dictionary reads
		/// return copies that must be stored back after changes.
		/// </summary>
		private struct LunchData
		{
			public int Id
			{
				get;
				set;
			}

			public string Title
			{
				get;
				set;
			}

			public string Menu
			{
				get;
				set;
			}

			public int Count
			{
				get;
				set;
			}

			public decimal Price
			{
				get;
				set;
			}

			/// <summary>
			/// Set to 0 when created; the summary computes the total from Count times Price
			/// instead.
			/// </summary>
			public int Total
			{
				get;
				set;
			}

			public int Changes
			{
				get;
				set;
			}
		}

		/// <summary>
		/// Add page break between cell i and cell i+1
		/// </summary>
		/// <param name="writePlace">True if place should be written</param>
		/// <param name="writeDate">True if date should be written</param>
		private void AddPageBreak(bool writePlace = false, bool writeDate = false, bool writeInterval = false)
		{
			if (!isPDF)
			{
				currentRowTopOffset = 0;
				return;
			}

			// Shrinks the current row to a small spacer and steps past it, so the break falls
			// before the row that follows.
			this.workSheet.Rows[this.currentWsRow++].SetHeight(0.3, LengthUnit.Centimeter);

			base.AddPageBreak(currentWsRow);

			// Reset before rewriting titles so their own fit checks see an empty page and do not
			// break again.
			currentRowTopOffset = 0;

			if (writePlace)
			{
				this.WritePlace();
			}

			if (writeDate)
			{
				this.WriteDate();
			}

			if (writeInterval)
			{
				this.WriteInterval();
			}
		}

	}
}
