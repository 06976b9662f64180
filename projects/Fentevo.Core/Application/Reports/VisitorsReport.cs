/*
 * Builds a landscape A4 Siberix report of the requested visitors and their hardware events. The
 * constructor settles the report language and the text styles. GenerateReport then adds a
 * non-repeating page header, the body grid and the footer, and returns the name that PublishReport
 * produces. CreateReportBody looks up each visitor id and writes one shaded nine-cell info row,
 * followed by one unshaded row per event of that visitor. Each visitor therefore forms a block
 * whose event rows span the same nine columns.
 */
using System;
using System.Collections.Generic;

using Fentevo.Application.Repositories;
using Fentevo.Domain;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Translations;

using Siberix.Graphics;
using Siberix.Graphics.Fonts;
using Siberix.Report;
using Siberix.Report.Text;
using Siberix.Report.Section;
using Siberix.Report.Grid;

namespace Fentevo.Application.Reports
{
    public class VisitorsReport : ReportBase
    {
        private Siberix.Report.Text.Style cellTextRegular = null;
        private Siberix.Report.Text.Style cellTextBold = null;

        private Siberix.Report.Text.Style sectionHeaderInfo = null;
        private Siberix.Report.Text.Style sectionHeaderText = null;

        private IMessageLog lm = MessageLogFactory.GetMessageLogger();

        /// <summary>
        /// Starts from the DefaultLanguage setting, or "en" when that setting is null. Any lang
        /// other than null or empty then overrides it, including a whitespace-only string.
        /// </summary>
        public VisitorsReport(string lang)
        {
            this.reportLang = SettingsRepository.GetValue("DefaultLanguage") == null ? "en" : SettingsRepository.GetValue("DefaultLanguage");

            if (!(lang == null || lang == string.Empty))
            {
                this.reportLang = lang;
            }

            // Eight-point regular and bold cell styles, a 25-point bold title style, a 10-point
            // bold info style and a 10-point style drawn with a white brush.
            cellTextRegular = new Siberix.Report.Text.Style(new Arial(8), Siberix.Graphics.Brushes.Black);
            cellTextBold = new Siberix.Report.Text.Style(new ArialBold(8), Siberix.Graphics.Brushes.Black);
            sectionHeaderStyle = new Siberix.Report.Text.Style(new ArialBold(25), Siberix.Graphics.Brushes.Black);
            sectionHeaderInfo = new Siberix.Report.Text.Style(new ArialBold(10), Siberix.Graphics.Brushes.Black);
            sectionHeaderText = new Siberix.Report.Text.Style(new Arial(10), Siberix.Graphics.Brushes.White);
        }

        /// <summary>
        /// Passes an empty company name to CreateHeader, so that header's optional company row is
        /// not added from this path.
        /// </summary>
        public string GenerateReport(List<int> visitorIds)
        {
            Report r = new Report();
            r.Info.Title = TranslationManager.Translate("report_visitors", "Visitors report", this.reportLang);
            r.Info.Creator = "Fentevo Codeks";
            r.Info.Copyright = "©2012 Fentevo d.o.o.";
            r.Info.Created = DateTime.Now;

            ISection section = r.AddSection();
            section.Size = PageSize.A4;
            section.Alignment.Horizontal = HorizontalAlignment.Center;
            section.Orientation = Orientation.Landscape;
            section.Spacings.All = 15;
            section.Spacings.Vertical = 15;

            //-->header
            this.CreateHeader(section, string.Empty);
            
            //-->body
            this.CreateReportBody(section, visitorIds);

            //-->footer
            CreateFooter(section, false, Orientation.Portrait);

            //Generate report
            return PublishReport(r, "VisitorsReport");
        }


        /// <summary>
        /// The header is not repeated. It holds the logo at its top-left corner and a one-column
        /// grid placed at (281, 20), half the header wide. That grid's rows are the translated
        /// title, the company name when it is not empty, and the generation time in short-time
        /// format.
        /// </summary>
        private void CreateHeader(ISection section, string companyName)
        {
            Siberix.Report.Section.IHeader header = section.AddHeader();
            header.Repeat = false;

            Image image = new Siberix.Graphics.Image("Assets/codeks.png");
            IImage img = header.AddImage(image, 0, 0);
            Brush white = Siberix.Graphics.Brushes.White;
            IGrid hGrd = header.AddGrid(281, 20);
            hGrd.Width = new RelativeWidth(50);
            hGrd.AddColumn();
            IRow hRow = hGrd.AddRow();

            CreateCell(hRow, TranslationManager.Translate("report_visitors", "Visitors report", this.reportLang), HorizontalAlignment.Left, sectionHeaderStyle, white, 3, 1);

            if (companyName != string.Empty)
            {
                hRow = hGrd.AddRow();
                CreateCell(hRow, companyName, HorizontalAlignment.Right, sectionHeaderInfo, white, 3, 1);
            }

            hRow = hGrd.AddRow();
            CreateCell(hRow, DateTime.Now.ToShortTimeString(), HorizontalAlignment.Right, sectionHeaderText, white, 3, 1);
        }

        private void CreateReportBody(ISection section, List<int> visitorIds)
        {
            IGrid grd = this.createBodyGrid(section);
            IRow row = grd.AddRow();

            foreach (int visitorId in visitorIds)
            {
                // The result is used without a null check, so every id passed in must resolve to
                // an active visitor.
                ActiveVisitor visitor = AddonFrontDeskRepository.GetActiveVisitor(visitorId);

                row = grd.AddRow();
            
                //-->visitor info

                AddVisitorCell(row, visitor.Card ?? string.Empty);
                // Null strings become empty cells so each visitor row always has nine cells in
                // header order; the name cell joins Firstname and Lastname with a space.
                AddVisitorCell(row, visitor.Firstname + " " + visitor.Lastname);
                AddVisitorCell(row, visitor.DocumentNumber ?? string.Empty);
                AddVisitorCell(row, visitor.visitto ?? string.Empty);
                AddVisitorCell(row, visitor.Company ?? string.Empty);
                // A time equal to DateTime.MinValue produces an empty cell; later times use the
                // default ToString format.
                AddVisitorCell(row, visitor.TimeIn > DateTime.MinValue ? visitor.TimeIn.ToString() : string.Empty);
                AddVisitorCell(row, visitor.TimeOut > DateTime.MinValue ? visitor.TimeOut.ToString() : string.Empty);
                AddVisitorCell(row, visitor.AccessGroupName ?? string.Empty);
                AddVisitorCell(row, visitor.Comments ?? string.Empty);

                //-->visitor events

                foreach (HardwareEvent evt in HardwareEventsRepository.GetVisitorEvents(visitor.Id))
                {
                    // Each event row fills the nine columns as 1 + 1 + 1 + 6: a blank cell under
                    // the card column, the event time, the event name, and the place spread over
                    // the last six columns.
                    row = grd.AddRow();

                    AddEventCell(row, string.Empty, 1);
                    AddEventCell(row, evt.EventTime.ToString(), 1);
                    // When the lookup returns no name for the event code, the numeric EventId is
                    // shown instead.
                    AddEventCell(row, EventTypesRepository.GetEventNameFromCode(evt.EventId, true) ?? evt.EventId.ToString(), 1);
                    AddEventCell(row, evt.PlaceName ?? string.Empty, 6);                    
                }
            }
        }

        /// <summary>
        /// Visitor cells get the shared line background brush; event cells from AddEventCell have
        /// none, which sets visitor rows apart from their event rows.
        /// </summary>
        private void AddVisitorCell(IRow row, string value) 
        {
            ICell cell = row.AddCell();
            cell.Paddings.All = 2;
            cell.Paddings.Left = 5;
            cell.Background.Brush = ReportBase.LineBackgroundBrush;

            IText text = cell.AddText();
            text.Style = ReportBase.Arial8Black;
            text.AddContent(value);
        }

        /// <summary>
        /// colSpan defaults to 1, and only the place cell passes 6, so each event row adds up to
        /// nine columns.
        /// </summary>
        private void AddEventCell(IRow row, string value, int colSpan = 1)
        {
            ICell cell = row.AddCell();            
            cell.ColSpan = colSpan;
            cell.Paddings.All = 2;
            cell.Paddings.Left = 5;

            IText text = cell.AddText();
            text.Style = ReportBase.Arial8Black;
            text.AddContent(value);
        }

        /// <summary>
        /// Nine columns at RelativeWidth(10) share the width equally. The nine header titles must
        /// keep the order of the AddVisitorCell calls in CreateReportBody.
        /// </summary>
        private IGrid createBodyGrid(ISection section)
        {
            IGrid grd = section.AddGrid();
            IRow row = grd.AddRow();
            grd.AddColumn().Width = new RelativeWidth(10);
            grd.AddColumn().Width = new RelativeWidth(10);
            grd.AddColumn().Width = new RelativeWidth(10);
            grd.AddColumn().Width = new RelativeWidth(10);
            grd.AddColumn().Width = new RelativeWidth(10);
            grd.AddColumn().Width = new RelativeWidth(10);
            grd.AddColumn().Width = new RelativeWidth(10);
            grd.AddColumn().Width = new RelativeWidth(10);
            grd.AddColumn().Width = new RelativeWidth(10);

            grd.Borders = new Borders();
            grd.Borders.Left = new Siberix.Report.Border(Siberix.Graphics.Pens.Black);
            grd.Borders.Right = new Siberix.Report.Border(Siberix.Graphics.Pens.Black);
            grd.Borders.Corners.TopLeft = new Siberix.Report.Corner(Siberix.Graphics.Pens.Black, 5);
            grd.Borders.Corners.TopRight = new Siberix.Report.Corner(Siberix.Graphics.Pens.Black, 5);
            grd.Borders.Bottom = new Siberix.Report.Border(Siberix.Graphics.Pens.Black);

            Siberix.Report.Grid.IHeader header = ReportBase.CreateHeader(grd);
            row = header.AddRow();

            ReportBase.AddCellToHeader(row, TranslationManager.Translate("mm_card", "Card", this.reportLang));
            ReportBase.AddCellToHeader(row, TranslationManager.Translate("am_fd_name_and_lastname", "Name and lastname", this.reportLang));
            ReportBase.AddCellToHeader(row, TranslationManager.Translate("mm_personal_ID", "Personal ID", this.reportLang));
            ReportBase.AddCellToHeader(row, TranslationManager.Translate("am_fd_visit_to_person", "Visit to", this.reportLang));
            ReportBase.AddCellToHeader(row, TranslationManager.Translate("mm_company", "Company", this.reportLang));
            ReportBase.AddCellToHeader(row, TranslationManager.Translate("am_fd_arrival", "Arrival", this.reportLang));
            ReportBase.AddCellToHeader(row, TranslationManager.Translate("am_fd_leave", "Leave", this.reportLang));
            ReportBase.AddCellToHeader(row, TranslationManager.Translate("mm_access_group", "Access group", this.reportLang));
            ReportBase.AddCellToHeader(row, TranslationManager.Translate("am_fd_comment", "Comment", this.reportLang));

            return grd;
        }
    }
}
