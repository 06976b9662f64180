/*
 * Builds a multi-page attendance report for a list of users over one date range and returns
 * whatever PublishReport produces for it. GenerateReport resolves each user id and hands it to
 * addUserDataToReport. That method fetches the user's attendance data through TAUtils and opens an
 * A4 portrait section with a boxed header from CreateTopHeader. It then prints a ten-column
 * interval table using CreateHeaderRow and one CreateRow call per work interval. Below sits a grey
 * summary cell: MonthSumData fills the totals on the left, and MonthSumStats fills statistics,
 * time cuts and month remarks on the right. The language, styles and event-time and lunch flags
 * live on the instance and are shared by every user section.
 */
using System;
using System.Collections.Generic;
using Siberix.Graphics;
using Siberix.Graphics.Fonts;
using Siberix.Report;
using Siberix.Report.Grid;
using Siberix.Report.Section;
using Siberix.Report.Text;
using System.Linq;
using Fentevo.Domain.TA;
using Fentevo.FentevoLib.Translations;
using Fentevo.FentevoLib.Utils;
using Fentevo.Domain;
using Fentevo.Application.Repositories;
using Fentevo.Application.TA;
using Fentevo.Application.TA.DataTypes;
using Fentevo.FentevoLib.Logger;

using Color = Siberix.Graphics.Brushes;

namespace Fentevo.Application.Reports.TA
{
	/// <summary>
	/// Settings from the constructor and from GenerateReport stay on the instance and are reused
	/// for every user section, so a later GenerateReport call on the same instance replaces
	/// ShowEventTimes for that run.
	/// </summary>
	public class FullReport : ReportBase
	{
		/// <summary>
		/// Instance-wide styles. CreateTopHeader and CreateHeaderRow declare locals with the same
		/// names that hide boldStyle and regularStyle inside them. CreateRow hides only
		/// regularStyle, with a gray version, and keeps using the field boldStyle.
		/// </summary>
		private Style boldStyle = new Style(new ArialBold(10), Color.Black);
		private Style boldStyleBig = new Style(new ArialBold(12), Color.Black);
		private Style regularStyle = new Style(new Arial(10), Color.Black);
		private Style regularStyleBig = new Style(new Arial(12), Color.Black);
		/// <summary>
		/// The red styles are used only by CreateRow, for the change asterisks and for start or end
		/// times flagged as changed.
		/// </summary>
		private Style boldStyleRed = new Style(new ArialBold(10), Color.Red);
		private Style regularStyleRed = new Style(new Arial(10), Color.Red);
		/// <summary>
		/// Used only to record a failed print-position sort in MonthSumStats; that failure does not
		/// stop the report.
		/// </summary>
		private IMessageLog log = MessageLogFactory.GetMessageLogger();
		/// <summary>
		/// Set from the showEventtimes argument at the start of each GenerateReport run.
		/// addUserDataToReport reads this field, not a parameter, when deciding whether to append
		/// raw event times.
		/// </summary>
		private bool ShowEventTimes;
		/// <summary>
		/// When true, MonthSumData adds a "Lunch 2 count" row to every user's totals.
		/// </summary>
		private bool showTwoTypesOfLunch;
		/// <summary>
		/// When true, MonthSumData adds a "Second lunch in hours" row, formatted with FormatTime.
		/// </summary>
		private bool showSecondLunchInMinutes;

		public FullReport(string lang)
		{
			// The language falls back to the DefaultLanguage setting, and to "en" when that is
			// missing. A non-empty lang argument overrides both.
			reportLang = SettingsRepository.GetValue("DefaultLanguage") == null ? "en" : SettingsRepository.GetValue("DefaultLanguage");
			if (!string.IsNullOrEmpty(lang))
			{
				reportLang = lang;
			}
			// These two lunch flags are read once in the constructor, so they apply to every user
			// in the report.
			showTwoTypesOfLunch = TimetablesRepository.ShowTwoTypesOfLunch();
			showSecondLunchInMinutes = TimetablesRepository.ShowSecondLunchInMinutes();
		}

		/// <summary>
		/// An empty id list still yields a report with its metadata and no sections. Every user
		/// gets the same start, stop and option flags, and the finished report is handed to
		/// PublishReport under the name "FullReport".
		/// </summary>
		public string GenerateReport(List<int>  userIds, DateTime start, DateTime stop, bool showSubIntervals, bool showEventtimes, bool predictWorktime)
		{
			Report r = new Report();
			// The title is translated with the reportLang chosen in the constructor, so the title
			// and all labels share one language.
			r.Info.Title = TranslatedStrings.Report.Translate(reportLang);
			r.Info.Creator = "Codeks TA";
			r.Info.Copyright = "©2014 Fentevo Codeks TA";
			// This must be stored before the loop, because addUserDataToReport reads the field for
			// each row it builds.
			ShowEventTimes = showEventtimes;
			User u;

			foreach (var userId in userIds)
			{
				// The same local u is reused each iteration; each user is read from the repository
				// right before its section is built.
				u = UsersRepository.GetUser(userId);
				addUserDataToReport(u, start, stop, ref r, showSubIntervals, predictWorktime);
			}			
			// The string returned by PublishReport is passed straight back to the caller.
			return PublishReport(r, "FullReport");
		}

		/// <summary>
		/// The supervisor, user and administrator cells on the right are left as empty white boxes.
		/// </summary>
		private void CreateTopHeader(IGrid grid, string Username, string period, string code, string card, string remarks)
		{
			// remarkStyle, at 6 points, is used only for the remarks text in the fourth row.
			Style boldStyle = new Style(new ArialBold(10), Color.Black);
			Style regularStyle = new Style(new Arial(10), Color.Black);
			Style remarkStyle = new Style(new Arial(6), Color.Black);
			// The whole header box gets a 2-point black border and a light gray fill, against
			// which the empty white cells on the right stand out.
			grid.Borders = new Borders(new Pen(Colors.Black, 2f), 2f);
			grid.Background = new Background(Color.LightGray);
			grid.Paddings.All = 3;
			// There are eight columns with relative widths 20.5, five of 12.5, 14 and 11, for a
			// sum of 108. The first holds labels, the next five hold values, the seventh holds the
			// right-hand labels and the last holds the white boxes.
			IColumn col = grid.AddColumn();
			col.Width = new RelativeWidth(20.5f);
			col.Spacings.All = 3;
			IColumn col1 = grid.AddColumn();
			col1.Width = new RelativeWidth(12.5f);
			col1.Spacings.All = 1;
			IColumn col2 = grid.AddColumn();
			col2.Width = new RelativeWidth(12.5f);
			col2.Spacings.All = 1;
			IColumn col3 = grid.AddColumn();
			col3.Width = new RelativeWidth(12.5f);
			col3.Spacings.All = 1;
			IColumn col4 = grid.AddColumn();
			col4.Width = new RelativeWidth(12.5f);
			col4.Spacings.All = 1;
			IColumn col5 = grid.AddColumn();
			col5.Width = new RelativeWidth(12.5f);
			col5.Spacings.All = 1;
			IColumn col6 = grid.AddColumn();
			col6.Width = new RelativeWidth(14);
			col6.Spacings.All = 1;
			IColumn col7 = grid.AddColumn();
			col7.Width = new RelativeWidth(11.0f);
			col7.Spacings.Left = 3;

			// The four rows pair user with supervisor, period with user, personal ID with
			// administrator, and card with remarks.
			IRow row1 = grid.AddRow();
			row1.Spacings.All = 0;
			IRow row2 = grid.AddRow();
			row2.Spacings.All = 1;
			IRow row3 = grid.AddRow();
			row3.Spacings.All = 0;
			IRow row4 = grid.AddRow();
			row4.Spacings.All = 0;
			
			ICell row1Cell1 = row1.AddCell();
			row1Cell1.Alignment = new Alignment(HorizontalAlignment.Right, VerticalAlignment.Middle);
			IText text1 = row1Cell1.AddText();
			text1.Style = regularStyle;
			text1.AddContent(TranslationManager.Translate("mm_user", "User", reportLang));

			// Spanning five columns moves the next cell into the seventh column, so the right-hand
			// label and its white box line up in every row.
			ICell row1Cell2 = row1.AddCell();
			row1Cell2.ColSpan = 5;
			row1Cell2.Alignment = new Alignment(HorizontalAlignment.Left, VerticalAlignment.Middle);
			text1 = row1Cell2.AddText();
			text1.Style = boldStyle;
			text1.AddContent(Username);

			ICell row1Cell4 = row1.AddCell();
			row1Cell4.Alignment = new Alignment(HorizontalAlignment.Right, VerticalAlignment.Middle);
			text1 = row1Cell4.AddText();
			text1.Style = regularStyle;
			text1.AddContent(TranslationManager.Translate("ta_supervisor", "Supervisor", reportLang));

			// This cell gets only a white background and a light gray rounded border, and no text.
			ICell row1Cell5 = row1.AddCell();
			row1Cell5.Background = new Background(Color.White);
			row1Cell5.Borders.All = new Border(Pens.LightGray);
			row1Cell5.Borders.Corners = new Corners(Pens.LightGray, 2);

			ICell row2Cell1 = row2.AddCell();
			row2Cell1.Alignment = new Alignment(HorizontalAlignment.Right, VerticalAlignment.Middle);
			text1 = row2Cell1.AddText();
			text1.Style = regularStyle;
			text1.AddContent(TranslationManager.Translate("ta_period", "Period", reportLang));

			ICell row2Cell2 = row2.AddCell();
			row2Cell2.ColSpan = 5;
			row2Cell2.Alignment = new Alignment(HorizontalAlignment.Left, VerticalAlignment.Middle);
			text1 = row2Cell2.AddText();
			text1.Style = boldStyle;
			text1.AddContent(period);

			ICell row2Cell4 = row2.AddCell();
			row2Cell4.Alignment = new Alignment(HorizontalAlignment.Right, VerticalAlignment.Middle);
			text1 = row2Cell4.AddText();
			text1.Style = regularStyle;
			text1.AddContent(TranslationManager.Translate("mm_user", "User", reportLang));

			ICell row2Cell5 = row2.AddCell();
			row2Cell5.Background = new Background(Color.White);
			row2Cell5.Borders.All = new Border(Pens.LightGray);
			row2Cell5.Borders.Corners = new Corners(Pens.LightGray, 2);


			ICell row3Cell1 = row3.AddCell();
			row3Cell1.Alignment = new Alignment(HorizontalAlignment.Right, VerticalAlignment.Middle);
			text1 = row3Cell1.AddText();
			text1.Style = regularStyle;
			text1.AddContent(TranslationManager.Translate("mm_personal_ID","Personal ID", reportLang));

			ICell row3Cell2 = row3.AddCell();
			row3Cell2.ColSpan = 5;
			row3Cell2.Alignment = new Alignment(HorizontalAlignment.Left, VerticalAlignment.Middle);
			text1 = row3Cell2.AddText();
			text1.Style = boldStyle;
			text1.AddContent(code);

			ICell row3Cell4 = row3.AddCell();
			row3Cell4.Alignment = new Alignment(HorizontalAlignment.Right, VerticalAlignment.Middle);
			text1 = row3Cell4.AddText();
			text1.Style = regularStyle;
			text1.AddContent(TranslationManager.Translate("mm_administrator", "Administrator", reportLang));

			ICell row3Cell5 = row3.AddCell();
			row3Cell5.Background = new Background(Color.White);
			row3Cell5.Borders.All = new Border(Pens.LightGray);
			row3Cell5.Borders.Corners = new Corners(Pens.LightGray, 2);

			// The fourth row fills only four columns: label, card, and remarks over two columns.
			// The rest of that row stays empty. addUserDataToReport always passes an empty remarks
			// string.
			ICell row4Cell1 = row4.AddCell();
			row4Cell1.Alignment = new Alignment(HorizontalAlignment.Right, VerticalAlignment.Middle);
			text1 = row4Cell1.AddText();
			text1.Style = regularStyle;
			text1.AddContent(TranslationManager.Translate("mm_user_card", "User card", reportLang));

			ICell row4Cell2 = row4.AddCell();
			row4Cell2.Alignment = new Alignment(HorizontalAlignment.Left, VerticalAlignment.Middle);
			text1 = row4Cell2.AddText();
			text1.Style = boldStyle;
			text1.AddContent(card);

			ICell row4Cell3 = row4.AddCell();
			row4Cell3.ColSpan = 2;
			row4Cell3.Alignment = new Alignment(HorizontalAlignment.Left, VerticalAlignment.Middle);
			text1 = row4Cell3.AddText();
			text1.Style = remarkStyle;
			text1.AddContent(remarks);

		}

		/// <summary>
		/// The cell order and the column spans of 2 on the start and end cells are meant to line up
		/// with the ten columns that addUserDataToReport defines.
		/// </summary>
		public void CreateHeaderRow(IRow row, string date, string startTime, string stopTime, string total, string stat, bool bold, bool lineBottom, bool lineTop)
		{
			// Here regularStyle is gray. The bold argument picks black bold or gray regular for
			// every cell of the row.
			Style boldStyle = new Style(new ArialBold(10), Color.Black);
			Style regularStyle = new Style(new Arial(10), Color.Gray);
			ICell cell = row.AddCell();
			cell.Paddings.Top = 5;
			cell.Alignment = new Alignment(HorizontalAlignment.Left, VerticalAlignment.Middle);
			// addUserDataToReport passes lineBottom as true, which draws a rule under every header
			// cell and separates the header from the interval rows.
			if(lineBottom) cell.Borders.Bottom = new Border(Pens.Black);

			IText text = cell.AddText();
			if (bold) text.Style = boldStyle;
			else text.Style = regularStyle;
			text.AddContent(date);

			// This blank cell sits over the narrow change-asterisk column that CreateRow fills.
			cell = row.AddCell();
			cell.Paddings.Top = 5;
			if (lineBottom) cell.Borders.Bottom = new Border(Pens.Black);
			cell.Alignment = new Alignment(HorizontalAlignment.Right, VerticalAlignment.Middle);
			text = cell.AddText();
			if (bold) text.Style = boldStyle;
			else text.Style = regularStyle;
			text.AddContent(" ");

 
			// The start label spans two columns, the start time column and the start event column.
			cell = row.AddCell();
			cell.ColSpan = 2;
			cell.Paddings.Top = 5;
			if (lineBottom) cell.Borders.Bottom = new Border(Pens.Black);
			cell.Alignment = new Alignment(HorizontalAlignment.Left, VerticalAlignment.Middle);
			text = cell.AddText();
			if (bold) text.Style = boldStyle;
			else text.Style = regularStyle;
			text.AddContent(startTime);

			cell = row.AddCell();
			cell.Paddings.Top = 5;
			if (lineBottom) cell.Borders.Bottom = new Border(Pens.Black);
			cell.Alignment = new Alignment(HorizontalAlignment.Right, VerticalAlignment.Middle);
			text = cell.AddText();
			if (bold) text.Style = boldStyle;
			else text.Style = regularStyle;
			text.AddContent(" ");

			// The end label likewise spans the end time column and the end event column.
			cell = row.AddCell();
			cell.ColSpan = 2;
			cell.Paddings.Top = 5;
			if (lineBottom) cell.Borders.Bottom = new Border(Pens.Black);
			cell.Alignment = new Alignment(HorizontalAlignment.Left, VerticalAlignment.Middle);
			text = cell.AddText();
			if (bold) text.Style = boldStyle;
			else text.Style = regularStyle;
			text.AddContent(stopTime);

			cell = row.AddCell();
			cell.Paddings.Top = 5;
			if (lineBottom) cell.Borders.Bottom = new Border(Pens.Black);
			cell.Alignment = new Alignment(HorizontalAlignment.Left, VerticalAlignment.Middle);
			text = cell.AddText();
			if (bold) text.Style = boldStyle;
			else text.Style = regularStyle;
			text.AddContent(total);

			cell = row.AddCell();
			cell.Paddings.Top = 5;
			if (lineBottom) cell.Borders.Bottom = new Border(Pens.Black);
			cell.Alignment = new Alignment(HorizontalAlignment.Right, VerticalAlignment.Middle);
			text = cell.AddText();
			if (bold) text.Style = boldStyle;
			else text.Style = regularStyle;
			text.AddContent(" ");

			// The last cell heads the statistic column, after a blank cell over the third asterisk
			// column.
			cell = row.AddCell();
			cell.Paddings.Top = 5;
			if (lineBottom) cell.Borders.Bottom = new Border(Pens.Black);
			cell.Alignment = new Alignment(HorizontalAlignment.Left, VerticalAlignment.Middle);
			text = cell.AddText();
			if (bold) text.Style = boldStyle;
			else text.Style = regularStyle;
			text.AddContent(stat);
		}

		/// <summary>
		/// Prints one interval row. A red asterisk marks a corrected start, end or statistic. Only
		/// the main row of a day shows the date and bold times.
		/// </summary>
		public void CreateRow(IGrid grid, string date, string startTime, string startEvent, string stopTime, string stopEvent, 
			string total, string stat, bool lineBottom, bool lineTop, bool startChanged, bool stopChanged, bool statChanged, bool MainRow)
		{
			Style regularStyle = new Style(new Arial(10), Color.Gray);
			// Each call appends one new row to grid. Its ten cells follow the same order as
			// CreateHeaderRow, so the asterisk and event columns line up under their headers.
			IRow row = grid.AddRow();
			ICell cell = row.AddCell();
			cell.Alignment = new Alignment(HorizontalAlignment.Left, VerticalAlignment.Middle);
			Borders borders = new Borders();
			// addUserDataToReport passes its Monday flag as lineTop, so each cell gets a black
			// line above it where a new week starts.
			if (lineTop) cell.Borders.Top = new Border(Pens.Black);
			
			IText text = cell.AddText();
			text.Style = regularStyle;
			if (MainRow) text.AddContent(date);
			else text.AddContent("");
			

			// Each narrow asterisk cell holds either "*" or a space, so the column keeps its
			// height and alignment when unchanged.
			cell = row.AddCell();
			if (lineTop) cell.Borders.Top = new Border(Pens.Black);
			
			cell.Alignment = new Alignment(HorizontalAlignment.Right, VerticalAlignment.Middle);
			text = cell.AddText();
			text.Style = regularStyleRed;
			text.AddContent(startChanged?"*":" ");

			cell = row.AddCell();
			if (lineTop) cell.Borders.Top = new Border(Pens.Black);
			cell.Alignment = new Alignment(HorizontalAlignment.Left, VerticalAlignment.Middle);
			text = cell.AddText();
			// Style choice example: a main row with a changed start gets bold red; a sub row with
			// an unchanged start gets gray regular.
			if (MainRow)
				text.Style = startChanged?boldStyleRed:boldStyle;
			else
				text.Style = startChanged?regularStyleRed:regularStyle;
			text.AddContent(startTime);

			// The event text next to each time, which may include the "(*hh:mm)" raw event time,
			// uses the smaller style.
			cell = row.AddCell();
			if (lineTop) cell.Borders.Top = new Border(Pens.Black);
			cell.Alignment = new Alignment(HorizontalAlignment.Left, VerticalAlignment.Middle);
			text = cell.AddText();
			text.Style = smallregularStyle;
			text.AddContent(startEvent);

			cell = row.AddCell();
			if (lineTop) cell.Borders.Top = new Border(Pens.Black);
			cell.Alignment = new Alignment(HorizontalAlignment.Right, VerticalAlignment.Middle);
			text = cell.AddText();
			text.Style = regularStyleRed;
			text.AddContent(stopChanged?"*":" ");

			cell = row.AddCell();
			if (lineTop) cell.Borders.Top = new Border(Pens.Black);
			cell.Alignment = new Alignment(HorizontalAlignment.Left, VerticalAlignment.Middle);
			text = cell.AddText();
			if (MainRow)
				text.Style = stopChanged?boldStyleRed:boldStyle;
			else
				text.Style = stopChanged?regularStyleRed:regularStyle;
			text.AddContent(stopTime);

			cell = row.AddCell();
			if (lineTop) cell.Borders.Top = new Border(Pens.Black);
			cell.Alignment = new Alignment(HorizontalAlignment.Left, VerticalAlignment.Middle);
			text = cell.AddText();
			text.Style = smallregularStyle;
			text.AddContent(stopEvent);

			cell = row.AddCell();
			if (lineTop) cell.Borders.Top = new Border(Pens.Black);
			cell.Alignment = new Alignment(HorizontalAlignment.Left, VerticalAlignment.Middle);
			text = cell.AddText();
			// The total is bold only on the main row of a day, matching the bold times.
			if (MainRow) text.Style = boldStyle;
			else text.Style = regularStyle;
			text.AddContent(total);

			cell = row.AddCell();
			if (lineTop) cell.Borders.Top = new Border(Pens.Black);
			cell.Alignment = new Alignment(HorizontalAlignment.Right, VerticalAlignment.Middle);
			text = cell.AddText();
			text.Style = regularStyleRed;
			text.AddContent(statChanged?"*":" ");

			cell = row.AddCell();
			if (lineTop) cell.Borders.Top = new Border(Pens.Black);
			cell.Alignment = new Alignment(HorizontalAlignment.Left, VerticalAlignment.Middle);
			text = cell.AddText();
			text.Style = regularStyle;
			text.AddContent(stat);
		}
		
		private void MonthSumData(IGrid grid, UserAttendanceData hourStatus, bool isFirstYear)
		{
			int overtime = 0;
			int stimulation = 0;
			
			// Only the first saldo entry is read. When hand-entered overtime or stimulation is
			// flagged, it replaces the computed value. With no saldo entry both stay at 0.
			if (hourStatus.UserSaldoData.Count > 0)
			{
				UserSaldo saldo = hourStatus.UserSaldoData.First();
				overtime = saldo.isHandOvertime ? saldo.HandOvertime : saldo.Overtime;
				stimulation = saldo.isHandStimulation ? saldo.HandStimulation : saldo.Stimulation;
			}



			// Each label and value pair below becomes one two-cell row in the totals grid, which
			// has columns of 65 and 35 built by addUserDataToReport.
			IRow row = null;
			IText text = null;
			ICell cell = null;
			row = grid.AddRow();
			cell = row.AddCell();
			cell.Paddings.Right = 5;
			cell.Alignment = new Alignment(HorizontalAlignment.Right, VerticalAlignment.Middle);
			text = cell.AddText();
			text.Style = regularStyleBig;
			text.AddContent(TranslationManager.Translate("ta_sum", "Sum", reportLang));

			cell = row.AddCell();
			cell.Paddings.Right = 5;
			cell.Alignment = new Alignment(HorizontalAlignment.Left, VerticalAlignment.Middle);
			text = cell.AddText();
			text.Style = boldStyleBig;
			// The first four rows use the 12-point styles. periodSum is formatted with
			// DateTimeUtils.FormatTime like the other time values.
			text.AddContent(DateTimeUtils.FormatTime(hourStatus.periodSum));

			row = grid.AddRow();
			cell = row.AddCell();
			cell.Paddings.Right = 5;
			cell.Alignment = new Alignment(HorizontalAlignment.Right, VerticalAlignment.Middle);
			text = cell.AddText();
			text.Style = regularStyleBig;
			text.AddContent(TranslationManager.Translate("stat_overtime", "Overtime", reportLang));

			cell = row.AddCell();
			cell.Alignment = new Alignment(HorizontalAlignment.Left, VerticalAlignment.Middle);
			text = cell.AddText();
			text.Style = boldStyleBig;
			text.AddContent(DateTimeUtils.FormatTime(overtime));

			row = grid.AddRow();
			cell = row.AddCell();
			cell.Paddings.Right = 5;
			cell.Alignment = new Alignment(HorizontalAlignment.Right, VerticalAlignment.Middle);
			text = cell.AddText();
			text.Style = regularStyleBig;
			text.AddContent(TranslationManager.Translate("stat_stimulation", "Stimulation", reportLang));

			cell = row.AddCell();
			cell.Alignment = new Alignment(HorizontalAlignment.Left, VerticalAlignment.Middle);
			text = cell.AddText();
			text.Style = boldStyleBig;
			text.AddContent(DateTimeUtils.FormatTime(stimulation));

			row = grid.AddRow();
			cell = row.AddCell();
			cell.Paddings.Right = 5;
			cell.Alignment = new Alignment(HorizontalAlignment.Right, VerticalAlignment.Middle);
			text = cell.AddText();
			text.Style = regularStyleBig;
			text.AddContent(TranslationManager.Translate("ta_saldo", "Saldo", reportLang));

			cell = row.AddCell();
			cell.Paddings.Right = 5;
			cell.Alignment = new Alignment(HorizontalAlignment.Left, VerticalAlignment.Middle);
			text = cell.AddText();
			text.Style = boldStyleBig;
			// Saldo is read from UserYearData.TotalSaldo, not from the period fields used in the
			// rows above and below it.
			text.AddContent(DateTimeUtils.FormatTime(hourStatus.UserYearData.TotalSaldo));

			// This blank row separates the large-font block from the smaller period rows that
			// follow.
			row = grid.AddRow();
			cell = row.AddCell();
			cell.Paddings.Right = 5;
			text = cell.AddText();
			text.AddContent(" ");
			
			row = grid.AddRow();
			cell = row.AddCell();
			cell.Paddings.Right = 5;
			cell.Alignment = new Alignment(HorizontalAlignment.Right, VerticalAlignment.Middle);
			text = cell.AddText();
			text.Style = regularStyle;
			// The period saldo, transfer and work obligation rows use the 10-point styles.
			text.AddContent(TranslationManager.Translate("am_stat_periodSaldo", "Period saldo", reportLang));
			
			cell = row.AddCell();
			cell.Paddings.Right = 5;
			cell.Alignment = new Alignment(HorizontalAlignment.Left, VerticalAlignment.Middle);
			text = cell.AddText();
			text.Style = boldStyle;
			text.AddContent(DateTimeUtils.FormatTime(hourStatus.periodSaldo));

			row = grid.AddRow();
			cell = row.AddCell();
			cell.Paddings.Right = 5;
			cell.Alignment = new Alignment(HorizontalAlignment.Right, VerticalAlignment.Middle);
			text = cell.AddText();
			text.Style = regularStyle;
			text.AddContent(TranslationManager.Translate("ta_transfer", "Transfer", reportLang));

			cell = row.AddCell();
			cell.Paddings.Right = 5;
			cell.Alignment = new Alignment(HorizontalAlignment.Left, VerticalAlignment.Middle);
			text = cell.AddText();
			text.Style = boldStyle;
			text.AddContent(DateTimeUtils.FormatTime(hourStatus.periodPlus));

			row = grid.AddRow();
			cell = row.AddCell();
			cell.Paddings.Right = 5;
			cell.Alignment = new Alignment(HorizontalAlignment.Right, VerticalAlignment.Middle);
			text = cell.AddText();
			text.Style = regularStyle;
			text.AddContent(TranslationManager.Translate("sht_WorkObligation", "Work obligation", reportLang));

			cell = row.AddCell();
			cell.Paddings.Right = 5;
			cell.ColSpan = 1;
			cell.Alignment = new Alignment(HorizontalAlignment.Left, VerticalAlignment.Middle);
			text = cell.AddText();
			text.Style = boldStyle;
			text.AddContent(DateTimeUtils.FormatTime(hourStatus.periodWorkobligation));

			row = grid.AddRow();
			cell = row.AddCell();
			cell.Paddings.Right = 5;
			cell.Alignment = new Alignment(HorizontalAlignment.Right, VerticalAlignment.Middle);
			text = cell.AddText();
			text.Style = regularStyle;
			text.AddContent(TranslationManager.Translate("mm_leave", "Leave", reportLang));

			cell = row.AddCell();
			cell.ColSpan = 1;
			cell.Paddings.Right = 5;
			cell.Alignment = new Alignment(HorizontalAlignment.Left, VerticalAlignment.Middle);
			text = cell.AddText();
			text.Style = boldStyle;
			// In the user's first TA year the total shown is TotalLeaveDays when it is positive,
			// and LeaveDays otherwise. In later years it is always LeaveDays. The remaining part
			// is LeaveDays minus UsedLeaveDays in both cases; for example, 20 with 5 used prints
			// "15/20".
			if (isFirstYear)
			{
				text.AddContent(
                                (hourStatus.UserYearData.LeaveDays - hourStatus.UserYearData.UsedLeaveDays) + @"/" +
                                (hourStatus.UserYearData.TotalLeaveDays > 0 ? hourStatus.UserYearData.TotalLeaveDays : hourStatus.UserYearData.LeaveDays));
			}
			else
			{
				text.AddContent(
                                (hourStatus.UserYearData.LeaveDays - hourStatus.UserYearData.UsedLeaveDays) + @"/" +
                                hourStatus.UserYearData.LeaveDays);			
			}

			row = grid.AddRow();
			cell = row.AddCell();
			cell.Paddings.Right = 5;
			cell.Alignment = new Alignment(HorizontalAlignment.Right, VerticalAlignment.Middle);
			text = cell.AddText();
			text.Style = regularStyle;
			text.AddContent(TranslationManager.Translate("mm_old_leave", "Old leave", reportLang));

			cell = row.AddCell();
			cell.Paddings.Right = 5;
			cell.ColSpan = 1;
			cell.Alignment = new Alignment(HorizontalAlignment.Left, VerticalAlignment.Middle);
			text = cell.AddText();
			text.Style = boldStyle;
            // Old leave uses the same remaining over total format. For example, 3 old days with 1
            // used prints "2/3".
            text.AddContent(
                                (hourStatus.UserYearData.OldLeaveDays - hourStatus.UserYearData.UsedOldLeaveDays) +
                                @"/" + hourStatus.UserYearData.OldLeaveDays);


			row = grid.AddRow();
			cell = row.AddCell();
			cell.Paddings.Right = 5;
			cell.Alignment = new Alignment(HorizontalAlignment.Right, VerticalAlignment.Middle);
			text = cell.AddText();
			text.Style = regularStyle;
			text.AddContent(TranslationManager.Translate("am_stat_splittime", "Split time", reportLang));

			cell = row.AddCell();
			cell.ColSpan = 1;
			cell.Paddings.Right = 5;
			cell.Alignment = new Alignment(HorizontalAlignment.Left, VerticalAlignment.Middle);
			text = cell.AddText();
			text.Style = boldStyle;
			// SplitTime and the counts below are printed with ToString, not FormatTime, so they
			// appear as plain numbers.
			text.AddContent(hourStatus.SplitTime.ToString());

			row = grid.AddRow();
			cell = row.AddCell();
			cell.Paddings.Right = 5;
			cell.Alignment = new Alignment(HorizontalAlignment.Right, VerticalAlignment.Middle);
			text = cell.AddText();
			text.Style = regularStyle;
			text.AddContent(TranslationManager.Translate("am_stat_lunchcount", "Lunch count", reportLang));

			cell = row.AddCell();
			cell.ColSpan = 1;
			cell.Paddings.Right = 5;
			cell.Alignment = new Alignment(HorizontalAlignment.Left, VerticalAlignment.Middle);
			text = cell.AddText();
			text.Style = boldStyle;
			text.AddContent(hourStatus.LunchCount.ToString());
			// The next two rows appear only when the flags read in the constructor are set, so the
			// number of rows in this grid can vary between installations.
			if(showTwoTypesOfLunch == true)
			{
				row = grid.AddRow();
				cell = row.AddCell();
				cell.Paddings.Right = 5;
				cell.Alignment = new Alignment(HorizontalAlignment.Right, VerticalAlignment.Middle);
				text = cell.AddText();
				text.Style = regularStyle;
				text.AddContent(TranslationManager.Translate("am_stat_lunch2count", "Lunch 2 count", reportLang));

				cell = row.AddCell();
				cell.ColSpan = 1;
				cell.Paddings.Right = 5;
				cell.Alignment = new Alignment(HorizontalAlignment.Left, VerticalAlignment.Middle);
				text = cell.AddText();
				text.Style = boldStyle;
				text.AddContent(hourStatus.Lunch2Count.ToString());
			}
			if(showSecondLunchInMinutes == true)
			{
				row = grid.AddRow();
				cell = row.AddCell();
				cell.Paddings.Right = 5;
				cell.Alignment = new Alignment(HorizontalAlignment.Right, VerticalAlignment.Middle);
				text = cell.AddText();
				text.Style = regularStyle;
				text.AddContent(TranslationManager.Translate("ta_second_lunch_in_hours", "Second lunch in hours", reportLang));

				cell = row.AddCell();
				cell.ColSpan = 1;
				cell.Paddings.Right = 5;
				cell.Alignment = new Alignment(HorizontalAlignment.Left, VerticalAlignment.Middle);
				text = cell.AddText();
				text.Style = boldStyle;
				
				text.AddContent(DateTimeUtils.FormatTime(hourStatus.Lunch2Minutes).ToString());
			}
			// Drive count is always the last row of the totals grid.
			row = grid.AddRow();
			cell = row.AddCell();
			cell.Paddings.Right = 5;
			cell.Alignment = new Alignment(HorizontalAlignment.Right, VerticalAlignment.Middle);
			text = cell.AddText();
			text.Style = regularStyle;
			text.AddContent(TranslationManager.Translate("am_stat_drivecount", "Drive count", reportLang));

			cell = row.AddCell();
			cell.ColSpan = 1;
			cell.Paddings.Right = 5;
			cell.Alignment = new Alignment(HorizontalAlignment.Left, VerticalAlignment.Middle);
			text = cell.AddText();
			text.Style = boldStyle;
			text.AddContent(hourStatus.DriveCount.ToString());
		}

		private void MonthSumStats(ICell statColumnCell, UserAttendanceData hourStatus)
		{
			// Only statistics whose Print flag equals 1 are listed. A sum whose statistic can no
			// longer be found is dropped.
			List<UserStatisticSum> statisticSums = new List<UserStatisticSum>();
			// Sorting by StatisticId first matters because the later LINQ OrderBy on PrintPosition
			// is stable. Statistics that share a print position therefore stay in id order.
			IOrderedEnumerable<UserStatisticSum> orderedSumList = hourStatus.StatisticSums.OrderBy(ss => ss.StatisticId);
			foreach (UserStatisticSum statisticSum in orderedSumList)
			{
				Statistic stat = StatisticsRepository.GetById(statisticSum.StatisticId);
				if (stat != null && stat.Print == 1)
				{
					statisticSums.Add(statisticSum);
				}
			}

            // Ordering by print position looks up each statistic again. If the lookup or the
            // ordering throws, the list keeps its StatisticId order and the problem is only
            // logged.
            try
            {
                statisticSums = statisticSums.OrderBy(ss => StatisticsRepository.GetById(ss.StatisticId).PrintPosition).ToList();
            }
            catch (Exception e)
            {
                log.LogMessage(Message.CantOrderStatistics, "Couldn't order statistic by print position reason " + e.Message, "");
            }
			// Statistics are laid out in blocks of seven columns, one grid per block. For example,
			// 15 statistics give Ceiling(15 / 7) = 3 grids, holding 7, 7 and 1 entries.
			int rowsNeeded = (int)Math.Ceiling(statisticSums.Count / 7d);
			for (int k = 0; k < rowsNeeded; k++)
			{
                // Each block is a separate grid added to the same cell, holding its own header
                // column and up to seven statistics.
                IGrid statSumGrid = statColumnCell.AddGrid();
                // Only the blocks before the last one get bottom padding, so nothing adds space
                // under the final block.
                if (k < rowsNeeded-1)
                {
                    statSumGrid.Paddings.Bottom = 10;
                }
				IColumn col1 = null;
                IRow row1 = null;
                IRow row2 = null;
				IRow row3 = null;
				ICell cell1 = null;
				IText text1 = null;

				// The label column has a relative width of 15. prepareGrid then adds seven data
				// columns sharing 70, so each block spans 85 in all, the same as
				// addEmptyRowToCell.
				col1 = statSumGrid.AddColumn();
				col1.Width = new RelativeWidth(15);

				// Three rows hold the statistic names, their time sums and their counts. Row one
				// carries an underline under every cell.
				row1 = statSumGrid.AddRow();
				row2 = statSumGrid.AddRow();
				row3 = statSumGrid.AddRow();

				//Print top header
				cell1 = row1.AddCell();
				cell1.Alignment = new Alignment(HorizontalAlignment.Right, VerticalAlignment.Middle);
				cell1.Paddings.Right = 10;
				cell1.Borders.Bottom = new Border(Pens.Black);
				text1 = cell1.AddText();
				text1.Style = boldStyle;
				text1.AddContent(TranslationManager.Translate("mm_statistics", "Statistics", reportLang));

				cell1 = row2.AddCell();
				cell1.Alignment = new Alignment(HorizontalAlignment.Right, VerticalAlignment.Middle);
				cell1.Paddings.Right = 10;
				text1 = cell1.AddText();
				text1.Style = boldStyle;
				text1.AddContent(TranslationManager.Translate("mm_time", "Time", reportLang));

				cell1 = row3.AddCell();
				cell1.Alignment = new Alignment(HorizontalAlignment.Right, VerticalAlignment.Middle);
				cell1.Paddings.Right = 10;
				text1 = cell1.AddText();
				text1.Style = boldStyle;
				text1.AddContent(TranslationManager.Translate("ta_count", "Count", reportLang));

				// Seven data columns are always added, even when the last block holds fewer
				// statistics. A lone statistic in the final block therefore keeps the same width
				// as those above it.
				prepareGrid(statSumGrid, 7);

				//Print tableData
				var limit = Math.Min(statisticSums.Count - k * 7, 7);
				for (int i = 0; i < limit; i++)
				{
					// The flat index is k * 7 + i; for example, the first entry of the second
					// block is index 7.
					UserStatisticSum statisticSum = statisticSums[k * 7 + i];
                    cell1 = row1.AddCell();
					cell1.Alignment = new Alignment(HorizontalAlignment.Left, VerticalAlignment.Middle);
					cell1.Borders.Bottom = new Border(Pens.Black);
					text1 = cell1.AddText();
					text1.Style = regularStyle;
					text1.AddContent(statisticSum.Name);

					cell1 = row2.AddCell();
					cell1.Alignment = new Alignment(HorizontalAlignment.Left, VerticalAlignment.Middle);
					text1 = cell1.AddText();
					text1.Style = regularStyle;
					text1.AddContent(DateTimeUtils.FormatTime(statisticSum.StatSum));
					
					cell1 = row3.AddCell();
					cell1.Alignment = new Alignment(HorizontalAlignment.Left, VerticalAlignment.Middle);
					text1 = cell1.AddText();
					text1.Style = regularStyle;
					text1.AddContent(statisticSum.StatCount.ToString());
				}
			}

			// Time cuts and then month remarks are appended to the same cell below the statistic
			// blocks, in that order.
			PeriodTimeCuts(statColumnCell, hourStatus);
			UserRemarks(statColumnCell, hourStatus);
		}

		private void PeriodTimeCuts(ICell timeCutsCell, UserAttendanceData hourStatus)
		{
			// Returning before the spacer means no empty row is added when there are no time cuts.
			if(hourStatus.TimeCutSums == null || hourStatus.TimeCutSums.Count == 0)
				return;

			// The spacer grid separates the statistic blocks from the time-cut blocks.
			addEmptyRowToCell(timeCutsCell);

			// Time cuts use blocks of four columns. For example, 9 time cuts give Ceiling(9 / 4f)
			// = 3 grids.
			int cntTimeCutGridRows = 4;
			int rowsNeeded = (int)Math.Ceiling(hourStatus.TimeCutSums.Count / (float)cntTimeCutGridRows);
			for (int k = 0; k < rowsNeeded; k++)
			{
				IGrid statSumGrid = timeCutsCell.AddGrid();
				if (k < rowsNeeded - 1)
				{
					statSumGrid.Paddings.Bottom = 10;
				}
				IColumn col1 = null;
				IRow row1 = null;
				IRow row2 = null;
				ICell cell1 = null;
				IText text1 = null;

				col1 = statSumGrid.AddColumn();
				col1.Width = new RelativeWidth(15);

				row1 = statSumGrid.AddRow();
				row2 = statSumGrid.AddRow();

				//Print top header
				cell1 = row1.AddCell();
				cell1.Alignment = new Alignment(HorizontalAlignment.Right, VerticalAlignment.Middle);
				cell1.Paddings.Right = 10;
				cell1.Borders.Bottom = new Border(Pens.Black);
				text1 = cell1.AddText();
				text1.Style = boldStyle;
				text1.AddContent(TranslationManager.Translate("mm_time_cut", "Time cut", reportLang));

				cell1 = row2.AddCell();
				cell1.Alignment = new Alignment(HorizontalAlignment.Right, VerticalAlignment.Middle);
				cell1.Paddings.Right = 10;
				text1 = cell1.AddText();
				text1.Style = boldStyle;
				text1.AddContent(TranslationManager.Translate("mm_time", "Time", reportLang));

				// Example with 9 time cuts: blocks get 4, 4 and then Min(9 - 8, 4) = 1 entries.
				var limit = Math.Min(hourStatus.TimeCutSums.Count - k * cntTimeCutGridRows, cntTimeCutGridRows);
				// Passing no width list makes each of the four data columns 70 / 4 = 17.5 wide.
				prepareGrid(statSumGrid, cntTimeCutGridRows, null);
				for (int i = 0; i < limit; i++)
				{
					// Time cuts are printed in the order of TimeCutSums. Unlike the statistics,
					// they are not sorted here.
					UserTimeCutSum cutSum = hourStatus.TimeCutSums[k*cntTimeCutGridRows + i];
					cell1 = row1.AddCell();
					cell1.Alignment = new Alignment(HorizontalAlignment.Left, VerticalAlignment.Middle);
					cell1.Borders.Bottom = new Border(Pens.Black);
					text1 = cell1.AddText();
					text1.Style = regularStyle;
					text1.AddContent(cutSum.Name);

					cell1 = row2.AddCell();
					cell1.Alignment = new Alignment(HorizontalAlignment.Left, VerticalAlignment.Middle);
					text1 = cell1.AddText();
					text1.Style = regularStyle;
					text1.AddContent(DateTimeUtils.FormatTime(cutSum.TimeCutSum));
				}
			}
		}

		private void UserRemarks(ICell remarkCell, UserAttendanceData hourStatus)
		{
			// Remarks are read from the saldo entries. With no entries, the spacer row is skipped
			// as well.
			if(hourStatus.UserSaldoData == null || hourStatus.UserSaldoData.Count == 0)
				return;

			addEmptyRowToCell(remarkCell);

			// All remarks go into this one grid, which sits below the spacer in the same cell.
			IGrid remarkGrid = remarkCell.AddGrid();
			List<float> wrkgrid = new List<float>();
			// The empty width list sums to 0, not 70, so prepareGrid falls back to two equal
			// columns of 35.
			prepareGrid(remarkGrid, 2, wrkgrid);
			
			IRow row = null;
			ICell cell = null;
			if (hourStatus.UserSaldoData != null)
			{
				foreach (UserSaldo userRemark in hourStatus.UserSaldoData)
				{
					if(!String.IsNullOrEmpty(userRemark.UserRemarks))
					{
						// This adds a blank spacer grid to the cell for each non-empty remark, on
						// top of the remark row that goes into the shared grid.
						addEmptyRowToCell(remarkCell);
						row = remarkGrid.AddRow();
						cell = row.AddCell();
						cell.Paddings.Right = 5;
						cell.Alignment = new Alignment(HorizontalAlignment.Left, VerticalAlignment.Middle);
						IText text = cell.AddText();
						text.Style = regularStyle;
						// Each remark is prefixed with the translated "Month remarks" label and a
						// colon, one row per non-empty remark.
						text.AddContent(TranslationManager.Translate("takit_month_remarks", "Month remarks", reportLang)+": "+userRemark.UserRemarks);
					}
				}
			}
		}

		private void addUserDataToReport(User userdata, DateTime start, DateTime stop, ref Report report, bool showSubIntervals, bool predictWorktime)
		{
            // Each user gets their own A4 section. GenerateReport calls this once per id in the
            // order given, so the users appear in that order.
            UserAttendanceData hourstatus = TAUtils.GetUserAttendanceData(userdata, start, stop, predictWorktime, null, null, true);
			// Each user's section has its own footer, header box and interval table.
			ISection sect1 = report.AddSection();
			sect1.Size = PageSize.A4;
			sect1.Alignment.Horizontal = HorizontalAlignment.Center;
			sect1.Orientation = Orientation.Portrait;
			sect1.Spacings.All = 15;
			sect1.Spacings.Vertical = 15;
			DateTime sdate = start;
			DateTime edate = stop;

			// The footer is set up first, with portrait orientation matching the section.
			CreateFooter(sect1, true, Orientation.Portrait);

			//Print out table header
			Siberix.Report.Section.IHeader head = sect1.AddHeader();
			// The header box grid spans a relative width of 95 and gets its columns and rows from
			// CreateTopHeader.
			IGrid grid1 = head.AddGrid(15, 15);
			grid1.Width = new RelativeWidth(95);

			// For example, last name "A", first name "B" and department "Sales" give "A B
			// (Sales)". With a null or empty department there are no parentheses.
			string user = userdata.Lastname + " " + userdata.Firstname;
			if (userdata.DepartmentName != null && userdata.DepartmentName != "") user = user + " (" + userdata.DepartmentName + ")";
			// ToShortDateString follows the current culture, so the date format depends on where
			// the report runs, not on reportLang.
			string period = sdate.ToShortDateString() + " - " + edate.ToShortDateString();
			string remarks = string.Empty;
			string card = string.Empty;
			// The card and personal ID default to empty strings, so the header cells receive text
			// even when the user has none.
			if (userdata.Card != null) card = userdata.Card;
			string code = userdata.PersonalId ?? string.Empty;

			CreateTopHeader(grid1, user, period, code, card, remarks);

			// The outer grid has one column. Its first row, added here, is filled with the totals
			// only after the interval table. Because it was added first, the totals still appear
			// above the table.
			IGrid timeIntervalGrid = sect1.AddGrid();
			IColumn col = timeIntervalGrid.AddColumn();
			IRow timeIntervalHeaderRow = timeIntervalGrid.AddRow();
			IRow timeIntervalRow = timeIntervalGrid.AddRow();
			ICell timeIntervalRowCell = timeIntervalRow.AddCell();

			IGrid timeIntervalTableGrid = timeIntervalRowCell.AddGrid();
			timeIntervalTableGrid.Spacings.All = 0;
			// The ten relative widths are 13, 1, 5, 25, 1, 5, 25, 7, 1 and 17, which sum to 100.
			// They hold date, asterisk, start time, start event, asterisk, end time, end event,
			// total, asterisk and statistic.
			IColumn column1 = timeIntervalTableGrid.AddColumn();
			column1.Width = new RelativeWidth(13);
			column1 = timeIntervalTableGrid.AddColumn();
			column1.Width = new RelativeWidth(1);
			column1 = timeIntervalTableGrid.AddColumn();
			column1.Width = new RelativeWidth(5);
			column1 = timeIntervalTableGrid.AddColumn();
			column1.Width = new RelativeWidth(25);
			column1 = timeIntervalTableGrid.AddColumn();
			column1.Width = new RelativeWidth(1);
			column1 = timeIntervalTableGrid.AddColumn();
			column1.Width = new RelativeWidth(5);
			column1 = timeIntervalTableGrid.AddColumn();
			column1.Width = new RelativeWidth(25);
			column1 = timeIntervalTableGrid.AddColumn();
			column1.Width = new RelativeWidth(7);
			column1 = timeIntervalTableGrid.AddColumn();
			column1.Width = new RelativeWidth(1);
			column1 = timeIntervalTableGrid.AddColumn();
			column1.Width = new RelativeWidth(17);
			Siberix.Report.Grid.IHeader header = timeIntervalTableGrid.AddHeader();
			IRow row = header.AddRow();
			row.Spacings.All = 2;
			// The column header row is bold and underlined, with no top line.
			CreateHeaderRow(row, TranslationManager.Translate("mm_date", "Date", reportLang), TranslationManager.Translate("mm_start", "Start", reportLang), TranslationManager.Translate("ta_end", "End", reportLang), TranslationManager.Translate("ta_total", "Total", reportLang), TranslationManager.Translate("mm_statistic_name", "Statistic name", reportLang), true, true, false);

			
			// When WorkIntervals is null, the table keeps only its header row and the totals are
			// still printed.
			if (hourstatus.WorkIntervals != null)
			{
				// lastRow is true only until the first row has been handled. The Monday check
				// below uses it to skip the line above the opening row.
				bool lastRow = true;
				// Rows come sorted by day first, then with the Normal row ahead of LastDayPart and
				// Sub rows, then with rows lacking an in time after the timed ones, and then by in
				// and out time. The Monday separator and the split day summary rely on the Normal
				// row coming first for its day.
				foreach (Worktime worktime in
					hourstatus.WorkIntervals
					.Where(w => w.master == WorktimesRecordType.Normal || w.master == WorktimesRecordType.LastDayPart || (showSubIntervals && w.master == WorktimesRecordType.Sub))
					.OrderBy(w => w.startDay).ThenBy(w => w.master != WorktimesRecordType.Normal).ThenBy(w => w.InTime == DateTime.MinValue).ThenBy(w => w.InTime).ThenBy(w => w.OutTime)
					)
				{
					var w = worktime;
					// showFooter is true only for Normal rows. It makes CreateRow show the date
					// and bold text, and it triggers the split-day summary below.
					bool showFooter = w.master == WorktimesRecordType.Normal;
					// A Monday line is drawn only when a row has already been printed, so the very
					// first row of the report never gets a separating line above it.
					bool showDateBottomLine = false;
					if (!lastRow && showFooter && w.startDay.DayOfWeek == DayOfWeek.Monday)
						showDateBottomLine = true;
					bool showLine = false;
					lastRow = false;
					string weekday = string.Empty;
					string instime = string.Empty;
					string intimeText = string.Empty;
					string outtime = string.Empty;
					string outtimeText = string.Empty;
					string sumtime = string.Empty;
					string statistic = string.Empty;

					switch (w.startDay.DayOfWeek)
					{
						case DayOfWeek.Monday:
							weekday = TranslationManager.Translate("mm_monday", "Monday", reportLang);
							break;
						case DayOfWeek.Tuesday:
							weekday = TranslationManager.Translate("mm_tuesday", "Tuesday", reportLang);
							break;
						case DayOfWeek.Wednesday:
							weekday = TranslationManager.Translate("mm_wednesday", "Wednesday", reportLang);
							break;
						case DayOfWeek.Thursday:
							weekday = TranslationManager.Translate("mm_thursday", "Thursday", reportLang);
							break;
						case DayOfWeek.Friday:
							weekday = TranslationManager.Translate("mm_friday", "Friday", reportLang);
							break;
						case DayOfWeek.Saturday:
							weekday = TranslationManager.Translate("mm_saturday", "Saturday", reportLang);
							break;
						case DayOfWeek.Sunday:
							weekday = TranslationManager.Translate("mm_sunday", "Sunday", reportLang);
							break;
					}

					// Substring(0, 3) assumes every translated weekday name is at least three
					// characters long. A shorter translation throws here.
					var shortweekday = weekday.Substring(0, 3) + @" " + w.startDay.Date.ToShortDateString();
					// weekday now holds the three-letter prefix, a space and the short date, and
					// this is the text of the date cell.
					weekday = shortweekday;

					// For a day whose work is split, the Normal row prints a summary row first.
					// That row runs from this row's in time to the out time of the day's last
					// interval, and its total adds up the sumtime of every Normal and LastDayPart
					// row on that date. Sub rows are left out of that total.
					if (showFooter)
					{
						// The navigator returns the last interval of the day. Matching ids mean
						// the Normal row is itself the whole day, and then no summary row is
						// needed.
						Worktime lastday = hourstatus.WorktimesNavigator.GetLastDayInterval(w.startDay);
						//If we have SPLIT WORKTIME - we have to show lastday
						if(w.Id != lastday.Id)
						{
							// DateTime.MinValue marks a missing in or out time. A missing end is
							// shown as " --:--".
							bool isDayCompleted = w.InTime > DateTime.MinValue;
							bool isNightCompleted = lastday.OutTime > DateTime.MinValue;
							string dayStart = isDayCompleted ? DateTimeUtils.FormatTime(w.InTime) : " --:--";
							string nightEnd = isNightCompleted? DateTimeUtils.FormatTime(lastday.OutTime): " --:--";
							string total = string.Empty;
							// The total is shown only when both ends are known. With a missing in
							// or out time the summed minutes would cover only part of the day.
							if (isDayCompleted && isNightCompleted)
							{
								// For example, a Normal row of 300 and a LastDayPart row of 180 on
								// the same date are formatted from a sum of 480.
								total = DateTimeUtils.FormatTime(
														hourstatus.WorkIntervals.Where(m => m.startDay.Date == w.startDay.Date && (m.master == WorktimesRecordType.Normal || m.master == WorktimesRecordType.LastDayPart))
														.Sum(m => m.sumtime)
												);
							}
							else
							{
								total = " --:--";
							}
							// The summary row has no event texts and no change asterisks. It takes
							// the Monday line, so the week separator sits above the summary and
							// not above the real row.
							CreateRow(timeIntervalTableGrid, weekday, dayStart, "", nightEnd, "", total, "", showLine, showDateBottomLine, false,false,false, showFooter);
							// After the summary row, the real interval row is printed without the
							// date and without the Monday line, so each day shows its date and its
							// separator only once.
							showFooter = false;
							showDateBottomLine = false;	
						}
					}

					// A row with zero minutes whose statistic is the Absent one is printed as
					// Absent, with placeholders in place of times. Any other zero-minute row goes
					// through the normal branch and shows its statistic description.
					if (w.sumtime == 0 && w.StatId == StatisticsRepository.FindStatisticIdByAlias(StatAliasType.Absent))
					{
						instime = " --:--";
						outtime = " --:--";
						sumtime = " --:--";
						statistic = TranslationManager.Translate("mm_absent", "Absent", reportLang);

						CreateRow(timeIntervalTableGrid, weekday, instime, intimeText, outtime, outtimeText, sumtime, statistic, showLine, showDateBottomLine, false, false, false, true);

					}
					else
					{
						// Each end is tested on its own, so a row with only an in time still shows
						// that time and placeholders for the rest.
						var inTimeComplited = w.InTime > DateTime.MinValue;
						var outTimeComplited = w.OutTime > DateTime.MinValue;

						if (inTimeComplited)
						{
							instime = DateTimeUtils.FormatTime(w.InTime);
							intimeText = w.InTimeText ?? string.Empty;

							// The raw event time is appended as "(*hh:mm)" only when it has a
							// non-zero time of day and differs from the recorded time by at least
							// one minute. For example, a recorded 08:00 with an event at 07:58
							// prints "(*07:58)", while an event at 08:00:30 prints nothing.
							if(ShowEventTimes && w.EventInTime.TimeOfDay.TotalMilliseconds > 0 && Math.Abs((w.EventInTime - w.InTime).TotalMinutes) >= 1 )
							{
								intimeText = intimeText + " (*" + DateTimeUtils.FormatTime(w.EventInTime) + ")";
							}
						}
						else
						{
							instime += " --:--";
						}
						if (outTimeComplited)
						{
							outtime = DateTimeUtils.FormatTime(w.OutTime);
							outtimeText = w.OutTimeText ?? string.Empty;
							// The out time follows the same rule as the in time: an event time
							// that differs from it by at least one minute is appended in brackets.
							if (ShowEventTimes && w.EventOutTime.TimeOfDay.TotalMilliseconds > 0 && Math.Abs((w.EventOutTime - w.OutTime).TotalMinutes) >= 1)
							{
								outtimeText = outtimeText + " (*" + DateTimeUtils.FormatTime(w.EventOutTime) + ")";
							}
						}
						else
						{
							outtime += " --:--";
						}
						// A total is shown only when both ends exist; otherwise the row gets a
						// placeholder even if sumtime holds a value.
						if (inTimeComplited && outTimeComplited)
						{
							sumtime = DateTimeUtils.FormatTime(w.sumtime);
						}
						else
						{
							sumtime = " --:--";
						}
						// When no statistic is found for StatId, the statistic cell stays empty.
						Statistic st = StatisticsRepository.GetById(w.StatId); 
						if (st != null)
						{
							statistic = st.Description ?? string.Empty;
							// For statistics counted as a constant, the fixed hand time is shown
							// next to the name, because sumtime alone does not show the credited
							// amount.
							if (st.HourCountMode==StatHoursCountType.Constant)
							{
								statistic = statistic + " (" + DateTimeUtils.FormatTime(w.HandTime) + ")"; 
							}
						}

						// The worktime's change flags drive the red asterisks and red times.
						// showFooter and showDateBottomLine may have been cleared by the summary
						// row above.
						CreateRow(timeIntervalTableGrid, weekday, instime, intimeText, outtime, outtimeText, sumtime, statistic, showLine, showDateBottomLine, w.InChanged, w.OutChanged, w.StatChanged, showFooter);
					}

				}
			}

			// This cell goes into the header row added earlier, with a 2-point black border and
			// light gray fill like the top header box.
			Siberix.Report.Grid.ICell cell1 = timeIntervalHeaderRow.AddCell();
			cell1.Borders = new Borders(new Pen(Colors.Black, 2.0f), 2);
			cell1.Background = new Background(Color.LightGray);
			cell1.Paddings.All = 2;
			cell1.Alignment = new Alignment(HorizontalAlignment.Center, VerticalAlignment.Bottom);

			// The inner grid splits the summary into a left part of 30 for totals and a right part
			// of 70 for statistics.
			IGrid grid2 = cell1.AddGrid();
			IColumn column3 = grid2.AddColumn();
			column3.Width = new RelativeWidth(30);
			IColumn column4 = grid2.AddColumn();
			column4.Width = new RelativeWidth(70);
			IRow row2 = grid2.AddRow();
			ICell cell3 = row2.AddCell();

			IGrid totalHoursGrid = cell3.AddGrid();
			totalHoursGrid.KeepSolid = true;
			// The totals grid uses a 65 and 35 split for the label column and the value column
			// that MonthSumData fills.
			column1 = totalHoursGrid.AddColumn();
			column1.Width = new RelativeWidth(65);
			column1 = totalHoursGrid.AddColumn();
			column1.Width = new RelativeWidth(35);
			ICell infoCell = row2.AddCell();
			infoCell.Alignment = new Alignment(HorizontalAlignment.Center, VerticalAlignment.Top);

			// MonthSumStats runs before MonthSumData, but each fills its own cell, so the call
			// order does not change the layout.
			MonthSumStats(infoCell, hourstatus);

			if (userdata != null)
			{
				// The first-year flag compares only calendar years: the TA start year against the
				// year of the report start.
				bool isFirstYear = userdata.TAStartDate.Year == start.Year;
				MonthSumData(totalHoursGrid, hourstatus, isFirstYear);
			}
		}

		/// <summary>
		/// Adds m data columns that share a relative width of 70, matching the 70 used by
		/// addEmptyRowToCell. The given widths are used only when their truncated integer sum is 70
		/// and there is exactly one width per column. Otherwise every column gets 70 / m; for
		/// example, m = 7 gives 10 each. When m is 0 no columns are added.
		/// </summary>
		private void prepareGrid(IGrid grid, int m, List<float> relativeWidthList = null)
		{
			// When m is 0 or the grid is null, the method returns before adding any columns.
			if(m == 0 || grid == null)
				return;

			int sum = 0;
			if (relativeWidthList != null)
			{
				foreach (float relWidth in relativeWidthList)
				{
					// Each width is truncated before it is added, so widths such as 35.5 and 34.5
					// sum to 69 and the list is rejected.
					int wdt = (int)relWidth;
					sum += wdt;
				}
			}
			bool isCorrectSum = false;
			// sum is an integer, so the 0.2 tolerance means exactly 70. With a null list sum stays
			// 0, so the Count check is never reached.
			if (Math.Abs(sum - 70) < 0.2)
				if (relativeWidthList.Count == m)
					isCorrectSum = true;
			
			// Example of the fallback width: m = 4 gives 17.5 per column, and m = 2 gives 35.
			float cellWidth = 70f / m;

			for (int i = 0; i < m; i++)
			{
				IColumn column =  grid.AddColumn();
				if (isCorrectSum)
					column.Width = new RelativeWidth(relativeWidthList[i]);
				else
					column.Width = new RelativeWidth(cellWidth);
			}
		}

		private void addEmptyRowToCell(ICell cell)
		{
			// Builds a one-row, two-column grid of widths 15 and 70, the same spans as the label
			// and data areas of the statistic and time-cut grids. Its single-space texts give it
			// the height of one text line.
			IGrid grid = cell.AddGrid();
			IColumn col = null;
			col = grid.AddColumn();
			col.Width = new RelativeWidth(15);
			IRow row = null;
			row = grid.AddRow();
			ICell c = null;
			c = row.AddCell();
			c.Alignment = new Alignment(HorizontalAlignment.Right, VerticalAlignment.Middle);
			c.Paddings.Right = 10;
			IText t = null;
			t = c.AddText();
			t.Style = boldStyle;
			t.AddContent(" ");

			col = grid.AddColumn();
			col.Width = new RelativeWidth(70);
			c = row.AddCell();
			c.Alignment = new Alignment(HorizontalAlignment.Left, VerticalAlignment.Middle);
			t = c.AddText();
			t.Style = regularStyle;
			t.AddContent(" ");
		}


	}
}
