/*
 * Builds a landscape A4 PDF period report for a set of users: a main grid of per-user attendance
 * blocks followed by a totals block and a legend of the statistics shown. GenerateReport first
 * collects the distinct printable statistics for all users, then lays out the grid header from
 * that ordered list, then prints one block per user while adding each user's figures into a shared
 * UserAttendanceData that becomes the totals block. Column positions are fixed at twenty: personal
 * ID, name, then eighteen statistic slots, and every printed row must add up to exactly twenty
 * columns. The same ordered statistic list drives the header titles, the per-user cell lookup and
 * the legend, so they stay aligned.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Siberix;
using Siberix.Report;
using Siberix.Report.Grid;
using Siberix.Report.Section;
using Siberix.Report.Text;
using Siberix.Graphics;
using Siberix.Graphics.Fonts;

using Fentevo.Domain;
using Fentevo.Domain.TA;
using Fentevo.Application;
using Fentevo.Application.Repositories;
using Fentevo.Application.TA;
using Fentevo.Application.TA.DataTypes;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Translations;
using Fentevo.FentevoLib.Utils;
using Fentevo.DomainMapper;

namespace Fentevo.Application.Reports.TA
{
	/// <summary>
	/// Report class PeriodReport is used for generating period report.
	/// </summary>
	public class PeriodReport : ReportBase
	{
		/// <summary>
		/// Attribute Show Two Types Of Lunch is used for storing the configuration Show Two Types Of Lunch value is shown in reports.  
		/// </summary>
		private bool showTwoTypesOfLunch;

		/// <summary>
		/// Attribute Show Second Lunch In Minutes is used for storing the configuration value whether to show second lunch time in minutes. 
		/// </summary>
		private bool showSecondLunchInMinutes;
		/// <summary>
		/// Attribute Cell Text Regular stores text cell style.
		/// </summary>
		private Style cellTextRegular = null;

		/// <summary>
		/// Attribute Cell Text Bold stores text cell style.
		/// </summary>
		private Style cellTextBold = null;

		/// <summary>
		/// Attribute Cell Text Regular Small stores text cell style.
		/// </summary>
		private Style cellTextRegularSmall = null;

		/// <summary>
		/// Attribute Top Light Gray stores border style.
		/// </summary>
		private Borders topLightGray = new Borders();

		/// <summary>
		/// Attribute Top Gray stores border style.
		/// </summary>
		private Borders topGray = new Borders();

		/// <summary>
		/// Attribute Right Padding stores padding style.
		/// </summary>
		private Paddings rightPadding = null;

		/// <summary>
		/// Constructor of the class PeriodReport is used to initialize all necessary properties for generating report.
		/// </summary>
		/// <param name="lang">the language used when generate report</param>
		public PeriodReport(String lang)
		{
			this.GetLanguage(lang);

			// Cell styles and borders are built once here and reused for every cell, so all rows
			// share the same fonts and pens.
			this.cellTextRegular = new Style(new Arial(8), Brushes.Black);
			this.cellTextBold = new Style(new ArialBold(8), Brushes.Black);
			this.cellTextRegularSmall = new Style(new Arial(6), Brushes.Black);
			this.topLightGray.Top = new Border(Pens.LightGray);
			this.topGray.Top = new Border(Pens.Gray);
			this.rightPadding = new Paddings(0, 2, 0, 0);

			// Both lunch settings are read once per report instance, so every user block and the
			// totals block use the same last-column layout even if the settings change during
			// generation.
			this.showTwoTypesOfLunch = TimetablesRepository.ShowTwoTypesOfLunch();
			this.showSecondLunchInMinutes = TimetablesRepository.ShowSecondLunchInMinutes();
		}

		/// <summary>
		/// Method GenerateReport is used to generate PDF file of period report specified in parameters
		/// </summary>
		/// <param name="userIds">user identifiers for which period report will be generated.</param>
		/// <param name="start">the start of period report.</param>
		/// <param name="stop">the end of period report.</param>
		/// <param name="predictWorktime">the attribute whether to predict worktime or not. Value true means predicting worktime.</param>
		/// <returns>the path to the generated PDF file.</returns>
		public String GenerateReport(List<int> userIds, DateTime start, DateTime stop, bool predictWorktime)
		{
			Report report = new Report();
			report.Info.Title = TranslatedStrings.Report.Translate(reportLang);
			report.Info.Creator = "Codeks TA";
			report.Info.Copyright = "©2012 Fentevo Codeks TA";

			Siberix.Report.Section.ISection section = report.AddSection();
			section.Size = PageSize.A4;
			section.Alignment.Horizontal = HorizontalAlignment.Center;
			section.Orientation = Orientation.Landscape;
			section.Spacings.All = 15F;
			section.Spacings.Vertical = 26;

			// The clamped end date is used only for the section header; the uncapped start and
			// stop are passed on to statistics collection and row printing, where the day count
			// caps them again.
			DateTime s = start;
			DateTime e = stop;

			if (e > DateTime.Today) e = DateTime.Today;

			CreateSectionHeader(section, s, e, "ta_period_report");
			CreateFooter(section, true, Orientation.Landscape);

			// The statistics list must be built before the grid, because prepareMainGrid and
			// printMainGrid both index it by column position (slot i maps to statistic i - 2).
			List<Statistic> allStatisticsForReport = this.getAllStatisticForReport(userIds, start, stop, predictWorktime);
			IGrid mainGrid = section.AddGrid();
			prepareMainGrid(mainGrid, allStatisticsForReport);
			printMainGrid(mainGrid, allStatisticsForReport, userIds, start, stop, predictWorktime);

			// The legend goes into a separate one-column grid after the main grid, so it starts
			// below the totals block.
			IGrid leftGrid = section.AddGrid();
			IColumn c1 = leftGrid.AddColumn();
			IRow r1 = leftGrid.AddRow();
			ICell legendCell = r1.AddCell();
			legendCell.Paddings.Top = 15;

			// The legend lists every statistic in the list, including any beyond the eighteen that
			// fit in the main grid columns.
			CreateLegend(allStatisticsForReport, legendCell.AddGrid());

			return PublishReport(report, "PeriodReport");
		}

		/// <summary>
		/// Method prepareMainGrid is used for preparing structure of main report grid, which contains all data.
		/// </summary>
		/// <param name="mainGrid">grid which will be prepared.</param>
		/// <param name="allStatisticsForReport">all statistics ordered by reports priority.</param>
		private void prepareMainGrid(IGrid mainGrid, List<Statistic> allStatisticsForReport)
		{
			// Black top border shared by all header cells except the two outer ones, which get
			// their own rounded corners.
			Borders stat = new Borders();

			stat.Top = new Border(Pens.Black);

			String statName = "";
			// reportcolumns for data
			IColumn reportColumn1 = null;

			// Twenty relative-width columns: column 0 gets 6, column 1 gets 8, columns 2 to 5 get
			// 4 and columns 6 to 19 keep the default 5, giving 6 + 8 + 16 + 70 = 100 units in
			// total.
			for (int i = 0; i < 20; i++)
			{
				reportColumn1 = mainGrid.AddColumn();
				reportColumn1.Width = new RelativeWidth(5);

				if (i == 0)
					reportColumn1.Width = new RelativeWidth(6);
				else if (i == 1)
					reportColumn1.Width = new RelativeWidth(8);
				else if (i > 1 && i < 6)
					reportColumn1.Width = new RelativeWidth(4); //Stats	
			}

			// header
			Siberix.Report.Grid.IHeader header = mainGrid.AddHeader();
			// The header row repeats on each page the grid spans, so the statistic titles stay
			// visible for every user block.
			header.Repeat = true;
			IRow headerrow = header.AddRow();

			for (int i = 0; i < 20; i++)
			{
				if (i == 0)
				{
					Borders leftBorders = new Borders();
					leftBorders.Top = new Border(Pens.Black);
					leftBorders.Left = new Border(Pens.Black);
					leftBorders.Corners.TopLeft = new Corner(Pens.Black, 5);
					CreateCell(headerrow, TranslationManager.Translate("mm_personal_ID", "Personal ID", reportLang), HorizontalAlignment.Center, ArialBold8White, HeaderSolidBrush, 0, 1, leftBorders, null, Siberix.Report.TextAlignment.Left);
				}
				else if (i == 1)
					CreateCell(headerrow, TranslationManager.Translate("mm_user", "User", reportLang), HorizontalAlignment.Center, ArialBold8White, HeaderSolidBrush, 0, 1, stat, null, Siberix.Report.TextAlignment.Left);
				else
				{
					// Statistic slots start at column 2, so column i shows
					// allStatisticsForReport[i - 2]; with, say, five statistics, columns 2 to 6
					// get names and columns 7 to 19 get empty titles but still keep the header
					// background.
					if (i - 2 < allStatisticsForReport.Count)
						statName = allStatisticsForReport[i - 2].Name;
					else
						statName = "";
					// Only the last column (19) gets the right border and rounded top-right
					// corner, mirroring column 0 on the left.
					if (i < 19)
						CreateCell(headerrow, statName, HorizontalAlignment.Center, ArialBold8White, HeaderSolidBrush, 0, 1, stat, null, Siberix.Report.TextAlignment.Left);
					else
					{
						Borders rightBorders = new Borders();
						rightBorders.Top = new Border(Pens.Black);
						rightBorders.Right = new Border(Pens.Black);
						rightBorders.Corners.TopRight = new Corner(Pens.Black, 5);
						CreateCell(headerrow, statName, HorizontalAlignment.Center, ArialBold8White, HeaderSolidBrush, 0, 1, rightBorders, null, Siberix.Report.TextAlignment.Left);
					}
				}
			}
		}

		/// <summary>
		/// Method printMainGrid is used for printing data about users to the specified main grid.
		/// </summary>
		/// <param name="mainGrid">the main grid, on which will be printed data.</param>
		/// <param name="allStatisticsForReport">all statistics ordered by reports priority.</param>
		/// <param name="userIds">the list of users identifiers, which data wil be printed.</param>
		/// <param name="predictWorktime">the attribute whether to predict worktime or not. Value true means predicting worktime.</param>
		private void printMainGrid(IGrid mainGrid, List<Statistic> allStatisticsForReport, List<int> userIds, 
			DateTime start, DateTime stop, bool predictWorktime)
		{
			// With no users there are no user blocks and no totals block; the header and the
			// legend are still produced by the caller.
			if (userIds == null || userIds.Count == 0)
				return;

			// This object accumulates totals across users; its lists start empty so the totals
			// block gets no time cut rows and is closed by the bottom border on its fourth row.
			UserAttendanceData uad = new UserAttendanceData();
			uad.TimeCutSums = new List<UserTimeCutSum>();
			uad.UserSaldoData = new List<UserSaldo>();
			uad.UserYearData = new UserYearData();
			uad.StatisticSums = new List<UserStatisticSum>();

			// Only statistics that appear in the report list are seeded here, so per-user sums for
			// statistics not in the list are never added to the totals.
			foreach (Statistic s in allStatisticsForReport)
			{
				UserStatisticSum u = new UserStatisticSum();
				u.StatisticId = s.Id;
				u.Name = s.Name;
				u.StatCount = 0;
				u.StatSum = 0;

				uad.StatisticSums.Add(u);
			}

			int statSum = 0;
			int rownum = 1;
			// The starting index is chosen so the row printed just before the totals is always
			// white and the totals row always uses LineBackgroundBrush. With 4 users the indexes
			// are 0,1,2,3 and the totals row gets 4; with 3 users they are 1,2,3 and the totals
			// row gets 4.
			if (userIds.Count % 2 == 0)
				rownum = 0;
			// The brush index is consumed even when a user id resolves to no user, so a skipped
			// user still shifts the alternation for the following rows.
			foreach (int Id in userIds)
			{
				printUserAndUpdateSumData(Id, allStatisticsForReport, mainGrid, start, stop, predictWorktime, 
					ref uad, ref statSum, getUserEntryBrush(rownum++));
			}

			// sums
			User fakeUser = new User();
			fakeUser.Id = 0;
			fakeUser.Lastname = TranslationManager.Translate("ta_sum", "Sum", reportLang);
			fakeUser.Firstname = ":";

			Borders b = new Borders();
			b.Bottom = new Border(Pens.Black);
			b.Top = new Border(Pens.Black);
			// An empty twenty-column row with top and bottom black borders separates the last user
			// block from the totals.
			CreateCell(mainGrid.AddRow(), "", HorizontalAlignment.Left, cellTextRegular, Brushes.White, 0, 20, b);

			// statSum holds the working-day count summed over all users and is shown as the totals
			// block's Days value.
			printUser(mainGrid, fakeUser, uad, statSum, allStatisticsForReport, getUserEntryBrush(rownum++));

			b = new Borders();
			b.Top = new Border(Pens.Black);
			CreateCell(mainGrid.AddRow(), "", HorizontalAlignment.Left, cellTextRegular, Brushes.White, 0, 20, b);
		}

		/// <summary>
		/// Maps an alternating row index to a background: even indexes use LineBackgroundBrush, odd
		/// indexes use white; printMainGrid supplies an increasing counter to get striped user
		/// blocks.
		/// </summary>
		private Brush getUserEntryBrush(int count)
		{
			Brush userBrush;

			if (count % 2 == 0)
				userBrush = LineBackgroundBrush;
			else
				userBrush = Siberix.Graphics.Brushes.White;

			return userBrush;
		}

		/// <summary>
		/// Method printUserAndUpdateSumData is used for printing user with specified identifier to the specified grid and updates data about sums.
		/// </summary>
		/// <param name="UserId">user identifier.</param>
		/// <param name="allStats">all statistics ordered by reports priority.</param>
		/// <param name="mainGrid">the grid to which wil bi printed data.</param>
		/// <param name="Start">the start date of report.</param>
		/// <param name="Stop">the end date of report.</param>
		/// <param name="predictWorktime">the attribute whether to predict worktime or not. Value true means predicting worktime.</param>
		/// <param name="uad">user attendance data.</param>
		/// <param name="total">the total worked days.</param>
		private void printUserAndUpdateSumData(int UserId, List<Statistic> allStats, IGrid mainGrid, DateTime Start, 
			DateTime Stop, bool predictWorktime, ref UserAttendanceData uad, ref int total, Brush userBrush)
		{
			// A user id that does not resolve to a user produces no block and adds nothing to the
			// totals.
			User u = FentevoObjectCollection<User>.GetIfSet(UserId);

			if (u != null)
			{
				int x = 0;

				try
				{
					// Days are counted only up to today, so a stop date in the future does not
					// inflate the Days figure.
					DateTime tempStop = Stop;
					if (Stop > DateTime.Today)
						tempStop = DateTime.Today;

					// A day counts as worked when it has a day statistic whose alias is neither
					// Weekend nor Holiday. For a Monday-to-Sunday range where Saturday and Sunday
					// are weekends and every day has a statistic, x ends at 5. Days without any
					// statistic are not counted.
					for (DateTime day = Start.Date; day <= tempStop; day = day.AddDays(1))
					{
						Statistic s = TAUtils.GetDayStatistic(u.Id, 0, day);

						if (s != null)
							if (!((s.Alias == StatAliasType.Weekend) || (s.Alias == StatAliasType.Holiday)))
							{
								x++;
							}
					}

					// The running total is updated only when the loop finishes. If it throws, the
					// error is logged, total is left unchanged, and the user's row still shows the
					// days counted before the exception.
					total = total + x;
				}
				catch (Exception ex)
				{
					Log(Message.ERROR, "PeriodReport", ex.Message);
				}

				// Attendance data is fetched with the full, uncapped Start and Stop and the
				// prediction flag, independently of the capped range used for the day count.
				UserAttendanceData uad2 = TAUtils.GetUserAttendanceData(u, Start, Stop, predictWorktime, null, null, true);
				printUser(mainGrid, u, uad2, x, allStats, userBrush);

				// update sums
				foreach (UserStatisticSum uss in uad.StatisticSums)
				{
					// Each seeded total is matched to this user's sum by statistic id. Statistics
					// the user lacks contribute nothing, and the user's statistics outside the
					// report list are ignored.
					UserStatisticSum ussR = uad2.StatisticSums.Find((UserStatisticSum sum) => sum.StatisticId == uss.StatisticId);
					if (ussR != null)
					{
						uss.StatSum += ussR.StatSum;
						uss.StatCount += ussR.StatCount;
					}
				}

				uad.periodSum += uad2.periodSum;
				uad.UserYearData.TotalSaldo += uad2.UserYearData.TotalSaldo;
				uad.periodSaldo += uad2.periodSaldo;
				uad.UserYearData.LeaveDays += uad2.UserYearData.LeaveDays;
				uad.UserYearData.UsedLeaveDays += uad2.UserYearData.UsedLeaveDays;
				uad.periodWorkobligation += uad2.periodWorkobligation;
				uad.periodWorkobligationCount += uad2.periodWorkobligationCount;
				uad.SplitTime += uad2.SplitTime;
				uad.LunchCount += uad2.LunchCount;
				uad.Lunch2Count += uad2.Lunch2Count;
				uad.Lunch2Minutes += uad2.Lunch2Minutes;
				uad.DriveCount += uad2.DriveCount;
				uad.periodPlus += uad2.periodPlus;
				uad.periodOvertime += uad2.periodOvertime;
				uad.periodStimulation += uad2.periodStimulation;
				uad.UserYearData.OldLeaveDays += uad2.UserYearData.OldLeaveDays;
				uad.UserYearData.UsedOldLeaveDays += uad2.UserYearData.UsedOldLeaveDays;
			}
		}

		/// <summary>
		/// Method printUser is used for printing user data to the specified grid.
		/// </summary>
		/// <param name="mainGrid">the grid to which data will be printed.</param>
		/// <param name="u">user to which data wil be printed.</param>
		/// <param name="hourStatus">user attendance data of the specified user.</param>
		/// <param name="totalDays">the total worked days.</param>
		/// <param name="allstats">all statistics ordered by reports priority.</param>
		private void printUser(IGrid mainGrid, User u, UserAttendanceData hourStatus, int totalDays, List<Statistic> allstats, Siberix.Graphics.Brush userBrush)
		{
			// statPos tracks which statistic a column shows; it advances only for columns 2 and
			// up, so it always equals i - 2 inside the loop and matches the header mapping.
			int statPos = 0;

			List<UserStatisticSum> usss = hourStatus.StatisticSums;
			Brush entryBrush = Siberix.Graphics.Brushes.LightGray;

			if (u == null || u.Id < 1)
				entryBrush = userBrush;

			Borders b = new Borders();
			Borders b1 = new Borders();
			Borders b2 = new Borders();
			Borders b3 = new Borders();

			// Each user block is four rows: statistic times, statistic counts, and two rows of
			// labelled period figures. Time cut rows are appended after these when the user has
			// any.
			IRow firstRow = mainGrid.AddRow();
			IRow secondRow = mainGrid.AddRow();
			IRow thirdRow = mainGrid.AddRow();
			IRow fourthRow = mainGrid.AddRow();

			// The first three rows are kept with the row that follows them, so the four-row block
			// is not split across a page break.
			firstRow.KeepWithNext = true;
			secondRow.KeepWithNext = true;
			thirdRow.KeepWithNext = true;
			fourthRow.KeepWithNext = false;

			Statistic currentStat = null;
			UserStatisticSum uss = null;

			int totalMin = hourStatus.periodSum;

			String text;
			// Builds the first two rows column by column in the same pass, so column i of both
			// rows always refers to the same statistic.
			for (int i = 0; i < 20; i++)
			{
				b3 = new Borders();
				b3.Top = new Border(Pens.Black);

				// Column 0 holds the personal ID in the first row and an empty left-bordered cell
				// in the second, forming the block's left edge.
				if (i == 0)
				{
					text = "";
					if (u != null && !String.IsNullOrEmpty(u.PersonalId))
						text = u.PersonalId;
					b3.Left = new Border(Pens.Black);

					CreateCell(firstRow, text, HorizontalAlignment.Center, cellTextRegular, userBrush, 0, 1, b3);
				}
				else if (i == 1)
				{
					text = "";
					if (u != null && !String.IsNullOrWhiteSpace(u.LastAndFirstName))
						text = u.LastAndFirstName;

					CreateCell(firstRow, text, HorizontalAlignment.Left, cellTextRegular, entryBrush, 0, 1, b3);
				}
				else
				{
					// The first row shows the user's summed time for the slot's statistic via
					// DateTimeUtils.FormatTime; a statistic the user has no sum for, or a slot
					// past the end of the list, stays empty.
					if (statPos < allstats.Count)
					{
						currentStat = allstats[statPos];
						uss = usss.Find((UserStatisticSum x) => x.StatisticId == currentStat.Id);
						if (uss != null)
							text = DateTimeUtils.FormatTime(uss.StatSum);
						else
							text = "";
					}
					else
						text = "";
					
					// Column 19 gets the right border so the block is closed on the right for both
					// rows.
					if (i == 19)
						b3.Right = new Border(Pens.Black);
					CreateCell(firstRow, text, HorizontalAlignment.Center, cellTextRegular, userBrush, 0, 1, b3);
				}

				// text is reset here so that second-row cells whose statistic has no matching sum
				// stay empty instead of repeating the first-row value.
				text = "";
				if (i == 0)
				{
					b3 = new Borders();
					b3.Left = new Border(Pens.Black);
					CreateCell(secondRow, text, HorizontalAlignment.Center, cellTextRegular, userBrush, 0, 1, b3);
				}
				else if (i == 1)
				{
					if (u != null && !String.IsNullOrEmpty(u.DepartmentName))
						text = "(" + u.DepartmentName + ")";

					CreateCell(secondRow, text, HorizontalAlignment.Left, cellTextRegular, entryBrush, 0, 1);
				}
				else
				{
					// The second row shows how many times the statistic occurred (StatCount) under
					// the time shown above it.
					if (statPos < allstats.Count)
					{
						currentStat = allstats[statPos];
						uss = usss.Find((UserStatisticSum x) => x.StatisticId == currentStat.Id);
						if (uss != null)
							text = uss.StatCount.ToString();
					}

					b3 = new Borders();
					if (i == 19)
						b3.Right = new Border(Pens.Black);
					CreateCell(secondRow, text, HorizontalAlignment.Center, cellTextRegular, userBrush, 0, 1, b3);
				}

				if (i > 1)
				{
					statPos++;
				}
			}

			// The third and fourth rows are built from labelled label-value pairs that must total
			// twenty columns. In the third row that is 2 leading cells, 6 label-value cells, an
			// empty span of 2, 6 more label-value cells, a 3-column tail and a final
			// right-bordered cell: 2 + 6 + 2 + 6 + 3 + 1 = 20.
			b = new Borders();
			b.Left = new Border(Pens.Black);

			b1 = new Borders();
			b1.Top = new Border(Pens.LightGray);
			b1.Right = new Border(Pens.Black);

			CreateCell(thirdRow, "", HorizontalAlignment.Left, cellTextRegular, userBrush, 1, 1, b);
			CreateCell(thirdRow, "", HorizontalAlignment.Left, cellTextRegular, entryBrush, 1, 1);
			// Total is the user's period sum in minutes (periodSum), formatted as time.
			CreateCell(thirdRow, TranslationManager.Translate("ta_total", "Total", reportLang), HorizontalAlignment.Right, cellTextRegularSmall, userBrush, 0, 1, topLightGray, rightPadding, Siberix.Report.TextAlignment.Right);
			CreateCell(thirdRow, DateTimeUtils.FormatTime(totalMin), HorizontalAlignment.Left, cellTextRegularSmall, userBrush, 0, 1, topLightGray, rightPadding, Siberix.Report.TextAlignment.Left);
			CreateCell(thirdRow, TranslationManager.Translate("ta_saldo", "Saldo", reportLang), HorizontalAlignment.Right, cellTextRegularSmall, userBrush, 0, 1, topLightGray, rightPadding, Siberix.Report.TextAlignment.Right);
			CreateCell(thirdRow, DateTimeUtils.FormatTime(hourStatus.UserYearData.TotalSaldo), HorizontalAlignment.Left, cellTextRegularSmall, userBrush, 0, 1, topLightGray, rightPadding, Siberix.Report.TextAlignment.Left);
			// The label is the first three characters of the translated saldo word plus the
			// lowercased period word; with the English defaults it reads "Sal. period".
			CreateCell(thirdRow, TranslationManager.Translate("ta_saldo", "Saldo", reportLang).Substring(0, 3) + ". " + TranslationManager.Translate("ta_period", "Period", reportLang).ToLower(), HorizontalAlignment.Right, cellTextRegularSmall, userBrush, 0, 1, topLightGray, rightPadding, Siberix.Report.TextAlignment.Right);
			CreateCell(thirdRow, DateTimeUtils.FormatTime(hourStatus.periodSaldo), HorizontalAlignment.Left, cellTextRegularSmall, userBrush, 0, 1, topLightGray, rightPadding, Siberix.Report.TextAlignment.Left);
			CreateCell(thirdRow, "", HorizontalAlignment.Left, cellTextRegular, userBrush, 0, 2, topLightGray);
			CreateCell(thirdRow, TranslationManager.Translate("mm_leave", "Leave", reportLang), HorizontalAlignment.Right, cellTextRegularSmall, userBrush, 0, 1, topLightGray, rightPadding, Siberix.Report.TextAlignment.Right);

			// Leave is shown as remaining/total. For users whose TA start date is in the current
			// year, the total uses TotalLeaveDays when it is positive: LeaveDays 20, UsedLeaveDays
			// 5 and TotalLeaveDays 25 give "15/25". Otherwise the same numbers give "15/20".
			if (u.TAStartDate.Year == DateTime.Today.Year)
			{
				CreateCell(thirdRow, (hourStatus.UserYearData.LeaveDays - hourStatus.UserYearData.UsedLeaveDays) + "/" + 
					((hourStatus.UserYearData.TotalLeaveDays > 0 ? hourStatus.UserYearData.TotalLeaveDays : hourStatus.UserYearData.LeaveDays)), 
					HorizontalAlignment.Left, cellTextRegularSmall, userBrush, 0, 1, topLightGray, rightPadding, Siberix.Report.TextAlignment.Left);
			}
			else
			{
				CreateCell(thirdRow, (hourStatus.UserYearData.LeaveDays - hourStatus.UserYearData.UsedLeaveDays) + "/" +
					(hourStatus.UserYearData.LeaveDays),
					HorizontalAlignment.Left, cellTextRegularSmall, userBrush, 0, 1, topLightGray, rightPadding, Siberix.Report.TextAlignment.Left);
			}

			CreateCell(thirdRow, TranslationManager.Translate("sht_WorkObligation", "Work obligation", reportLang), HorizontalAlignment.Right, cellTextRegularSmall, userBrush, 0, 1, topLightGray, rightPadding, Siberix.Report.TextAlignment.Right);
			CreateCell(thirdRow, DateTimeUtils.FormatTime(hourStatus.periodWorkobligation), HorizontalAlignment.Left, cellTextRegularSmall, userBrush, 0, 1, topLightGray, rightPadding, Siberix.Report.TextAlignment.Left);
			CreateCell(thirdRow, TranslationManager.Translate("am_stat_lunchcount", "Lunch count", reportLang), HorizontalAlignment.Right, cellTextRegularSmall, userBrush, 0, 1, topLightGray, rightPadding, Siberix.Report.TextAlignment.Right);
			CreateCell(thirdRow, hourStatus.LunchCount.ToString(), HorizontalAlignment.Left, cellTextRegularSmall, userBrush, 0, 1, topLightGray, rightPadding, Siberix.Report.TextAlignment.Left);

			// Both branches fill exactly three columns, either the second lunch count pair plus a
			// spacer or one empty three-column span, so the row width stays twenty.
			if (showTwoTypesOfLunch)
			{
				CreateCell(thirdRow, TranslationManager.Translate("am_stat_lunch2count", "Lunch 2 count", reportLang), HorizontalAlignment.Right, cellTextRegularSmall, userBrush, 0, 1, topLightGray, rightPadding, Siberix.Report.TextAlignment.Right);
				CreateCell(thirdRow, hourStatus.Lunch2Count.ToString(), HorizontalAlignment.Left, cellTextRegularSmall, userBrush, 0, 1, topLightGray, rightPadding, Siberix.Report.TextAlignment.Left);
				CreateCell(thirdRow, "", HorizontalAlignment.Left, cellTextRegularSmall, userBrush, 0, 1, topLightGray);
			}
			else
			{
				CreateCell(thirdRow, "", HorizontalAlignment.Left, cellTextRegularSmall, userBrush, 0, 3, topLightGray);
			}

			// Closing third-row cell carrying the block's right border.
			CreateCell(thirdRow, "", HorizontalAlignment.Left, cellTextRegularSmall, userBrush, 0, 1, b1);

			// When the user has no time cuts, the fourth row is the block's last row and gets the
			// bottom black border. Otherwise the bottom border comes from the last time cut value
			// row.
			b = new Borders();
			if (hourStatus.TimeCutSums == null || hourStatus.TimeCutSums.Count == 0)
				b.Bottom = new Border(Pens.Black);
			b.Left = new Border(Pens.Black);

			CreateCell(fourthRow, "", HorizontalAlignment.Left, cellTextRegular, userBrush, 1, 1, b);

			b = new Borders();
			if (hourStatus.TimeCutSums == null || hourStatus.TimeCutSums.Count == 0)
				b.Bottom = new Border(Pens.Black);
			CreateCell(fourthRow, "", HorizontalAlignment.Left, cellTextRegular, entryBrush, 1, 1, b);
			CreateCell(fourthRow, TranslationManager.Translate("ta_days", "Days", reportLang), HorizontalAlignment.Right, cellTextRegularSmall, userBrush, 0, 1, b, rightPadding, Siberix.Report.TextAlignment.Right);
			CreateCell(fourthRow, totalDays.ToString(), HorizontalAlignment.Left, cellTextRegularSmall, userBrush, 0, 1, b, rightPadding, Siberix.Report.TextAlignment.Left);
			CreateCell(fourthRow, TranslationManager.Translate("ta_transfer", "Transfer", reportLang), HorizontalAlignment.Right, cellTextRegularSmall, userBrush, 0, 1, b, rightPadding, Siberix.Report.TextAlignment.Right);
			CreateCell(fourthRow, DateTimeUtils.FormatTime(hourStatus.periodPlus), HorizontalAlignment.Left, cellTextRegularSmall, userBrush, 0, 1, b, rightPadding, Siberix.Report.TextAlignment.Left);
			CreateCell(fourthRow, TranslationManager.Translate("stat_overtime", "Overtime", reportLang), HorizontalAlignment.Right, cellTextRegularSmall, userBrush, 0, 1, b, rightPadding, Siberix.Report.TextAlignment.Right);
			CreateCell(fourthRow, DateTimeUtils.FormatTime(hourStatus.periodOvertime), HorizontalAlignment.Left, cellTextRegularSmall, userBrush, 0, 1, b, rightPadding, Siberix.Report.TextAlignment.Left);
			CreateCell(fourthRow, TranslationManager.Translate("stat_stimulation", "Stimulation", reportLang), HorizontalAlignment.Right, cellTextRegularSmall, userBrush, 0, 1, b, rightPadding, Siberix.Report.TextAlignment.Right);
			CreateCell(fourthRow, DateTimeUtils.FormatTime(hourStatus.periodStimulation), HorizontalAlignment.Left, cellTextRegularSmall, userBrush, 0, 1, b, rightPadding, Siberix.Report.TextAlignment.Left);
			CreateCell(fourthRow, TranslationManager.Translate("mm_old_leave", "Old leave", reportLang), HorizontalAlignment.Right, cellTextRegularSmall, userBrush, 0, 1, b, rightPadding, Siberix.Report.TextAlignment.Right);
			CreateCell(fourthRow, (hourStatus.UserYearData.OldLeaveDays - hourStatus.UserYearData.UsedOldLeaveDays) + "/" + hourStatus.UserYearData.OldLeaveDays, HorizontalAlignment.Left, cellTextRegularSmall, userBrush, 0, 1, b, rightPadding, Siberix.Report.TextAlignment.Left);
			CreateCell(fourthRow, TranslationManager.Translate("am_stat_splittime", "Split time", reportLang), HorizontalAlignment.Right, cellTextRegularSmall, userBrush, 0, 1, b, rightPadding, Siberix.Report.TextAlignment.Right);
			CreateCell(fourthRow, hourStatus.SplitTime.ToString(), HorizontalAlignment.Left, cellTextRegularSmall, userBrush, 0, 1, b, rightPadding, Siberix.Report.TextAlignment.Left);
			CreateCell(fourthRow, TranslationManager.Translate("am_stat_drivecount", "Drive count", reportLang), HorizontalAlignment.Right, cellTextRegularSmall, userBrush, 0, 1, b, rightPadding, Siberix.Report.TextAlignment.Right);
			CreateCell(fourthRow, hourStatus.DriveCount.ToString(), HorizontalAlignment.Left, cellTextRegularSmall, userBrush, 0, 1, b, rightPadding, Siberix.Report.TextAlignment.Left);

			// As in the third row, both branches take three columns: the second lunch duration
			// pair plus a spacer, or one empty span.
			if (this.showSecondLunchInMinutes)
			{
				CreateCell(fourthRow, TranslationManager.Translate("ta_second_lunch_in_hours", "Second lunch in hours", reportLang), HorizontalAlignment.Right, cellTextRegularSmall, userBrush, 0, 1, b, rightPadding, Siberix.Report.TextAlignment.Right);
				CreateCell(fourthRow, DateTimeUtils.FormatTime(hourStatus.Lunch2Minutes), HorizontalAlignment.Left, cellTextRegularSmall, userBrush, 0, 1, b, rightPadding, Siberix.Report.TextAlignment.Left);
				CreateCell(fourthRow, "", HorizontalAlignment.Left, cellTextRegularSmall, userBrush, 0, 1, b);
			}
			else
			{
				CreateCell(fourthRow, "", HorizontalAlignment.Left, cellTextRegularSmall, userBrush, 0, 3, b);
			}

			b = new Borders();
			if (hourStatus.TimeCutSums == null || hourStatus.TimeCutSums.Count == 0)
				b.Bottom = new Border(Pens.Black);
			b.Right = new Border(Pens.Black);
			CreateCell(fourthRow, "", HorizontalAlignment.Left, cellTextRegularSmall, userBrush, 0, 1, b);

			b = new Borders();
			b.Bottom = new Border(Pens.Black);
			b.Left = new Border(Pens.Black);

			// Time cut rows are printed only when the user has time cut sums; the totals block
			// never has any, because printMainGrid starts its list empty.
			if (hourStatus.TimeCutSums != null && hourStatus.TimeCutSums.Count > 0)
			{
				// This spacer row spans 1 + 1 + 17 + 1 = 20 columns and keeps the left and right
				// block borders between the summary rows and the time cuts.
				IRow spaceRow = mainGrid.AddRow();

				b1 = new Borders();
				b1.Left = new Border(Pens.Black);
				CreateCell(spaceRow, "", HorizontalAlignment.Left, cellTextRegular, userBrush, 0, 1, b1);

				CreateCell(spaceRow, "", HorizontalAlignment.Left, cellTextRegular, entryBrush, 0, 1);
				CreateCell(spaceRow, "", HorizontalAlignment.Left, cellTextRegular, userBrush, 0, 17);

				b2 = new Borders();
				b2.Right = new Border(Pens.Black);
				CreateCell(spaceRow, "", HorizontalAlignment.Left, cellTextRegular, userBrush, 0, 1, b2);
				
				int taken = 0;
				int left = 0;
				int nr = 0;
				
				// Time cuts are laid out in chunks of nine; each cut spans two columns, so nine
				// cuts plus the two leading cells fill 2 + 18 = 20 columns. Twelve cuts give one
				// row pair of nine and one of three.
				for (int tc = 0; tc < hourStatus.TimeCutSums.Count; tc += 9)
				{
					// taken is nine for full chunks and the remainder for the last chunk, keeping
					// GetRange inside the list.
					taken = Math.Min(hourStatus.TimeCutSums.Count - tc, 9);
					List<UserTimeCutSum> utcss = hourStatus.TimeCutSums.GetRange(tc, taken);

					IRow timecutRow = mainGrid.AddRow();
					IRow timcutValRow = mainGrid.AddRow();

					CreateCell(timecutRow, "", HorizontalAlignment.Left, cellTextRegular, userBrush, 0, 1, b1);
					CreateCell(timecutRow, TranslationManager.Translate("mm_time_cut", "Time cut", reportLang), HorizontalAlignment.Left, cellTextRegular, entryBrush, 0, 1);

					b2 = new Borders();
					b2.Left = new Border(Pens.Black);
					b2.Bottom = new Border(Pens.Black);
					CreateCell(timcutValRow, "", HorizontalAlignment.Left, cellTextRegular, userBrush, 0, 1, b2);
					
					b2 = new Borders();
					b2.Bottom = new Border(Pens.Black);
					CreateCell(timcutValRow, "", HorizontalAlignment.Left, cellTextRegular, entryBrush, 0, 1, b2);

					b2 = new Borders();
					b2.Top = new Border(Pens.LightGray);
					b2.Bottom = new Border(Pens.Black);

					// nr counts the cuts printed in this chunk and is used afterwards to size the
					// filler cells.
					nr = 0;
					foreach (UserTimeCutSum tc2 in utcss)
					{
						if (nr < 10)
						{
							// Each chunk holds at most nine entries, so nr stays within 0 to 8
							// here; every cut gets a name cell and a formatted time cell, both two
							// columns wide.
							if (nr < 9)
							{
								CreateCell(timecutRow, tc2.Name, HorizontalAlignment.Center, cellTextRegular, userBrush, 0, 2);
								CreateCell(timcutValRow, DateTimeUtils.FormatTime(tc2.TimeCutSum), HorizontalAlignment.Center, cellTextRegular, userBrush, 0, 2, b2);
							}
							else
							{
								b2 = new Borders();
								b2.Right = new Border(Pens.Black);
								CreateCell(timecutRow, tc2.Name, HorizontalAlignment.Center, cellTextRegular, userBrush, 0, 2, b2);
								
								b2 = new Borders();
								b2.Right = new Border(Pens.Black);
								b2.Top = new Border(Pens.LightGray);
								b2.Bottom = new Border(Pens.Black);
								CreateCell(timcutValRow, DateTimeUtils.FormatTime(tc2.TimeCutSum), HorizontalAlignment.Center, cellTextRegular, userBrush, 0, 2, b2);
							}
						}
						else
						{
							break;
						}

						nr++;
					}

					// left is the number of columns still free in the chunk's rows. With 4 cuts,
					// left = 2 * (9 - 4) = 10, filled by an empty span of 9 and a right-bordered
					// cell of 1: 2 + 8 + 9 + 1 = 20. A full chunk of nine leaves 0 and adds no
					// filler.
					left = 2 * (9 - nr);
					if (left > 1)
					{
						b2 = new Borders();
						b2.Top = new Border(Pens.LightGray);
						b2.Bottom = new Border(Pens.Black);

						CreateCell(timecutRow, "", HorizontalAlignment.Left, cellTextRegular, userBrush, 0, left - 1);
						CreateCell(timcutValRow, "", HorizontalAlignment.Left, cellTextRegular, userBrush, 0, left - 1, b2);
					}

					// The final one-column cell carries the block's right border, and on the value
					// row also its bottom border.
					if (left > 0)
					{
						b2 = new Borders();
						b2.Right = new Border(Pens.Black);
						CreateCell(timecutRow, "", HorizontalAlignment.Left, cellTextRegular, userBrush, 0, 1, b2);

						b2 = new Borders();
						b2.Right = new Border(Pens.Black);
						b2.Top = new Border(Pens.LightGray);
						b2.Bottom = new Border(Pens.Black);
						CreateCell(timcutValRow, "", HorizontalAlignment.Left, cellTextRegular, userBrush, 0, 1, b2);
					}
				}
			}
		}

		/// <summary>
		/// Method CreateLegend is used for creating report legend.
		/// </summary>
		/// <param name="allstats">all statistics ordered by reports priority.</param>
		/// <param name="grid">the grid to which legend wil be created.</param>
		private void CreateLegend(List<Statistic> allstats, IGrid grid)
		{
			// The legend grid has a thick black frame and the striped background colour.
			grid.Borders = new Borders(Pens.Black, 2);
			grid.Background = new Background(LineBackgroundBrush);
			 
			IColumn col = null;
			// Twelve columns alternating widths 2 and 6 form six icon/text pairs per row.
			for (int i = 0; i < 12; i++)
			{
				col = grid.AddColumn();

				if (i % 2 == 0)
					col.Width = new RelativeWidth(2);
				else
					col.Width = new RelativeWidth(6);
			}

			IRow titleRow = grid.AddRow();
			CreateCell(titleRow, TranslationManager.Translate("ta_legend", "Legend", reportLang), HorizontalAlignment.Center, cellTextBold, LineBackgroundBrush, 0, 12);

			IRow row = grid.AddRow();
			ICell cell = null;

			// A new row starts every six statistics, so each row lists up to six statistics in the
			// same order as the main grid columns.
			for (int i = 0; i < allstats.Count; i++)
			{
				if (i % 6 == 0)
					row = grid.AddRow();
				cell = row.AddCell();
				cell.Paddings.All = 2;
				cell.Alignment = new Alignment(HorizontalAlignment.Right, VerticalAlignment.Center);

				// The icon cell is added directly on the row, followed by the text cell from
				// CreateCell, so the two consume one 2-wide and one 6-wide column. The icon cell
				// is still created, right-aligned and empty, when there is no icon name or no
				// image.
				if (allstats[i].IconName != null)
				{
					Siberix.Graphics.Image img = StatisticsRepository.GetIconImage(allstats[i].IconName);
					if (img != null)
					{
						IImage icon = cell.AddImage(img);
						icon.Width = new DirectWidth(8);
						icon.Height = new DirectHeight(8);
					}
				}

				// Legend text is the short statistic name in brackets, which matches the main grid
				// header, followed by its description.
				CreateCell(row, "[" + allstats[i].Name + "] " + allstats[i].Description, HorizontalAlignment.Left, cellTextBold, LineBackgroundBrush, 0, 1);
			}
		}

		/// <summary>
		/// Method getAllStatisticForReport is used to return all statistics which should be printed on report for the specified users.
		/// Statistics are distinct and ordered by reports priority.
		/// </summary>
		/// <param name="userIds">the user identifiers.</param>
		/// <param name="start">the start date of the period report.</param>
		/// <param name="stop">the end date of the period report.</param>
		/// <param name="predictWorktime">the attribute whether to predict worktime or not. Value true means predicting worktime.</param>
		/// <returns>list of all statistics, which should be printed on report,
		/// or empty list in statistics to be returned doesn't exist.</returns>
		private List<Statistic> getAllStatisticForReport(List<int> userIds, DateTime start, DateTime stop, bool predictWorktime)
		{
			// Collects distinct statistic ids across all users: Union removes duplicates, so a
			// statistic used by several users appears once. The union is lazy and is evaluated in
			// the loop below.
			IEnumerable<int> sids = new List<int>();

			// Each user's attendance data is computed here with the same arguments that
			// printUserAndUpdateSumData uses later, so both see the same set of statistics.
			foreach (int userID in userIds)
			{
				User u = UsersRepository.GetUser(userID);
				UserAttendanceData uad = TAUtils.GetUserAttendanceData(u, start, stop, predictWorktime, null, null, true);
				sids = sids.Union(from ss in uad.StatisticSums select ss.StatisticId);
			}

			List<Statistic> allStatsSortedByPriority = new List<Statistic>();
			Statistic s;
			foreach (int sId in sids)
			{
				s = StatisticsRepository.GetById(sId);
				// Only statistics that exist and have Print equal to 1 are kept; the rest appear
				// neither in columns nor in the legend.
				if (s != null && s.Print == 1)
				{
					allStatsSortedByPriority.Add(s);
				}
			}
			// Sorted ascending by PrintPosition. The LINQ ordering is stable, so statistics with
			// equal positions keep the order in which their ids first appeared across users. An
			// empty user list yields an empty result.
			allStatsSortedByPriority = (from x in allStatsSortedByPriority orderby x.PrintPosition select x).ToList();

			return allStatsSortedByPriority;
		}
	}
}
